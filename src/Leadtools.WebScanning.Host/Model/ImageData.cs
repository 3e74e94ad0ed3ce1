using Leadtools.WebScanning.Host.Custom;
using Leadtools.WebScanning.Host.DataContracts;

namespace Leadtools.WebScanning.Host.Model
{
    /// <summary>
    /// Defines JSON object that represents the image
    /// </summary>
    public class ImageData
    {
        /// <summary>
        /// Front Image Height
        /// </summary>
        public int FImageHeight { get; set; }

        /// <summary>
        /// Front Image Width
        /// </summary>
        public int FImageWidth { get; set; }

        /// <summary>
        /// Front Image Horizontal Resolution
        /// </summary>
		public float FHorizontalResoultion { get; set; }

        /// <summary>
        /// Front Image Vertical Resolution
        /// </summary>
		public float FVerticalResolution { get; set; }

        /// <summary>
        /// Rear Image Height
        /// </summary>
		public int RImageHeight { get; set; }

        /// <summary>
        /// Rear image Width
        /// </summary>
		public int RImageWidth { get; set; }

        /// <summary>
        /// Rear Image Horizontal Resolution
        /// </summary>
		public float RHorizontalResoultion { get; set; }

        /// <summary>
        /// Rear Image Vertical Resolution
        /// </summary>
		public float RVerticalResolution { get; set; }

        /// <summary>
        /// Contains Front image data
        /// </summary>
		public byte[] FrontImageData { get; set; }

        /// <summary>
        /// Contains Rear Image Data
        /// </summary>
		public byte[] RearImageData { get; set; }

        /// <summary>
        /// Indicates whether an error occurred while reading the micr
        /// </summary>
        public bool ErrorInMicr { get; set; }

        /// <summary>
        /// Micr Confidence Level
        /// </summary>
		public int MicrConfidence
        {
            get
            {
                // Gives 100 only for a MICR of 1 to 128 characters read without error, and 0
                // otherwise. For example, a 129-character codeline gives 0.
                return string.IsNullOrEmpty(Micr) || Micr.Length <= 0 || Micr.Length > 128 || ErrorInMicr ? 0 : 100;
            }
        }

        /// <summary>
        /// Contains micr string for an image
        /// </summary>
        public string Micr { get; set; }

        /// <summary>
        /// The cheque's images and MICR, a cheque image when the front is of a cheque's size
        /// </summary>
        public ScannedItem ToScannedItem()
        {
            // Pixels divided by DPI gives inches, so 1200 px at 200 dpi is 6.0 in. A zero
            // resolution gives Infinity or NaN, and every range test below then fails, so
            // isCheckImage is false.
            float width = FImageWidth / FHorizontalResoultion;
            float height = FImageHeight / FVerticalResolution;
            return new ScannedItem()
            {
                frontImage = FrontImageData,
                rearImage = RearImageData,
                micr = Micr,
                isCheckImage = width >= CommonConstants.MIN_CHECK_WIDTH_INCHES && width <= CommonConstants.MAX_CHECK_WIDTH_INCHES
                    && height >= CommonConstants.MIN_CHECK_HEIGHT_INCHES && height <= CommonConstants.MAX_CHECK_HEIGHT_INCHES
            };
        }
    }
}
