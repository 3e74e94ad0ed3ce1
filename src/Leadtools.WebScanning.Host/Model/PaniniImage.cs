namespace Leadtools.WebScanning.Host.Model
{
    /// <summary>
    /// A document scanned by the Panini Vision API and its images
    /// </summary>
    public class PaniniImage
    {
        /// <summary>
        /// The same uint type as the documentId that SetPocket takes.
        /// </summary>
        public uint DocumentId { get; set; }

        public ImageData DocumentImage { get; set; }
    }
}
