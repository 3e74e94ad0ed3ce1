namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// MICR font of the Panini Vision API
    /// </summary>
    public enum FontType : uint
    {
        /// <summary>
        /// The value is the uint that the Vision API gets for this font.
        /// </summary>
        MICR_CMC7 = 1,
    }
}
