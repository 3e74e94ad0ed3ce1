using Leadtools;

namespace QuasaVia.Capture.ScannerControl.Implementations.PaniniScannerControl
{
    public class ImageTransaction
    {
        public RasterImage FrontImage { get; set; }
        public RasterImage RearImage { get; set; }
        public string Micr { get; set; }
        public int MicrConfidence { get; set; }
    }
}
