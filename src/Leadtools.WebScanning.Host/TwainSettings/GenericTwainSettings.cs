/*
 * Fallback settings that the factory returns for any source name it does not match; ApplySettings
 * only logs and changes nothing in the configuration.
 */
using System.Reflection;
using log4net;

namespace Leadtools.WebScanning.Host.TwainSettings
{
    public class GenericTwainSettings : TwainSettings
    {
        private static readonly ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        public void ApplySettings(Custom.TwainConfiguration config)
        {
            logger.Info("Generic Twain Setting No Settings to apply");
        }
    }
}
