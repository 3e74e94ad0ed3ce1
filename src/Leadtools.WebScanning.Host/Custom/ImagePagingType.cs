namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Paging of the Panini Vision API images
    /// </summary>
    public enum ImagePagingType : uint
    {
        /// <summary>
        /// Zero is also what an unset field of this type holds.
        /// </summary>
        IMAGEPAGING_TOPDOWN = 0,
    }
}
