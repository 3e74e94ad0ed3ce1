namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Initialize comes before ConnectScanner. ScannerNotInstalled means the source name was not
    /// found. ConnectScanner polls, so it can block until the device is online. Scan reports
    /// missing checks separately from errors, and after ScanErrored the caller can ask for extended
    /// error details. ScanTimeout is in milliseconds.
    /// </summary>
    internal interface IScannerHelper
    {
        /// <summary>
        /// Initializes the scanner
        /// </summary>
        /// <returns>ScannerError.NoError if no error occurred, 
        /// ScannerError.ScannerNotInstalled if the manufacutrer source name could not be discoveres,
        /// or ScannerError.InitializationError if an unknown error occurred</returns>
        ScannerError Initialize();

        /// <summary>
        /// Will open an instance of the checks scanner.  This method will poll the scanner until it is
        /// connected and available.
        /// </summary>
        /// <param name="message">Return any error message</param>
        /// <returns>ScannerError.NoError if no error occurred, 
        /// ScannerError.ScannerNotReadyOnline is scanner not connected on prepared for scanning</returns>
        ScannerError ConnectScanner(ref string message);

        /// <summary>
        /// Check if the scanner is online and ready for scanning
        /// </summary>
        /// <returns>true if online and ready or false otherwise</returns>
        bool isScannerOnline();

        /// <summary>
        /// Check if the feeder has checks loaded
        /// </summary>
        /// <returns>true if checks loade or false otherwise</returns>
        bool isScannerFeeded();

        /// <summary>
        /// Scan the items in the scanner
        /// </summary>
        /// <returns>ScanResult.ScanErrored if a scan error occured, 
        /// the caller can inquire about extended error information, 
        /// ScanResult.ScanTimeOut if the scan timed out,
        /// ScanResult.ScanSuccessful if items were scanned,
        /// ScanResult.ChecksNotLoaded if no checks are loaded for scanning</returns>
        ScanResult Scan();

        /// <summary>
        /// Close the scanner
        /// </summary>
        void Close();

        /// <summary>
        /// Cancels a scan 
        /// </summary>
        void Cancel();

        /// <summary>
        /// The scan timeout in milliseconds
        /// </summary>
        long ScanTimeout { get; set; }
    }
}
