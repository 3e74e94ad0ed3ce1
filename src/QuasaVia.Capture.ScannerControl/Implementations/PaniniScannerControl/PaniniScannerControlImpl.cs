using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using Leadtools.Twain;
using Leadtools.WebScanning.Host.DataContracts;
using QuasaVia.Capture.ScannerControl.Interfaces;
using QuasaVia.Capture.ScannerControl.Errors;

namespace QuasaVia.Capture.ScannerControl.Implementations.PaniniScannerControl
{
    /// <summary>
    /// Collects cheques from one TWAIN session. Pages arrive through AcquirePage events and are
    /// paired front and rear into ImageTransaction items, which callers read by index once
    /// AcquireImages returns.
    /// </summary>
    public class PaniniScannerControlImpl : IScannerControl
    {
        private TwainSession twainSession;
        PaniniTwainSetting settings;
        private bool frontSide;
        private List<ImageTransaction> images;
        private ImageTransaction currentImage;

        public string SessionId { get; set; }
        public string SourceName { get; set; }
        public IWin32Window Owner { get; set; }
        public bool ScanDuplex { get; set; }
        public string Endorsement { get; set; }

        private int scanCount = 0;
        private bool rescan = false;

        /// <summary>
        /// MICR is read on front side of the check, 
        /// on the other hand, endorsementString should 
        /// be applied to the reverse side (rear side) of the check
        /// </summary>
        private bool frontPage = true;

        private bool isMicrReadSupported = true;
        private bool isScanning = false;
        private object mtx = new object();


        private PaniniScannerControlImpl()
        {
            frontSide = true;
            scanCount = 0;
            images = new List<ImageTransaction>();
        }

        public PaniniScannerControlImpl(IntPtr ownerWindow, string id, string sourceName) : this()
        {
            Owner = Control.FromHandle(ownerWindow);
            SessionId = id;
            SourceName = "Panini Twain Interface";
        }

        /// <summary>
        /// Marks the next AcquireImages call as a rescan. Panini driver does not 
        /// allow changing Endorsing string while in session, so a rescan
        /// scans a single item without endorsement.
        /// </summary>
        /// <returns></returns>
        public void Rescan()
        {
            rescan = true;
        }


        public void Initialize()
        {
            // Endorsement is cleared on every Initialize, so callers must set it after this and
            // before AcquireImages.
            Endorsement = "";

            twainSession = new TwainSession();
            twainSession.Startup(Owner, "JP Morgan Chase", "Capture", "Check Scanner", "V0", TwainStartupFlags.None);
            twainSession.AcquirePage += TwainSession_AcquirePage;

            settings = new PaniniTwainSetting(twainSession);
            settings.ApplySettings(1);

            /// save MICR support for future calls
            isMicrReadSupported = settings.IsMicrReadSupported();
        }

        /// <summary>
        /// First scan call with new session
        /// </summary>
        public void AcquireImages()
        {
            // Monitor locks are reentrant, so page events raised on this thread during Acquire can
            // take mtx again.
            lock (mtx)
            {
                try
                {
                    // Hiding the progress indicator is best effort, and a failure here must not
                    // stop the scan.
                    twainSession.ShowProgressIndicator(false);
                }
                catch (Exception) { }

                int maxpages = 0;

                /// If its a re-scan call from application, call scanner with max-count as 1
                if (rescan)
                {
                    maxpages = 1;
                    Endorsement = ""; /// For Rescan, Remove any endorsing
                    // The rescan flag is one-shot. Clearing it here means only this scan is a
                    // rescan.
                    rescan = false;
                }

                /// Apply multifeed mode with duplex and the endorsing string
                /// set externally.
                /// With Panini driver, in a single session, Endorsing can not be 
                /// changed for each scan
                settings.ApplySettings(maxpages);
                settings.SetEndorsement(Endorsement);

                /// save MICR support for future calls
                isMicrReadSupported = settings.IsMicrReadSupported();

                /// update images start
                currentImage = new ImageTransaction();
                // Items from the previous scan are disposed here, and page indexes restart at 0
                // for each scan.
                images.ForEach(image => image.Dispose());
                images = new List<ImageTransaction>();
                // This resets the pairing so the first page of the scan is taken as a front side,
                // even if the last scan ended after a front page.
                frontPage = true;
                isScanning = true;

                try
                {
                    twainSession.Acquire(TwainUserInterfaceFlags.None);
                }
                finally
                {
                    // isScanning is cleared even when Acquire throws, so GetStatus does not report
                    // a scan that never ends.
                    isScanning = false;
                }
            }
        }

        void TwainSession_AcquirePage(object sender, TwainAcquirePageEventArgs e)
        {
            // Pages without an image are ignored and do not change the front/rear pairing.
            if (e.Image != null)
            {
                lock (mtx)
                {
                    // scanCount counts every page across all scans and is never reset after
                    // construction.
                    scanCount++;


                    /// for front side of check, endorsementString is not valid 
                    /// but MICR should be read after each sessions
                    /// for back side endorsementString is valid since it is applied
                    /// to back side, MICR does not need to be read
                    ///
                    if (frontPage)
                    {
                        currentImage.FrontImage = e.Image;
                        if (isMicrReadSupported)
                        {
                            int confidence = 0;
                            // MICR is read only for front pages, using the support flag captured
                            // before Acquire.
                            string micr = settings.MicrCodeline(twainSession, out confidence);
                            currentImage.Micr = micr;
                            currentImage.MicrConfidence = confidence;
                        }

                        /// front side and NOT duplex, add to the queue
                        if (ScanDuplex == false)
                        {
                            // Simplex: each page is a complete item on its own.
                            images.Add(currentImage);
                            currentImage = new ImageTransaction();
                        }
                        else
                        {
                            // Duplex: the item is queued only after its rear page arrives.
                            frontPage = false;
                        }
                    }
                    /// Scanning back side 
                    else
                    {
                        currentImage.RearImage = e.Image;

                        /// back side, so for next scanning event it will be set to front side
                        frontPage = true;

                        images.Add(currentImage);
                        currentImage = new ImageTransaction();
                    }
                }
            }
        }

        /// <summary>
        /// Always returns true, because availability is not queried.
        /// </summary>
        public bool IsSourceAvailable()
        {
            return true;
        }

        /// <summary>
        /// SelectSource API will set the twain source to the Panini twain interface
        /// </summary>
        /// <returns>true if source could be set properly, otherwise false</returns>
        public bool SelectSource()
        {
            DialogResult res = twainSession.SelectSource("panini twain interface");

            // Any result other than OK, including cancel, returns false.
            return res == DialogResult.OK;
        }

        public SourceInformation[] GetSources()
        {
            return null;
        }

        public bool StopSession()
        {
            // After Shutdown, Initialize must run again before the next scan.
            twainSession.Shutdown();
            return true;
        }

        public ScannedItem GetScannedItem(int pageNumber, int rasterFormat, int bpp, 
            int width, int height, object userData)
        {
            // Out-of-range indexes, including any index when no pages were scanned, return null
            // instead of throwing.
            if (pageNumber < 0 || pageNumber > images.Count() - 1)
            {
                return null;
            }

            ImageTransaction item = images[pageNumber];
            // rasterFormat must be a RasterImageFormat value. Images are encoded again on every
            // call.
            ScannedItem scannedItem = item.ToImageData((Leadtools.RasterImageFormat)rasterFormat, bpp).ToScannedItem();
            scannedItem.micr = item.Micr;

            return scannedItem;
        }

        public ScanStatus GetStatus()
        {
            // Status never reports an error, and the source name is fixed.
            ScanStatus status = new ScanStatus()
            {
                IsScanning = isScanning,
                PagesCount = images.Count(),
                SelectedSource = "Panini Twain Interface",
                Error = new ScanError()
                {
                    Code = ScanErrorCodes.Success,
                    Message = "Success"
                }
            };

            return status;
        }
    }

}
