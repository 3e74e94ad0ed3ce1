namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// SnippetProperties: a native data structure defined in epson api
    /// </summary>
    public struct SnippetProperties
    {
        /// <summary>
        /// TRUE if snippet active
        /// </summary>
        public int Enable;          //TRUE if snippet active
        /// <summary>
        /// Front or rear side of a document
        /// </summary>
        public int Front;           //Front or rear side of a document
        /// <summary>
        /// Embedded by value; DeviceParameters holds ten of these in a fixed-size ByValArray.
        /// </summary>
        public Snippet Properties;
    }
}
