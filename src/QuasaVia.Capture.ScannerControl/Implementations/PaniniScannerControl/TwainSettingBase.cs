/*
 * Base class that keeps a LEADTOOLS TWAIN session and the list of capabilities that session
 * reports, with virtual hooks that a scanner-specific subclass overrides. The defaults do nothing:
 * ApplySettings and SetEndorsement are empty, and MICR is reported unsupported with an empty code
 * line and confidence 0. Online state, feeder state and serial number are read from the session's
 * current capability values. The capability list is captured whenever a session is assigned
 * through the constructor or the Session setter. CreateCustomCapability builds the one-value
 * capabilities that subclasses send to the session.
 */
using log4net;
using Leadtools.Twain;
using System;
using System.Reflection;

namespace QuasaVia.Capture.ScannerControl.Implementations.PaniniScannerControl
{
    class TwainSettingBase
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        protected TwainSession twainSession;
        /// <summary>
        /// Snapshot taken when the session is assigned. It is not refreshed later, and it stays
        /// null after the parameterless constructor.
        /// </summary>
        protected TwainCapabilityType[] twainCapabilities;

        public const int CHECK_RESOLUTION_VALUE = 200;

        /// <summary>
        /// Leaves the session null. Session must be set before calling anything that uses
        /// twainSession. Until then, the online and feeder checks catch the resulting exception and
        /// return false, and the serial lookup returns "Not Known" because the capability list is
        /// null.
        /// </summary>
        public TwainSettingBase()
        {
        }

        public TwainSettingBase(TwainSession session)
        {
            twainSession = session;
            twainCapabilities = twainSession.QuerySupportedCapabilities();
        }

        public TwainSession Session
        {
            set
            {
                // Assigning a new session also replaces the cached capability list, which keeps
                // the two in step.
                twainSession = value;
                twainCapabilities = twainSession.QuerySupportedCapabilities();
            }

            get
            {
                return twainSession;
            }
        }


        public TwainCapabilityType[] Capabilities
        {
            get
            {
                return twainCapabilities;
            }
        }

        /// <summary>
        /// Linear scan of the cached list. Returns false when no list was captured.
        /// </summary>
        public bool IsCapabilitySupported(TwainCapabilityType cap)
        {
            if (twainCapabilities != null)
            {
                foreach (TwainCapabilityType type in twainCapabilities)
                {
                    if (type == cap)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual void ApplySettings(int maxCount)
        {
        }

        public virtual string GetScannerSerial()
        {
            // Returned unchanged when the capability is unsupported, comes back null or is not a
            // one-value container. This lookup has no try block, so an exception from
            // QueryCapability reaches the caller.
            string scannerSerial = "Not Known";
            

            if (IsCapabilitySupported(TwainCapabilityType.SerialNumber))
            {
                using (TwainCapability capability = twainSession.QueryCapability(TwainCapabilityType.SerialNumber))
                {
                    if (capability != null && capability.Information.ContainerType == TwainContainerType.OneValue)
                    {
                        scannerSerial = capability.OneValueCapability.Value.ToString();
                    }
                }
            }

            return scannerSerial;
        }

        public virtual void SetEndorsement(string endorsement) { }
        public virtual bool IsMicrReadSupported() { return false; }
        public virtual string MicrCodeline(TwainSession ts, out int micrConfidence) {
            micrConfidence = 0;
            return "";
        }

        /// <summary>
        /// Check DeviceOnline twain capability
        /// Devices  has a corner-post that closes when scanning. As long as the corner 
        /// post is closed, a DAT_EVENT/MSG_DEVICEEVENT will never be posted. So,
        /// check DeviceOnline capability to make the closure corner-post openness
        ///   TRUE == scanner is online
        ///   FALSE == scanner is busy 
        /// </summary>
        /// <returns></returns>
        public virtual bool IsScannerOnline()
        {
            // Stays false unless the driver returns a one-value capability.
            bool isOnline = false;

            try
            {
                using (TwainCapability capability = twainSession.GetCapability(
                    TwainCapabilityType.DeviceOnline, TwainGetCapabilityMode.GetCurrent))
                {
                    if (capability != null && capability.Information.ContainerType == TwainContainerType.OneValue)
                    {
                        // The direct bool cast throws for any other boxed type, and the catch
                        // below turns that into false.
                        isOnline = (bool)capability.OneValueCapability.Value;
                    }
                }
            }
            catch (Exception) { }

            return isOnline;
        }

        public virtual bool IsFeederLoaded()
        {
            // Same rules as IsScannerOnline: false by default, and any exception, including a
            // failed bool cast, is swallowed and leaves it false.
            bool isFeederLoaded = false;

            try
            {
                using (TwainCapability capability = twainSession.GetCapability(
                                                                    TwainCapabilityType.FeederLoaded,
                                                                    TwainGetCapabilityMode.GetCurrent))
                {
                    if (capability != null && capability.Information.ContainerType == TwainContainerType.OneValue)
                    {
                        isFeederLoaded = (bool)capability.OneValueCapability.Value;
                    }
                }
            }
            catch (Exception) { }

            return isFeederLoaded;
        }


        /// <summary>
        /// Generic API to create your own capability object.
        /// </summary>
        /// <param name="capType">Capability type as it is defined in Leadtools.Twain.TwainCapabilityType</param>
        /// <param name="conType">Container type as it is defined in Leadtools.Twain.TwainContainerType</param> 
        /// <param name="itemType">Item type is used as it is defined in Leadtools.Twain.TwainItemType</param>
        /// <param name="val">Value that needs to match the item type</param> 
        /// <returns>new TwainCapability object</returns>
        public static TwainCapability CreateCustomCapability(TwainCapabilityType capType,
                            TwainContainerType conType, TwainItemType itemType, object val)
        {
            // Whatever conType says, only OneValueCapability receives the item type and value, so
            // callers pass OneValue. The caller owns the returned object and must dispose it, as
            // ApplySettings does in its finally blocks.
            TwainCapability _cap = new TwainCapability();

            _cap.Information.Type = capType;
            _cap.Information.ContainerType = conType;
            _cap.OneValueCapability.ItemType = itemType;
            _cap.OneValueCapability.Value = val;

            return _cap;
        }
    }
}
