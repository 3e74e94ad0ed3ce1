/*
 * Sets duplex, pixel type, pixel flavor, auto-feed and two vendor capability codes on a
 * TwainConfiguration, logging each step before its SetOption call.
 */
using System;
using log4net;
using System.Reflection;

namespace Leadtools.WebScanning.Host.TwainSettings
{
    class PaniniSettings : TwainSettings
    {
        static readonly ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        public void ApplySettings(Custom.TwainConfiguration config)
        {

            logger.Info("Applying Settings for Panini scanner");
            logger.Info("Setting Panini Duplex Enabled");
            config.SetOption(Twain.TwainCapabilityType.CAP_DUPLEXENABLED, Twain.TwainItemType.Bool, "true");
            logger.Info("Setting Panini Pixel Type");
            // Pixel type and flavor are passed as the text "0" with item type Uint16, unlike other
            // settings classes, which pass TwainCapabilityValue members.
            config.SetOption(Twain.TwainCapabilityType.ICAP_PIXELTYPE, Twain.TwainItemType.Uint16, "0");
            logger.Info("Setting Panini Pixel Flavor");
            config.SetOption(Twain.TwainCapabilityType.ICAP_PIXELFLAVOR, Twain.TwainItemType.Uint16, "0");
            logger.Info("Setting Panini Multipage Mode 0x8014");
            // Capability codes outside the named enum members are cast straight from their numbers
            // to TwainCapabilityType and set as Bool.
            config.SetOption((Twain.TwainCapabilityType)0x8014, Twain.TwainItemType.Bool, "true");
            logger.Info("Setting Panini Multipage Mode 0x8028");
            config.SetOption((Twain.TwainCapabilityType)0x8028, Twain.TwainItemType.Bool, "true");
            logger.Info("Setting Panini AutoFeed");
            config.SetOption(Twain.TwainCapabilityType.AUTOFEED, Twain.TwainItemType.Bool, "true");

        }


    }
}
