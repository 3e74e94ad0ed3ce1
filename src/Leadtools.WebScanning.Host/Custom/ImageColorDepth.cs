namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Color depth of the Panini Vision API images
    /// </summary>
    public enum ImageColorDepth : uint
    {
        /// <summary>
        /// Eight bits per pixel, which gives the 256 gray levels in the name.
        /// </summary>
        COLORDEPTH_256GRAYS = 8,
    }
}
