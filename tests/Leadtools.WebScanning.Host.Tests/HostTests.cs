/*
 * Checks session handling over HTTP. GetVersion must answer a plain GET, and each
 * InitWithSourceName must give a new id while the earlier id stops being valid. A bad id is
 * reported as an error inside a successful GetScanStatus, but StartSource refuses it with HTTP 500
 * and includes the message.
 */
using System.Net;
using Leadtools.WebScanning.Host.Custom;
using Xunit;

namespace Leadtools.WebScanning.Host.Tests
{
    [Collection("host")]
    public class HostTests
    {
        private readonly HostFixture host;

        public HostTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void GetVersionAnswersAGet()
        {
            // Uses a separate HttpClient and a GET, unlike the fixture's POST helpers, and expects
            // the assembly version as a JSON string.
            string json = new System.Net.Http.HttpClient().GetStringAsync(host.BaseAddress + "GetVersion").Result;

            Assert.Equal(typeof(Program).Assembly.GetName().Version.ToString(), HostFixture.Read<string>(json));
        }

        [Fact]
        public void InitWithSourceNameStartsANewSession()
        {
            string first = host.Init(CommonConstants.EPSON_DS770);
            string second = host.Init(CommonConstants.EPSON_DS770);

            Assert.False(string.IsNullOrEmpty(first));
            Assert.NotEqual(first, second);
            // Only the newest session stays valid, so the first id now reports
            // INVALID_SESSION_CODE.
            Assert.Equal(CommonConstants.INVALID_SESSION_CODE, host.Status(first).Error.Code);
        }

        [Fact]
        public void AnotherSessionIdIsInvalid()
        {
            host.Init(CommonConstants.EPSON_DS770);

            // The same bad id is answered in two ways: inside the status body here, and as an HTTP
            // 500 from StartSource.
            var status = host.Status("another");
            var refused = host.Call("StartSource", "id", "another", "userData", null, "isCaptureOne", false);

            Assert.Equal(CommonConstants.INVALID_SESSION_CODE, status.Error.Code);
            Assert.Equal(CommonConstants.INVALID_SESSION_MESSAGE, status.Error.Message);
            Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
            Assert.Contains(CommonConstants.INVALID_SESSION_MESSAGE, refused.Content.ReadAsStringAsync().Result);
        }
    }
}
