using System.Runtime.InteropServices;

namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Devices:A native data structure defined in epson api, returned from GetDeviceCaps()
    /// </summary>
    public struct Devices
    {
        /// <summary>
        /// Serial number
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        public char[] SerialNum;                //Serial number
        /// <summary>
        /// capacity of the tray
        /// </summary>
        public byte FeederLimit;            //capacity of the tray
        /// <summary>
        /// maximum scanner speed(docs per minute)
        /// </summary>
        public byte MaxDPM;                 //maximum scanner speed(docs per minute)


        /// <summary>
        /// MICR E13B font
        /// </summary>
        public int MicrE13B;                //MICR E13B font
        /// <summary>
        /// MICR CMC7 font
        /// </summary>
        public int MicrCMC7;                //MICR CMC7 font
        /// <summary>
        /// MICR AUTO font
        /// </summary>
        public int MicrAUTO;                //MICR AUTO font

        /// <summary>
        /// Single line inkjet printer
        /// </summary>
        public int Inkjet;                  //Single line inkjet printer
        /// <summary>
        /// Multiline inkjet printer
        /// </summary>
        public int InkjetMultiline;         //Multiline inkjet printer
        /// <summary>
        /// Graphic inkjet printer
        /// </summary>
        public int InkjetGraphic;           //Graphic inkjet printer
        /// <summary>
        /// Number of lines
        /// </summary>
        public byte InkJetLines;            //Number of lines
        /// <summary>
        /// Document front image
        /// </summary>
        public int ImageFront;              //Document front image
        /// <summary>
        /// Document front color image
        /// </summary>
        public int ImageFrontClr;           //Document front color image
        /// <summary>
        /// Document front color dropped image(white here)
        /// </summary>
        public int ImageFrontDropOut;       //Document front color dropped image(white here)
        /// <summary>
        /// Document reverse image
        /// </summary>
        public int ImageRear;               //Document reverse image
        /// <summary>
        /// Document reverse color image
        /// </summary>
        public int ImageRearClr;            //Document reverse color image
        /// <summary>
        /// Document reverse color dropped image(white here)
        /// </summary>
        public int ImageRearDropOut;        //Document reverse color dropped image(white here)
        /// <summary>
        /// OCR A and OCR B
        /// </summary>
        public int OcrAB;                   //OCR A and OCR B
        /// <summary>
        /// OCR MICR
        /// </summary>
        public int OcrMicr;                 //OCR MICR
        /// <summary>
        /// OCR Barcode 1D
        /// </summary>
        public int OcrBarcode1D;            //OCR Barcode 1D
        /// <summary>
        /// OCR Barcode 2D
        /// </summary>
        public int OcrBarcode2D;            //OCR Barcode 2D

        /// <summary>
        /// Device description
        /// </summary>
        public string StringDesc;           //Device description

    }
}
