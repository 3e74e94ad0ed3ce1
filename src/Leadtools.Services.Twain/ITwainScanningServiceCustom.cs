/*
 * Declares one WCF service contract that combines the custom, mock scanning, TWAIN, image
 * processing and command contracts into a single endpoint. It also adds three JSON operations of
 * its own: fetching pages in batches, initializing by source name, and reading a version.
 */
using Leadtools.Services.ImageProcessing;
using Leadtools.Services.MockScanning;
using Leadtools.Services.Twain;
using Leadtools.WebScanning.Host.Custom;
using Leadtools.WebScanning.Host.DataContracts;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Leadtools.Services.Twain
{
    [ServiceContract]
    public interface ITwainScanningServiceCustom : ICustomTwainService, IMockScanningService, ITwainService, IImageProcessingService, ICommandService
    {
        /// <summary>
        /// Batch form of GetScannedItem: it takes a starting pageNumber and a pageCount, plus the
        /// same format, bpp, size and isCaptureOne arguments.
        /// </summary>
        [OperationContract(Action = "GetScannedItems")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        List<ScannedItem> GetScannedItems(string id, int pageNumber, int pageCount, Leadtools.RasterImageFormat format, int bpp, int width, int height, object userData, bool isCaptureOne);

        /// <summary>
        /// Takes the application identity in the four parts that CommonConstants defines, plus the
        /// name of the source to open.
        /// </summary>
        [OperationContract(Action = "InitWithSourceName")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string InitWithSourceName(string manufacturer, string productFamily, string version, string application, string sourceName, object userData);

        /// <summary>
        /// The only GET operation here, and it takes no arguments.
        /// </summary>
        [OperationContract(Action = "GetVersion")]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.WrappedRequest,
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string GetVersion();
    }
}
