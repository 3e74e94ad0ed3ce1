/*
 * Chosen by the factory for PANINI_IDEAL; ApplySettings logs that settings are being applied but
 * calls no SetOption, so the configuration is unchanged.
 */
using log4net;
using System.Reflection;

namespace Leadtools.WebScanning.Host.TwainSettings
{
    class TwainPaniniIdealSetting : TwainSettings
    {
        static readonly ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        public void ApplySettings(Custom.TwainConfiguration config)
        {
            logger.Info("Applying Settings for Panini IDeal Scanner");
        }
    }
}
