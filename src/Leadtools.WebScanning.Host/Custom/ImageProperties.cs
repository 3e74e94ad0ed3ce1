using System.Runtime.InteropServices;

namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// ImageProperties: a native  data structure defined in epson api, Common parameters for image scanning
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ImageProperties
    {
        /// <summary>
        /// Sequential layout means field order and 32-bit widths must mirror the native struct:
        /// five 4-byte fields, 20 bytes in all. DeviceParameters embeds four of these, 80 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint Format;

        /// <summary>
        /// Paging of image
        /// </summary>
        public uint Paging;                 //Paging of image

        /// <summary>
        /// Desired resolution, dpi
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint Resolution;             //Desired resolution, dpi

        /// <summary>
        /// Number of bits per pistel ( 1, 8 or 24 )
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ColorDepth;             //Number of bits per pistel ( 1, 8 or 24 )

        /// <summary>
        /// Threshold value of black and white convertion
        /// </summary>
        public uint Threshold;              //Threshold value of black and white convertion
    }
}
