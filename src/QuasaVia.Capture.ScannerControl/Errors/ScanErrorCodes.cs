namespace QuasaVia.Capture.ScannerControl.Errors
{
    /// <summary>
    /// The codes a scanner control puts in ScanError.Code
    /// </summary>
    public static class ScanErrorCodes
    {
        /// <summary>
        /// Zero means no error. PaniniScannerControlImpl.GetStatus always reports this code.
        /// </summary>
        public const int Success = 0;
    }
}
