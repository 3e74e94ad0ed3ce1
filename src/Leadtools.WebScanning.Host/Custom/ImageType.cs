namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Index of an image in the Panini Vision API ImagesStruct
    /// </summary>
    public enum ImageType : uint
    {
        /// <summary>
        /// These are indexes into the five-entry CompImage array of ImagesStruct, so values stay
        /// below 5.
        /// </summary>
        IMAGE_SUBSTRATE_FRONT = 0,
        IMAGE_SUBSTRATE_REAR = 2,
    }
}
