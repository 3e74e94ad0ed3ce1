using System.Runtime.Serialization;

namespace Leadtools.WebScanning.Host.DataContracts
{

    /// <summary>
    /// Defines JSON object that represents the information of scanned image.
    /// </summary>
    [DataContract]
    public class ScannedItem
    {
        /// <summary>
        /// Requested action.
        /// </summary>
        [DataMember]
        public int action { get; set; }

        /// <summary>
        /// Client IP address that is sent to client machine as part of response.
        /// </summary>
        [DataMember]
        public string ipAddress { get; set; }

        /// <summary>
        /// Client machine name that is sent to client machine as part of response.
        /// </summary>
        [DataMember]
        public string machineName { get; set; }

        /// <summary>
        /// Client user name that is sent to client machine as part of response.
        /// </summary>
        [DataMember]
        public string userName { get; set; }

        /// <summary>
        /// Scanner name that is sent to client machine as part of response.
        /// </summary>
        [DataMember]
        public string scannerName { get; set; }

        /// <summary>
        /// Scanner serial number that is sent to client machine as part of response.
        /// </summary>
        [DataMember]
        public string scannerSerial { get; set; }

        /// <summary>
        /// Client Rescan ID.
        /// </summary>
        [DataMember]
        public int rescanDetailId { get; set; }

        /// <summary>
        /// Check image or not.
        /// </summary>
        [DataMember]
        public bool isCheckImage { get; set; }

        /// <summary>
        /// Maximum check image size
        /// </summary>
        [DataMember]
        public int maximumCheckImageSize { get; set; }

        /// <summary>
        /// Image number that has been scanned.
        /// </summary>
        [DataMember]
        public int scanCount { get; set; }

        /// <summary>
        /// Byte array that contains front image.
        /// </summary>
        [DataMember]
        public byte[] frontImage { get; set; }

        /// <summary>
        /// Byte array that contains rear image.
        /// </summary>
        [DataMember]
        public byte[] rearImage { get; set; }

        /// <summary>
        /// Contains micr string for an image
        /// </summary>
        [DataMember]
        public string micr { get; set; }
    }

}
