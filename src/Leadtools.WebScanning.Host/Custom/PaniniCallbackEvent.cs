/*
 * Names the wParam values of the Panini window message. Each member is a PaniniApiConstants value
 * cast to int, so a wParam cast to this enum compares equal to the matching constant.
 */
namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// The event a WM_PANINI message carries in its wParam
    /// </summary>
    public enum PaniniCallbackEvent : int
    {
        PANINI_EVENT_SORTER_CONNECTED = (int)PaniniApiConstants.WMPAR_SORTER_CONNECTED,
        PANINI_EVENT_SORTER_DISCONNECTED = (int)PaniniApiConstants.WMPAR_SORTER_DISCONNECTED,
        PANINI_EVENT_DOCUMENT_ACQUIRED = (int)PaniniApiConstants.WMPAR_SORTER_NEW_DOCUMENT,
        /// <summary>
        /// Some names differ from their constants. This one takes WMPAR_SORTER_MICR_AVAILABLE, and
        /// SORTER_WARNING takes WMPAR_SET_DOWNSTREAM_OPTIONS, so trace a message by its constant
        /// and not by the member name.
        /// </summary>
        PANINI_EVENT_CODELINE_SCANNED = (int)PaniniApiConstants.WMPAR_SORTER_MICR_AVAILABLE,
        PANINI_EVENT_COMMITTED_TO_OUTPACKET = (int)PaniniApiConstants.WMPAR_SORTER_SET_ITEM_OUTPUT,
        PANINI_EVENT_DEVICE_EXCEPTION = (int)PaniniApiConstants.WMPAR_SORTER_EXCEPTION,
        PANINI_EVENT_IMAGES_READY = (int)PaniniApiConstants.WMPAR_IMAGES_READY,
        PANINI_EVENT_DOCUMENT_COMPLETE = (int)PaniniApiConstants.WMPAR_DOC_COMPLETED,
        PANINI_EVENT_SORTER_ON_STANDBY = (int)PaniniApiConstants.WMPAR_STANDBY,
        PANINI_EVENT_MAGSTRIPE_READY = (int)PaniniApiConstants.WMPAR_MAGCARD,
        PANINI_EVENT_SORTER_WARNING = (int)PaniniApiConstants.WMPAR_SET_DOWNSTREAM_OPTIONS,
    }
}
