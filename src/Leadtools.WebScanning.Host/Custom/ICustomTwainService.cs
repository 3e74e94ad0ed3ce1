/*
 * Declares the WCF contract for running a scanner over JSON web calls: listing sources, selecting,
 * starting and checking a source, setting capabilities, acquiring, polling status, stopping or
 * aborting, and fetching scanned pages. Every operation is a POST with a wrapped request body, so
 * each argument travels as a named JSON member. Most operations take a session id, a free-form
 * userData object and an isCaptureOne flag.
 */
using Leadtools.Twain;
using Leadtools.WebScanning.Host.DataContracts;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Leadtools.WebScanning.Host.Custom
{
    [ServiceContract]
    public interface ICustomTwainService
    {
        /// <summary>
        /// Takes a session id and userData but no isCaptureOne flag, and returns an array of source
        /// descriptions.
        /// </summary>
        [OperationContract(Action = "GetSources")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        SourceInformation[] GetSources(string id, object userData);

        /// <summary>
        /// Unlike the other operations, this one is routed by UriTemplate instead of an Action
        /// name. It returns a single page in the requested format, bit depth and size.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetScannedItem", Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ScannedItem GetScannedItem(string id, int pageNumber, Leadtools.RasterImageFormat format, int bpp, int width, int height, object userData, bool isCaptureOne);

        /// <summary>
        /// The capability value arrives as a string. This matches the string overload of
        /// TwainConfiguration.SetOption, which takes the same capability and item types.
        /// </summary>
        [OperationContract(Action = "SetCapability")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void SetCapability(string id, Leadtools.Twain.TwainCapabilityType capabilityType, Leadtools.Twain.TwainItemType itemType, string value, object userData, bool isCaptureOne);

        [OperationContract(Action = "StartSource")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void StartSource(string id, object userData, bool isCaptureOne);

        /// <summary>
        /// The TwainUserInterfaceFlags argument is passed to the acquire step along with the
        /// session id.
        /// </summary>
        [OperationContract(Action = "AcquireImages")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void AcquireImages(string id, TwainUserInterfaceFlags flags, object userData, bool isCaptureOne);

        [OperationContract(Action = "StopScan")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void StopScan(string id, object userData, bool isCaptureOne);

        /// <summary>
        /// Reports whether the session's source can be used, as a single bool.
        /// </summary>
        [OperationContract(Action = "IsSourceAvailable")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool IsSourceAvailable(string id, object userData, bool isCaptureOne);

        /// <summary>
        /// Returns a ScanStatus object, so a client can poll for progress by repeating this call
        /// with the same session id.
        /// </summary>
        [OperationContract(Action = "GetScanStatus")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ScanStatus GetScanStatus(string id, object userData, bool isCaptureOne);

        [OperationContract(Action = "AbortScan")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void AbortScan(string id, object userData, bool isCaptureOne);

        /// <summary>
        /// The only operation without a session id, userData or isCaptureOne, so its arguments tie
        /// the chosen source to no session.
        /// </summary>
        [OperationContract(Action = "SetSource")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void SetSource(string sourceName);
    }
}
