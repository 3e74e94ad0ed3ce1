/*
 * Configures a TwainConfiguration for the source that the factory maps to DOCUCAP: duplex, border
 * detection, file format, PixelTypeBW, pixel flavor, deskew, compression, brightness and
 * threshold. Each step logs and then makes one SetOption call, in a fixed order with no error
 * handling, so a throw stops the remaining options.
 */
using System;
using log4net;
using System.Reflection;

namespace Leadtools.WebScanning.Host.TwainSettings
{
    class TwainDocucapSetting : TwainSettings
    {
        static readonly ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        /// <summary>
        /// Holds no state, and every option goes to the same config object, so calling this twice
        /// repeats the same SetOption calls.
        /// </summary>
        public void ApplySettings(Custom.TwainConfiguration config)
        {
            logger.Info("Applying Settings for Docucap scanner");
            logger.Info("Setting Docuscan Duplex Enabled");
            config.SetOption(Twain.TwainCapabilityType.CAP_DUPLEXENABLED, Twain.TwainItemType.Bool, "true");
            logger.Info("Setting Docuscan Border Detection");
            config.SetOption(Twain.TwainCapabilityType.ICAP_AUTOMATICBORDERDETECTION, Twain.TwainItemType.Bool, "true");
            logger.Info("Setting Docuscan File format to TIFF");
            // File format and compression are set from raw numbers cast to TwainCapabilityValue
            // rather than from named members.
            config.SetOption(Twain.TwainCapabilityType.ICAP_IMAGEFILEFORMAT, Twain.TwainItemType.Uint16, (Twain.TwainCapabilityValue)0);
            logger.Info("Setting Docuscan Image Pixel Type");
            config.SetOption(Twain.TwainCapabilityType.ICAP_PIXELTYPE, Twain.TwainItemType.Uint16, Twain.TwainCapabilityValue.PixelTypeBW);
            logger.Info("Setting Docuscan Image Pixel Flavor");
            config.SetOption(Twain.TwainCapabilityType.ICAP_PIXELFLAVOR, Twain.TwainItemType.Uint16, Twain.TwainCapabilityValue.PixelFlavorChocolate);
            logger.Info("Setting Docuscan Image AutomaticDeskew");
            config.SetOption(Twain.TwainCapabilityType.ICAP_AUTOMATICDESKEW, Twain.TwainItemType.Bool, "true");
            logger.Info("Setting Docuscan Compression");
            config.SetOption(Twain.TwainCapabilityType.ICAP_COMPRESSION, Twain.TwainItemType.Uint16, (Twain.TwainCapabilityValue)5);
            logger.Info("Setting Docuscan Image Brightness");
            // Brightness and threshold use item type Fix32; brightness goes in as a cast enum
            // value and threshold as the text "115".
            config.SetOption(Twain.TwainCapabilityType.ICAP_BRIGHTNESS, Twain.TwainItemType.Fix32, (Twain.TwainCapabilityValue)0);
            logger.Info("Setting Docuscan threshold slider to 115");
            config.SetOption(Twain.TwainCapabilityType.ICAP_THRESHOLD, Twain.TwainItemType.Fix32, "115");

        }
    }
}
