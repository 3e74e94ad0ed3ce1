namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Format of the Panini Vision API images
    /// </summary>
    public enum ImageFormatType : uint
    {
        /// <summary>
        /// Starts at 1, so a zeroed field of this type names no member.
        /// </summary>
        IMAGEFORMAT_TIFF = 1,
    }
}
