/*
 * Converts between byte arrays and WPF images, icons and XML-serialized objects. BytesToBitmap and
 * BytesToAvatar decode image bytes. When BytesToAvatar has no bytes, it draws a grey 70 by 70
 * square with the given initials instead. FileToImageBytesScaled reads a file, scales it to 256
 * pixels wide and re-encodes it as PNG. FromBytes reads what ToBytes wrote when given the same
 * type, and the static BytesHelper in Intel.Alrovel.Common.Utils forwards to one shared instance
 * and offers several conversions as extension methods.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Intel.Alrovel.Utilities.Helper
{
    public class BytesHelper : IBytesHelper
    {
        public BitmapImage BytesToBitmap(byte[] data)
        {
            // Null or empty input returns this uninitialized BitmapImage rather than null.
            BitmapImage img = new BitmapImage();

            if (data != null && (data.Length > 0))
            {
                using (MemoryStream ms = new MemoryStream(data))
                {
                    img = new System.Windows.Media.Imaging.BitmapImage();
                    img.BeginInit();
                    // OnLoad reads the whole image during EndInit, which lets the using block
                    // dispose the stream right afterwards; otherwise the image would be decoded
                    // later from a closed stream.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = ms;
                    img.EndInit();
                }
            }
            return img;
        }

        public byte[] FileToImageBytesScaled(string filename)
        {
            try
            {
                MemoryStream memStream = new MemoryStream(System.IO.File.ReadAllBytes(filename));
                BitmapImage biSrc = new BitmapImage();
                biSrc.BeginInit();
                // Only the width is set, so the height keeps the aspect ratio: a 1024 by 768 image
                // decodes at 256 by 192.
                biSrc.DecodePixelWidth = 256;
                biSrc.StreamSource = memStream;
                biSrc.EndInit();

                PngBitmapEncoder encoder = new PngBitmapEncoder();
                byte[] data;
                using (MemoryStream ms = new MemoryStream())
                {
                    // The decoded, scaled image becomes the single frame of the PNG.
                    encoder.Frames.Add(BitmapFrame.Create(biSrc));
                    encoder.Save(ms);
                    data = ms.ToArray();
                }
                return data;
            }
            catch (Exception)
            {
                // Any failure, such as a missing file or bytes that aren't an image, yields an
                // empty array instead of an exception.
                return new byte[] {};
            }
        }

        public ImageSource BytesToAvatar(byte[] data, string initials)
        {
            try
            {
                ImageSource imageSource;

                if (data != null && data.Length > 0)
                {
                    MemoryStream ms = new MemoryStream(data);
                    BitmapImage img = new BitmapImage();
                    img.BeginInit();
                    // Decoded at 70 pixels wide, the same width as the drawn fallback.
                    img.DecodePixelWidth = 70;
                    img.StreamSource = ms;
                    img.EndInit();
                    imageSource = img;
                }
                else
                {
                    BrushConverter converter = new BrushConverter();
                    // Using the same brush for border and background gives one solid grey square
                    // behind the initials.
                    Border border = new Border
                    {
                        Width = 70,
                        Height = 70,
                        BorderThickness = new Thickness(6),
                        BorderBrush = (Brush)converter.ConvertFrom("#555555"),
                        Background = (Brush)converter.ConvertFrom("#555555"),
                        CornerRadius = new CornerRadius(0)
                    };

                    // The Viewbox scales the 11-point text to fill the space inside the 6-unit
                    // border, so longer initials come out smaller.
                    Viewbox viewBox = new Viewbox();
                    TextBlock tb = new TextBlock
                    {
                        Text = initials,
                        Foreground = Brushes.White,
                        FontSize = 11,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(6)
                    };
                    viewBox.Child = tb;
                    border.Child = viewBox;
                    // At 96 DPI one device-independent unit is one pixel, so the 70-unit border
                    // fills the 70 by 70 bitmap exactly.
                    RenderTargetBitmap rtb = new RenderTargetBitmap(70, 70, 96, 96, PixelFormats.Default);
                    // The Border isn't shown in any window, so Measure and Arrange must run by
                    // hand before Render; without layout it would render at zero size.
                    border.Measure(new Size(70, 70));
                    border.Arrange(new Rect(0, 0, 70, 70));
                    rtb.Render(border);
                    imageSource = rtb;
                }
                return imageSource;
            }
            catch (Exception)
            {
                // Any failure while decoding or drawing returns null to the caller.
                return null;
            }
        }

        public byte[] ToBytes(object o)
        {
            // The serializer is built for the runtime type of o, so a null o throws
            // NullReferenceException here.
            XmlSerializer serializer = new XmlSerializer(o.GetType());
            using (MemoryStream mem = new MemoryStream())
            {
                serializer.Serialize(mem, o);
                return mem.ToArray();
            }
        }

        public object FromBytes(byte[] data, Type objType)
        {
            // objType must be the type that was serialized; if the root element doesn't match,
            // Deserialize throws InvalidOperationException.
            XmlSerializer serializer = new XmlSerializer(objType);
            using (MemoryStream mem = new MemoryStream(data))
            {
                return serializer.Deserialize(mem);
            }
        }

        public System.Drawing.Icon BytesToIcon(byte[] bytes)
        {
            // Null bytes give a null icon instead of an exception.
            if (bytes == null)
            {
                return null;
            }

            using (var memoryStream = new MemoryStream(bytes))
            {
                return new System.Drawing.Icon(memoryStream);
            }
        }
    }
}

namespace Intel.Alrovel.Common.Utils
{
    /// <summary>
    /// The static and extension form of Intel.Alrovel.Utilities.Helper.BytesHelper that the UI controls call.
    /// </summary>
    public static class BytesHelper
    {
        /// <summary>
        /// One instance serves every call; the instance class has no fields, so sharing it carries
        /// no state from one call to the next.
        /// </summary>
        private static readonly Intel.Alrovel.Utilities.Helper.BytesHelper Helper = new Intel.Alrovel.Utilities.Helper.BytesHelper();

        /// <summary>
        /// As an extension method, callers can write photoBytes.BytesToAvatar("AB") or
        /// filename.FileToImageBytesScaled().
        /// </summary>
        public static System.Windows.Media.ImageSource BytesToAvatar(this byte[] data, string initials) => Helper.BytesToAvatar(data, initials);

        public static byte[] FileToImageBytesScaled(this string filename) => Helper.FileToImageBytesScaled(filename);

        public static System.Drawing.Icon BytesToIcon(this byte[] bytes) => Helper.BytesToIcon(bytes);

        public static byte[] ToBytes(object o) => Helper.ToBytes(o);

        public static object FromBytes(byte[] data, Type objType) => Helper.FromBytes(data, objType);

        /// <summary>
        /// The bytes that a base64 text stands for; base64 text reads the same in any of the
        /// encodings callers name (UTF-8, ASCII).
        /// </summary>
        public static byte[] DecodeBase64(System.Text.Encoding encoding, string data) => Convert.FromBase64String(data);
    }
}
