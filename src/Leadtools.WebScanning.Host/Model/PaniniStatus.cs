using Leadtools.WebScanning.Host.DataContracts;

namespace Leadtools.WebScanning.Host.Model
{
    /// <summary>
    /// The status of a Panini Vision API scan
    /// </summary>
    public class PaniniStatus
    {
        /// <summary>
        /// The service copies PageCount, IsScanning and Error into its ScanStatus.
        /// </summary>
        public int PageCount { get; set; }

        public bool IsScanning { get; set; }

        public int DeviceState { get; set; }

        public ScanError Error { get; set; }
    }
}
