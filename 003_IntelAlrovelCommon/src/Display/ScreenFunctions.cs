using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Intel.Alrovel.Common.Display
{
    /// <summary>
    /// Represents a ScreenFunctions
    /// </summary>
    public class ScreenFunctions
    {
        /// <summary>
        /// Method GetBytesFromBitmap.
        /// </summary>
        /// <param name="bitmap">Bitmap variable.</param>
        /// <returns>Returns Bytes.</returns>
        public static byte[] GetBytesFromBitmap(Bitmap bitmap)
        {
            // A null bitmap gives null rather than an exception.
            if (bitmap == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                // Saved as BMP, which keeps pixels lossless but uncompressed, so arrays grow with
                // width times height.
                bitmap.Save(stream, ImageFormat.Bmp);

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Method GetBitmapFromBytes.
        /// </summary>
        /// <param name="bytes">Bytes variable.</param>
        /// <returns>Returns Bitmap.</returns>
        public static Bitmap GetBitmapFromBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }

            // The stream is disposed on return, so an independent copy of the decoded Bitmap is
            // returned that does not need its source stream.
            using (var stream = new MemoryStream(bytes))
            {
                // A new MemoryStream already starts at position 0.
                stream.Seek(0, SeekOrigin.Begin);

                using (var image = new Bitmap(stream))
                {
                    return new Bitmap(image);
                }
            }
        }

        /// <summary>
        /// Method WriteableBitmapToByteArray.
        /// </summary>
        /// <param name="bitmap">WriteableBitmap variable.</param>
        /// <returns>Returns Byte Array.</returns>
        public static byte[] WriteableBitmapToByteArray(WriteableBitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                // JPEG at quality 85 is lossy; this output does not round-trip exactly back to the
                // source pixels.
                JpegBitmapEncoder encoder = new JpegBitmapEncoder
                {
                    QualityLevel = 85,
                    Frames = {BitmapFrame.Create(bitmap)}
                };

                encoder.Save(stream);
                // MemoryStream.ToArray still works after Close, so the bytes are read here after
                // closing.
                stream.Close();

                return stream.ToArray();
            }
        }
    }
}
