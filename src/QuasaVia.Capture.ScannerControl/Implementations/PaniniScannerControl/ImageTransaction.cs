/*
 * Holds the front and rear images of one scanned item together with its MICR text and confidence.
 * It turns them into an ImageData whose image fields are byte arrays, encoded by the LEADTOOLS
 * codecs in the format and bit depth the caller chooses. Dispose releases both images, so encode
 * before disposing.
 */
using Leadtools;
using Leadtools.Codecs;
using Leadtools.WebScanning.Host.Model;
using System;
using System.IO;

namespace QuasaVia.Capture.ScannerControl.Implementations.PaniniScannerControl
{
    public class ImageTransaction : IDisposable
    {
        public RasterImage FrontImage { get; set; }
        public RasterImage RearImage { get; set; }
        public string Micr { get; set; }
        public int MicrConfidence { get; set; }

        /// <summary>
        /// The cheque's images encoded in the given format and bits per pixel
        /// </summary>
        public ImageData ToImageData(RasterImageFormat format, int bpp)
        {
            // Size and resolution come from the front image alone, so FrontImage must be set. A
            // null rear image only gives null RearImageData.
            return new ImageData()
            {
                FImageWidth = FrontImage.Width,
                FImageHeight = FrontImage.Height,
                FHorizontalResoultion = FrontImage.XResolution,
                FVerticalResolution = FrontImage.YResolution,
                FrontImageData = Encode(FrontImage, format, bpp),
                RearImageData = Encode(RearImage, format, bpp),
                Micr = Micr
            };
        }

        public void Dispose()
        {
            FrontImage?.Dispose();
            RearImage?.Dispose();
        }

        private static byte[] Encode(RasterImage image, RasterImageFormat format, int bpp)
        {
            if (image == null)
            {
                return null;
            }
            // A new codec instance is made for each call, and the stream's bytes are copied out
            // before both objects are disposed.
            using (RasterCodecs codecs = new RasterCodecs())
            using (MemoryStream stream = new MemoryStream())
            {
                codecs.Save(image, stream, format, bpp);
                return stream.ToArray();
            }
        }
    }
}
