using System.Runtime.InteropServices;

namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// DeviceParameters: a native data structure defined in epson api
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DeviceParameters
    {
        /// <summary>
        /// = TRUE if Micr enabled
        /// </summary>
        public int bMICREnable;                 //= TRUE if Micr enabled

        /// <summary>
        /// Micr Font
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint nMICRFont;

        /// <summary>
        /// = TRUE if Micr samples enabled
        /// </summary>
        public int bMICRSaveSamples;            //= TRUE if Micr samples enabled

        /// <summary>
        /// Micr spaces
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint nMICRSpaces;

        /// <summary>
        /// Reject symbol
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public char nRejectSymbol;

        /// <summary>
        /// Reserved
        /// </summary>
        public uint nReserved;

        /// <summary>
        /// Reserved
        /// </summary>
        public int bReserved;

        /// <summary>
        /// Common parameters
        /// </summary>
        public ImageProperties Front1;

        /// <summary>
        /// Common parameters
        /// </summary>
        public ImageProperties Front2;

        /// <summary>
        /// Common parameters
        /// </summary>
        public ImageProperties Rear1;

        /// <summary>
        /// Common parameters
        /// </summary>
        public ImageProperties Rear2;

        /// <summary>
        /// Snippet properties
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public SnippetProperties[] Snippets;    //Snippet properties

        /// <summary>
        /// = TRUE if print enabled
        /// </summary>
        public int bPrintEnable;                //= TRUE if print enabled

        /// <summary>
        /// = TRUE if one document is scanned
        /// </summary>
        public int bOneDoc;                     //= TRUE if one document is scanned

        /// <summary>
        /// Mode for images feeding
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint nFeedingMode;               //Mode for images feeding
    }
}
