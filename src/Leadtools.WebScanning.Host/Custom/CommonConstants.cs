/*
 * Holds the shared constants for the scanning host. These are user-facing message texts,
 * source-name strings for particular scanners, the application identity, the accepted check size
 * range in inches, and numeric error codes with their messages. Everything is a compile-time
 * const, so other assemblies that use these values keep the copy they were built with until they
 * are rebuilt.
 */
namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Defines static strings and constants used in this project
    /// </summary>
    public static class CommonConstants
    {
        /// <summary>
        /// SMsgInformation and SMsgWarning end in ": " and SMsgInitalizeScanner ends in ":", so
        /// each reads as a prefix for more text. The other messages are complete sentences.
        /// </summary>
        public const string SMsgScannerNotInstalled = "Selected scanner is not installed on this machine.  Please select a different scanner.";
        public const string SMsgError = "Scanner Error";
        public const string SMsgInitalizeScanner = "Error initializing scanner:";
        public const string SMsgScannerNotReady = "The scanner is not ready.  Please wait or turn it on.";
        public const string SMsgInformation = "Information: ";
        public const string SMsgLoadChecks = "Please load the checks or documents in the scanner, then press OK to scan.";
        public const string SMsgLoadChecksScanAgain = "Please load the checks or documents in the scanner, scan again.";
        public const string SMsgScannerStatus = "Can't determine scanner status.  Please correct before using this page.";
        public const string SMsgWarning = "Warning: ";
        public const string SMsgTimeout = "Scan timedout";

        /// <summary>
        /// These source names mix lowercase and mixed case, so any match against reported TWAIN
        /// source names depends on whether the comparison ignores case.
        /// </summary>
        public const string EPSON_CAPTUREONE = "epson tm-s1000 twain2.0";
        public const string SIMULTATION_MODE = "Simulation Mode";
        public const string PANINI_VISION_X = "panini twain interfaceX";
        public const string EPSON_DS760 = "epson ds-760-860";
        public const string EPSON_DS770 = "EPSON DS-770";
        public const string DOCUCAP = "docucap";
        public const string SMARTSOURCE_ADAPTIVE = "adaptive";
        public const string PANINI_IDEAL = "Panini Twain Interface";
        public const string EPSON = "Epson";
        public const string CHECK_SCANNER = "Check Scanner";
        /// <summary>
        /// This identity matches the manufacturer, productFamily, version and application
        /// parameters of InitWithSourceName.
        /// </summary>
        public const string MANUFACTURER = "Example Bank Corp";
        public const string PRODUCT_FAMILY = "Receivables Online";
        public const string PRODUCT_VERSION = "V0";
        public const string APPLICATION = "Capture";
        /*
         *  For ROL, checks should meet the following criteria to be accepted:
            Minimum Length = 3.5″ (short edge 76mm)
            Maximum Length = 9.5″ (long edge 241mm)
            Minimum Height = 2.1″ (54mm)
            Maximum Height = 4.5″ (114mm)
            Check Min 2.144 X 4.108 (Inches)
            Check Max 4.558 X 9.449 (Inches)
         */
        public const float MIN_CHECK_HEIGHT_INCHES = 2.144f;
        /// <summary>
        /// Heights bound the short edge and widths bound the long edge. For example, a 2.75 x 6
        /// inch check falls inside both ranges, while a 2.0 x 6 inch check is under the minimum
        /// height.
        /// </summary>
        public const float MIN_CHECK_WIDTH_INCHES = 4.108f;
        public const float MAX_CHECK_HEIGHT_INCHES = 4.558f;
        public const float MAX_CHECK_WIDTH_INCHES = 9.449f;

        /// <summary>
        /// These codes start at 1000, so they do not overlap the ScannerError values 0 to 4.
        /// INVALID_SESSION_MESSAGE goes with INVALID_SESSION_CODE.
        /// </summary>
        public const int INVALID_SESSION_CODE = 1000;
        public const int ERROR_GETTING_SOURCES = 1001;
        public const string INVALID_SESSION_MESSAGE = "Invalid Session ID or Session Not Initialized";
    }
}
