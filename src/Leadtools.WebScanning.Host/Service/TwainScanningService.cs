/*
 * Serves the web scanning calls for a single current session. InitWithSourceName releases the
 * previous scanners and issues a GUID that every later call must present. StartSource chooses a
 * back end: the Epson helper when isCaptureOne is set, a PaniniWindow for the two Panini source
 * names when it detects a Panini device, the Panini scanner control for the Ideal source when it
 * does not, and LEADTOOLS TWAIN otherwise. Later calls dispatch on whichever of those fields is
 * set, in that order. Window and TWAIN work runs on the main form's thread through Invoke, and
 * acquisition is posted with BeginInvoke so the web call returns at once. TWAIN pages build up in
 * a list under pagesLock and are read back by one-based page number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using log4net;
using Leadtools.Services.Twain;
using Leadtools.Twain;
using Leadtools.WebScanning.Host.Custom;
using Leadtools.WebScanning.Host.DataContracts;
using Leadtools.WebScanning.Host.Model;
using Leadtools.WebScanning.Host.Service.UI;
using Leadtools.WebScanning.Host.TwainSettings;
using QuasaVia.Capture.ScannerControl.Implementations.PaniniScannerControl;
using QuasaVia.Capture.ScannerControl.Interfaces;

namespace Leadtools.WebScanning.Host.Service
{
    /// <summary>
    /// The web scanning service: one current session, scanned by the Epson TM-S1000 helper, the Panini Vision API window,
    /// the Panini TWAIN scanner control or LEADTOOLS TWAIN, as the call and the session's source say.
    /// Windows and TWAIN sessions are created and called on the main form's thread.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public class TwainScanningService : ITwainScanningServiceCustom, TwainConfiguration
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// The service accepts concurrent calls (ConcurrencyMode.Multiple). Invoke and BeginInvoke
        /// on this control are how those calls reach the one thread that owns the windows and the
        /// TWAIN session.
        /// </summary>
        private readonly Control mainForm;
        /// <summary>
        /// Guards pages and rearExpected. The AcquirePage handler writes them on the form's thread
        /// while status and item calls read them from service threads.
        /// </summary>
        private readonly object pagesLock = new object();

        /// <summary>
        /// Stays null until the first InitWithSourceName, so IsSession rejects every id before
        /// then.
        /// </summary>
        private string sessionId;
        private string sourceName;
        private string manufacturer;
        private string productFamily;
        private string version;
        private string application;
        /// <summary>
        /// Holds the last error that GetScanStatus reports. AcquireImages and EndScanners clear it.
        /// ConnectEpson, the load checks and failures caught in Later set it.
        /// </summary>
        private ScanError error;

        /// <summary>
        /// Created lazily by Twain() and dropped by EndScan, so after a stop the next TWAIN call
        /// starts a fresh session.
        /// </summary>
        private TwainSession twainSession;
        private TwainSettingBase twainChecks;
        private string scannerSerial;
        private List<ImageTransaction> pages = new List<ImageTransaction>();
        private bool isScanning;
        private bool duplex;
        /// <summary>
        /// Set after a front page in duplex, so that the next page acquired becomes the rear of the
        /// same document.
        /// </summary>
        private bool rearExpected;

        private PaniniWindow paniniWindow;
        private IScannerControl scannerControl;

        private EpsonCaptureOneHelper epsonHelper;
        private bool epsonConnected;
        /// <summary>
        /// The background Epson scan. GetScanStatus derives IsScanning and the error from its
        /// completion and result.
        /// </summary>
        private Task<ScanResult> epsonScan;

        public TwainScanningService(Control mainForm)
        {
            this.mainForm = mainForm;
        }

        public string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string InitWithSourceName(string manufacturer, string productFamily, string version, string application, string sourceName, object userData)
        {
            // The previous back end is released before the identity fields change. The new
            // identity is only read when Twain() next starts a session.
            OnUiThread(EndScanners);
            this.manufacturer = manufacturer;
            this.productFamily = productFamily;
            this.version = version;
            this.application = application;
            this.sourceName = sourceName;
            sessionId = Guid.NewGuid().ToString();
            logger.Info($"Session {sessionId} started for {sourceName}");
            return sessionId;
        }

        public void SetSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        /// <summary>
        /// CheckSession sits outside the try, so an invalid id raises the session fault unchanged.
        /// TWAIN failures are rethrown as a fault carrying ERROR_GETTING_SOURCES.
        /// </summary>
        public SourceInformation[] GetSources(string id, object userData)
        {
            CheckSession(id);
            try
            {
                return OnUiThread(() => Twain().GetSources().Select(source => new SourceInformation
                {
                    Name = source.ProductName,
                    Manufacturer = source.Manufacturer,
                    ProductFamily = source.ProductFamily
                }).ToArray());
            }
            catch (Exception ex)
            {
                logger.Error($"Error getting the TWAIN sources: {ex.Message}");
                throw Fail(CommonConstants.ERROR_GETTING_SOURCES, ex.Message);
            }
        }

        public void StartSource(string id, object userData, bool isCaptureOne)
        {
            CheckSession(id);
            // Whatever the previous StartSource opened is released first, so at most one back end
            // is live.
            OnUiThread(EndScanners);
            if (isCaptureOne)
            {
                // A failed Epson connection is not thrown. It is only recorded in error for
                // GetScanStatus.
                ConnectEpson();
                return;
            }
            OnUiThread(() =>
            {
                // The Panini window is tried first and disposed when it finds no Panini device.
                // Ideal then falls back to the scanner control, and Vision X falls through to
                // TWAIN.
                bool isIdeal = IsSource(CommonConstants.PANINI_IDEAL);
                if (isIdeal || IsSource(CommonConstants.PANINI_VISION_X))
                {
                    PaniniWindow window = new PaniniWindow(isIdeal);
                    window.StartUp();
                    if (window.IsPanini())
                    {
                        paniniWindow = window;
                        return;
                    }
                    window.Dispose();
                    if (isIdeal)
                    {
                        scannerControl = new PaniniScannerControlImpl(mainForm.Handle, id, sourceName);
                        scannerControl.ScanDuplex = true;
                        scannerControl.Initialize();
                        scannerControl.SelectSource();
                        return;
                    }
                }
                // A non-null twainChecks is what IsSourceAvailable and AcquireImages treat as a
                // started TWAIN source. It is built only after the source is selected. The service
                // itself is then handed to the per-source settings as the TwainConfiguration they
                // are applied through.
                Twain().SelectSource(sourceName);
                twainChecks = new TwainSettingBase(twainSession);
                scannerSerial = twainChecks.GetScannerSerial();
                TwainSettingsFactory.CreateTwainSettings(sourceName).ApplySettings(this);
            });
        }

        public void SetCapability(string id, TwainCapabilityType capabilityType, TwainItemType itemType, string value, object userData, bool isCaptureOne)
        {
            CheckSession(id);
            // Capabilities always go to TWAIN, whatever the back end. SetOption only logs
            // failures, so this call never reports them.
            OnUiThread(() => SetOption(capabilityType, itemType, value));
        }

        public bool IsSourceAvailable(string id, object userData, bool isCaptureOne)
        {
            CheckSession(id);
            if (isCaptureOne)
            {
                // This reconnects on every call, because ConnectEpson closes the device before
                // opening it again.
                return ConnectEpson();
            }
            // Returns false when StartSource opened nothing.
            return OnUiThread(() => paniniWindow != null ? paniniWindow.IsSourceAvailable()
                : scannerControl != null ? scannerControl.IsSourceAvailable()
                : twainChecks != null && twainChecks.IsScannerOnline());
        }

        public void AcquireImages(string id, TwainUserInterfaceFlags flags, object userData, bool isCaptureOne)
        {
            CheckSession(id);
            // Cleared so that the status reflects only this attempt.
            error = null;
            if (isCaptureOne)
            {
                if (!epsonConnected && !ConnectEpson())
                {
                    return;
                }
                // An empty feeder records ChecksNotLoaded and starts no scan.
                if (!epsonHelper.isScannerFeeded())
                {
                    error = LoadChecksError();
                    return;
                }
                // The device closes itself when the scan ends, so the next acquire has to connect
                // again.
                epsonConnected = false;
                // Runs off the request thread. GetScanStatus polls the task.
                epsonScan = Task.Run(() => epsonHelper.Scan());
                return;
            }
            OnUiThread(() =>
            {
                if (paniniWindow != null)
                {
                    paniniWindow.AcquireImages();
                }
                else if (scannerControl != null)
                {
                    // Posted, so that the Invoke returns before scanning starts.
                    Later(scannerControl.AcquireImages);
                }
                else if (twainChecks == null)
                {
                    error = new ScanError { Code = (int)ScannerError.ScannerNotReadyOrOnline, Message = CommonConstants.SMsgScannerNotReady };
                }
                else if (!twainChecks.IsFeederLoaded())
                {
                    error = LoadChecksError();
                }
                else
                {
                    lock (pagesLock)
                    {
                        // The previous batch is disposed inside the lock, so a reader never sees a
                        // half-cleared list.
                        pages.ForEach(page => page.Dispose());
                        pages = new List<ImageTransaction>();
                        rearExpected = false;
                    }
                    // Duplex is read once here, so every page of this batch is paired the same
                    // way.
                    duplex = twainSession.EnableDuplexScanning;
                    // Set before posting, so a status call made right afterwards already reports
                    // scanning. The finally block clears it even when Acquire throws, and Later
                    // turns that exception into error.
                    isScanning = true;
                    Later(() =>
                    {
                        try { twainSession.Acquire(flags); }
                        finally { isScanning = false; }
                    });
                }
            });
        }

        /// <summary>
        /// Pairs pages into documents. In duplex, pages 1, 2 and 3 become the front of document 1,
        /// the rear of document 1 and the front of document 2. In simplex every page starts a new
        /// document.
        /// </summary>
        private void TwainSession_AcquirePage(object sender, TwainAcquirePageEventArgs e)
        {
            lock (pagesLock)
            {
                if (rearExpected)
                {
                    pages[pages.Count - 1].RearImage = e.Image;
                    rearExpected = false;
                }
                else
                {
                    pages.Add(new ImageTransaction { FrontImage = e.Image });
                    rearExpected = duplex;
                }
            }
        }

        public ScanStatus GetScanStatus(string id, object userData, bool isCaptureOne)
        {
            // Unlike the other calls, a bad id is reported in the returned status and not thrown.
            if (!IsSession(id))
            {
                return new ScanStatus { Error = new ScanError { Code = CommonConstants.INVALID_SESSION_CODE, Message = CommonConstants.INVALID_SESSION_MESSAGE } };
            }
            if (isCaptureOne)
            {
                return new ScanStatus
                {
                    IsScanning = epsonScan != null && !epsonScan.IsCompleted,
                    PagesCount = epsonHelper?.Images.Count ?? 0,
                    SelectedSource = sourceName,
                    Error = EpsonScanError()
                };
            }
            if (paniniWindow != null)
            {
                PaniniStatus status = OnUiThread(paniniWindow.GetPaniniStatus);
                return new ScanStatus { IsScanning = status.IsScanning, PagesCount = status.PageCount, SelectedSource = sourceName, Error = status.Error };
            }
            if (scannerControl != null)
            {
                ScanStatus status = OnUiThread(scannerControl.GetStatus);
                // An error the service recorded, such as a failure caught in Later, takes
                // precedence over the control's own error.
                status.Error = error ?? status.Error;
                return status;
            }
            lock (pagesLock)
            {
                return new ScanStatus { IsScanning = isScanning, PagesCount = pages.Count, SelectedSource = sourceName, Error = error };
            }
        }

        /// <summary>
        /// pageNumber is one-based. For Epson and TWAIN an out-of-range number gives null; for
        /// example, 3 with two pages stored gives null. The scanner control receives pageNumber -
        /// 1, and the Panini window receives it unchanged. Only the Panini and TWAIN paths fill in
        /// a serial.
        /// </summary>
        public ScannedItem GetScannedItem(string id, int pageNumber, RasterImageFormat format, int bpp, int width, int height, object userData, bool isCaptureOne)
        {
            CheckSession(id);
            ScannedItem item;
            string serial = null;
            if (isCaptureOne)
            {
                List<ImageData> images = epsonHelper?.Images ?? new List<ImageData>();
                item = pageNumber >= 1 && pageNumber <= images.Count ? images[pageNumber - 1].ToScannedItem() : null;
            }
            else if (paniniWindow != null)
            {
                item = OnUiThread(() => paniniWindow.GetImageDataByIndex(pageNumber))?.ToScannedItem();
                serial = OnUiThread(paniniWindow.GetSerialNumber);
            }
            else if (scannerControl != null)
            {
                item = OnUiThread(() => scannerControl.GetScannedItem(pageNumber - 1, (int)format, bpp, width, height, userData));
            }
            else
            {
                ImageTransaction page;
                lock (pagesLock)
                {
                    page = pageNumber >= 1 && pageNumber <= pages.Count ? pages[pageNumber - 1] : null;
                }
                item = page?.ToImageData(format, bpp).ToScannedItem();
                serial = scannerSerial;
            }
            // scanCount holds the requested page number, not a count.
            if (item != null)
            {
                item.scannerName = sourceName;
                item.scannerSerial = serial;
                item.scanCount = pageNumber;
                item.machineName = Environment.MachineName;
                item.userName = Environment.UserName;
            }
            return item;
        }

        /// <summary>
        /// Starts at pageNumber and stops at the first null. For example, pageNumber 2 and
        /// pageCount 5 with three pages stored returns pages 2 and 3. A pageCount of zero or less
        /// returns an empty list without checking the session.
        /// </summary>
        public List<ScannedItem> GetScannedItems(string id, int pageNumber, int pageCount, RasterImageFormat format, int bpp, int width, int height, object userData, bool isCaptureOne)
        {
            List<ScannedItem> items = new List<ScannedItem>();
            for (int page = pageNumber; page < pageNumber + pageCount; page++)
            {
                ScannedItem item = GetScannedItem(id, page, format, bpp, width, height, userData, isCaptureOne);
                if (item == null)
                {
                    break;
                }
                items.Add(item);
            }
            return items;
        }

        public void StopScan(string id, object userData, bool isCaptureOne)
        {
            CheckSession(id);
            if (isCaptureOne)
            {
                // A running scan is cancelled, and it closes the device itself when it ends. With
                // no scan running, the device is closed here and marked as disconnected.
                if (epsonScan != null && !epsonScan.IsCompleted)
                {
                    // Scan() closes the device itself once it ends.
                    epsonHelper.Cancel();
                    return;
                }
                epsonHelper?.Close();
                epsonConnected = false;
                return;
            }
            OnUiThread(EndScan);
        }

        public void AbortScan(string id, object userData, bool isCaptureOne)
        {
            CheckSession(id);
            if (isCaptureOne)
            {
                // Only cancels. Unlike StopScan, it never closes the device.
                epsonHelper?.Cancel();
                return;
            }
            OnUiThread(EndScan);
        }

        /// <summary>
        /// Parses the text with the invariant culture; for example, "1.5" as Fix32 becomes 1.5f.
        /// Unsupported item types and parse or TWAIN failures are caught and logged, and nothing is
        /// thrown. The capability is disposed once it has been set.
        /// </summary>
        public void SetOption(TwainCapabilityType capType, TwainItemType itemType, string capValue)
        {
            try
            {
                object value;
                switch (itemType)
                {
                    case TwainItemType.Bool: value = bool.Parse(capValue); break;
                    case TwainItemType.Uint16: value = ushort.Parse(capValue, CultureInfo.InvariantCulture); break;
                    case TwainItemType.Uint32: value = uint.Parse(capValue, CultureInfo.InvariantCulture); break;
                    case TwainItemType.Fix32: value = float.Parse(capValue, CultureInfo.InvariantCulture); break;
                    default: throw new NotSupportedException($"Item type {itemType} is not supported");
                }
                using (TwainCapability capability = TwainSettingBase.CreateCustomCapability(capType, TwainContainerType.OneValue, itemType, value))
                {
                    Twain().SetCapability(capability, TwainSetCapabilityMode.Set);
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Error setting capability {capType} to {capValue}: {ex.Message}");
            }
        }

        public void SetOption(TwainCapabilityType capType, TwainItemType itemType, TwainCapabilityValue capValue)
        {
            // Sends the enum's integer value as text, which is then parsed according to itemType.
            SetOption(capType, itemType, ((int)capValue).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Starts the session with the stored application identity and subscribes AcquirePage once
        /// per session. The calls in this class reach it on the main form's thread.
        /// </summary>
        private TwainSession Twain()
        {
            if (twainSession == null)
            {
                TwainSession session = new TwainSession();
                session.Startup(mainForm, manufacturer, productFamily, version, application, TwainStartupFlags.None);
                session.AcquirePage += TwainSession_AcquirePage;
                // Assigned only after Startup returns, so a throwing Startup leaves the field null
                // and the next call tries again.
                twainSession = session;
            }
            return twainSession;
        }

        private bool ConnectEpson()
        {
            string message = "";
            // The helper is reused but always closed first, so every connect starts from a closed
            // device.
            epsonHelper = epsonHelper ?? new EpsonCaptureOneHelper();
            epsonHelper.Close();
            epsonConnected = false;
            // Each failing step records its own error code, and success clears error. The return
            // value matches epsonConnected.
            if (epsonHelper.Initialize() != ScannerError.NoError)
            {
                error = new ScanError { Code = (int)ScannerError.ScannerNotInstalled, Message = CommonConstants.SMsgScannerNotInstalled };
            }
            else if (epsonHelper.ConnectScanner(ref message) != ScannerError.NoError)
            {
                error = new ScanError { Code = (int)ScannerError.InitializationError, Message = message };
            }
            else if (!epsonHelper.isScannerOnline())
            {
                error = new ScanError { Code = (int)ScannerError.ScannerNotReadyOrOnline, Message = CommonConstants.SMsgScannerNotReady };
            }
            else
            {
                error = null;
                epsonConnected = true;
            }
            return epsonConnected;
        }

        /// <summary>
        /// While the scan has not started or is still running, this returns the stored error. A
        /// faulted task counts as ScanErrored. ScanSuccessful returns the stored error. Any other
        /// result becomes its own code, with the timeout message for ScanTimeOut and the generic
        /// message otherwise.
        /// </summary>
        private ScanError EpsonScanError()
        {
            if (epsonScan == null || !epsonScan.IsCompleted)
            {
                return error;
            }
            ScanResult result = epsonScan.IsFaulted ? ScanResult.ScanErrored : epsonScan.Result;
            if (result == ScanResult.ScanSuccessful)
            {
                return error;
            }
            return new ScanError { Code = (int)result, Message = result == ScanResult.ScanTimeOut ? CommonConstants.SMsgTimeout : CommonConstants.SMsgError };
        }

        private static ScanError LoadChecksError()
        {
            return new ScanError { Code = (int)ScanResult.ChecksNotLoaded, Message = CommonConstants.SMsgLoadChecks };
        }

        private bool IsSource(string name)
        {
            // The comparison ignores case, and a null sourceName matches nothing.
            return string.Equals(sourceName, name, StringComparison.InvariantCultureIgnoreCase);
        }

        // Ends the scan under way and closes the source; runs on the main form's thread.
        private void EndScan()
        {
            // Only the back end with the highest precedence is stopped. The Panini window stays
            // open, but the TWAIN session is shut down and dropped.
            if (paniniWindow != null)
            {
                paniniWindow.StopFeeding();
            }
            else if (scannerControl != null)
            {
                scannerControl.StopSession();
            }
            else if (twainSession != null)
            {
                twainSession.Shutdown();
                twainSession = null;
                twainChecks = null;
                isScanning = false;
            }
        }

        // Releases the scanners of the previous source; runs on the main form's thread.
        private void EndScanners()
        {
            // Window and control are released after EndScan has stopped them. Resetting the Epson
            // fields makes the next Epson call connect again.
            EndScan();
            paniniWindow?.Dispose();
            paniniWindow = null;
            scannerControl = null;
            twainChecks = null;
            lock (pagesLock)
            {
                pages = new List<ImageTransaction>();
            }
            epsonHelper?.Close();
            epsonHelper = null;
            epsonConnected = false;
            epsonScan = null;
            error = null;
        }

        private bool IsSession(string id)
        {
            // The null check keeps a null id from matching before any session exists.
            return sessionId != null && id == sessionId;
        }

        private void CheckSession(string id)
        {
            if (!IsSession(id))
            {
                throw Fail(CommonConstants.INVALID_SESSION_CODE, CommonConstants.INVALID_SESSION_MESSAGE);
            }
        }

        private static FaultException<ScanError> Fail(int code, string message)
        {
            // The fault reason reads "code: message", and the detail is a ScanError with the same
            // values.
            return new FaultException<ScanError>(new ScanError { Code = code, Message = message }, $"{code}: {message}");
        }

        private T OnUiThread<T>(Func<T> function)
        {
            // Invoke blocks until the main form's thread has run the function, and rethrows its
            // exception here. This requires the form's handle to exist.
            return (T)mainForm.Invoke(function);
        }

        private void OnUiThread(Action action)
        {
            mainForm.Invoke(action);
        }

        // Runs on the main form's thread after the call has returned.
        private void Later(Action action)
        {
            // BeginInvoke returns at once and nothing waits on the result, so exceptions are
            // caught here and kept in error for GetScanStatus.
            mainForm.BeginInvoke((Action)(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    logger.Error($"Scan failed: {ex.Message}");
                    error = new ScanError { Code = (int)ScanResult.ScanErrored, Message = ex.Message };
                }
            }));
        }
    }
}
