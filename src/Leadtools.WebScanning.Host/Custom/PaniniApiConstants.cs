namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Members have no explicit values, so they take 0 through 12 in declaration order, matching
    /// the numbers in their doc comments. For example, WMPAR_IMAGES_READY is 7 and
    /// WMPAR_SET_DOWNSTREAM_OPTIONS is 12. Inserting, removing or reordering a member shifts every
    /// later value and breaks the mapping to the event codes. The pocket numbers used by
    /// SET_ITEM_OUTPUT (0 to 6) and DOCUMENT_INSIDE_POCKET (0, 1, 2 and on) are separate data
    /// values, not members of this enum.
    /// </summary>
    public enum PaniniApiConstants : int
    {
        /// <summary>
        /// 0 The event indicates a new sorter connection.
        /// </summary>
        WMPAR_SORTER_CONNECTED,
        /// <summary>
        /// 1 The event indicates a sorter disconnection.
        /// </summary>
        WMPAR_SORTER_DISCONNECTED,
        /// <summary>
        /// 2 The event indicates a new document.
        /// </summary>
        WMPAR_SORTER_NEW_DOCUMENT,
        /// <summary>
        /// 3 The event indicates a MICR string is available.
        /// At this point the dataSet is empty, to get the MICR
        /// the Hosting application will have to call
        /// InvokeAdministrationSettingsDialog
        /// with the appropriate id.
        /// </summary>
        WMPAR_SORTER_MICR_AVAILABLE,
        /// <summary>
        /// 4 The event indicates that the output pocket has been set; the xData parameter specifies the output pocket chosen; the pData parameter is a pointer to an int which contains the output pocket type:
        /// 0 = Stacker             1 = Endorser      2 = Scan To Network
        /// 3 = Mail                4 = Rejection     5 = Double
        /// 6 = Endorser Warning
        /// </summary>
        WMPAR_SORTER_SET_ITEM_OUTPUT,
        /// <summary>
        /// 5 The event indicates that a document has fallen inside a pocket; the xData parameter specifies which pocket. If xData is  0 the document has fallen inside the 1st stacker pocket, if xData is 1 the document has fallen in the 2nd stacker pocket, if xData is 2 the document has fallen in the rejection pocket; and so on; the pData parameter is not significative
        /// </summary>
        WMPAR_SORTER_DOCUMENT_INSIDE_POCKET,
        /// <summary>
        /// 6 The event indicates that an exception has occured; the String returned is the string of the error:
        /// </summary>
        WMPAR_SORTER_EXCEPTION,
        /// <summary>
        /// 7 The event indicates that new images have been acquired; if the filter for the returned image was set front front, the first image is the front one If the value SCAN_FRONT_ONLY is returned the image returned is the front one, etc.
        /// </summary>
        WMPAR_IMAGES_READY,
        /// <summary>
        /// 8 The event indicates that new snippets have been acquired; if the filter for the returned image was set front front, the first image is the front one If the value SCAN_FRONT_ONLY is returned the image returned is the front one, etc.
        /// </summary>
        WMPAR_SNIPPETS_READY,
        /// <summary>
        /// 9 The event indicates that the document has been completely examined and every requested image has been returned
        /// </summary>
        WMPAR_DOC_COMPLETED,
        /// <summary>
        /// 10 The event indicates that the sorter is ready to accept commands
        /// </summary>
        WMPAR_STANDBY,
        /// <summary>
        /// 11 The event indicates that a magnetic stripe has been read
        /// </summary>
        WMPAR_MAGCARD,
        /// <summary>
        /// 12 The event indicates that we are ready to process the downstream options; this can be used to call select pocket, 734 image, Franking message and so on; return SWK_NORMAL
        /// </summary>
        WMPAR_SET_DOWNSTREAM_OPTIONS,
    }
}
