using System.Runtime.InteropServices;

namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// AParameter: a native data structure defined in epson api, a A Parameter block used to get or set endorse print information	
    /// </summary>
    public struct AParameter
    {
        /// <summary>
        /// Descrition on the button
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35)]
        public char[] sDescription;//[35];           //Descrition on the button

        /// <summary>
        /// Unit for display
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public char[] sUnit;//[5];          //Unit for display

        /// <summary>
        /// Current Value
        /// </summary>
        public ushort intValue;         //Current Value

        /// <summary>
        /// Default Value
        /// </summary>
        public ushort intDefault;       //Default Value

        /// <summary>
        /// Min. Value
        /// </summary>
        public ushort intMin;           //Min. Value

        /// <summary>
        /// Max. Value
        /// </summary>
        public ushort intMax;           //Max. Value
    }
}
