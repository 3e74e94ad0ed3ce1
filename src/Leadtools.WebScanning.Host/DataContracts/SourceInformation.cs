#region Using Directives

using System.Runtime.Serialization;

#endregion

namespace Leadtools.WebScanning.Host.DataContracts
{
    /// <summary>
    /// Define JSON object that represents Twain source information.
    /// </summary>
    [DataContract]
    public class SourceInformation
    {
        /// <summary>
        /// Manufacturer of the scanner device.
        /// </summary>
        [DataMember]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Scanner device name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Product family of the scanner device.
        /// </summary>
        [DataMember]
        public string ProductFamily { get; set; }
    }
}
