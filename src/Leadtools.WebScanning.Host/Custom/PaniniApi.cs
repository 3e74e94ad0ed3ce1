/*
 * Declares the P/Invoke entry points into VisionAPI.dll that the Panini code calls. Each static
 * extern method binds to the native export with its own name. Integer results come back as the
 * return value, and answers come back through ref parameters or StringBuilder buffers.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// PaniniApi: the calls into the Panini Vision API library
    /// </summary>
    public static class PaniniApi
    {
        private const string VISIONAPI = "VisionAPI.dll";

        [DllImport(VISIONAPI)]
        public static extern int VApiSetDeviceEngine(uint engine);

        /// <summary>
        /// SetLastError = true makes the marshaller save the native last-error code after StartUp,
        /// so Marshal.GetLastWin32Error can read it. None of the other imports here set it.
        /// </summary>
        [DllImport(VISIONAPI, SetLastError = true)]
        public static extern uint StartUp(IntPtr hWnd, int message);

        [DllImport(VISIONAPI)]
        public static extern int ShutDown(uint deviceId);

        /// <summary>
        /// A ref parameter passes the caller's variable by address, so the native call can write
        /// its answer into it. The same holds for IsFeederEmpty, GetDeviceError and GetApiError.
        /// </summary>
        [DllImport(VISIONAPI)]
        public static extern int GetDeviceState(uint deviceId, ref uint state);

        /// <summary>
        /// With CharSet.Ansi a StringBuilder is marshalled as a writable ANSI buffer as large as
        /// the builder's capacity, and its contents are copied back after the call.
        /// GetApiErrorString and GetMICRCodeline pass their buffers the same way.
        /// </summary>
        [DllImport(VISIONAPI, CharSet = CharSet.Ansi)]
        public static extern int GetSerialNumber(uint deviceId, StringBuilder serialNumber, int size);

        [DllImport(VISIONAPI)]
        public static extern int SetDeviceParameters(uint deviceId, DeviceParameters parameters);

        [DllImport(VISIONAPI, CharSet = CharSet.Ansi)]
        public static extern int SendPrinterData(uint deviceId, int font, LogFont logFont, StringBuilder text, int lines, IntPtr bitmap, int x, int y);

        [DllImport(VISIONAPI)]
        public static extern int OnLine(uint deviceId);

        [DllImport(VISIONAPI)]
        public static extern int StartFeeding(uint deviceId);

        [DllImport(VISIONAPI)]
        public static extern int StopFeeding(uint deviceId);

        [DllImport(VISIONAPI)]
        public static extern int IsFeederEmpty(uint deviceId, ref int isEmpty);

        [DllImport(VISIONAPI)]
        public static extern int GetDeviceError(uint deviceId, ref uint error);

        [DllImport(VISIONAPI)]
        public static extern int GetApiError(ref uint error);

        [DllImport(VISIONAPI, CharSet = CharSet.Ansi)]
        public static extern int GetApiErrorString(StringBuilder error, int size);

        [DllImport(VISIONAPI, CharSet = CharSet.Ansi)]
        public static extern int GetMICRCodeline(uint deviceId, StringBuilder codeline, uint size);

        [DllImport(VISIONAPI)]
        public static extern int SetPocket(uint deviceId, uint documentId, int pocket);

        [DllImport(VISIONAPI)]
        public static extern int FreeTrack(uint deviceId, int direction);

        /// <summary>
        /// The struct goes by reference, so the native side works on the caller's ImagesStruct
        /// itself and not on a copy.
        /// </summary>
        [DllImport(VISIONAPI)]
        public static extern int FreeImagesBuffer(ref ImagesStruct images);
    }
}
