/*
 * The contract a host drives a scanner through. Properties set the session, source, owner window,
 * duplex and endorsement; methods initialize, select a source, acquire, stop, and read back pages
 * and status.
 */
using System.Windows.Forms;
using Leadtools.WebScanning.Host.DataContracts;

namespace QuasaVia.Capture.ScannerControl.Interfaces
{
    /// <summary>
    /// The scanner control a host drives a scanner through
    /// </summary>
    public interface IScannerControl
    {
        string SessionId { get; set; }
        string SourceName { get; set; }
        IWin32Window Owner { get; set; }
        bool ScanDuplex { get; set; }
        string Endorsement { get; set; }

        void Initialize();
        void AcquireImages();
        void Rescan();
        bool IsSourceAvailable();
        bool SelectSource();
        SourceInformation[] GetSources();
        bool StopSession();
        /// <summary>
        /// TwainScanningService passes a zero-based number here, one less than the page number its
        /// own callers send.
        /// </summary>
        ScannedItem GetScannedItem(int pageNumber, int rasterFormat, int bpp, int width, int height, object userData);
        ScanStatus GetStatus();
    }
}
