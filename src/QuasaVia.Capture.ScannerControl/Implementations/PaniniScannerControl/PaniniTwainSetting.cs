/*
 * Configures a scanner through a LEADTOOLS TWAIN session: it pushes a fixed set of capabilities
 * before an acquisition, reports whether MICR reading is enabled, and pulls the MICR code line for
 * the current image. Every capability write is built with CreateCustomCapability from the base
 * class and wrapped in its own try block, so a setting the driver rejects is logged and the later
 * ones are still tried. The MICR text arrives as a global memory handle inside the extended image
 * information. That handle is locked, copied as an ANSI string, unlocked and freed through
 * kernel32 calls. MicrCodeline relies on IsMicrReadSupported having reported true first.
 */
using log4net;
using Leadtools.Twain;
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

namespace QuasaVia.Capture.ScannerControl.Implementations.PaniniScannerControl
{
    class PaniniTwainSetting : TwainSettingBase
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Used for both axes of the session resolution in ApplySettings, so 200 gives 200 by 200.
        /// </summary>
        public const int DEFAULT_RESOLUTION = 200;

        /// <summary>
        /// These kernel32 entry points are used only by MicrCodeline to read and release the handle
        /// returned by the driver.
        /// </summary>
        const string MEMORYLIB = "kernel32.dll";
        [DllImport(MEMORYLIB, ExactSpelling = true)]
        public static extern IntPtr GlobalLock(IntPtr handle);

        [DllImport(MEMORYLIB, ExactSpelling = true)]
        public static extern bool GlobalUnlock(IntPtr handle);

        [DllImport(MEMORYLIB, ExactSpelling = true)]
        public static extern IntPtr GlobalFree(IntPtr handle);


        public PaniniTwainSetting() : base()
        {

        }

        public PaniniTwainSetting(TwainSession twainSession) : base(twainSession)
        {

        }

        /// <summary>
        /// Apply duplex, pixel type and multifeed settings in each Acquire()
        /// </summary>
        /// <param name="maxCount"> number of max pages to scan </param>
        public override void ApplySettings(int maxCount)
        {
            // One variable is reused by all five capability blocks, and each finally disposes the
            // capability that its block built.
            TwainCapability capability = null;

            // Duplex is requested twice, once here through the session property and again below as
            // a raw capability. Each attempt has its own guard, so if one fails the other still
            // runs.
            try { twainSession.EnableDuplexScanning = true; }
            catch (Exception ex) { logger.Error($"Error enabling duplex {ex.Message}, {ex.StackTrace}"); }

            // This assignment has no try block, so an exception from it leaves ApplySettings
            // before any of the capability settings below.
            twainSession.Resolution = new SizeF(DEFAULT_RESOLUTION, DEFAULT_RESOLUTION);

            try
            {
                /// SetCapability of Panini for Duplex CAP_DUPLEXENABLED 0x1013 type Bool and value 1
                capability = TwainSettingBase.CreateCustomCapability(
                    TwainCapabilityType.DuplexEnabled,
                    TwainContainerType.OneValue,
                    TwainItemType.Bool,
                    true);
                twainSession.SetCapability(capability, TwainSetCapabilityMode.Set);
            }
            catch (Exception ex) { logger.Error($"Error enabling duplex capability {ex.Message}, {ex.StackTrace}"); }
            finally { capability.Dispose(); }
            // Requests black-and-white pixels as a one-value Uint16.
            try
            {
                /// SetCapability of panini  PaniniImagePixelType = 0x0101
                capability = TwainSettingBase.CreateCustomCapability(
                    TwainCapabilityType.ImagePixelType,
                    TwainContainerType.OneValue,
                    TwainItemType.Uint16,
                    TwainCapabilityValue.PixelTypeBW);
                twainSession.SetCapability(capability, TwainSetCapabilityMode.Set);
            }
            catch (Exception ex) { logger.Error($"Error setting Panini B/W Pixel type {ex.Message}, {ex.StackTrace}"); }
            finally { capability.Dispose(); }

            // For black-and-white images the flavor decides what a zero pixel means. Chocolate is
            // the TWAIN convention where zero is the darkest shade.
            try {
                /// SetCapability of Panini  PaniniPixelFlavor = 0x111F
                capability = TwainSettingBase.CreateCustomCapability(
                    TwainCapabilityType.ImagePixelFlavor,
                    TwainContainerType.OneValue,
                    TwainItemType.Uint16,
                    TwainCapabilityValue.PixelFlavorChocolate);
                twainSession.SetCapability(capability, TwainSetCapabilityMode.Set);
            }
            catch (Exception ex) { logger.Error($"Error setting Panini Pixel Flavor {ex.Message}, {ex.StackTrace}"); }
            finally { capability.Dispose(); }
            // This id has no named TwainCapabilityType member, so the raw number is cast and the
            // Bool value false is sent.
            try
            {
                /// SetCapability of Panini CAP_MULTIPAGEMODE = 0x8014
                capability = TwainSettingBase.CreateCustomCapability(
                    (TwainCapabilityType)(0x8014),
                    TwainContainerType.OneValue,
                    TwainItemType.Bool,
                    false);
                twainSession.SetCapability(capability, TwainSetCapabilityMode.Set);
            }
            catch (Exception ex) { logger.Error($"Error setting Panini Multipage Mode 0x8014 {ex.Message}, {ex.StackTrace}"); }
            finally { capability.Dispose(); }
            // A second driver-specific Bool capability, also set to false, following the same
            // pattern.
            try
            {
                /// SetCapability of panini CAP_PANINI_DOUBLEFEEDENABLESTATUS = 0x8028 
                capability = TwainSettingBase.CreateCustomCapability(
                    (TwainCapabilityType)(0x8028),
                    TwainContainerType.OneValue,
                    TwainItemType.Bool,
                    false);
                twainSession.SetCapability(capability, TwainSetCapabilityMode.Set);
            }
            catch (Exception ex) { logger.Error($"Error setting Panini Multipage Mode 0x8028 {ex.Message}, {ex.StackTrace}"); }
            finally { capability.Dispose(); }
        }

        /// <summary>
        /// Panini driver does not support feeder event, therefore check is fed 
        /// assume it has been fed
        /// </summary>
        /// <returns></returns>
        public override bool IsFeederLoaded()
        {
            // Always reports a loaded feeder instead of the base class's FeederLoaded query, so
            // any feeder check passes.
            return true;
        }

        public override bool IsMicrReadSupported()
        {
            bool isMicrReadSupported = false;

            try
            {
                // GetCurrent reads the value in force now rather than the default.
                using (TwainCapability capability = twainSession.GetCapability(TwainCapabilityType.MicrEnabled, TwainGetCapabilityMode.GetCurrent))
                {
                    if (capability != null && capability.Information.ContainerType == TwainContainerType.OneValue)
                    {
                        // The value is compared as lower-cased text with "true", so a boxed bool
                        // true or the string "True" both count. A null capability, another
                        // container type or any exception leaves the result false.
                        isMicrReadSupported = capability.OneValueCapability.Value.ToString().ToLower().Equals("true");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Exception reading Micr Supported with Panini - {ex.Message}, {ex.StackTrace}");
            }

            return isMicrReadSupported;
        }

        /// <summary>
        /// MicrCodeline is a companion method to IsMicrReadSupported. 
        /// When this method is called it is assumed that this capability has already
        /// been checked.
        /// </summary>
        /// <param name="ts"></param>
        /// <returns>micr string if exists, or empty MICR string is returned</returns>
        public override string MicrCodeline(TwainSession ts, out int micrConfidence)
        {
            // These are the defaults that come back on every path that fails to read: empty text
            // and confidence 0.
            string micr = "";
            micrConfidence = 0;

            IntPtr handle = IntPtr.Zero;
            IntPtr codeline = IntPtr.Zero;
            // Space for one information item is requested, matching the single index 0 used below.
            TwainExtraImageInformation extraImageInfo = new TwainExtraImageInformation(0x01);
            try
            {
                // The extended-info id is a raw number cast to TwainExtendedImage, and its data is
                // requested as a handle.
                extraImageInfo.GetInformation(0).InfoId = (TwainExtendedImage)0x00001243;
                extraImageInfo.GetInformation(0).ItemType = TwainItemType.Handle;

                ts.UpdateExtraImageInformation(extraImageInfo);
                ts.UpdateExtraImageInformation(extraImageInfo);
                TwainInformation extraImageData = extraImageInfo.GetInformation(0);

                // Only a Success condition code means the driver filled the item. Any other code
                // leaves micr empty.
                if (extraImageData.ConditionCode == TwainConditionCode.Success)
                {
                    extraImageData.ItemType = TwainItemType.Handle;
                    object item = extraImageData.GetItem(0, 0);
                    // The handle is read only when the item comes back boxed as uint. Any other
                    // type skips the read and micr stays empty.
                    if (item is uint)
                    {
                        handle = new IntPtr((uint)item);

                        // GlobalLock turns the global handle into a pointer. The text is copied as
                        // a null-terminated ANSI string before unlocking, and this method then
                        // frees the block itself.
                        codeline = GlobalLock(handle);
                        micr = Marshal.PtrToStringAnsi(codeline);
                        GlobalUnlock(handle);
                        GlobalFree(handle);

                        handle = IntPtr.Zero;
                        codeline = IntPtr.Zero;

                        micr = micr.Trim();
                        // Confidence is all-or-nothing. A trimmed line of 20 characters without
                        // '!' scores 100. An empty line, a 129-character line or one containing
                        // '!' keeps 0 but is still returned.
                        if (micr.Length > 0 && micr.Length <= 128 && !micr.Contains("!"))
                        {
                            micrConfidence = 100;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. Confidence is then still 0, and micr
                // holds whatever it had when the failure occurred.
                logger.Error($"Micr read failed in TwainPaniniSetting.MicrCodeline: {ex.Message} - {ex.StackTrace}");
            }
            finally
            {
                // Runs on every path, including after a caught exception.
                extraImageInfo.Dispose();
            }

            return micr;
        }
    }
}
