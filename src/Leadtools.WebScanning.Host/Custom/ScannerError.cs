namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Errors enumeration for the scanner.
    /// </summary>
    public enum ScannerError : int
    {
        /// <summary>
        /// NoError is 0, so a default ScannerError means success.
        /// </summary>
        NoError = 0,
        ScannerNotInstalled,
        InitializationError,
        FunctionalityNotSupported,
        ScannerNotReadyOrOnline
    }
}
