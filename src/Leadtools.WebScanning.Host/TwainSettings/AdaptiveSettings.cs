/*
 * Pushes a fixed set of scanner capability values into a TwainConfiguration for the source that
 * the factory maps to this class. ApplySettings makes one SetOption call per capability and logs
 * before each one. It keeps no state between calls. Values go in either as text such as "true" or
 * as TwainCapabilityValue members and casts, each paired with the item type the configuration
 * expects.
 */
using System;
using log4net;
using System.Reflection;

namespace Leadtools.WebScanning.Host.TwainSettings
{
    class AdaptiveSettings : TwainSettings
    {
        /// <summary>
        /// One logger per class, named from the declaring type's short name through reflection, so
        /// each settings class logs under its own name.
        /// </summary>
        static readonly ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Calls run in the listed order with no try/catch, so an exception from any SetOption
        /// leaves the options before it applied and the ones after it unset.
        /// </summary>
        public void ApplySettings(Custom.TwainConfiguration config)
        {
            
                logger.Info("Applying Settings for Adaptive scanner");
                logger.Info("Setting Adaptive Duplex Enabled");
                config.SetOption(Twain.TwainCapabilityType.CAP_DUPLEXENABLED, Twain.TwainItemType.Bool, "true");
                logger.Info("Setting Adaptive Border Detection");
                config.SetOption(Twain.TwainCapabilityType.ICAP_AUTOMATICBORDERDETECTION, Twain.TwainItemType.Bool, "true");
                logger.Info("Setting Autoscan");
                config.SetOption(Twain.TwainCapabilityType.AUTOSCAN, Twain.TwainItemType.Bool, "true");
                logger.Info("Setting Autofeed");
                config.SetOption(Twain.TwainCapabilityType.AUTOFEED, Twain.TwainItemType.Bool, "true");
                logger.Info("Setting Adaptive Image File Format");
                config.SetOption(Twain.TwainCapabilityType.ICAP_IMAGEFILEFORMAT, Twain.TwainItemType.Uint16,(Twain.TwainCapabilityValue) 0);
                logger.Info("Setting Adaptive Image Pixel Type");
                config.SetOption(Twain.TwainCapabilityType.ICAP_PIXELTYPE, Twain.TwainItemType.Uint16, Twain.TwainCapabilityValue.PixelTypeBW);
                logger.Info("Setting Adaptive Image Pixel Flavor");
                config.SetOption(Twain.TwainCapabilityType.ICAP_PIXELFLAVOR, Twain.TwainItemType.Uint16, Twain.TwainCapabilityValue.PixelFlavorChocolate);
                logger.Info("Setting Adaptive Image AutomaticDeskew");
                config.SetOption(Twain.TwainCapabilityType.ICAP_AUTOMATICDESKEW, Twain.TwainItemType.Bool, "true");
                logger.Info("Setting Adaptive Image Compression");
                config.SetOption(Twain.TwainCapabilityType.ICAP_COMPRESSION, Twain.TwainItemType.Uint16, (Twain.TwainCapabilityValue)5);
                logger.Info("Setting Adaptive MICR enabled");
                config.SetOption(Twain.TwainCapabilityType.CAP_MICRENABLED, Twain.TwainItemType.Bool, "true");

        }
    }
}
