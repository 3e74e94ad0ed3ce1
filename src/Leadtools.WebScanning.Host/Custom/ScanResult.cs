namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Result of a scan performed by the scanner
    /// </summary>
    public enum ScanResult : int
    {
        /// <summary>
        /// ScanErrored is 0, so a default ScanResult reads as an error.
        /// </summary>
        ScanErrored = 0,
        ScanTimeOut,
        ScanSuccessful,
        ChecksNotLoaded
    }
}
