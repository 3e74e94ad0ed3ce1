/*
 * Chosen by the factory for EPSON_CAPTUREONE; ApplySettings only logs a message and sets no
 * capabilities, leaving the configuration as it was.
 */
using log4net;
using System.Reflection;

namespace Leadtools.WebScanning.Host.TwainSettings
{
    class TwainEsponTms1000Setting : TwainSettings
    {
        static readonly ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        public void ApplySettings(Custom.TwainConfiguration config)
        {
            logger.Info("Espons TMS1000 Setting. No Settings to apply");
        }
    }
}
