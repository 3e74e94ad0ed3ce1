using Leadtools.WebScanning.Host.Custom;
using Leadtools.WebScanning.Host.DataContracts;
using Xunit;

namespace Leadtools.WebScanning.Host.Tests
{
    [Collection("host")]
    public class PaniniTests
    {
        private const string FirstMicr = "T123456789T 0001234567O 1001";
        private const string SecondMicr = "T987654321T 7654321O 1002";

        private readonly HostFixture host;

        public PaniniTests(HostFixture host)
        {
            this.host = host;
            host.Remove("VisionAPI");
            host.Load("twain/" + CommonConstants.PANINI_IDEAL, (HostFixture.Cheque, FirstMicr), (HostFixture.Cheque, null));
        }

        [Theory]
        [InlineData(CommonConstants.PANINI_VISION_X)]
        [InlineData(CommonConstants.PANINI_IDEAL)]
        public void TheVisionApiScansBothCheques(string source)
        {
            host.Load("VisionAPI", (HostFixture.Cheque, FirstMicr), (HostFixture.Cheque, SecondMicr));
            string id = host.Init(source);

            ScanStatus status = host.Scan(id);
            ScannedItem first = host.Item(id, 1);
            ScannedItem second = host.Item(id, 2);

            Assert.Equal(2, status.PagesCount);
            Assert.Equal(FirstMicr, first.micr);
            Assert.Equal(SecondMicr, second.micr);
            Assert.NotEmpty(first.frontImage);
            Assert.NotEmpty(second.rearImage);
            Assert.True(first.isCheckImage);
            Assert.Equal(host.Serial("VisionAPI"), first.scannerSerial);
        }

        [Fact]
        public void TheVisionApiAsksForChequesWhenItsFeederIsEmpty()
        {
            host.Load("VisionAPI");
            string id = host.Init(CommonConstants.PANINI_VISION_X);
            host.Call<object>("StartSource", "id", id, "userData", null, "isCaptureOne", false);
            host.Call<object>("AcquireImages", "id", id, "flags", 0, "userData", null, "isCaptureOne", false);

            ScanStatus status = host.Status(id);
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
            string id = host.Init(CommonConstants.PANINI_IDEAL);

            ScanStatus status = host.Scan(id);
            ScannedItem first = host.Item(id, 1);
            ScannedItem second = host.Item(id, 2);

            Assert.False(status.IsScanning);
            Assert.Equal(2, status.PagesCount);
            Assert.Equal(FirstMicr, first.micr);
            Assert.NotEmpty(first.frontImage);
            Assert.NotEmpty(first.rearImage);
            Assert.Equal("", second.micr);
        }
    }
}
