/*
 * Starts the host in this process, on a background thread at a free loopback port, and points it
 * at a fresh temporary feeder folder through the SCANNER_FEEDER variable. Tests use its helpers to
 * lay out feeder files and to post JSON calls. Call turns alternating names and values into a flat
 * JSON object and posts it to BaseAddress plus the operation name; Call<T> then asserts success
 * and reads the answer with DataContractJsonSerializer. xUnit shares one instance across the
 * "host" collection, which has parallelization off, so tests run one at a time against the same
 * host and feeder root.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using Leadtools.WebScanning.Host.DataContracts;
using Xunit;

namespace Leadtools.WebScanning.Host.Tests
{
    /// <summary>
    /// The host as Main starts it, on a free localhost port, with its stand-in scanners fed from a folder of the tests'.
    /// </summary>
    public class HostFixture
    {
        public const string Cheque = "cheque";
        public const string Letter = "letter";

        /// <summary>
        /// The sixty-second timeout bounds each blocking .Result call the helpers make.
        /// </summary>
        private readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public HostFixture()
        {
            // A GUID-named folder keeps each fixture's feeder files apart. The twain subfolder
            // must exist before the host starts, and a test renames it to make GetSources fail.
            FeederRoot = Path.Combine(Path.GetTempPath(), "feeder-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(FeederRoot, "twain"));
            // Set in this process before the host thread starts, so Main and everything after it
            // can read the feeder root.
            Environment.SetEnvironmentVariable("SCANNER_FEEDER", FeederRoot);

            // Binding to port 0 makes the OS pick a free port. The listener is stopped straight
            // away so the host can take that port.
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseAddress = $"http://localhost:{port}/";

            // A background thread, so the test run can end without shutting the host down.
            new Thread(() => Program.Main(new[] { BaseAddress })) { IsBackground = true }.Start();
            // Polls GetVersion up to 100 times, 200 ms apart, about 20 seconds in all. If the host
            // never answers, the constructor still returns and the first call fails instead.
            for (int i = 0; i < 100 && !Answers(); i++)
            {
                Thread.Sleep(200);
            }
        }

        public string FeederRoot { get; }

        public string BaseAddress { get; }

        private bool Answers()
        {
            // Connection errors come out of .Result as AggregateException and count as not yet
            // answering, just as a non-success status does.
            try { return client.GetAsync(BaseAddress + "GetVersion").Result.IsSuccessStatusCode; }
            catch (AggregateException) { return false; }
        }

        /// <summary>
        /// Lays a device's feeder anew: each cheque a front image (and the rear image where the data has one),
        /// with its MICR line where one is given.
        /// </summary>
        public void Load(string device, params (string image, string micr)[] cheques)
        {
            string folder = Path.Combine(FeederRoot, device);
            Remove(device);
            Directory.CreateDirectory(folder);
            // The serial comes from string.GetHashCode, which is only stable within one run, so
            // Serial reads the file back instead of computing it again.
            File.WriteAllText(Path.Combine(folder, "serial"), "SN-" + device.GetHashCode().ToString("X"));
            for (int i = 0; i < cheques.Length; i++)
            {
                // Copies every file in the working directory's cheques folder whose name starts
                // with the image name. The prefix becomes the three-digit index and the rest is
                // kept; for example, cheque.x.png at index 1 becomes 001.x.png.
                foreach (string file in Directory.GetFiles("cheques", cheques[i].image + ".*"))
                {
                    File.Copy(file, Path.Combine(folder, $"{i:000}" + Path.GetFileName(file).Substring(cheques[i].image.Length)));
                }
                // A null MICR writes no .micr file, and the tests expect the scan to report an
                // empty MICR for that page.
                if (cheques[i].micr != null)
                {
                    File.WriteAllText(Path.Combine(folder, $"{i:000}.micr"), cheques[i].micr);
                }
            }
        }

        public string Serial(string device) => File.ReadAllText(Path.Combine(FeederRoot, device, "serial"));

        public void Remove(string device)
        {
            if (Directory.Exists(Path.Combine(FeederRoot, device)))
            {
                Directory.Delete(Path.Combine(FeederRoot, device), true);
            }
        }

        public HttpResponseMessage Call(string operation, params object[] namesAndValues)
        {
            // Element 2i is used as a name and 2i+1 as its value; an odd trailing element is
            // dropped by the integer division.
            string body = "{" + string.Join(",", Enumerable.Range(0, namesAndValues.Length / 2)
                .Select(i => $"\"{namesAndValues[2 * i]}\":{Json(namesAndValues[2 * i + 1])}")) + "}";
            return client.PostAsync(BaseAddress + operation, new StringContent(body, Encoding.UTF8, "application/json")).Result;
        }

        public T Call<T>(string operation, params object[] namesAndValues)
        {
            HttpResponseMessage response = Call(operation, namesAndValues);
            string json = response.Content.ReadAsStringAsync().Result;
            // The body is given as the failure message, so a server error shows up in the test
            // output.
            Assert.True(response.IsSuccessStatusCode, json);
            // An empty body, as a void operation returns, gives default(T) instead of a parse
            // error.
            return json.Length == 0 ? default(T) : Read<T>(json);
        }

        public static T Read<T>(string json) =>
            (T)new DataContractJsonSerializer(typeof(T)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));

        /// <summary>
        /// Null becomes the JSON null, booleans become lowercase literals, strings are wrapped in
        /// quotes as they stand, and anything else goes through Convert.ToString.
        /// </summary>
        private static string Json(object value) =>
            value == null ? "null" : value is string text ? $"\"{text}\"" : value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value);

        public string Init(string source) => Call<string>("InitWithSourceName", "manufacturer", "Example Bank Corp", "productFamily", "Receivables Online",
            "version", "V0", "application", "Capture", "sourceName", source, "userData", null);

        public ScanStatus Status(string id, bool isCaptureOne = false) => Call<ScanStatus>("GetScanStatus", "id", id, "userData", null, "isCaptureOne", isCaptureOne);

        /// <summary>
        /// Starts the source, scans, and waits until the scan is over.
        /// </summary>
        public ScanStatus Scan(string id, bool isCaptureOne = false)
        {
            // The order matters: AcquireImages expects a started source, and WaitForScan then
            // polls until the scan is over.
            Call<object>("StartSource", "id", id, "userData", null, "isCaptureOne", isCaptureOne);
            Call<object>("AcquireImages", "id", id, "flags", 0, "userData", null, "isCaptureOne", isCaptureOne);
            return WaitForScan(id, isCaptureOne);
        }

        public ScanStatus WaitForScan(string id, bool isCaptureOne = false)
        {
            ScanStatus status = Status(id, isCaptureOne);
            // Polls every 250 ms for at most 30 seconds and returns the last status even if it
            // still says scanning, so callers check IsScanning themselves.
            for (DateTime end = DateTime.Now.AddSeconds(30); status.IsScanning && DateTime.Now < end; status = Status(id, isCaptureOne))
            {
                Thread.Sleep(250);
            }
            return status;
        }

        /// <summary>
        /// By default asks for a TIFF, and always sends width and height as 0.
        /// </summary>
        public ScannedItem Item(string id, int pageNumber, bool isCaptureOne = false, Leadtools.RasterImageFormat format = Leadtools.RasterImageFormat.Tif, int bpp = 0) =>
            Call<ScannedItem>("GetScannedItem", "id", id, "pageNumber", pageNumber, "format", (int)format, "bpp", bpp,
                "width", 0, "height", 0, "userData", null, "isCaptureOne", isCaptureOne);
    }

    /// <summary>
    /// Ties HostFixture to the "host" collection: one instance for all its tests, run serially, as
    /// the shared feeder folder and sessions need.
    /// </summary>
    [CollectionDefinition("host", DisableParallelization = true)]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
