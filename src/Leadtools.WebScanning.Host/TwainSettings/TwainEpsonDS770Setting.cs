/*
 * Sets up a TwainConfiguration for the source that the factory maps to EPSON_DS770. It covers
 * duplex, PixelTypeBW, deskew, a vendor auto-size mode, auto-feed, auto-scan, a vendor ADE mode,
 * file format, pixel flavor, transfer count and MICR. Each option is logged and then passed to
 * SetOption in a fixed order. The class keeps only constants, so repeated calls send the same
 * values.
 */
using System;
using log4net;
using System.Reflection;

namespace Leadtools.WebScanning.Host.TwainSettings
{
    class TwainEpsonDS770Setting : TwainSettings
    {
        /// <summary>
        /// Vendor capability codes are cast from their numbers into TwainCapabilityType so they can
        /// go through the same SetOption path as the named capabilities.
        /// </summary>
        private const Twain.TwainCapabilityType ICAP_EP_ADE = (Twain.TwainCapabilityType)(0x8043);
        private const Twain.TwainCapabilityType ICAP_EP_AUTOSIZE = (Twain.TwainCapabilityType)(0x8050);

        /// <summary>
        /// Values for the vendor capabilities are shorts that ApplySettings turns into decimal text
        /// before sending.
        /// </summary>
        private const short TWEP_ADE_NONE = 0;
        private const short TWEP_ADE_DOC = 1;

        private const short TWEP_AUTO_OFF = 0;
        private const short TWEP_AUTO_LEGAL = 1;
        private const short TWEP_AUTO_CARD = 2;

        private const short TWEP_PG_10 = 10;
        private const short TWEP_PG_18 = 18;
        static readonly ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        public void ApplySettings(Custom.TwainConfiguration config)
        {

            logger.Info("Applying Settings for Epson DS-770 scanner");
            logger.Info("Setting DS770 Duplex enabled");
            config.SetOption(Twain.TwainCapabilityType.CAP_DUPLEXENABLED, Twain.TwainItemType.Bool, "true");
            logger.Info("Setting DS770 Image Pixel Type");
            config.SetOption(Twain.TwainCapabilityType.ICAP_PIXELTYPE, Twain.TwainItemType.Uint16, Twain.TwainCapabilityValue.PixelTypeBW);
            logger.Info("Setting DS770 Image AutomaticDeskew");
            config.SetOption(Twain.TwainCapabilityType.ICAP_AUTOMATICDESKEW, Twain.TwainItemType.Bool, "true");
            logger.Info("Setting DS770 for autosize legal");
            // TWEP_AUTO_LEGAL is 1, so the auto-size capability receives the text "1" as a Uint16.
            config.SetOption(ICAP_EP_AUTOSIZE, Twain.TwainItemType.Uint16, TWEP_AUTO_LEGAL.ToString());
            logger.Info("Setting DS770 Autofeed");
            config.SetOption(Twain.TwainCapabilityType.AUTOFEED, Twain.TwainItemType.Bool, "true");
            logger.Info("Setting DS770 AutoScan");
            config.SetOption(Twain.TwainCapabilityType.AUTOSCAN, Twain.TwainItemType.Bool, "true");
            logger.Info("Setting DS770 Custom setting to remove background on checks");
            config.SetOption(ICAP_EP_ADE, Twain.TwainItemType.Uint16, TWEP_ADE_DOC.ToString());
            logger.Info("Setting DS770 Image File Format");
            config.SetOption(Twain.TwainCapabilityType.ICAP_IMAGEFILEFORMAT, Twain.TwainItemType.Uint16, (Twain.TwainCapabilityValue)0);
            logger.Info("Setting DS770 Image Pixel Flavor");
            config.SetOption(Twain.TwainCapabilityType.ICAP_PIXELFLAVOR, Twain.TwainItemType.Uint16, Twain.TwainCapabilityValue.PixelFlavorChocolate);
            logger.Info("Setting DS770 Transfer Count");
            // 0xFFFF cast to ushort prints as "65535", the largest Uint16, and that text goes in
            // as the transfer count.
            config.SetOption(Twain.TwainCapabilityType.XFERCOUNT, Twain.TwainItemType.Uint16, ((ushort)(0xFFFF)).ToString());
            logger.Info("Setting DS770 MicrEnabled");
            config.SetOption(Twain.TwainCapabilityType.CAP_MICRENABLED, Twain.TwainItemType.Bool, "true");

        }
    }
}
