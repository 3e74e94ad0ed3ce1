/*
 * Turns image buffers that arrive as unmanaged pointer-and-length pairs into managed byte arrays,
 * bitmaps or files. ImagesStruct and SnippetImagesStruct each hold a pointer to a block of
 * CompressedImage records placed back to back, and read five or ten of them. That block's layout
 * must match CompressedImage exactly. Each read of CompImage walks the whole block again, and
 * GetImage and WriteImage go through it for every index they take.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

using System.Drawing;
using System.IO;

namespace Leadtools.WebScanning.Host.Custom
{
    public struct CompressedImage
    {
        public IntPtr Buffer;
        public Int32 Length;

        public byte[] GetBytes()
        {
            // Copies Length bytes one at a time from Buffer. A Length of 0 gives an empty array.
            // Buffer must point at readable memory for all Length bytes.
            byte[] bytes = new byte[Length];

            for (int i = 0; i < Length; i++)
            {
                bytes[i] = Marshal.ReadByte(this.Buffer, i);
            }

            return bytes;

        }
        public Bitmap ToBitmap()
        {
            // The bytes must be in an encoded image format that Bitmap can decode. The stream
            // stays open, which a Bitmap built from a stream needs for as long as it lives.
            MemoryStream ms = new MemoryStream(GetBytes());
            Bitmap bmp = new Bitmap(ms);

            return bmp;
        }
        public void WriteImage(string filename)
        {
            // FileMode.Create replaces any existing file of that name.
            FileStream fs = new FileStream(filename, FileMode.Create, System.IO.FileAccess.Write);
            BinaryWriter wr = new BinaryWriter(fs);
            wr.Write(this.GetBytes());
            wr.Flush();
            wr.Close();
        }
    }
    public struct ImagesStruct
    {
        /// <summary>
        /// Document Number - The number incremented to keep track of the total documents scanned thus far.
        /// </summary>
        public UInt32 DocNumber;
        /// <summary>
        /// The pointer to the Image Array
        /// </summary>
        IntPtr Images;
        public Int32 SnippetFront;

        /// <summary>
        /// Compressed Image
        /// </summary>
        public CompressedImage[] CompImage
        {
            get
            {
                CompressedImage[] compressedImages;
                IntPtr pointer;
                // The count of five is fixed, so the native block must hold at least five records.
                compressedImages = new CompressedImage[5];

                pointer = Images;

                for (int idx = 0; idx < 5; idx++)
                {
                    compressedImages[idx] = (CompressedImage)Marshal.PtrToStructure(pointer, typeof(CompressedImage));
                    Marshal.DestroyStructure(pointer, typeof(CompressedImage));


                    // Steps one record at a time by its marshalled size: an IntPtr plus an Int32,
                    // padded to 16 bytes in a 64-bit process or 8 in a 32-bit one. On 64-bit the
                    // fifth record sits at Images + 4 * 16 = Images + 64.
                    pointer = pointer + Marshal.SizeOf(compressedImages[idx]);
                }


                return compressedImages;
            }
        }

        public Bitmap GetImage(int index)
        {
            
            Bitmap bmp = null;
            // An index outside 0..4 returns null instead of throwing. CompImage is evaluated twice
            // here, so all five records are marshalled twice.
            if (index >=0 && index < this.CompImage.Length)
            {
                CompressedImage img = this.CompImage[index];
                // A slot with Length 0 holds no image and yields null.
                if (img.Length > 0)
                {
                    MemoryStream ms = new MemoryStream(img.GetBytes());

                    bmp = new Bitmap(ms);
                }
            }
            return bmp;
        }
        public void WriteImage(int index, string filename)
        {

            // There is no range check here, so an index outside 0..4 throws
            // IndexOutOfRangeException.
            CompressedImage img = this.CompImage[index];
            FileStream fs = new FileStream(filename, FileMode.Create, System.IO.FileAccess.Write);
            BinaryWriter wr = new BinaryWriter(fs);
            wr.Write(img.GetBytes());
            wr.Flush();
            wr.Close();
        }
        
    }

    public struct SnippetImagesStruct
    {
        /// <summary>
        /// Document Number - The number incremented to keep track of the total documents scanned thus far.
        /// </summary>
        public UInt32 DocNumber;
        /// <summary>
        /// The pointer to the Image Array
        /// </summary>
        IntPtr Images;
        /// <summary>
        /// The snippet to detect if the scan is to scan Snippets
        /// </summary>
        public Int32 SnippetFront;

        /// <summary>
        /// Compressed Image
        /// </summary>
        public CompressedImage[] CompImage
        {
            get
            {
                CompressedImage[] compressedImages;
                IntPtr pointer;
                // Uses the same walk as ImagesStruct, but over ten records, so the native block
                // must hold at least ten.
                compressedImages = new CompressedImage[10];

                pointer = Images;

                for (int idx = 0; idx < compressedImages.Length; idx++)
                {
                    compressedImages[idx] = (CompressedImage)Marshal.PtrToStructure(pointer, typeof(CompressedImage));
                    Marshal.DestroyStructure(pointer, typeof(CompressedImage));


                    pointer = pointer + Marshal.SizeOf(compressedImages[idx]);
                }


                return compressedImages;
            }
        }



        public Bitmap GetImage(int index)
        {
            // Unlike ImagesStruct.GetImage, an index outside 0..9 throws rather than returning
            // null. An empty slot still gives null.
            CompressedImage img = this.CompImage[index];
            if (img.Length == 0)
            {
                return null;
            }
            else
            {
                MemoryStream ms = new MemoryStream(img.GetBytes());
                Bitmap bmp = new Bitmap(ms);

                return bmp;
            }
        }
        public void WriteImage(int index, string filename)
        {

            CompressedImage img = this.CompImage[index];
            FileStream fs = new FileStream(filename, FileMode.Create, System.IO.FileAccess.Write);
            BinaryWriter wr = new BinaryWriter(fs);
            wr.Write(img.GetBytes());
            wr.Flush();
            wr.Close();
        }
    }



}
