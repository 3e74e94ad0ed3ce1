/*
 * Applies duplex, border detection, PixelTypeBW, deskew, compression and one vendor-specific
 * capability to a TwainConfiguration for the source that the factory maps to EPSON_DS760, logging
 * before each SetOption call.
 */
using System;
using log4net;
using System.Reflection;

namespace Leadtools.WebScanning.Host.TwainSettings
{
    class TwainEpsonDS760Setting : TwainSettings
    {
        static readonly ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Vendor capability code built by casting 0x8043 to TwainCapabilityType;
        /// TwainEpsonDS770Setting declares the same code as a const.
        /// </summary>
        private Twain.TwainCapabilityType ICAP_EP_ADE = (Twain.TwainCapabilityType)(0x8043);
        private short TWEP_ADE_DOC = 1;

        /// <summary>
        /// There is no try/catch, so if any SetOption throws, the options after it are never set.
        /// </summary>
        public void ApplySettings(Custom.TwainConfiguration config)
        {
                logger.Info("Applying Settings for Epson DS-760/860 Scanner");
                logger.Info("Setting DS760 Duplex Enabled");
                config.SetOption(Twain.TwainCapabilityType.CAP_DUPLEXENABLED, Twain.TwainItemType.Bool, "true");
                logger.Info("Setting DS760 Border Detection");
                config.SetOption(Twain.TwainCapabilityType.ICAP_AUTOMATICBORDERDETECTION, Twain.TwainItemType.Bool, "true");
                logger.Info("Setting DS760 Image Pixel Type");
                config.SetOption(Twain.TwainCapabilityType.ICAP_PIXELTYPE, Twain.TwainItemType.Uint16, Twain.TwainCapabilityValue.PixelTypeBW);
                logger.Info("Setting DS760 Image AutomaticDeskew");
                config.SetOption(Twain.TwainCapabilityType.ICAP_AUTOMATICDESKEW, Twain.TwainItemType.Bool, "true");
                logger.Info("Setting DS760 Compression");
                config.SetOption(Twain.TwainCapabilityType.ICAP_COMPRESSION, Twain.TwainItemType.Uint16, (Twain.TwainCapabilityValue)5);
                logger.Info("Setting DS760 Remove Background");
                // TWEP_ADE_DOC is 1, so ToString sends the text "1" with item type Uint16.
                config.SetOption(ICAP_EP_ADE, Twain.TwainItemType.Uint16, TWEP_ADE_DOC.ToString());


        }


    }
}
