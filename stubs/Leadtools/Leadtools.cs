// Stand-in for the LEADTOOLS SDK (raster image and codecs, web-scanning service contracts).
// Only the members the project calls; images are decoded and encoded with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.ServiceModel;

namespace Leadtools
{
    public enum RasterImageFormat
    {
        Unknown = 0,
        Bmp = 1,
        Jpeg = 2,
        Png = 3,
        Tif = 4,
        CcittGroup4 = 5,
        Gif = 6
    }

    public class RasterImage : IDisposable
    {
        public RasterImage(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        internal Bitmap Bitmap { get; }

        public int Width => Bitmap.Width;

        public int Height => Bitmap.Height;

        public int XResolution => (int)Math.Round(Bitmap.HorizontalResolution);

        public int YResolution => (int)Math.Round(Bitmap.VerticalResolution);

        public void Dispose()
        {
            Bitmap.Dispose();
        }
    }
}

namespace Leadtools.Codecs
{
    public class RasterCodecs : IDisposable
    {
        public void Save(RasterImage image, Stream stream, RasterImageFormat format, int bitsPerPixel)
        {
            ImageFormat imageFormat;
            EncoderParameters parameters = null;
            switch (format)
            {
                case RasterImageFormat.Bmp: imageFormat = ImageFormat.Bmp; break;
                case RasterImageFormat.Jpeg: imageFormat = ImageFormat.Jpeg; break;
                case RasterImageFormat.Png: imageFormat = ImageFormat.Png; break;
                case RasterImageFormat.Gif: imageFormat = ImageFormat.Gif; break;
                case RasterImageFormat.Tif: imageFormat = ImageFormat.Tiff; break;
                case RasterImageFormat.CcittGroup4:
                    imageFormat = ImageFormat.Tiff;
                    parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionCCITT4);
                    break;
                // Only these six formats can be saved here and any other throws
                // NotSupportedException, whereas LEADTOOLS codecs save many more formats.
                default: throw new NotSupportedException($"Cannot save as {format}");
            }
            using (Bitmap converted = Convert(image.Bitmap, bitsPerPixel))
            {
                ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == imageFormat.Guid);
                converted.Save(stream, codec, parameters);
            }
        }

        // 0 keeps the image's own depth, as LEADTOOLS does.
        private static Bitmap Convert(Bitmap bitmap, int bitsPerPixel)
        {
            PixelFormat pixelFormat;
            switch (bitsPerPixel)
            {
                case 0: pixelFormat = bitmap.PixelFormat; break;
                case 1: pixelFormat = PixelFormat.Format1bppIndexed; break;
                case 8: pixelFormat = PixelFormat.Format8bppIndexed; break;
                case 24: pixelFormat = PixelFormat.Format24bppRgb; break;
                case 32: pixelFormat = PixelFormat.Format32bppArgb; break;
                // Only depths 0, 1, 8, 24 and 32 are accepted here, whereas LEADTOOLS also
                // converts to other depths such as 4 or 16 bits per pixel.
                default: throw new NotSupportedException($"Cannot save with {bitsPerPixel} bits per pixel");
            }
            Bitmap converted = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), pixelFormat);
            converted.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            return converted;
        }

        /// <summary>
        /// Dispose does nothing in this stub, whereas the LEADTOOLS class releases the codec
        /// resources it holds.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Leadtools.Services.Twain
{
    [ServiceContract]
    public interface ITwainService
    {
    }

    [ServiceContract]
    public interface ICommandService
    {
    }
}

namespace Leadtools.Services.MockScanning
{
    [ServiceContract]
    public interface IMockScanningService
    {
    }
}

namespace Leadtools.Services.ImageProcessing
{
    [ServiceContract]
    public interface IImageProcessingService
    {
    }
}
