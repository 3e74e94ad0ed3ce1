// Stand-in for LEADTOOLS TWAIN: a simulated data source manager over SCANNER_FEEDER/twain/,
// one folder a source, each cheque <stem>.front.tif, optional <stem>.rear.tif and <stem>.micr.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Leadtools.Twain
{
    public enum TwainCapabilityType
    {
        XFERCOUNT = 0x0001,
        ICAP_COMPRESSION = 0x0100,
        ICAP_PIXELTYPE = 0x0101,
        ImagePixelType = 0x0101,
        FeederLoaded = 0x1002,
        AUTOFEED = 0x1007,
        DeviceOnline = 0x100F,
        AUTOSCAN = 0x1010,
        CAP_DUPLEXENABLED = 0x1013,
        DuplexEnabled = 0x1013,
        SerialNumber = 0x1024,
        CAP_MICRENABLED = 0x1058,
        MicrEnabled = 0x1058,
        ICAP_BRIGHTNESS = 0x1101,
        ICAP_IMAGEFILEFORMAT = 0x110C,
        ICAP_PIXELFLAVOR = 0x111F,
        ImagePixelFlavor = 0x111F,
        ICAP_THRESHOLD = 0x1123,
        ICAP_AUTOMATICBORDERDETECTION = 0x1150,
        ICAP_AUTOMATICDESKEW = 0x1151
    }

    public enum TwainCapabilityValue
    {
        PixelTypeBW = 0,
        PixelFlavorChocolate = 0
    }

    public enum TwainItemType
    {
        Int8, Int16, Int32, Uint8, Uint16, Uint32, Bool, Fix32, Frame, Str32, Str64, Str128, Str255, Handle
    }

    public enum TwainContainerType { OneValue }

    public enum TwainSetCapabilityMode { Set }

    public enum TwainGetCapabilityMode { GetCurrent }

    [Flags]
    public enum TwainStartupFlags { None = 0 }

    [Flags]
    public enum TwainUserInterfaceFlags { None = 0, Show = 1, Modal = 2 }

    public enum TwainExtendedImage { }

    public enum TwainConditionCode { Success = 0, Bummer = 1, DataNotAvailable = 2 }

    public class TwainException : Exception
    {
        public TwainException(string message) : base(message) { }
    }

    public class TwainSourceInformation
    {
        public string ProductName { get; internal set; }
        public string Manufacturer { get; internal set; }
        public string ProductFamily { get; internal set; }
    }

    public class TwainCapabilityInformation
    {
        public TwainCapabilityType Type { get; set; }
        public TwainContainerType ContainerType { get; set; }
    }

    public class TwainOneValueCapability
    {
        public TwainItemType ItemType { get; set; }
        public object Value { get; set; }
    }

    public class TwainCapability : IDisposable
    {
        public TwainCapabilityInformation Information { get; } = new TwainCapabilityInformation();
        public TwainOneValueCapability OneValueCapability { get; } = new TwainOneValueCapability();

        public void Dispose() { }
    }

    public class TwainInformation
    {
        internal object Item;
        public TwainExtendedImage InfoId { get; set; }
        public TwainItemType ItemType { get; set; }
        public TwainConditionCode ConditionCode { get; internal set; } = TwainConditionCode.DataNotAvailable;
        public object GetItem(int index, int subIndex) => Item;
    }

    public class TwainExtraImageInformation : IDisposable
    {
        private readonly TwainInformation[] information;

        public TwainExtraImageInformation(int count)
        {
            information = Enumerable.Range(0, count).Select(i => new TwainInformation()).ToArray();
        }

        public TwainInformation GetInformation(int index) => information[index];

        internal IEnumerable<TwainInformation> All => information;

        public void Dispose() { }
    }

    public class TwainAcquirePageEventArgs : EventArgs
    {
        public TwainAcquirePageEventArgs(RasterImage image) { Image = image; }
        public RasterImage Image { get; }
    }

    public class TwainSession
    {
        private const int MicrExtendedImageInfo = 0x1243;
        private const uint GMEM_MOVEABLE = 0x0002;
        private static readonly TwainCapabilityType[] ReadOnlyCapabilities =
            { TwainCapabilityType.DeviceOnline, TwainCapabilityType.FeederLoaded, TwainCapabilityType.SerialNumber };
        // Capabilities set are kept by the data source manager, per source.
        private static readonly Dictionary<string, Dictionary<TwainCapabilityType, object>> capabilities =
            new Dictionary<string, Dictionary<TwainCapabilityType, object>>(StringComparer.OrdinalIgnoreCase);

        private bool started;
        private string source;
        private string currentMicr;

        [DllImport("kernel32.dll", ExactSpelling = true)]
        private static extern IntPtr GlobalAlloc(uint flags, UIntPtr bytes);

        [DllImport("kernel32.dll", ExactSpelling = true)]
        private static extern IntPtr GlobalLock(IntPtr handle);

        [DllImport("kernel32.dll", ExactSpelling = true)]
        private static extern bool GlobalUnlock(IntPtr handle);

        public event EventHandler<TwainAcquirePageEventArgs> AcquirePage;

        /// <summary>
        /// The resolution is only stored in this stub and does not change the acquired images,
        /// which keep the resolution read from their files, whereas LEADTOOLS applies it to the
        /// selected source.
        /// </summary>
        public SizeF Resolution { get; set; }

        public bool EnableDuplexScanning
        {
            get => Current(TwainCapabilityType.DuplexEnabled) is true;
            set => Capabilities()[TwainCapabilityType.DuplexEnabled] = value;
        }

        private static string Root => Path.Combine(Environment.GetEnvironmentVariable("SCANNER_FEEDER") ?? "", "twain");

        private static string[] SourceNames() =>
            Directory.Exists(Root) ? Directory.GetDirectories(Root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray() : new string[0];

        // With no source selected, TWAIN opens the default one: here the first.
        private string Source
        {
            get
            {
                if (!started) throw new TwainException("The TWAIN session is not started");
                return source ?? SourceNames().FirstOrDefault() ?? throw new TwainException("No TWAIN source is installed");
            }
        }

        private string Folder => Path.Combine(Root, Source);

        private Dictionary<TwainCapabilityType, object> Capabilities()
        {
            if (!capabilities.TryGetValue(Source, out var values))
            {
                capabilities[Source] = values = new Dictionary<TwainCapabilityType, object>();
            }
            return values;
        }

        private string[] Cheques() =>
            Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.front.tif").OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];

        private object Current(TwainCapabilityType type)
        {
            switch (type)
            {
                case TwainCapabilityType.DeviceOnline: return Directory.Exists(Folder);
                case TwainCapabilityType.FeederLoaded: return Cheques().Length > 0;
                case TwainCapabilityType.SerialNumber:
                    string serial = Path.Combine(Folder, "serial");
                    return File.Exists(serial) ? File.ReadAllText(serial).Trim() : throw new TwainException("Capability not supported");
            }
            if (Capabilities().TryGetValue(type, out object value)) return value;
            if (type == TwainCapabilityType.MicrEnabled) return Directory.GetFiles(Folder, "*.micr").Length > 0;
            if (type == TwainCapabilityType.DuplexEnabled) return false;
            throw new TwainException("Capability not supported");
        }

        /// <summary>
        /// Every argument is ignored and only the twain folder under SCANNER_FEEDER is checked,
        /// whereas LEADTOOLS registers the application identity given here with the TWAIN data
        /// source manager.
        /// </summary>
        public void Startup(IWin32Window owner, string manufacturer, string productFamily, string version, string application, TwainStartupFlags flags)
        {
            if (!Directory.Exists(Root)) throw new TwainException("The TWAIN data source manager is not installed");
            started = true;
        }

        public void Shutdown()
        {
            started = false;
            source = null;
        }

        public TwainSourceInformation[] GetSources()
        {
            if (!started) throw new TwainException("The TWAIN session is not started");
            return SourceNames().Select(n => new TwainSourceInformation { ProductName = n, Manufacturer = n.Split(' ')[0], ProductFamily = n }).ToArray();
        }

        public DialogResult SelectSource(string name)
        {
            if (!started) throw new TwainException("The TWAIN session is not started");
            source = SourceNames().FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new TwainException($"No TWAIN source named {name}");
            return DialogResult.OK;
        }

        /// <summary>
        /// Does nothing in this stub, whereas in LEADTOOLS it decides whether a progress indicator
        /// is shown while pages are transferred.
        /// </summary>
        public void ShowProgressIndicator(bool show) { }

        public TwainCapabilityType[] QuerySupportedCapabilities()
        {
            var supported = new HashSet<TwainCapabilityType>(Capabilities().Keys)
            {
                TwainCapabilityType.DeviceOnline, TwainCapabilityType.FeederLoaded, TwainCapabilityType.DuplexEnabled, TwainCapabilityType.MicrEnabled
            };
            if (File.Exists(Path.Combine(Folder, "serial"))) supported.Add(TwainCapabilityType.SerialNumber);
            return supported.ToArray();
        }

        public void SetCapability(TwainCapability capability, TwainSetCapabilityMode mode)
        {
            if (ReadOnlyCapabilities.Contains(capability.Information.Type))
                throw new TwainException($"Capability {capability.Information.Type} is read-only");
            Capabilities()[capability.Information.Type] = capability.OneValueCapability.Value;
        }

        public TwainCapability GetCapability(TwainCapabilityType type, TwainGetCapabilityMode mode)
        {
            var capability = new TwainCapability();
            capability.Information.Type = type;
            capability.Information.ContainerType = TwainContainerType.OneValue;
            capability.OneValueCapability.Value = Current(type);
            return capability;
        }

        public TwainCapability QueryCapability(TwainCapabilityType type) => GetCapability(type, TwainGetCapabilityMode.GetCurrent);

        // MICR of the page being transferred, as a global-memory handle (extended image info 0x1243).
        public void UpdateExtraImageInformation(TwainExtraImageInformation information)
        {
            foreach (TwainInformation info in information.All.Where(i => (int)i.InfoId == MicrExtendedImageInfo))
            {
                if (currentMicr == null) { info.ConditionCode = TwainConditionCode.DataNotAvailable; continue; }
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(currentMicr + "\0");
                IntPtr handle = GlobalAlloc(GMEM_MOVEABLE, (UIntPtr)bytes.Length);
                Marshal.Copy(bytes, 0, GlobalLock(handle), bytes.Length);
                GlobalUnlock(handle);
                info.Item = (uint)handle.ToInt64();
                info.ConditionCode = TwainConditionCode.Success;
            }
        }

        /// <summary>
        /// The flags are ignored, so no source user interface is shown, unlike LEADTOOLS, where the
        /// Show flag opens the source's own dialog. Pages come from the cheque files in name order:
        /// each front, then its rear or a blank white page when duplex is enabled.
        /// </summary>
        public DialogResult Acquire(TwainUserInterfaceFlags flags)
        {
            bool duplex = EnableDuplexScanning;
            foreach (string front in Cheques())
            {
                string stem = front.Substring(0, front.LastIndexOf(".front.tif", StringComparison.Ordinal));
                string micr = stem + ".micr";
                string rear = stem + ".rear.tif";
                Bitmap frontImage = Load(front);
                currentMicr = File.Exists(micr) ? File.ReadAllText(micr).Trim() : null;
                AcquirePage?.Invoke(this, new TwainAcquirePageEventArgs(new RasterImage(frontImage)));
                currentMicr = null;
                if (duplex) AcquirePage?.Invoke(this, new TwainAcquirePageEventArgs(new RasterImage(File.Exists(rear) ? Load(rear) : Blank(frontImage))));
            }
            return DialogResult.OK;
        }

        private static Bitmap Load(string file) => new Bitmap(new MemoryStream(File.ReadAllBytes(file)));

        // A cheque with no rear image file has a blank back.
        private static Bitmap Blank(Bitmap front)
        {
            var blank = new Bitmap(front.Width, front.Height);
            using (Graphics g = Graphics.FromImage(blank)) g.Clear(Color.White);
            blank.SetResolution(front.HorizontalResolution, front.VerticalResolution);
            return blank;
        }
    }
}
