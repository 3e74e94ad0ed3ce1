/*
 * Drives a Panini check scanner through PaniniApi from a hidden, minimized form whose window
 * handle receives the device's events as WM_PANINI messages in DefWndProc. StartUp registers that
 * handle, and the sorter-connected event applies InitParameters and brings the device online.
 * AcquireImages then polls the device state on scanTimer until StartFeeding can begin. While
 * documents feed, codeline events queue MICR strings and images-ready events pair each one with a
 * document's front and rear TIFF bytes in the images list; both collections are guarded by
 * lock(this). Document-complete events arm stopFeedingTimer, which stops the feed once documents
 * stop arriving, while callers poll GetPaniniStatus and read results with GetImageDataByIndex.
 */
using Leadtools.WebScanning.Host.Custom;

using System.Reflection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Leadtools.WebScanning.Host.Model;

namespace Leadtools.WebScanning.Host.Service.UI
{

    /// <summary>
    /// The form exists to own a window handle for device messages; the constructor minimizes it and
    /// keeps it off the taskbar.
    /// </summary>
    public class PaniniWindow : Form
    {

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Custom message number handed to PaniniApi.StartUp; DefWndProc handles only messages with
        /// this number and passes every other message to the base class.
        /// </summary>
        private const int WM_PANINI = 0x800A;
        /// <summary>
        /// Engine selectors for VApiSetDeviceEngine. The constructor passes IDEngine when isIdeal
        /// is true and otherwise sets no engine, so VXEngine is not passed anywhere in this class.
        /// </summary>
        private const uint VXEngine = 0;
        private const uint IDEngine = 2;

        /// <summary>
        /// Device error codes compared against the GetDeviceError result in the device-exception
        /// branch of DefWndProc.
        /// </summary>
        private const int DEVICE_ERROR_SORTER_ERROR_PENDING = 7;
        private const int DEVICE_ERR_FEEDER_EMPTY = 30;
        bool isOnline = false;
        bool isAvailable = false;
        /// <summary>
        /// Handle returned by PaniniApi.StartUp. A value of 0 means no device is open; StartUp and
        /// ShutDown test for it before shutting down, and every other API call passes it unchanged.
        /// </summary>
        uint deviceID = 0;
        string serialNumber = "";

        /// <summary>
        /// Per-document results found by DocumentId. StartFeeding replaces the list at the start of
        /// each scan, DefWndProc adds to it through GetImageData, and readers index it 1-based
        /// through GetImageDataByIndex.
        /// </summary>
        List<PaniniImage> images = new List<PaniniImage>();

        /// <summary>
        /// MICR codelines waiting for their images, first in first out: a codeline-scanned event
        /// enqueues and the next images-ready event dequeues. Pairing therefore depends on the
        /// device reporting both events for each document in the same order.
        /// </summary>
        Queue<string> micrQueue = new Queue<string>();
        /// <summary>
        /// Set when a sorter warning arrives and cleared when a feeder-empty device exception
        /// follows it.
        /// </summary>
        bool scannedAtLeastOne = false;
        private LogFont lf;
        /// <summary>
        /// Created on the first document-complete event of a run and set back to null when it stops
        /// the feed, so null means no stop is pending.
        /// </summary>
        System.Windows.Forms.Timer stopFeedingTimer = null;
        /// <summary>
        /// scanTimer polls the device state every 1000 ms before feeding starts; isAvailableTimer
        /// checks it every 200 ms.
        /// </summary>
        System.Windows.Forms.Timer scanTimer = new System.Windows.Forms.Timer();
        System.Windows.Forms.Timer isAvailableTimer = new System.Windows.Forms.Timer();
        public bool IsScanning { get; set; }
        /// <summary>
        /// Retry counters for the two polling timers. scanTimer gives up after 10 retries, about 10
        /// seconds at its interval, and isAvailableTimer after 5.
        /// </summary>
        int scanTimerCount = 0;
        int isAvailableCount = 0;
        /// <summary>
        /// True selects the Ideal engine, continuous one-document feeding with printing off, and a
        /// looser online test in IsSourceAvailable.
        /// </summary>
        bool isIdeal = false;
        public PaniniCallbackDelegate paniniLogCallback;
        /// <summary>
        /// Time of the most recent document-complete event; OnStopFeedingTimerTick measures idle
        /// time from it.
        /// </summary>
        DateTime lastCheckComplete;

        /// <summary>
        /// Device states read through GetDeviceState. The class tests ONLINE, FEEDING and
        /// DEVICE_CHANGE_PARAMETERS, and treats 0 as no device in IsPanini and in the Ideal branch
        /// of IsSourceAvailable.
        /// </summary>
        const int DEV_STATE_SHUTDOWN = 0;
        const int DEV_STATE_STARTING_UP = 1;
        const int DEV_STATE_DEVICE_CHANGE_PARAMETERS = 3;
        const int DEV_STATE_ONLINE = 5;
        const int DEV_STATE_OFFLINE = 6;
        const int DEV_STATE_STANDBY = 7;
        const int DEV_STATE_FEEDING = 8;
        const int DEV_STATE_LOCKED = 10;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Within this class, IsScanning is set back to false only by TimerStopFeeding or
        /// StopFeeding, so status polls report a scan in progress from construction until one of
        /// those runs.
        /// </summary>
        public PaniniWindow(bool isIdeal)
        {
            this.WindowState = FormWindowState.Minimized;
            this.ShowInTaskbar = false;
            this.isIdeal = isIdeal;
            this.IsScanning = true;       // Make this true initially. This will flip to false when the device goes online

            this.scanTimer.Interval = 1000;
            this.scanTimer.Tick += new EventHandler(OnScanTimerTick);

            this.isAvailableTimer.Interval = 200;
            this.isAvailableTimer.Tick += new EventHandler(this.IsAvailableTimer_Tick);

            // The engine is chosen here, so it is already set before any StartUp call on this
            // window.
            if (isIdeal)
            {
                Debug.WriteLine("Setting Panini Vision API to Ideal engine");
                int ret = PaniniApi.VApiSetDeviceEngine(IDEngine);
                Debug.WriteLine(string.Format("Setting Device engire returned {0}", ret));
            }
            else
            {
                Debug.WriteLine("Leaving Panini Window to default Vision X engine.");
            }
            
            InitializeComponent();
        }

        /// <summary>
        /// The tick stops its own timer and never restarts it. When the device is not online, it
        /// hands control to scanTimer, which starts feeding once the device is online. An online
        /// state only resets the counter and starts no scan.
        /// </summary>
        private void IsAvailableTimer_Tick(object sender, EventArgs e)
        {
            this.isAvailableTimer.Stop();
            uint state = 0;
            PaniniApi.GetDeviceState(this.deviceID, ref state);
            if( state == DEV_STATE_ONLINE )
            {
                this.isAvailableCount = 0;
            }
            else
            {
                // With the count at 4, a non-online tick raises it to 5 and still starts
                // scanTimer; any later non-online tick only logs.
                if( isAvailableCount < 5 )
                {
                    logger.Debug(string.Format("IsAvailable Timer: Panini Device failed to be in online state. Current device state is {0}", state));
                    this.isAvailableCount++;
                    this.scanTimer.Start();
                }
                else
                {
                    logger.Debug(string.Format("IsAvailable Timer: After 5 tries, Panini Device failed to be in online state. Current device state is {0}. Giving up.", state));
                }
            }
 
        }
        void ProcessIsAvailableCallback(IAsyncResult result)
        {
            
        }
        /// <summary>
        /// Reports whether any Panini device answers. A state of 0 gives false and any other state
        /// gives true, whatever the engine. Only the out parameter of GetDeviceState is read; its
        /// return value is ignored.
        /// </summary>
        public bool IsPanini()
        {
            logger.Debug("PaniniWindow::IsPanini - About to GetDeviceState!");
            Debug.WriteLine("PaniniWindow::IsPanini - About to GetDeviceState!");
            uint state = 0;
            bool val = false;
            Debug.WriteLine(string.Format("Calling GetDeviceState for deviceID {0}", this.deviceID));
            
            PaniniApi.GetDeviceState(this.deviceID, ref state);

            val = state != 0;
            Debug.WriteLine(string.Format("PaniniWindow::IsPanini - Testing if this is a Panini Device {0}. Device state was {1}", this.deviceID, state));
            
            Debug.WriteLine(string.Format("PaniniWindow::IsPanini - GetDeviceState returned state of {0}. Returning {1} to client.", state, this.isAvailable));
            logger.Debug(string.Format("PaniniWindow::IsPanini - GetDeviceState returned state of {0}. Returning {1} to client.", state, val));

            return (val);
        }
        /// <summary>
        /// Vision X requires exactly DEV_STATE_ONLINE, so a device that is feeding or on standby
        /// counts as unavailable. The Ideal engine accepts any nonzero state.
        /// </summary>
        public bool IsSourceAvailable()
        {
            logger.Debug("PaniniWindow::IsSourceAvailable - About to GetDeviceState!");
            Debug.WriteLine("PaniniWindow::IsSourceAvailable - About to GetDeviceState!");
            uint state = 0;
            bool val = false;
            Debug.WriteLine(string.Format("Calling GetDeviceState for deviceID {0}", this.deviceID));

            PaniniApi.GetDeviceState(this.deviceID, ref state);

            if (isIdeal)
            {
                val = state != 0;
                Debug.WriteLine(string.Format("PaniniWindow::IsSourceAvailable - Testing online for IDeal device ID {0}. Device state was {1}", this.deviceID, state));

            }
            else
            {
                val = state == DEV_STATE_ONLINE;
                Debug.WriteLine(string.Format("PaniniWindow::IsSourceAvailable - Testing online for Vision X device ID {0}. Device state was {1}", this.deviceID, state));
            }
            
            Debug.WriteLine(string.Format("PaniniWindow::IsSourceAvailable - GetDeviceState returned state of {0}. Returning {1} to client.", state, val));
            logger.Debug(string.Format("PaniniWindow::IsSourceAvailable - GetDeviceState returned state of {0}. Returning {1} to client.", state, val));

            return (val);
        }

        /// <summary>
        /// Fires every 1000 ms and stops the feed only when the last completion is more than 2
        /// seconds old; otherwise it rearms itself. For example, with documents completing at 0 s
        /// and 1.5 s, the ticks at 1 s, 2 s and 3 s (1.5 s idle) keep feeding, and the 4 s tick
        /// (2.5 s idle) stops it.
        /// </summary>
        private void OnStopFeedingTimerTick(object sender, EventArgs e)
        {
            this.stopFeedingTimer.Stop();
            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - this.lastCheckComplete.Ticks);
            if( ts.TotalSeconds > 2.0 )
            {
                logger.Debug(string.Format("StopFeeding Timer: There are {0} Panini images", this.images.Count));
                // TimerStopFeeding stops this timer while the field is still set. Nulling it
                // afterwards lets the next document-complete event build a fresh one.
                this.TimerStopFeeding();
                this.stopFeedingTimer = null;
            }
            else
            {
                this.stopFeedingTimer.Start();
            }

        }

        /// <summary>
        /// Polls once a second until the device reports DEV_STATE_ONLINE, then calls StartFeeding.
        /// It stops itself first, so each retry is an explicit restart. After 10 non-online ticks
        /// it only logs and no feed is started.
        /// </summary>
        void OnScanTimerTick(object sender, EventArgs e)
        {
            this.scanTimer.Stop();
            uint state = 0;
            PaniniApi.GetDeviceState(this.deviceID, ref state);
            if (state != DEV_STATE_ONLINE)
            {
                if (this.scanTimerCount < 10)
                {
                    logger.Debug(string.Format("Scan Timer: Panini Device failed to be in online state. Current device state is {0}", state));
                    this.scanTimerCount++;
                    this.scanTimer.Start();
                }
                else
                {
                    logger.Debug(string.Format("Scan Timer: After 10 tries, Panini Device failed to be in online state. Current device state is {0}. Giving up.", state));
                }
            }
            else
            {
                this.scanTimerCount = 0;
                this.StartFeeding();                
            }
        }
        /// <summary>
        /// Clears the window-class style bits that the base Form would register for this window.
        /// </summary>
        protected override CreateParams CreateParams {
            get
            {
                CreateParams p = base.CreateParams;
                p.ClassStyle = 0;

                return p;
            }
        }
        /// <summary>
        /// Returns the live list. Because StartFeeding replaces the field with a new list, a
        /// reference kept from an earlier scan no longer sees new images.
        /// </summary>
        public List<PaniniImage> GetImages()
        {
            return (this.images);
        }
        /// <summary>
        /// Any device that is already open is shut down first, so only one handle is held. On
        /// failure deviceID stays 0 and only the Win32 error is logged.
        /// </summary>
        public void StartUp()
        {
            this.isOnline = false;
            if (deviceID != 0)
            {
                logger.Debug(string.Format("PaniniWindow::StartUp - Device already up. Shutting down device ID: {0}", this.deviceID));
                Debug.WriteLine(string.Format("PaniniWindow::StartUp - Shutting down device ID: {0}", this.deviceID));
                PaniniApi.ShutDown(this.deviceID);
                this.deviceID = 0;
            }
            Debug.WriteLine(string.Format("PaniniWindow::StartUp - Calling Startup for device ID: {0}", this.deviceID));
            // Reading this.Handle creates the form's window if needed, so PaniniApi always
            // receives a real target for WM_PANINI events.
            this.deviceID = PaniniApi.StartUp(this.Handle, WM_PANINI);
            if (deviceID != 0)
            {
                Debug.WriteLine(string.Format("PaniniWindow::StartUp - Startup success! Device ID : {0}", this.deviceID));
                StringBuilder sb = new StringBuilder(500);
                PaniniApi.GetSerialNumber(this.deviceID, sb, 500);
                serialNumber = sb.ToString();
                // The serial number is read into a 500-character buffer; an empty result is
                // replaced with a fixed text so callers never get an empty string after a
                // successful start.
                if (string.IsNullOrEmpty(this.serialNumber))
                {
                    this.serialNumber = "Unknown Serial Number";
                }
                logger.Debug(string.Format("Starting up Panini Device {0} serial number {1}", this.deviceID, this.serialNumber));
                Debug.WriteLine(string.Format("Starting up Panini Device {0} serial number {1}", this.deviceID, this.serialNumber));
            }
            else
            {
                // Panini Startup failed. Lets see what the result was.
                int err = Marshal.GetLastWin32Error();
                logger.Debug(string.Format("PaniniApi Startup Failed. It returned {0} as device ID. Last Win32 error was {1}", this.deviceID, err));
                Debug.WriteLine(string.Format("PaniniApi Startup Failed. It returned {0} as device ID. Last Win32 error was {1}", this.deviceID, err));
            }
        }

        /// <summary>
        /// Does nothing when no device is open. Afterwards deviceID is 0, so API calls made before
        /// the next StartUp pass 0.
        /// </summary>
        public void ShutDown()
        {
            if (this.deviceID != 0)
            {
                logger.Debug(string.Format("Shutting down Panini Device {0}", this.deviceID));
                PaniniApi.ShutDown(this.deviceID);
                this.deviceID = 0;
            }
        }
        /// <summary>
        /// Called from DefWndProc when the sorter connects, before OnLine, so the settings are
        /// reapplied on every connect. It also creates lf, which the SendPrinterData calls in
        /// StartFeeding and in the sorter-warning handler use after this has run.
        /// </summary>
        public void InitParameters()
        {
            logger.Debug(string.Format("Initializing parameters for Panini Device {0}", this.deviceID));
            DeviceParameters dp = new DeviceParameters();
            dp.bMICREnable = 1;
            dp.nMICRFont = (uint)FontType.MICR_CMC7;
            // Ideal feeds continuously, one document at a time, with printing off; Vision X
            // auto-feeds with printing on.
            if (isIdeal)
            {
                dp.nFeedingMode = (uint)ModesType.FeedingMode_Continuous;
                dp.bOneDoc = 1;
                dp.bPrintEnable = 0;
            }
            else
            {
                dp.nFeedingMode = (uint)ModesType.FeedingMode_AutoFeeding;
                dp.bOneDoc = 0;
                dp.bPrintEnable = 1;
            }

            // All four image slots get the same settings: 256-gray TIFF, top-down paging,
            // resolution 200.
            ImageProperties im = new ImageProperties();
            im.ColorDepth = (uint)ImageColorDepth.COLORDEPTH_256GRAYS;
            im.Format = (uint)ImageFormatType.IMAGEFORMAT_TIFF;
            im.Paging = (uint)ImagePagingType.IMAGEPAGING_TOPDOWN;
            im.Resolution = 200;
            im.Threshold = 7;
            dp.Front1 = im;
            dp.Front2 = im;
            dp.Rear1 = im;
            dp.Rear2 = im;
            // All 10 snippet slots are disabled.
            dp.Snippets = new SnippetProperties[10];
            for (int i = 0; i < 10; i++)
                dp.Snippets[i].Enable = 0;
            // MICR characters that cannot be read are reported as '?'.
            dp.nRejectSymbol = '?';
            PaniniApi.SetDeviceParameters(this.deviceID, dp);

            this.lf = new LogFont();
        }

        /// <summary>
        /// Only arms scanTimer and resets its counter. Feeding starts from a later tick once the
        /// device is online, so this returns before any document moves.
        /// </summary>
        public void AcquireImages()
        {
            this.scanTimerCount = 0;
            this.scanTimer.Start();
        }
        /// <summary>
        /// When the device is not online, it only logs. Otherwise it prints a fixed four-line text,
        /// replaces the images list, and starts feeding.
        /// </summary>
        public void StartFeeding()
        {
            logger.DebugFormat("Starting to feed Panini Device {0}", this.deviceID);

            uint state = 0;
            PaniniApi.GetDeviceState(this.deviceID, ref state);
            if (state != DEV_STATE_ONLINE)
            {
                logger.DebugFormat("Panini Device failed to be in online state. Current device state is {0}", state);
            }
            else
            {
                // Print out a test message
                string output = "Line 1 Test\nLine 2 Test\nLine 3 Test\nLine4Test";
                StringBuilder sb = new StringBuilder(output);
                PaniniApi.SendPrinterData(this.deviceID, 0, lf, sb, 5, IntPtr.Zero, 0, 0);
                // The list is swapped under the same lock that DefWndProc and GetImageDataByIndex
                // take, so no reader sees a half-built list.
                lock (this)
                {
                    this.images = new List<PaniniImage>();
                }
                IsScanning = true;

                int ret = PaniniApi.StartFeeding(this.deviceID);
                // Any return other than 1 counts as failure and is logged with the API error code
                // and text; IsScanning still stays true.
                if (ret != 1)
                {
                    uint apiError = 0;
                    PaniniApi.GetApiError(ref apiError);
                    sb = new StringBuilder(2500);
                    PaniniApi.GetApiErrorString(sb, 2500);
                    logger.Error(string.Format("StartFeeding for device ID {0} failed with error {1} - {2}", this.deviceID, apiError, sb.ToString()));
                }
                else
                {
                    IsScanning = true;
                    logger.Debug(string.Format("StartFeed for Panini Device {0} returned {1}", this.deviceID, ret));
                }
            }
        }

        /// <summary>
        /// Used by the stop-feeding timer. It stops feeding but leaves the device open for the next
        /// AcquireImages. It stops stopFeedingTimer, so that field must be non-null when this is
        /// called.
        /// </summary>
        public void TimerStopFeeding()
        {
            logger.Debug(string.Format("Stopping feed for Panini Device {0}", this.deviceID));
            
            int ret = PaniniApi.StopFeeding(this.deviceID);

            logger.Debug(string.Format("StopFeeding for Panini Device {0} returned {1}", this.deviceID, ret));

            stopFeedingTimer.Stop();

            IsScanning = false;
        }
        /// <summary>
        /// Unlike TimerStopFeeding, this also shuts the device down, so StartUp must run again
        /// before another scan.
        /// </summary>
        public void StopFeeding()
        {
            logger.Debug(string.Format("Stopping feed for Panini Device {0}", this.deviceID));
            
            int ret = PaniniApi.StopFeeding(this.deviceID);
            
            logger.Debug(string.Format("StopFeeding for Panini Device {0} returned {1}", this.deviceID, ret));

            ShutDown();

            IsScanning = false;
        }
        public string GetSerialNumber()
        {
            return (this.serialNumber);
        }
        /// <summary>
        /// Reports the page count and IsScanning. With no images yet it also returns the device
        /// state and an Error object.
        /// </summary>
        public PaniniStatus GetPaniniStatus()
        {
            uint state = 0;
            PaniniApi.GetDeviceState(this.deviceID, ref state);

            // Feeding or changing parameters sets IsScanning to true; this method never sets it
            // back to false.
            if( state == DEV_STATE_FEEDING || state == DEV_STATE_DEVICE_CHANGE_PARAMETERS )
            {
                IsScanning = true;
            }
            if(this.images != null && this.images.Count > 0)
            {
                logger.DebugFormat("Returning Panini Status with {0} Images and IsScanning = {1}, Device state is {2}", this.images.Count, this.IsScanning, state);
                return (new PaniniStatus() { PageCount = this.images.Count, IsScanning = IsScanning });
            }
        
            else
            {
                // A value of 1 means the feeder is empty, which gives code 0 with the reload
                // message. Otherwise a nonzero device error supplies the code and message. With
                // neither, Error keeps code 0 and an empty message.
                int isEmpty = 0;
                PaniniApi.IsFeederEmpty(this.deviceID, ref isEmpty);
                logger.DebugFormat("Returning Panini Status with 0 Images and IsScanning = false and Device state is {0}", state);
                DataContracts.ScanError err = new DataContracts.ScanError();
                if( isEmpty == 1 )
                {
                    err.Code = 0;
                    err.Message = CommonConstants.SMsgLoadChecksScanAgain;
                }
                else
                {
                    uint devError = 0;
                    PaniniApi.GetDeviceError(this.deviceID, ref devError);
                    if (devError != 0)
                    {
                        err.Code = (int)devError;
                        err.Message = string.Format("Panini Device Error is {0}", devError);
                        logger.Error(err.Message);
                    }
                }
                PaniniStatus status = new PaniniStatus() { PageCount = 0, IsScanning = this.IsScanning, DeviceState = (int)state, Error = err };
                return (status);
            }
            
        }

        /// <summary>
        /// Returns the ImageData for a document id, creating and appending an empty entry the first
        /// time, so repeated images-ready events for one id overwrite a single entry. It takes no
        /// lock itself; DefWndProc calls it inside lock(this).
        /// </summary>
        public ImageData GetImageData(uint documentId)
        {
            ImageData imageData = null;
            PaniniImage pi = this.images.Find(x => x.DocumentId == documentId);
            if (pi != null)
            {
                imageData = pi.DocumentImage;
            }
            else
            {
                pi = new PaniniImage() { DocumentId = documentId, DocumentImage = new ImageData() };
                imageData = pi.DocumentImage;
                this.images.Add(pi);
            }

            return (imageData);
        }
        /// <summary>
        /// idx is 1-based: idx 1 reads images[0], while 0, negatives or values above Count return
        /// null instead of throwing.
        /// </summary>
        public ImageData GetImageDataByIndex(int idx)
        {
            ImageData imageData = null;
            int i = idx - 1;
            lock(this)
            {
                if (i >= 0 && i < this.images.Count)
                {

                    imageData = this.images[i].DocumentImage;
                }
            }

            return (imageData);
        }
        /// <summary>
        /// Encodes the image as TIFF with CCITT Group 4 compression, using the encoder whose
        /// FormatDescription is "TIFF". Any exception is logged and gives null.
        /// </summary>
        byte[] ConvertImageToBytes(Image image)
        {
            byte[] ret = null;

            try
            {
                ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
                EncoderParameters ep = new EncoderParameters(1);
                ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionCCITT4);
                using (MemoryStream ms = new MemoryStream())
                {
                    image.Save(ms, Array.Find(encoders, x => x.FormatDescription == "TIFF"), ep);
                    ms.Position = 0;
                    ret = ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Converting a Panini image to TIFF failed: {0}", ex.Message));
                return null;
            }
            return (ret);
        }
        /// <summary>
        /// Forwards non-empty PaniniApi log text to the debug log; null or empty messages are
        /// dropped.
        /// </summary>
        public void PaniniLogCallbackFunction(StringBuilder message)
        {
            if (message != null)
            {
                string log = message.ToString();
                if (!string.IsNullOrEmpty(log))
                {
                    logger.DebugFormat("Panini API Log: {0}", message.ToString());
                }
            }
        }
        /// <summary>
        /// Device events arrive here as WM_PANINI with the event code in WParam. They are handled
        /// and return without reaching base.DefWndProc, while every other message goes to the base.
        /// </summary>
        protected override void DefWndProc(ref Message m)
        {
            uint documentId = 0;
            uint err = 0;
            StringBuilder apiError = new StringBuilder(200);

           switch (m.Msg)
            {
                case WM_PANINI:
                    switch (m.WParam.ToInt32())
                    {
                        // Parameters are applied before OnLine, so the device comes online with
                        // this class's settings each time the sorter connects.
                        case (int)PaniniCallbackEvent.PANINI_EVENT_SORTER_CONNECTED:
                            logger.Debug("Sorter connected.");
                            this.InitParameters();
                            logger.Debug("Parameters Initialized");
                            PaniniApi.OnLine(this.deviceID);
                            logger.Debug("Device is Online");
                            isOnline = true;
                            break;
                        case (int)PaniniCallbackEvent.PANINI_EVENT_SORTER_DISCONNECTED:
                            logger.Debug("Sorter Disconnected");
                            break;
                        case (int)PaniniCallbackEvent.PANINI_EVENT_SORTER_WARNING:
                            // Marks that a document has passed and resends the same printer text
                            // that StartFeeding sends.
                            scannedAtLeastOne = true;
                            string output = "Line 1 Test\nLine 2 Test\nLine 3 Test\nLine4Test";
                            StringBuilder sb = new StringBuilder(output);
                            PaniniApi.SendPrinterData(this.deviceID, 0, lf, sb, 5, IntPtr.Zero, 0, 0);
                            break;
                        case (int)PaniniCallbackEvent.PANINI_EVENT_CODELINE_SCANNED:
                            // The codeline is read into a 50-character buffer and queued for the
                            // next images-ready event; the document id taken from LParam is used
                            // only in the log entry.
                            uint bufferSize = 50;
                            StringBuilder buffer = new StringBuilder((int)bufferSize);
                            PaniniApi.GetMICRCodeline(this.deviceID, buffer, bufferSize);
                            documentId = (uint)m.LParam.ToInt32();

                            lock (this)
                            {
                                this.micrQueue.Enqueue(buffer.ToString());
                            }
                            logger.Debug(string.Format("Document {0} has micr {1}", documentId, buffer.ToString()));
                            break;
                        case (int)PaniniCallbackEvent.PANINI_EVENT_DOCUMENT_ACQUIRED:
                            documentId = (uint)m.LParam.ToInt32();
                            // Every acquired document is sent to pocket 1.
                            PaniniApi.SetPocket(this.deviceID, documentId, 1);
                            break;
                        case (int)PaniniCallbackEvent.PANINI_EVENT_DEVICE_EXCEPTION:
                            PaniniApi.GetDeviceError(this.deviceID, ref err);

                            // A feeder-empty exception only clears scannedAtLeastOne and is not
                            // logged as an error.
                            if (err == DEVICE_ERR_FEEDER_EMPTY)
                            {
                                if(this.scannedAtLeastOne)
                                {
                                    this.scannedAtLeastOne = false;
                                    // This shibole is because when the feeder is empty, Panini returns this error asyncronously after all the scanned images 
                                    // have been returned. We means, we have scanned images but the feeder is already empty but Panini comes in here after the scanned images are returned.
                                }
                            }
                            else if (err == DEVICE_ERROR_SORTER_ERROR_PENDING)
                            {
                                // We are getting DEVICE_ERROR_SORTER_ERROR_PENDING when there is a paper jam in front of the optical sensors
                                // We need to free the track by doing FreeTrack(...).
                                if (PaniniApi.FreeTrack(this.deviceID, 1) == 0)
                                {
                                    // A FreeTrack return of 0 is treated as failure. The API error
                                    // text is fetched, but the log entry carries only a fixed
                                    // message.
                                    PaniniApi.GetApiErrorString(apiError, 200);
                                    logger.Error("There was an error while calling FreeTrack to clear a paper jam.");
                                }
                            }
                            else
                            {
                                // Other device errors are logged with device id, LParam, code and
                                // API text, except when that text is exactly "Feeder Empty".
                                PaniniApi.GetApiErrorString(apiError, 200);
                                string sError = apiError.ToString();
                                if (sError != "Feeder Empty")
                                    logger.Error(string.Format("Device Exception: {0} - {1} - {2} - {3}", deviceID, m.LParam, err, apiError.ToString()));
                            }
                            break;
                        case (int)PaniniCallbackEvent.PANINI_EVENT_IMAGES_READY:
                            documentId = (uint)m.LParam.ToInt32();
                            logger.Debug(string.Format("Document {0} Image Ready", documentId));

                            // For this event LParam points to an ImagesStruct held by the API. It
                            // is marshalled into a managed struct and released with
                            // FreeImagesBuffer at the end of the case.
                            IntPtr pStruct = m.LParam;
                            ImagesStruct imageStruct = (ImagesStruct)Marshal.PtrToStructure(pStruct, typeof(ImagesStruct));

                            Bitmap topBitmap = imageStruct.GetImage((int)ImageType.IMAGE_SUBSTRATE_FRONT);
                            Bitmap bottomBitmap = imageStruct.GetImage((int)ImageType.IMAGE_SUBSTRATE_REAR);
                            string micr;
                            lock (this)
                            {
                                // This document's codeline, taken even when the document is dropped, so the next ones keep theirs.
                                micr = this.micrQueue.Count > 0 ? this.micrQueue.Dequeue() : "";
                            }

                            // A document missing either side is logged and stored nowhere, so it
                            // gets no entry in images and the page count does not grow.
                            if (topBitmap == null)
                            {
                                logger.Info("Front Image was null");
                            }
                            else if(bottomBitmap == null)
                            {
                                logger.Info("Rear Image was null");
                            }

                            else
                            {
                                // The entry is created and filled inside one lock, so
                                // GetImageDataByIndex, which takes the same lock, never returns an
                                // entry that is still being filled.
                                lock(this)
                                {

                                    ImageData imageData = this.GetImageData(documentId);
                                    imageData.FrontImageData = ConvertImageToBytes(topBitmap);
                                    imageData.RearImageData = ConvertImageToBytes(bottomBitmap);

                                    // Pixel sizes and DPI are kept so ImageData.ToScannedItem can
                                    // work out inches; for example, 1200 pixels wide at 200 DPI
                                    // gives 6 inches.
                                    imageData.FImageHeight = topBitmap.Height;
                                    imageData.FImageWidth = topBitmap.Width;
                                    imageData.FHorizontalResoultion = topBitmap.HorizontalResolution;
                                    imageData.FVerticalResolution = topBitmap.VerticalResolution;

                                    imageData.RImageHeight = bottomBitmap.Height;
                                    imageData.RImageWidth = bottomBitmap.Width;
                                    imageData.RHorizontalResoultion = bottomBitmap.HorizontalResolution;
                                    imageData.RVerticalResolution = bottomBitmap.VerticalResolution;

                                    // ErrorInMicr is false for every entry filled here, so
                                    // MicrConfidence is 100 for a codeline of 1 to 128 characters
                                    // and 0 for an empty one.
                                    imageData.ErrorInMicr = false;

                                    imageData.Micr = micr;
                                }
                            }
                            // The bitmaps are disposed and the API buffer freed whether or not the
                            // document was stored.
                            topBitmap?.Dispose();
                            bottomBitmap?.Dispose();
                            PaniniApi.FreeImagesBuffer(ref imageStruct);
                            break;
                        case (int)PaniniCallbackEvent.PANINI_EVENT_COMMITTED_TO_OUTPACKET:
                            break;
                        case (int)PaniniCallbackEvent.PANINI_EVENT_DOCUMENT_COMPLETE:
                            documentId = (uint)m.LParam.ToInt32();
                            logger.Debug(string.Format("Document {0} is complete", documentId));

                            // Every completed document refreshes the idle clock, but only the
                            // first one of a run creates the timer; later ones just push back the
                            // moment it stops the feed.
                            this.lastCheckComplete = DateTime.Now;
                            if (this.stopFeedingTimer == null)
                            {
                                this.stopFeedingTimer = new Timer();
                                this.stopFeedingTimer.Interval = 1000;
                                this.stopFeedingTimer.Tick += OnStopFeedingTimerTick;
                                this.stopFeedingTimer.Start();
                            }

                            break;
                        case (int)PaniniCallbackEvent.PANINI_EVENT_SORTER_ON_STANDBY:
                            logger.Debug("Sorter is on standby");
                            // Standby only logs whether the feeder is empty; it neither stops the
                            // feed nor changes IsScanning.
                            int isEmpty = 0;
                            PaniniApi.IsFeederEmpty(this.deviceID, ref isEmpty);
                            if (isEmpty != 0)
                            {
                                logger.Debug("The feeder is empty");
                            }
  
                            break;
                        case (int)PaniniCallbackEvent.PANINI_EVENT_MAGSTRIPE_READY:
                            logger.Debug("Magstripe input detected");
                            break;
                        default:
                            break;
                    }

                    return;
            }
            base.DefWndProc(ref m);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer components are disposed here; the device handle is released
            // through ShutDown or StopFeeding.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PaniniWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(443, 246);
            this.Name = "PaniniWindow";
            this.Text = "PaniniWindow";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
