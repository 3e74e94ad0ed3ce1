/*
 * Sets one TWAIN capability for an item type, with the value given either as text or as a
 * TwainCapabilityValue.
 */
using Leadtools.Twain;

namespace Leadtools.WebScanning.Host.Custom
{
    public interface TwainConfiguration
    {
        void SetOption(TwainCapabilityType capType, TwainItemType itemType, string capValue);

        void SetOption(TwainCapabilityType capType, TwainItemType itemType, TwainCapabilityValue capValue);
    }
}
