/*
 * Tests the Vision API path and the TWAIN path for the same source names. The constructor runs
 * before each test: it removes the VisionAPI feeder and loads two cheques, the second without
 * MICR, into the TWAIN feeder for the ideal source. Tests that load VisionAPI expect both sources,
 * including the ideal one, to scan from that feeder, with its serial. With VisionAPI left removed,
 * the ideal source is expected to scan from the TWAIN feeder instead.
 */
using System.Linq;
using Leadtools.WebScanning.Host.Custom;
using Leadtools.WebScanning.Host.DataContracts;
using Xunit;

namespace Leadtools.WebScanning.Host.Tests
{
    [Collection("host")]
    public class PaniniTests
    {
        private const string FirstMicr = "T123456789T 0001234567O 1001";

        private readonly HostFixture host;

        public PaniniTests(HostFixture host)
        {
            this.host = host;
            host.Remove("VisionAPI");
            host.Load("twain/" + CommonConstants.PANINI_IDEAL, (HostFixture.Cheque, FirstMicr), (HostFixture.Cheque, null));
        }

        /// <summary>
        /// Decodes the bytes with System.Drawing and returns the pixel width.
        /// </summary>
        private static int Width(byte[] image) => new System.Drawing.Bitmap(new System.IO.MemoryStream(image)).Width;

        [Theory]
        [InlineData(CommonConstants.PANINI_VISION_X)]
        [InlineData(CommonConstants.PANINI_IDEAL)]
        public void TheVisionApiScansEachChequeWithItsOwnMicr(string source)
        {
            // Cheques of two sizes, each with its own MICR line: more events than Mono's queue of posted messages first holds.
            var cheques = Enumerable.Range(1, 8).Select(i => (i % 2 == 0 ? "business" : HostFixture.Cheque, $"T12345678{i}T 0001234567O 100{i}")).ToArray();
            // Odd indices load cheque and even ones load business, and each MICR ends in its
            // index; for example, i=2 gives business with T123456782T 0001234567O 1002.
            host.Load("VisionAPI", cheques);
            string id = host.Init(source);

            ScanStatus status = host.Scan(id);
            ScannedItem[] items = Enumerable.Range(1, 8).Select(i => host.Item(id, i)).ToArray();

            Assert.Equal(8, status.PagesCount);
            // Pages must come back in feed order, each with the MICR written for it.
            Assert.Equal(cheques.Select(c => c.Item2), items.Select(item => item.micr));
            // Business images are expected 700 pixels wide and cheques 600, on the front and the
            // rear alike.
            Assert.Equal(cheques.Select(c => c.Item1 == "business" ? 700 : 600), items.Select(item => Width(item.frontImage)));
            Assert.Equal(cheques.Select(c => c.Item1 == "business" ? 700 : 600), items.Select(item => Width(item.rearImage)));
            Assert.True(items[0].isCheckImage);
            // The expected serial is read back from the feeder's serial file.
            Assert.Equal(host.Serial("VisionAPI"), items[0].scannerSerial);
        }

        [Fact]
        public void TheVisionApiDropsADocumentWithoutItsRearImageAndTheNextKeepsItsMicr()
        {
            // The letter has no rear image and is dropped, so three documents give two pages. Page
            // 2 must be the third cheque with its own MICR, not the letter's.
            host.Load("VisionAPI", (HostFixture.Cheque, "T123456781T 1"), (HostFixture.Letter, "T123456782T 2"), (HostFixture.Cheque, "T123456783T 3"));
            string id = host.Init(CommonConstants.PANINI_VISION_X);

            ScanStatus status = host.Scan(id);

            Assert.Equal(2, status.PagesCount);
            Assert.Equal("T123456783T 3", host.Item(id, 2).micr);
        }

        [Fact]
        public void TheVisionApiAsksForChequesWhenItsFeederIsEmpty()
        {
            // No cheques are given, so only the serial file is written.
            host.Load("VisionAPI");
            string id = host.Init(CommonConstants.PANINI_VISION_X);
            host.Call<object>("StartSource", "id", id, "userData", null, "isCaptureOne", false);
            host.Call<object>("AcquireImages", "id", id, "flags", 0, "userData", null, "isCaptureOne", false);

            ScanStatus status = host.Status(id);
            // Polls up to 20 times, 250 ms apart, about 5 seconds, until the empty-feeder message
            // appears; Error may be null meanwhile, hence the ?. operator.
            for (int i = 0; i < 20 && status.Error?.Message != CommonConstants.SMsgLoadChecksScanAgain; i++)
            {
                System.Threading.Thread.Sleep(250);
                status = host.Status(id);
            }

            Assert.Equal(0, status.PagesCount);
            Assert.Equal(CommonConstants.SMsgLoadChecksScanAgain, status.Error.Message);
        }

        [Fact]
        public void TwainScansThePaniniIdealWithoutTheVisionApi()
        {
            // The constructor removed VisionAPI, so this scan is expected to use the twain/ feeder
            // it loaded.
            string id = host.Init(CommonConstants.PANINI_IDEAL);

            ScanStatus status = host.Scan(id);
            ScannedItem first = host.Item(id, 1);
            ScannedItem second = host.Item(id, 2);

            Assert.False(status.IsScanning);
            Assert.Equal(2, status.PagesCount);
            Assert.Equal(FirstMicr, first.micr);
            Assert.NotEmpty(first.frontImage);
            Assert.NotEmpty(first.rearImage);
            // The second cheque was loaded without MICR and must report an empty string.
            Assert.Equal("", second.micr);
        }

        [Fact]
        public void APaniniTwainScanThatFailsEndsWithItsError()
        {
            string id = host.Init(CommonConstants.PANINI_IDEAL);
            host.Scan(id);
            // StopScan after a finished scan leaves the source stopped. The next AcquireImages,
            // with no StartSource, must end with an error other than Success.
            host.Call<object>("StopScan", "id", id, "userData", null, "isCaptureOne", false);

            host.Call<object>("AcquireImages", "id", id, "flags", 0, "userData", null, "isCaptureOne", false);
            ScanStatus status = host.WaitForScan(id);

            Assert.False(status.IsScanning);
            Assert.NotEqual("Success", status.Error.Message);
        }
    }
}
