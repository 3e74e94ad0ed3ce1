using System.Runtime.Serialization;

namespace Leadtools.WebScanning.Host.DataContracts
{
    /// <summary>
    /// The stucture containing information about an error occurred during Status.
    /// </summary>
    [DataContract]
    public class ScanError
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public ScanError()
        {
            // Zero matches the int default.
            Code = 0;
            // Empty rather than null, so a newly built error serializes "message" as an empty
            // string instead of null.
            Message = string.Empty;
        }

        /// <summary>
        /// Error code.
        /// </summary>
        [DataMember(Name = "code")]
        public int Code { get; set; }

        /// <summary>
        /// Error description.
        /// </summary>
        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
