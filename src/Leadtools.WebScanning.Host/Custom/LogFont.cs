using System.Runtime.InteropServices;

namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// LOGFONT: the native logical font  data structure,a native data structure defined in epson api
    /// </summary>
    public struct LogFont
    {
        /// <summary>
        /// Five ints then eight bytes, in this order, matching the Win32 LOGFONT layout. Structs
        /// marshal sequentially by default, so reordering fields breaks it. The face name holds 32
        /// characters including the terminator.
        /// </summary>
        public int height;          // logical height of font
        public int width;           // logical average character width
        public int escapement;      // angle of escapement
        public int orientation;     // base-line orientation angle
        public int weight;          // font weight
        public byte italic;         // italic attribute flag
        public byte underline;      // underline attribute flag
        public byte strikeOut;      // strikeout attribute flag
        public byte charSet;        // character set identifier
        public byte outPrecision;   // output precision
        public byte clipPrecision;  // clipping precision
        public byte quality;        // output quality
        public byte pitchAndFamily; // pitch and family

        /// <summary>
        /// Font face name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] faceName;
    }
}
