/*
 * Declares conversions from byte arrays to WPF bitmaps, icons, and an avatar image drawn with
 * initials. ToBytes and FromBytes convert objects to and from bytes, and FromBytes takes the
 * target Type.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Intel.Alrovel.Utilities.Helper
{
    public interface IBytesHelper
    {
        BitmapImage BytesToBitmap(byte[] data);
        byte[] FileToImageBytesScaled(String filename);
        ImageSource BytesToAvatar(byte[] data, string initials);
        byte[] ToBytes(Object o);
        Object FromBytes(byte[] data, Type objType);
        Icon BytesToIcon(byte[] bytes);
    }
}
