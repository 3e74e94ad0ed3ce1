/*
 * Exercises the capture-one source over HTTP through the shared fixture. Each test first lays out
 * or removes the device's feeder folder and then opens a session with InitWithSourceName. It then
 * calls StartSource, AcquireImages and the status and item calls in that order, and checks what
 * comes back. All tests share one host process and one feeder root, so each test resets the device
 * folder before it starts its session.
 */
using System.Diagnostics;
using System.Linq;
using Leadtools.WebScanning.Host.Custom;
using Leadtools.WebScanning.Host.DataContracts;
using Xunit;

namespace Leadtools.WebScanning.Host.Tests
{
    [Collection("host")]
    public class EpsonTests
    {
        /// <summary>
        /// Name of the device's feeder subfolder under the fixture's root; Load and Remove act on
        /// this folder.
        /// </summary>
        private const string Device = "TM-S1000U";
        private const string FirstMicr = "T123456789T 0001234567O 1001";

        private readonly HostFixture host;

        public EpsonTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>
        /// Tests the two-byte TIFF byte-order mark, either little-endian II or big-endian MM; an
        /// array shorter than two bytes throws.
        /// </summary>
        private static bool IsTiff(byte[] image) => image[0] == 'I' && image[1] == 'I' || image[0] == 'M' && image[1] == 'M';

        [Fact]
        public void TheTMS1000ScansBothCheques()
        {
            // The second cheque gets no MICR file, and the scan is expected to report an empty
            // string for it rather than null.
            host.Load(Device, (HostFixture.Cheque, FirstMicr), (HostFixture.Cheque, null));
            string id = host.Init(CommonConstants.EPSON_CAPTUREONE);

            ScanStatus status = host.Scan(id, isCaptureOne: true);
            ScannedItem first = host.Item(id, 1, isCaptureOne: true);
            ScannedItem second = host.Item(id, 2, isCaptureOne: true);

            Assert.Equal(2, status.PagesCount);
            Assert.Null(status.Error);
            Assert.Equal(FirstMicr, first.micr);
            Assert.Equal("", second.micr);
            Assert.True(IsTiff(first.frontImage));
            Assert.True(IsTiff(second.rearImage));
            Assert.True(first.isCheckImage);
        }

        [Fact]
        public void TheTMS1000IsNotAvailableWithoutItsDevice()
        {
            // With the folder gone the device is absent, yet Init still returns an id; the absence
            // shows only through IsSourceAvailable and the status error.
            host.Remove(Device);
            string id = host.Init(CommonConstants.EPSON_CAPTUREONE);

            bool available = host.Call<bool>("IsSourceAvailable", "id", id, "userData", null, "isCaptureOne", true);

            Assert.False(available);
            Assert.Equal(CommonConstants.SMsgScannerNotInstalled, host.Status(id, isCaptureOne: true).Error.Message);
        }

        [Theory]
        [InlineData("AbortScan")]
        [InlineData("StopScan")]
        public void StoppingEndsTheScanUnderWayAndTheNextScanRuns(string operation)
        {
            // Twenty cheques keep the scan busy long enough for the stop call to arrive while it
            // is still running; the test then expects fewer than 20 pages.
            host.Load(Device, Enumerable.Repeat((HostFixture.Cheque, FirstMicr), 20).ToArray());
            string id = host.Init(CommonConstants.EPSON_CAPTUREONE);
            host.Call<object>("StartSource", "id", id, "userData", null, "isCaptureOne", true);
            host.Call<object>("AcquireImages", "id", id, "flags", 0, "userData", null, "isCaptureOne", true);
            Stopwatch watch = Stopwatch.StartNew();

            host.Call<object>(operation, "id", id, "userData", null, "isCaptureOne", true);
            // WaitForScan polls for up to 30 seconds, so the 3000 ms bound checks how fast the
            // stop takes effect, not merely that it does.
            ScanStatus status = host.WaitForScan(id, isCaptureOne: true);
            long stopped = watch.ElapsedMilliseconds;
            // A second AcquireImages with no new StartSource must run on the same session once the
            // stopped scan is over.
            host.Call<object>("AcquireImages", "id", id, "flags", 0, "userData", null, "isCaptureOne", true);
            ScanStatus next = host.WaitForScan(id, isCaptureOne: true);

            Assert.False(status.IsScanning);
            Assert.True(stopped < 3000, $"the scan ended after {stopped} ms");
            Assert.True(status.PagesCount < 20);
            Assert.Null(next.Error);
            Assert.False(next.IsScanning);
            Assert.True(next.PagesCount > 0);
        }
    }
}
