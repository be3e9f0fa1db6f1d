using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Intel.Alrovel.Windows.Core.Display
{
    public class ScreenCaptureHandler : IScreenCaptureHandler
    {
        private const long JpegCompression = 85L;

        /// <summary>
        /// Returns the primary screen as JPEG bytes, or null when the capture fails.
        /// </summary>
        public byte[] GetScreenCapture()
        {
            var rectangle = new Rectangle(Screen.PrimaryScreen.Bounds.X, Screen.PrimaryScreen.Bounds.Y,
                Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            var bmpScreenCapture = ScreenGrabber.GetScreenCaptureGdi(rectangle);
            if (bmpScreenCapture == null) return null;
            var screen = GetByteArray(bmpScreenCapture, rectangle);
            Encode(ref screen, rectangle);
            return screen;
        }

        private static byte[] GetByteArray(Bitmap bmpScreenCapture, Rectangle rectangle)
        {
            var bmpData = bmpScreenCapture.LockBits(
                new Rectangle(0, 0, rectangle.Width, rectangle.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            var scan0 = bmpData.Scan0;
            // Stride can be negative for bottom-up bitmaps, so its absolute value sizes the
            // buffer.
            var length = Math.Abs(bmpData.Stride) * bmpData.Height;

            if (bmpData.Stride < 0)
            {
                // For a negative stride Scan0 is the top row at the highest address; stepping back
                // to the lowest address lets one contiguous copy read the whole image.
                scan0 += (bmpData.Height - 1) * bmpData.Stride;
            }

            var bytes = new byte[length];

            Marshal.Copy(scan0, bytes, 0, length);
            bmpScreenCapture.UnlockBits(bmpData);
            return bytes;
        }

        private static void Encode(ref byte[] capturedData, Rectangle rect)
        {
            // The raw bytes are copied back into a new 32bpp bitmap, assuming its stride matches
            // the captured layout.
            using (var bitmap = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb))
            {
                BitmapData bitmapData = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(capturedData, 0, bitmapData.Scan0, capturedData.Length);
                bitmap.UnlockBits(bitmapData);
                using (var ms = new MemoryStream())
                {
                    var imgEncoder = GetEncoder(ImageFormat.Jpeg);
                    var encoder = System.Drawing.Imaging.Encoder.Quality;
                    var encoderParameters = new EncoderParameters(1);
                    // The quality value 85 must be a long for the JPEG encoder parameter.
                    var encoderParameter = new EncoderParameter(encoder, JpegCompression);
                    encoderParameters.Param[0] = encoderParameter;
                    bitmap.Save(ms, imgEncoder, encoderParameters);
                    capturedData = ms.ToArray();
                }
            }
        }

        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            // Decoders are searched, but GDI+ pairs the JPEG decoder and encoder under one format
            // id.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}
