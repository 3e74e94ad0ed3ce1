// Stand-in for Epson's bank driver (com.epson.bank.driver) for the TM-S1000: a simulated device over
// SCANNER_FEEDER/<device name>/, each cheque <stem>.front.tif, optional <stem>.rear.tif and <stem>.micr,
// fed in name order on the driver's own thread. Only the members the project calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;

namespace com.epson.bank.driver
{
    public enum ErrorCode { Success = 0, ErrNotConnected = -10, ErrNotExec = -20, ErrNoSuchNumInBuf = -30, MicrNoData = -40 }

    [Flags]
    public enum ASB { None = 0, Offline = 0x0008, SCN_X_INIT = 0x0100 }

    public enum Storage { Print }
    public enum OpenType { EDevice }
    public enum PrintingStation { Endorsement }
    public enum PrintBuffer { Clear }
    public enum FunctionType
    {
        Exec = 0x00, SetBaseParam = 0x10, SetMicrParam = 0x11, SetScanFrontParam = 0x12, SetScanBackParam = 0x13, SetProcessParam = 0x15,
        GetBaseDefault = 0x30, GetMicrDefault = 0x31, GetScanFrontDefault = 0x32, GetScanBackDefault = 0x33, GetPrintDefault = 0x34, GetProcessDefault = 0x35
    }
    public enum MainStatus
    {
        DeviceConnection, DeviceExecutionStart, DeviceExecutionCancel, DeviceExecutionEnd, DeviceError, PaperFeederSet, PaperFeederRelease,
        PaperEjected, PrinterError, FrontStampDetect, FrontStampBack, ReverseStampDetect, ReverseStampBack, DcsLogicErrStart, DcsLogicErrEnd,
        ProcessImageCompleted, ProcessImageParsingCompleted, ProcessImageParsingCompleted2, GetMicr, GetMicrCompleted, FilmSet, FilmRelease
    }
    public enum MfMicrFont { Multi }
    public enum MfMicrType { OCR }
    public enum ScanSide { Front, Back }
    public enum ColorDepth { BiLevel }
    public enum Color { BlackAndWhite }
    public enum ExOption { FilterOnNoDeskew }
    public enum Format { Tiff }
    public enum MfScanDpi { Auto = 0 }
    public enum MfEjectType { Always }
    public enum MfErrorSelect { None, Detect }
    public enum MfEject { Cycle0, Cycle1, Cycle2 }
    public enum MfStamp { None, Print }
    public enum MfCancel { Invalid, Valid }

    public class MFBase { }
    public class MFPrint { }
    public class MFProcess { }

    public class MFMicr
    {
        public MfMicrFont Font { get; set; }
        public MfMicrType MicrOcrSelect { get; set; }
        public bool Parsing { get; set; }
        public string MicrStr { get; internal set; }
        public ErrorCode Ret { get; internal set; }
    }

    public class MFScan
    {
        public Image Image { get; internal set; }
        public Stream Data { get; internal set; }
        public MfScanDpi Resolution { get; internal set; }
    }

    public class MFDevice
    {
        private const int FeedMilliseconds = 300;

        private readonly string folder;
        private readonly List<string> fed = new List<string>();
        private bool statusBack;
        private bool cancelled;
        private ScanSide face;
        private Thread feeder;

        public delegate void SCNMICRStatusCallbackHandler(int iTransactionNumber, MainStatus mainStatus, ErrorCode subStatus, string portName);

        public event SCNMICRStatusCallbackHandler SCNMICRStatusCallback;

        public MFDevice(OpenType type, string name)
        {
            folder = Folder(name);
            LastError = Directory.Exists(folder) ? ErrorCode.Success : ErrorCode.ErrNotConnected;
        }

        public ErrorCode LastError { get; private set; }

        public ASB Status =>
            LastError != ErrorCode.Success ? ASB.Offline : Cheques().Length == 0 ? ASB.SCN_X_INIT : ASB.None;

        private static string Folder(string name) => Path.Combine(Environment.GetEnvironmentVariable("SCANNER_FEEDER") ?? "", name);

        // The driver serves the TM-S1000 only.
        public static ErrorCode ESCNEnable(Storage storage) =>
            Directory.Exists(Folder("TM-S1000U")) ? ErrorCode.Success : ErrorCode.ErrNotConnected;

        private string[] Cheques() =>
            Directory.GetFiles(folder, "*.front.tif").OrderBy(f => f, StringComparer.Ordinal).ToArray();

        private ErrorCode Connected() => LastError == ErrorCode.Success ? ErrorCode.Success : ErrorCode.ErrNotConnected;

        public ErrorCode SCNMICRSetStatusBack()
        {
            statusBack = Connected() == ErrorCode.Success;
            return Connected();
        }

        public ErrorCode SCNMICRCancelStatusBack()
        {
            statusBack = false;
            return Connected();
        }

        public ErrorCode SetPrintStation(PrintingStation station) => Connected();

        public ErrorCode BufferedPrint(PrintBuffer buffer) => Connected();

        public ErrorCode SCNMICRFunctionContinuously(object data, FunctionType function) => Connected();

        public ErrorCode SCNMICRFunctionContinuously(FunctionType function)
        {
            if (function != FunctionType.Exec || Connected() != ErrorCode.Success) return ErrorCode.ErrNotExec;
            if (feeder != null && feeder.IsAlive) return ErrorCode.ErrNotExec;
            cancelled = false;
            feeder = new Thread(Feed) { IsBackground = true };
            feeder.Start();
            return ErrorCode.Success;
        }

        private void Feed()
        {
            string[] cheques = Cheques();
            for (int i = 0; i < cheques.Length && !cancelled; i++)
            {
                Thread.Sleep(FeedMilliseconds);
                if (cancelled) break;
                lock (fed) fed.Add(cheques[i]);
                Raise(fed.Count - 1, MainStatus.GetMicrCompleted);
            }
            if (!cancelled) Raise(0, MainStatus.ProcessImageCompleted);
        }

        private void Raise(int transaction, MainStatus status)
        {
            if (statusBack) SCNMICRStatusCallback?.Invoke(transaction, status, ErrorCode.Success, "TM-S1000U");
        }

        public ErrorCode SCNMICRCancelFunction(MfEjectType eject)
        {
            cancelled = true;
            return Connected();
        }

        public ErrorCode CloseMonPrinter()
        {
            cancelled = true;
            LastError = ErrorCode.ErrNotConnected;
            return ErrorCode.Success;
        }

        private string Fed(int transaction, string suffix)
        {
            string front;
            lock (fed) front = transaction >= 0 && transaction < fed.Count ? fed[transaction] : null;
            if (front == null) return null;
            string stem = Path.GetFileName(front.Substring(0, front.LastIndexOf(".front.tif", StringComparison.Ordinal)));
            return suffix == "front" ? front : Directory.GetFiles(folder, stem + suffix).FirstOrDefault();
        }

        public ErrorCode GetMicrText(int transaction, MFMicr micr)
        {
            if (Fed(transaction, "front") == null) return ErrorCode.ErrNoSuchNumInBuf;
            string file = Fed(transaction, ".micr");
            micr.MicrStr = (file != null ? File.ReadAllText(file).Trim() : "") + "\0";
            micr.Ret = file != null ? ErrorCode.Success : ErrorCode.MicrNoData;
            return micr.Ret;
        }

        public ErrorCode SCNSelectScanFace(ScanSide side)
        {
            face = side;
            return Connected();
        }

        public ErrorCode SCNSetImageQuality(ColorDepth depth, int brightness, Color color, ExOption option) => Connected();

        public ErrorCode SCNSetImageFormat(Format format) => Connected();

        public ErrorCode GetScanImage(int transaction, MFScan scan)
        {
            string front = Fed(transaction, "front");
            if (front == null) return ErrorCode.ErrNoSuchNumInBuf;
            var frontImage = new Bitmap(new MemoryStream(File.ReadAllBytes(front)));
            string rear = Fed(transaction, ".rear.tif");
            Bitmap image = face == ScanSide.Front ? frontImage : rear != null ? new Bitmap(new MemoryStream(File.ReadAllBytes(rear))) : Blank(frontImage);
            var data = new MemoryStream();
            image.Save(data, ImageFormat.Tiff);
            data.Position = 0;
            scan.Image = image;
            scan.Data = data;
            scan.Resolution = (MfScanDpi)(int)Math.Round(image.HorizontalResolution);
            return ErrorCode.Success;
        }

        // A cheque with no rear image file has a blank back.
        private static Bitmap Blank(Bitmap front)
        {
            var blank = new Bitmap(front.Width, front.Height);
            using (Graphics g = Graphics.FromImage(blank)) g.Clear(System.Drawing.Color.White);
            blank.SetResolution(front.HorizontalResolution, front.VerticalResolution);
            return blank;
        }
    }
}
