using System.Runtime.Serialization;

namespace Leadtools.WebScanning.Host.DataContracts
{
    /// <summary>
    /// The stucture containing information about the status of scan operation.
    /// </summary>
    [DataContract]
    public class ScanStatus
    {
        /// <summary>
        /// Current scanned page.
        /// </summary>
        [DataMember(Name = "currentPage")]
        public int CurrentPage { get; set; }

        /// <summary>
        /// Error occurred during scan operation.
        /// </summary>
        [DataMember(Name = "error")]
        public ScanError Error { get; set; }

        /// <summary>
        /// Indicates whether scan operation is completed.
        /// </summary>
        [DataMember(Name = "isScanning")]
        public bool IsScanning { get; set; }

        /// <summary>
        /// Total scanned page.
        /// </summary>
        [DataMember(Name = "pagesCount")]
        public int PagesCount { get; set; }

        /// <summary>
        /// Selected source identifier.
        /// </summary>
        [DataMember(Name = "selectedSource")]
        public string SelectedSource { get; set; }
    }
}
