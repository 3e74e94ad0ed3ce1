namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Snippet Properties:a native data structure defined in epson api
    /// </summary>
    public struct Snippet
    {
        /// <summary>
        /// X position
        /// </summary>
        public uint Xposition;
        /// <summary>
        /// Y position
        /// </summary>
        public uint Yposition;
        /// <summary>
        /// Snippet width
        /// </summary>
        public uint Width;
        /// <summary>
        /// Snippet height
        /// </summary>
        public uint Height;
        /// <summary>
        /// Snippet rotation value
        /// </summary>
        public uint Orientation;
        /// <summary>
        /// Snippet color value
        /// </summary>
        public uint Color;
        /// <summary>
        /// Snippet compression value
        /// </summary>
        public uint Compression;


        /// <summary>
        /// Unit of measure
        /// </summary>
        public int Millimeters;       //Unit of measure
    }
}
