using System;
using com.epson.bank.driver;
using System.IO;
using Leadtools.WebScanning.Host.Custom;
using Leadtools.WebScanning.Host.Model;
using System.Collections.Generic;

namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// This wraps the Epson MF device driver behind IScannerHelper. Call ConnectScanner before
    /// Scan. Scan closes the device when it finishes.
    /// </summary>
    public class EpsonCaptureOneHelper : IScannerHelper
    {
        #region Fields and Properties
        /// <summary>
        /// The logger is named after the declaring type, so log entries show EpsonCaptureOneHelper.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Milliseconds. Scan compares it with elapsed TotalMilliseconds.
        /// </summary>
        public long ScanTimeout { get; set; }
        /// <summary>
        /// A new list is created on every Scan, so a reference kept from an earlier scan still
        /// points to that scan's cheques.
        /// </summary>
        public List<ImageData> Images { get; private set; }

        protected MFDevice m_objmfDevice = null;
        protected MFBase m_objmfBase = null;
        protected MFScan m_objmfScanFront = null;
        protected MFScan m_objmfScanBack = null;
        protected MFMicr m_objmfMicr = null;
        protected MFPrint m_objmfPrint = null;
        protected MFProcess m_objmfProcess = null;
        protected ErrorCode m_errResultCode = ErrorCode.Success;
        /// <summary>
        /// Written by the status callback and read by Scan's wait loop. Any value other than
        /// Success stops the wait.
        /// </summary>
        protected ErrorCode m_errErrorOccured = ErrorCode.Success;
        protected IAsyncResult m_IAar = null;
        #endregion

        /// <summary>
        /// Set by the ProcessImageCompleted status and by Cancel. Scan polls it and resets it to
        /// false at the start of each scan.
        /// </summary>
        private Boolean datatransferComplete = false;

        /// <summary>
        /// No device is opened here. ConnectScanner opens it.
        /// </summary>
        public EpsonCaptureOneHelper()
        {
            Images = new List<ImageData>();
            // 300000 ms is 5 minutes.
            ScanTimeout = 300000; // 5 minutes
        }

        /// <summary>
        /// Check if scanner is Installed correctly
        /// </summary>
        /// <returns>ScannerError - NoError for success, ScannerNotInstalled for failure</returns>
        public ScannerError Initialize()
        {
            try
            {
                // CheckResponse returns true on failure, so true maps to ScannerNotInstalled here.
                m_errResultCode = MFDevice.ESCNEnable(Storage.Print);
                if (CheckResponse(m_errResultCode))
                    return ScannerError.ScannerNotInstalled;
                else
                    return ScannerError.NoError;
            }
            catch (Exception exc)
            {
                // An exception is reported the same way as a failed enable call.
                System.Diagnostics.Debug.WriteLine("Exception: " + exc);
                return ScannerError.ScannerNotInstalled;
            }
        }

        /// <summary>
        /// Connect to the scanner
        /// </summary>
        /// <returns>ScannerError - NoError for success, the error otherwise</returns>
        public ScannerError ConnectScanner(ref string message)
        {
            // MICR ESC/N supports connection only using the printer
            // Open connection
            m_objmfDevice = new MFDevice(OpenType.EDevice, "TM-S1000U");
            // Attempt to reconnect
            for (var i = 0; i < 2 && m_objmfDevice.LastError != ErrorCode.Success; i++)
            {
                // The log counts the first open as attempt 1, so the two passes of this loop are
                // attempts 2 and 3.
                logger.Error($"Error Connecting to Epson Capture One Scanner - {m_objmfDevice.LastError}. Attempt {i + 1} of 3.");
                m_objmfDevice = new MFDevice(OpenType.EDevice, "TM-S1000U");
            }
            ASB status = m_objmfDevice.Status;
            if (m_objmfDevice.LastError != ErrorCode.Success)
            {
                // One more open is tried when the retries still fail. It is this device's
                // LastError that the check below tests.
                m_objmfDevice = new MFDevice(OpenType.EDevice, "TM-S1000U");
            }
            // Create base object
            m_objmfBase = new MFBase();
            // Create scan object for the front
            m_objmfScanFront = new MFScan();
            // Create scan object for the back
            m_objmfScanBack = new MFScan();
            // Create MICR object
            m_objmfMicr = new MFMicr();
            // Create print object
            m_objmfPrint = new MFPrint();
            // Create process object
            m_objmfProcess = new MFProcess();
            // エラーの確認 Checking the error occurrence
            if (CheckResponse(m_objmfDevice.LastError))
            {
                System.Diagnostics.Debug.WriteLine("LastError: " + m_objmfDevice.LastError);
                message = "Unable to connect to printer\n\nEnsure Driver installed correctly and Printer is powered on";
                logger.Error("Unable to connectto Scanner: Ensure Driver installed correctly and scanner is powered on");
                // This failure returns before the status callback is registered and before
                // ConfigureMulti runs.
                return ScannerError.InitializationError;
            }
            else
            {
                // Add an event handler
                m_objmfDevice.SCNMICRStatusCallback += new MFDevice.SCNMICRStatusCallbackHandler(SCNMICRSetStatusBack);
                // ESC/N SCNMICRSetStatusBack
                //	Device ID		: Any value 
                //	Return Value	: SUCCESS,SCN_NOT_CONNECTED,SCN_ALREADY_CALLBACK,MF_ERROR
                m_errResultCode = m_objmfDevice.SCNMICRSetStatusBack();
                System.Diagnostics.Debug.WriteLine("m_errResultCode: " + m_errResultCode);
                // エラーの確認 Checking the error occurrence
                if (CheckResponse(m_errResultCode))
                {
                    message = "SCNMICRSetStatusBack";
                    logger.Error($"Scanner Initialization Error SCNMICRSetStatusBack - {m_errResultCode}");
                    // Without the status callback, Scan would never learn that a cheque is done,
                    // so setup stops here.
                    return ScannerError.FunctionalityNotSupported;
                }

                // Setup the scanners
                var result = ConfigureMulti(ref message);
                if (result != ScannerError.NoError)
                {
                    logger.Error(message);
                }
                return result;
            }
        }

        /// <summary>
        /// The call order matters. Each parameter object is first filled with the device defaults
        /// and only then written back. Only the MICR font is changed in between, so every other
        /// setting goes back as the driver's default. The first failing step ends setup: message
        /// names that step, the method returns, and later steps are not run.
        /// </summary>
        private ScannerError ConfigureMulti(ref string message)
        {
            // ESC/N Select Station
            //	 Device ID 			: Any value 
            //	Station 			: For Routing Volume MFDevice.MF_ST_E_ENDORSEMETNT 
            //	Return Value 		: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_NOT_EXEC,SCN_ERR_NOT_SUPPORT,SCN_ERR_IN_RANGE,MF_ERR_IN_CANCEL_KEYIN,SCN_ERR_IN_MAG,SCN_ERR_TARGET_CFG  
            if (CheckResponse(m_objmfDevice.SetPrintStation(PrintingStation.Endorsement)))
            {
                message = "SetPrintStation(MF_ST_E_ENDORSEMENT)";
                return ScannerError.InitializationError;
            }
            // ESC/N BufferedPrint
            //	 Device ID 			: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Print Buffer 		: For Routing Volume MFDevice.MF_PRT_CLEAR 
            //	Return Value 		: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_MAG,SCN_ERR_IN_RANGE,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //						: MF_ERR_ABORT,SCN_ERR_NOT_SUPPORT
            if (CheckResponse(m_objmfDevice.BufferedPrint(PrintBuffer.Clear)))
            {
                message = "BufferedPrint(MF_PRT_CLEAR)";
                return ScannerError.InitializationError;
            }
            // ESC/N SCNMICRFunctionContinuously(MFBase)
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_GET_BASE_DEFAULT(0x30)
            //	MFBase data		: Valid data
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_TARGET_CFG,SCN_ERR_NOT_SUPPORT
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfBase, FunctionType.GetBaseDefault)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfBase, MF_GET_BASE_DEFAULT)";
                return ScannerError.FunctionalityNotSupported;
            }
            // ESC/N SCNMICRFunctionContinuously(MFBase)
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_SET_BASE_PARAM(0x10)
            //	MFBase data		: Valid data
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_TARGET_CFG,SCN_ERR_NOT_SUPPORT                 
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfBase, FunctionType.SetBaseParam)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfBase, MF_SET_BASE_PARAM)";
                return ScannerError.InitializationError;
            }
            // ESC/N SCNMICRFunctionContinuously(MFScan) - Front
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_GET_SCAN_FRONT_DEFAULT(0x32)
            //	MFScan			: Valid data
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_NOT_EXIST_CTX,SCN_ERR_CTX_TRANS,SCN_ERR_CTX_DATA,SCN_ERR_TARGET_CFG
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfScanFront, FunctionType.GetScanFrontDefault)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfScanFront, MF_GET_SCAN_FRONT_DEFAULT)";
                return ScannerError.FunctionalityNotSupported;
            }
            // ESC/N SCNMICRFunctionContinuously(MFScan)
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_SET_SCAN_FRONT_PARAM(0x12)
            //	MFScan			: Valid data
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_NOT_EXIST_CTX,SCN_ERR_CTX_TRANS,SCN_ERR_CTX_DATA,SCN_ERR_TARGET_CFG
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfScanFront, FunctionType.SetScanFrontParam)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfScanFront, MF_SET_SCAN_FRONT_PARAM)";
                return ScannerError.InitializationError;
            }
            // ESC/N SCNMICRFunctionContinuously(MFScan) - Back
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_GET_SCAN_BACK_DEFAULT(0x33)
            //	MFScan			: Valid data
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_NOT_EXIST_CTX,SCN_ERR_CTX_TRANS,SCN_ERR_CTX_DATA,SCN_ERR_TARGET_CFG
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfScanBack, FunctionType.GetScanBackDefault)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfScanBack, MF_GET_SCAN_BACK_DEFAULT)";
                return ScannerError.FunctionalityNotSupported;
            }
            // ESC/N SCNMICRFunctionContinuously(MFScan)
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_SET_SCAN_BACK_PARAM(0x13)
            //	MFScan			: Valid data
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_NOT_EXIST_CTX,SCN_ERR_CTX_TRANS,SCN_ERR_CTX_DATA,SCN_ERR_TARGET_CFG
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfScanBack, FunctionType.SetScanBackParam)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfScanBack, MF_SET_SCAN_BACK_PARAM)";
                return ScannerError.InitializationError;
            }
            // ESC/N SCNMICRFunctionContinuously(MFMicr)
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_GET_MICR_DEFAULT(0x31)
            //	MFMicr			: Valid data
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_NOT_EXIST_CTX,SCN_ERR_CTX_TRANS,SCN_ERR_CTX_DATA,SCN_ERR_TARGET_CFG
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfMicr, FunctionType.GetMicrDefault)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfMicr, MF_GET_MICR_DEFAULT)";
                // From here on, every failure returns InitializationError. Earlier, a failed
                // get-default for base, front or back returned FunctionalityNotSupported instead.
                return ScannerError.InitializationError;
            }
            // Configure the MICR for multi font detection
            m_objmfMicr.Font = MfMicrFont.Multi;
            // ESC/N SCNMICRFunctionContinuously(MFMicr)
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_SET_MICR_PARAM(0x11)
            //	MFMicr			: Valid data
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_NOT_EXIST_CTX,SCN_ERR_CTX_TRANS,SCN_ERR_CTX_DATA,SCN_ERR_TARGET_CFG
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfMicr, FunctionType.SetMicrParam)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfMicr, MF_SET_MICR_PARAM)";
                return ScannerError.InitializationError;
            }
            // ESC/N SCNMICRFunctionContinuously(MFPrint)
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_GET_PRINT_DEFAULT(0x34)
            //	MFPrint			: Valid data 
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_NOT_EXIST_CTX,SCN_ERR_CTX_TRANS,SCN_ERR_CTX_DATA,SCN_ERR_TARGET_CFG
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfPrint, FunctionType.GetPrintDefault)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfPrint, MF_GET_PRINT_DEFAULT)";
                return ScannerError.InitializationError;
            }
            // ESC/N SCNMICRFunctionContinuously(MFProcess)
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_GET_PROCESS_DEFAULT(0x35)
            //	MFProcess		: Valid data
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_NOT_EXIST_CTX,SCN_ERR_CTX_TRANS,SCN_ERR_CTX_DATA,SCN_ERR_TARGET_CFG
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfProcess, FunctionType.GetProcessDefault)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfProcess,MF_GET_PROCESS_DEFAULT)";
                return ScannerError.InitializationError;
            }
            // ESC/N SCNMICRFunctionContinuously(MFProcess)
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_SET_PROCESS_PARAM(0x15)
            //	MFProcess		: Valid data
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_NOT_EXIST_CTX,SCN_ERR_CTX_TRANS,SCN_ERR_CTX_DATA,SCN_ERR_TARGET_CFG
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfProcess, FunctionType.SetProcessParam)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfProcess, MF_SET_PROCESS_PARAM)";
                return ScannerError.InitializationError;
            }
            return ScannerError.NoError;
        }

        /// <summary>
        /// isScannerOnline
        /// Gets the status of the sacnner to check if it is in the Online Mode
        /// </summary>
        public bool isScannerOnline()
        {
            // Online means the Offline bit is clear. This needs a connected device: after Close,
            // m_objmfDevice is null and this throws NullReferenceException.
            return !GetCheck(m_objmfDevice.Status & ASB.Offline);
        }

        /// <summary>
        /// isScannerFeeded
        /// Gets the status of the scanner to check if it is fed
        /// </summary>
        public bool isScannerFeeded()
        {
            // This returns true while the SCN_X_INIT status bit is clear. It needs the same
            // connected device as isScannerOnline.
            return !GetCheck(m_objmfDevice.Status & ASB.SCN_X_INIT);
        }

        /// <summary>
        /// GetDetect
        /// Gets the Detection action details for the device
        /// </summary>
        /// <param name="bDetect">Device Control Signals - Detection Action - Return</param>
        /// <returns>ErrorDetectSelect - The error detection selected action for Device Control Signals - Detection Action - Return</returns>
        private MfErrorSelect GetDetect(Boolean bDetect)
        {
            if (bDetect)
            {
                return MfErrorSelect.Detect;
            }
            return MfErrorSelect.None;
        }

        /// <summary>
        /// GetEject
        /// Gets the Eject action details for the device
        /// </summary>
        /// <param name="iEject">Device Control Signals - Eject - Return</param>
        /// <returns>ErrorDetectSelect - The error detection selected action for the Device Control Signals - Eject - Return</returns>
        private MfEject GetEject(Int32 iEject)
        {
            // Only 0, 1 and 2 map to distinct cycles. Any other value falls back to Cycle0.
            switch (iEject)
            {
                case 0:
                    return MfEject.Cycle0;
                case 1:
                    return MfEject.Cycle1;
                case 2:
                    return MfEject.Cycle2;
                default:
                    return MfEject.Cycle0;
            }
        }

        /// <summary>
        /// GetStamp
        /// Gets the Stamp action details for the device
        /// </summary>
        /// <param name="bStamp">Device Control Signals - Stamp - Return</param>
        /// <returns>ErrorDetectSelect - The error detection selected action for the Device Control Signals - Stamp - Return</returns>
        private MfStamp GetStamp(Boolean bStamp)
        {
            if (bStamp)
            {
                return MfStamp.Print;
            }
            return MfStamp.None;
        }

        /// <summary>
        /// GetCancel
        /// Gets the Cancel action details for the device
        /// </summary>
        /// <param name="bCancel">Device Control Signals - Cancel - Return</param>
        /// <returns>ErrorDetectSelect - The error detection selected action for the Device Control Signals - Cancel - Return</returns>
        private MfCancel GetCancel(Boolean bCancel)
        {
            if (bCancel)
            {
                return MfCancel.Valid;
            }
            return MfCancel.Invalid;
        }

        /// <summary>
        /// Check the error
        /// </summary>
        /// <param name="ecError">Error code</param>
        /// <param name="strMethod">Methord name</param>
        /// <returns>Boolean value</returns>
        private Boolean CheckResponse(ErrorCode ecError, String strMethod)
        {
            // When it is an error
            if (ecError != ErrorCode.Success)
            {
                // エラーコードの表示 Display the error code
                System.Windows.Forms.MessageBox.Show(strMethod, ecError.ToString());
                // MessageBox.Show blocks this thread until the user dismisses it. The text is the
                // method name and the caption is the error code. As in the overload below, true
                // means failure.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check the error
        /// </summary>
        /// <param name="ecError">Error code</param>
        /// <returns>Return value</returns>
        private Boolean CheckResponse(ErrorCode ecError)
        {
            // When it is an error
            if (ecError != ErrorCode.Success)
            {
                // The meaning is inverted: true means the call failed. Every caller treats true as
                // an error.
                return true;
            }
            return false;
        }

        #region Function
        /// <summary>
        /// One call handles one batch. It resets Images and the error state, starts continuous
        /// execution, waits for the callback, and then always closes the device on the wait path.
        /// So ConnectScanner must be called again before the next Scan.
        /// </summary>
        public ScanResult Scan()
        {
            ScanResult result = ScanResult.ScanSuccessful;
            Images = new List<ImageData>();
            Boolean bRet = false;
            datatransferComplete = false;
            // This clears any error left from an earlier run, so it cannot end this scan's wait at
            // once.
            m_errErrorOccured = ErrorCode.Success;
            bool timeOut = false;

            // ESC/N SCNMICRFunctionContinuously(MFDevice.MF_EXEC)
            //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
            //	Function Code	: For Continuous Execution Volume MFDevice.MF_EXEC(0x00) 
            //	MFMicr			: Valid data
            //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC,MF_ERR_NOT_EXEC,MF_ERR_SND_RCV,
            //					: MF_ERR_ABORT,MF_ERR,SCN_ERR_NOT_EXIST_CTX,SCN_ERR_CTX_TRANS,SCN_ERR_CTX_DATA,SCN_ERR_TARGET_CFG
            bRet = CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(FunctionType.Exec), "SCNMICRFunctionContinuously(MF_EXEC)");
            if (bRet) return ScanResult.ScanErrored;

            var start = DateTime.Now;

            // This is a busy-wait with no sleep. It polls two flags that are written only by
            // SCNMICRSetStatusBack and Cancel. If Cancel ends the wait, result stays
            // ScanSuccessful and holds whatever cheques were stored so far.
            while (!datatransferComplete)
            {
                var time = (DateTime.Now - start).TotalMilliseconds;

                // The timeout is checked before the error code. With ScanTimeout at 300000, the
                // loop gives up once 300000 ms have passed since MF_EXEC was accepted, even while
                // cheques are still arriving.
                if (time >= ScanTimeout) { timeOut = true; break; }
                // Only SCNMICRSetStatusBack sets a failure code here. After each cheque it has
                // stored, it sets this back to Success, so a DeviceError code recorded before that
                // point no longer ends the loop.
                if (m_errErrorOccured != ErrorCode.Success) { result = ScanResult.ScanErrored; break; }
            }

            if (timeOut) result = ScanResult.ScanTimeOut;

            // Close runs after the wait whether it ended in success, error, cancel or timeout.
            Close();

            return result;
        }

        /// <summary>
        /// Close connection
        /// </summary>
        public void Close()
        {
            // Close Device
            if (m_objmfDevice != null)
            {
                // ESC/N SCNMICRCancelStatusBack
                //	Device ID		: Any value 
                //	Return Value	: SUCCESS,SCN_NOT_CONNECTED,SCN_NO_EXEC,MF_ERROR
                m_objmfDevice.SCNMICRCancelStatusBack();

                // Remove an event handler
                m_objmfDevice.SCNMICRStatusCallback -= new MFDevice.SCNMICRStatusCallbackHandler(SCNMICRSetStatusBack);

                // ESC/N SCNMICRCancelFunction
                //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
                //	Eject			: For Cancel Detail Volume MfDevice.MF_EJECT_COUNTRY_CHECK (0x01:Executing) 
                //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_TARGET_CFG,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC 
                m_objmfDevice.SCNMICRCancelFunction(MfEjectType.Always);

                // ESC/N CloseMonPrinter
                //	Device ID		: One of refDeviceId retrieved by DeviceOpenCallback() 
                //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED,SCN_ERR_IN_RANGE,SCN_ERR_NOT_EXEC 
                m_objmfDevice.CloseMonPrinter();
                // Device release
                m_objmfDevice = null;
            }
        }

        /// <summary>
        /// Cancel the scan
        /// </summary>
        public void Cancel()
        {
            // This only ends Scan's wait loop. Scan then calls Close, which cancels the device
            // function with MfEjectType.Always.
            datatransferComplete = true;
        }
        #endregion



        /// <summary>
        /// Process the event call
        /// </summary>
        /// <param name="iTransactionNumber">Processing number</param>
        /// <param name="mainStatus">Device status</param> 
        /// <param name="subStatus">Device status subdivision</param>
        /// <param name="portName">Port name</param>
        private void SCNMICRSetStatusBack(Int32 iTransactionNumber, MainStatus mainStatus, ErrorCode subStatus, String portName)
        {
            // Perform correspondence by the kind of event
            switch (mainStatus)
            {
                // Communication				: Connection
                case MainStatus.DeviceConnection:
                    // Processing is continued
                    break;
                // Communication				: Execution start
                case MainStatus.DeviceExecutionStart:
                    // Processing is continued
                    break;
                // Communication				: Cancellation
                case MainStatus.DeviceExecutionCancel:
                    // Processing is continued
                    break;
                // Communication				: End
                case MainStatus.DeviceExecutionEnd:
                    // Processing is continued
                    break;
                // Abnormality 				: Communication
                case MainStatus.DeviceError:
                    // Processing is continued
                    m_errErrorOccured = subStatus;
                    // Any sub-status stored here makes Scan's loop stop with ScanErrored, unless a
                    // later cheque resets it to Success first.
                    break;
                // Paper						: Being fed
                case MainStatus.PaperFeederSet:
                    // Processing is continued
                    break;
                // Paper						: Fed out
                case MainStatus.PaperFeederRelease:
                    // Processing is continued
                    break;
                // Paper						: Paper jam
                case MainStatus.PaperEjected:
                    // Processing is continued
                    break;
                // Abnormality					: Printer error
                case MainStatus.PrinterError:
                    // Processing is continued
                    break;
                // Front Print Detection		: End
                case MainStatus.FrontStampDetect:
                    // Processing is continued
                    break;
                // Front Print Detection		: Start
                case MainStatus.FrontStampBack:
                    // Processing is continued
                    break;
                // Rear Print Detection			: End
                case MainStatus.ReverseStampDetect:
                    // Processing is continued
                    break;
                // Rear Print Detection			: Start
                case MainStatus.ReverseStampBack:
                    // Processing is continued
                    break;
                // Control signal				: Logic Error
                case MainStatus.DcsLogicErrStart:
                    // Processing is continued
                    break;
                // Control signal				: Logic Normal
                case MainStatus.DcsLogicErrEnd:
                    // Processing is continued
                    break;
                // Image Completed 				: Front and back
                case MainStatus.ProcessImageCompleted:
                    // This is the only place, other than Cancel, that ends Scan's wait. Cheques
                    // are added to Images by GetMicrCompleted, not here.
                    datatransferComplete = true;
                    break;
                // Front and Back of Scanned Image Judge End 	: MICR Information 
                case MainStatus.ProcessImageParsingCompleted:
                    // Processing is continued
                    break;
                // Front and Back of Scanned Image Judge End		: Back
                case MainStatus.ProcessImageParsingCompleted2:
                    // Processing is continued
                    break;
                // MICR Information						: Execution Start
                case MainStatus.GetMicr:
                    // Processing is continued
                    break;
                // MICR Information						: Execution End
                case MainStatus.GetMicrCompleted:
                    // This handles one cheque, in a fixed order: MICR text, then the front image,
                    // then the back image, then one ImageData entry. All three calls use the same
                    // transaction number.
                    string MICRdata;
                    String strMicr0 = "";
                    Boolean errWithMicr = false;
                    // ESC/N Micr
                    //	TransactionNumber	: 0~255 
                    //	MfMicr object 		: Valid data
                    //	Return Value		: SUCCESS,MF_MICR_ONE,MF_MICR_TWO,MF_MICR_THREE,MF_MICR_ALLERR,MF_MICR_NODEF,
                    //						: SCN_ERR_NO_SUCH_NUM_IN_BUF,MF_MICR_NODEF,SCN_ERR_NOT_CONNECTED
                    // Micr text acquisition
                    m_objmfMicr.MicrOcrSelect = MfMicrType.OCR;
                    m_objmfMicr.Parsing = false;
                    // Any error from GetMicrText is overwritten by the front-face calls below. A
                    // MICR problem never stops the scan: it only sets ErrorInMicr, based on
                    // m_objmfMicr.Ret.
                    m_errResultCode = m_objmfDevice.GetMicrText(iTransactionNumber, m_objmfMicr);
                    // MICR data is converted so that the usual character code can appear.
                    MICRdata = m_objmfMicr.MicrStr;
                    // Copies the MICR text up to its first NUL character, for example "12345\0\0"
                    // gives "12345". MicrStr must hold a NUL: without one, IndexOf returns -1 and
                    // Substring throws ArgumentOutOfRangeException inside the callback.
                    strMicr0 = MICRdata.Substring(0, MICRdata.IndexOf("\0"));

                    if (!ErrorCode.Success.Equals(m_objmfMicr.Ret))
                        errWithMicr = true;

                    #region Scan the front of the image
                    // ESC/N SCNSelectScanFace(Front)
                    //	Device ID		: Any value 
                    //	Side			: MFDevice.MF_SCAN_SIDE_LEFT(front) 
                    //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED
                    m_errResultCode = m_objmfDevice.SCNSelectScanFace(ScanSide.Front);
                    // If the face cannot be selected, no image is fetched. The select error itself
                    // becomes frontResult.
                    if (ErrorCode.Success.Equals(m_errResultCode))
                    {
                        // Scanning image quality is configured
                        // ESC/N SCNSetImageQuality
                        //	Device ID 		: One of refDeviceId retrieved by DeviceOpenCallback() 
                        //	Color Depth		: MFDevice.MF_SCAN_DEPTH_BILEVEL :monochrome binary image 
                        //	Brightness		: 0 :brightness standard value 
                        //	Color			: MFDevice.MF_SCAN_COLOR_BW :black and white 
                        //	Extra Options	: MFDevice.MF_SCAN_OPTION_FILTER :filter is valid
                        //				 	: MFDevice.MF_SCAN_OPTION_NO_DESKEW	:deskew is invalid
                        ColorDepth scanType = ColorDepth.BiLevel;
                        // This return code is overwritten by GetScanImage two lines on, and
                        // SCNSetImageFormat's result is never read. So only the image fetch
                        // decides frontResult.
                        m_errResultCode = m_objmfDevice.SCNSetImageQuality(scanType, 0, Color.BlackAndWhite, ExOption.FilterOnNoDeskew);

                        m_objmfDevice.SCNSetImageFormat(Format.Tiff);
                        m_errResultCode = m_objmfDevice.GetScanImage(iTransactionNumber, m_objmfScanFront);
                    }
                    // The front result is saved here because m_errResultCode is reused for every
                    // back-side call below.
                    ErrorCode frontResult = m_errResultCode;
                    #endregion

                    #region Scan the back of the image
                    // ESC/N SCNSelectScanFace(Back)
                    //	Device ID		: Any value 
                    //	Side			: MFDevice.MF_SCAN_SIDE_RIGHT(back) 
                    //	Return Value	: SUCCESS,SCN_ERR_NOT_CONNECTED
                    m_errResultCode = m_objmfDevice.SCNSelectScanFace(ScanSide.Back);
                    if (ErrorCode.Success.Equals(m_errResultCode))
                    {
                        // Scanning image quality is configured
                        // ESC/N SCNSetImageQuality
                        //	Device ID 		: One of refDeviceId retrieved by DeviceOpenCallback() 
                        //	Color Depth		: MFDevice.MF_SCAN_DEPTH_BILEVEL :monochrome binary image 
                        //	Brightness		: 0 :brightness standard value 
                        //	Color			: MFDevice.MF_SCAN_COLOR_BW :black and white 
                        //	Extra Options	: MFDevice.MF_SCAN_OPTION_FILTER :filter is valid
                        //				 	: MFDevice.MF_SCAN_OPTION_NO_DESKEW	:deskew is invalid
                        ColorDepth scanType = ColorDepth.BiLevel;
                        m_errResultCode = m_objmfDevice.SCNSetImageQuality(scanType, 0, Color.BlackAndWhite, ExOption.FilterOnNoDeskew);

                        m_objmfDevice.SCNSetImageFormat(Format.Tiff);
                        m_errResultCode = m_objmfDevice.GetScanImage(iTransactionNumber, m_objmfScanBack);
                    }
                    #endregion

                    // Without both images of this cheque, the scan objects still hold a previous cheque's: the scan ends in error.
                    if (!ErrorCode.Success.Equals(frontResult) || !ErrorCode.Success.Equals(m_errResultCode))
                    {
                        // The front failure takes precedence over the back one. The break leaves
                        // the switch without adding an ImageData. The non-Success code then makes
                        // Scan stop with ScanErrored.
                        m_errErrorOccured = ErrorCode.Success.Equals(frontResult) ? m_errResultCode : frontResult;
                        break;
                    }

                    // Both resolution fields of a side come from the same Resolution value. After
                    // this entry is added, m_errErrorOccured is set back to Success.
                    Images.Add(new ImageData()
                    {
                        FImageHeight = m_objmfScanFront.Image.Height,
                        FImageWidth = m_objmfScanFront.Image.Width,
                        FHorizontalResoultion = GetResolution(m_objmfScanFront.Resolution),
                        FVerticalResolution = GetResolution(m_objmfScanFront.Resolution),
                        FrontImageData = ReadFromStream(m_objmfScanFront.Data),

                        RImageHeight = m_objmfScanBack.Image.Height,
                        RImageWidth = m_objmfScanBack.Image.Width,
                        RHorizontalResoultion = GetResolution(m_objmfScanBack.Resolution),
                        RVerticalResolution = GetResolution(m_objmfScanBack.Resolution),
                        RearImageData = ReadFromStream(m_objmfScanBack.Data),

                        Micr = strMicr0,
                        ErrorInMicr = errWithMicr
                    });

                    // Processing is continued
                    m_errErrorOccured = ErrorCode.Success;
                    break;
                // Microfilm						: Set
                case MainStatus.FilmSet:
                    // Processing is continued
                    break;
                // Microfilm						: Removal
                case MainStatus.FilmRelease:
                    // Processing is continued
                    break;


            }

        }

        /// <summary>
        /// MfScanDpi.Auto is reported as 200. Any other member's numeric value is taken as the dots
        /// per inch, so a member with value 300 gives 300f.
        /// </summary>
        private float GetResolution(MfScanDpi mfScanDpi)
        {
            if (mfScanDpi == MfScanDpi.Auto) return 200;
            return (int)mfScanDpi;
        }

        /// <summary>
        /// Reads from the stream's current position to its end, until Read returns 0. The input is
        /// neither rewound nor disposed. The 16 KB buffer size changes only the chunking, not the
        /// bytes returned.
        /// </summary>
        private byte[] ReadFromStream(Stream input)
        {
            // To get better efficiency we will use a 16KB buffer.
            // You can pass the very accurate value (like ReadCountMax) but this is also
            // OK in in most case. It is not a big chunk for today's computers.
            var buffer = new Byte[16 * 1024];
            // Then write to the yet another output memory stream
            using (var mStream = new MemoryStream())
            {
                int readCount;
                while ((readCount = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    mStream.Write(buffer, 0, readCount);
                }
                // ToArray returns a new array sized to the bytes written, so it stays valid after
                // the MemoryStream is disposed.
                byte[] ret = mStream.ToArray();
                return ret;
            }
        }

        /// <summary>
        /// Checks whether any of the given status bits are set
        /// </summary>
        /// <param name="values">Data whether to check</param>
        /// <returns>Check Result</returns>
        private Boolean GetCheck(ASB values)
        {
            // present vaule converse bool
            if (Convert.ToBoolean(values))
            {
                // The enum is converted through its numeric value, so any nonzero masked result is
                // true. For example, Status & ASB.Offline is nonzero only while the Offline bit is
                // set.
                return true;
            }

            return false;
        }
    }

}
