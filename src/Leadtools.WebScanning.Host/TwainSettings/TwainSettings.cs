/*
 * Applies a group of settings by writing them into the given TwainConfiguration.
 */
namespace Leadtools.WebScanning.Host.TwainSettings
{
    public interface TwainSettings
    {
        void ApplySettings(Leadtools.WebScanning.Host.Custom.TwainConfiguration config);
    }
}
