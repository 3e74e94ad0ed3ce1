/*
 * Drives TWAIN sources through the host, then opens a TwainSession in the same process to read
 * back the capabilities the scan set. The constructor runs before each test: it loads a cheque and
 * then a letter, both without MICR, into the DS770 feeder, and leaves the DocuCap feeder empty.
 * The remaining tests check that a stopped source, an empty feeder, pages out of range, a missing
 * twain folder and a refused capability each end in a status error, a null item or a refused call.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Leadtools.Twain;
using Leadtools.WebScanning.Host.Custom;
using Leadtools.WebScanning.Host.DataContracts;
using Xunit;

namespace Leadtools.WebScanning.Host.Tests
{
    [Collection("host")]
    public class TwainScanTests
    {
        private readonly HostFixture host;

        public TwainScanTests(HostFixture host)
        {
            this.host = host;
            host.Load("twain/" + CommonConstants.EPSON_DS770, (HostFixture.Cheque, null), (HostFixture.Letter, null));
            host.Load("twain/" + CommonConstants.DOCUCAP);
        }

        /// <summary>
        /// Decodes the bytes and returns the pixel size, disposing the bitmap.
        /// </summary>
        private static Size Decoded(byte[] image)
        {
            using (Bitmap bitmap = new Bitmap(new MemoryStream(image)))
            {
                return bitmap.Size;
            }
        }

        [Fact]
        public void ScansBothChequesOfTheDS770WithItsSettings()
        {
            string id = host.Init(CommonConstants.EPSON_DS770);

            SourceInformation[] sources = host.Call<SourceInformation[]>("GetSources", "id", id, "userData", null);
            ScanStatus status = host.Scan(id);
            ScannedItem cheque = host.Item(id, 1);
            // The letter is asked for as 24-bit PNG and the cheque in the default TIFF; the test
            // decodes both with System.Drawing.
            ScannedItem letter = host.Item(id, 2, format: RasterImageFormat.Png, bpp: 24);

            // An ordinal sort makes the check independent of listing order, and the expected array
            // is written in that sorted order.
            Assert.Equal(new[] { CommonConstants.EPSON_DS770, CommonConstants.DOCUCAP }, sources.Select(s => s.Name).OrderBy(n => n, System.StringComparer.Ordinal));
            Assert.Equal(2, status.PagesCount);
            Assert.Null(status.Error);
            Assert.Equal(new Size(600, 280), Decoded(cheque.frontImage));
            Assert.Equal(new Size(600, 280), Decoded(cheque.rearImage));
            Assert.True(cheque.isCheckImage);
            Assert.Equal(new Size(850, 1100), Decoded(letter.frontImage));
            Assert.False(letter.isCheckImage);
            Assert.Equal(host.Serial("twain/" + CommonConstants.EPSON_DS770), cheque.scannerSerial);
            // The letter's scanCount is 2, its place in the scan.
            Assert.Equal(2, letter.scanCount);

            // This session, in the same process as the host, selects the DS770 and reads the
            // current values the scan left: duplex and MICR on, pixel type 0, transfer count
            // 0xFFFF.
            TwainSession stub = new TwainSession();
            stub.Startup(null, "", "", "", "", TwainStartupFlags.None);
            stub.SelectSource(CommonConstants.EPSON_DS770);
            Assert.Equal(true, stub.GetCapability(TwainCapabilityType.CAP_DUPLEXENABLED, TwainGetCapabilityMode.GetCurrent).OneValueCapability.Value);
            Assert.Equal(true, stub.GetCapability(TwainCapabilityType.CAP_MICRENABLED, TwainGetCapabilityMode.GetCurrent).OneValueCapability.Value);
            Assert.Equal((ushort)0, stub.GetCapability(TwainCapabilityType.ICAP_PIXELTYPE, TwainGetCapabilityMode.GetCurrent).OneValueCapability.Value);
            Assert.Equal((ushort)0xFFFF, stub.GetCapability(TwainCapabilityType.XFERCOUNT, TwainGetCapabilityMode.GetCurrent).OneValueCapability.Value);
        }

        [Fact]
        public void AnEmptyFeederIsNotScanned()
        {
            string id = host.Init(CommonConstants.DOCUCAP);

            // The DocuCap feeder was loaded empty, so the scan must give no pages and the
            // load-checks message.
            ScanStatus status = host.Scan(id);

            Assert.Equal(0, status.PagesCount);
            Assert.Equal(CommonConstants.SMsgLoadChecks, status.Error.Message);
        }

        [Fact]
        public void AStoppedSourceIsNotReadyToScan()
        {
            string id = host.Init(CommonConstants.EPSON_DS770);
            host.Scan(id);
            // After a finished scan, StopScan leaves the source stopped. IsSourceAvailable then
            // returns false, and AcquireImages records the not-ready error.
            host.Call<object>("StopScan", "id", id, "userData", null, "isCaptureOne", false);

            bool available = host.Call<bool>("IsSourceAvailable", "id", id, "userData", null, "isCaptureOne", false);
            host.Call<object>("AcquireImages", "id", id, "flags", 0, "userData", null, "isCaptureOne", false);

            Assert.False(available);
            Assert.Equal(CommonConstants.SMsgScannerNotReady, host.Status(id).Error.Message);
        }

        [Fact]
        public void PagesOutsideTheScanGiveNoItem()
        {
            string id = host.Init(CommonConstants.EPSON_DS770);
            host.Scan(id);

            // Asks for five pages starting at page 2 of a two-page scan; only page 2 comes back,
            // so the range is cut at the last page.
            var items = host.Call<ScannedItem[]>("GetScannedItems", "id", id, "pageNumber", 2, "pageCount", 5, "format", (int)RasterImageFormat.Png,
                "bpp", 0, "width", 0, "height", 0, "userData", null, "isCaptureOne", false);

            // Pages are numbered from 1, so both page 0 and page 3 give null.
            Assert.Null(host.Item(id, 0));
            Assert.Null(host.Item(id, 3));
            Assert.Equal(new[] { 2 }, items.Select(i => i.scanCount));
        }

        [Fact]
        public void SourcesCannotBeListedWithoutTheDataSourceManager()
        {
            string id = host.Init(CommonConstants.EPSON_DS770);
            // Renaming the twain folder makes GetSources fail. The finally block moves it back so
            // later tests that share the fixture still find it.
            Directory.Move(Path.Combine(host.FeederRoot, "twain"), Path.Combine(host.FeederRoot, "twain.off"));
            try
            {
                var refused = host.Call("GetSources", "id", id, "userData", null);

                Assert.False(refused.IsSuccessStatusCode);
                // The error body must contain the ERROR_GETTING_SOURCES code as text.
                Assert.Contains(CommonConstants.ERROR_GETTING_SOURCES.ToString(), refused.Content.ReadAsStringAsync().Result);
            }
            finally
            {
                Directory.Move(Path.Combine(host.FeederRoot, "twain.off"), Path.Combine(host.FeederRoot, "twain"));
            }
        }

        [Fact]
        public void ACapabilityTheSourceRefusesIsSkipped()
        {
            string id = host.Init(CommonConstants.EPSON_DS770);
            host.Call<object>("StartSource", "id", id, "userData", null, "isCaptureOne", false);

            // Sends FeederLoaded as a Bool with the value "false". The call still succeeds and the
            // source stays available, so a capability the source refuses is passed over and does
            // not break the session.
            host.Call<object>("SetCapability", "id", id, "capabilityType", (int)TwainCapabilityType.FeederLoaded, "itemType", (int)TwainItemType.Bool,
                "value", "false", "userData", null, "isCaptureOne", false);

            Assert.True(host.Call<bool>("IsSourceAvailable", "id", id, "userData", null, "isCaptureOne", false));
        }
    }
}
