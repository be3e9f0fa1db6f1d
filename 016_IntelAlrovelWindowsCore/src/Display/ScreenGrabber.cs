using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Intel.Alrovel.Windows.Core.Display
{
    /// <summary>
    /// Static helper that copies a rectangle of the desktop into a managed GDI+ bitmap through raw
    /// GDI calls. Every handle it obtains is released before it returns, so callers own only the
    /// returned Bitmap and must dispose it.
    /// </summary>
    public static class ScreenGrabber
    {
        /// <summary>
        /// BitBlts the specified HDC dest.
        /// </summary>
        /// <param name="hdcDest">The HDC dest.</param>
        /// <param name="xDest">The x dest.</param>
        /// <param name="yDest">The y dest.</param>
        /// <param name="wDest">The w dest.</param>
        /// <param name="hDest">The h dest.</param>
        /// <param name="hdcSource">The HDC source.</param>
        /// <param name="xSrc">The x SRC.</param>
        /// <param name="ySrc">The y SRC.</param>
        /// <param name="rop">The rop.</param>
        /// <returns>bool.</returns>
        [DllImport("gdi32.dll")]
        #pragma warning disable SA1305 // Field names must not use Hungarian notation
        private static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSource, int xSrc, int ySrc, CopyPixelOperation rop);
        #pragma warning restore SA1305 // Field names must not use Hungarian notation

        /// <summary>
        /// Releases the dc.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        /// <param name="hDc">The h dc.</param>
        /// <returns>bool.</returns>
        [DllImport("user32.dll")]
        #pragma warning disable SA1305 // Field names must not use Hungarian notation
        private static extern bool ReleaseDC(IntPtr hWnd, IntPtr hDc);
        #pragma warning restore SA1305 // Field names must not use Hungarian notation

        /// <summary>
        /// Deletes the dc.
        /// </summary>
        /// <param name="hDc">The h dc.</param>
        /// <returns>IntPtr.</returns>
        [DllImport("gdi32.dll")]
        #pragma warning disable SA1305 // Field names must not use Hungarian notation
        private static extern IntPtr DeleteDC(IntPtr hDc);
        #pragma warning restore SA1305 // Field names must not use Hungarian notation

        /// <summary>
        /// Deletes the object.
        /// </summary>
        /// <param name="hDc">The h dc.</param>
        /// <returns>IntPtr.</returns>
        [DllImport("gdi32.dll")]
        #pragma warning disable SA1305 // Field names must not use Hungarian notation
        private static extern IntPtr DeleteObject(IntPtr hDc);
        #pragma warning restore SA1305 // Field names must not use Hungarian notation

        /// <summary>
        /// Creates the compatible bitmap.
        /// </summary>
        /// <param name="hdc">The HDC.</param>
        /// <param name="nWidth">Width of the n.</param>
        /// <param name="nHeight">Height of the n.</param>
        /// <returns>IntPtr.</returns>
        [DllImport("gdi32.dll")]
        #pragma warning disable SA1305 // Field names must not use Hungarian notation
        private static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);
        #pragma warning restore SA1305 // Field names must not use Hungarian notation

        /// <summary>
        /// Creates the compatible DC.
        /// </summary>
        /// <param name="hdc">The HDC.</param>
        /// <returns>IntPtr.</returns>
        [DllImport("gdi32.dll")]
        #pragma warning disable SA1305 // Field names must not use Hungarian notation
        private static extern IntPtr CreateCompatibleDC(IntPtr hdc);
        #pragma warning restore SA1305 // Field names must not use Hungarian notation

        /// <summary>
        /// Selects the object.
        /// </summary>
        /// <param name="hdc">The HDC.</param>
        /// <param name="bmp">The BMP.</param>
        /// <returns>IntPtr.</returns>
        [DllImport("gdi32.dll")]
        #pragma warning disable SA1305 // Field names must not use Hungarian notation
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);
        #pragma warning restore SA1305 // Field names must not use Hungarian notation

        /// <summary>
        /// Gets the desktop window.
        /// </summary>
        /// <returns>IntPtr.</returns>
        [DllImport("user32.dll")]
        #pragma warning disable SA1305 // Field names must not use Hungarian notation
        private static extern IntPtr GetDesktopWindow();
        #pragma warning restore SA1305 // Field names must not use Hungarian notation

        /// <summary>
        /// Gets the window dc.
        /// </summary>
        /// <param name="ptr">The PTR.</param>
        /// <returns>IntPtr.</returns>
        [DllImport("user32.dll")]
        #pragma warning disable SA1305 // Field names must not use Hungarian notation
        private static extern IntPtr GetWindowDC(IntPtr ptr);
        #pragma warning restore SA1305 // Field names must not use Hungarian notation

        /// <summary>
        /// Gets the a Bitmap with the contents of the current framebuffer
        /// </summary>
        /// <param name="regionToCapture">The region to capture.</param>
        /// <returns>An Image</returns>
        public static Bitmap GetScreenCaptureGdi(Rectangle regionToCapture)
        {
            // Get desktop window
            var desktopPtr = GetDesktopWindow();

            // Get window DC
            var desktopDc = GetWindowDC(desktopPtr);

            // Get memory DC
            var memoryDc = CreateCompatibleDC(desktopDc);

            // Create bitmap
            var bmp = CreateCompatibleBitmap(desktopDc, regionToCapture.Width, regionToCapture.Height);

            // Select the bitmap object
            var oldBmp = SelectObject(memoryDc, bmp);

            // Bitblt the desktop into the memory bitmap
            BitBlt(memoryDc, 0, 0, regionToCapture.Width, regionToCapture.Height, desktopDc, regionToCapture.Left, regionToCapture.Top, CopyPixelOperation.SourceCopy | CopyPixelOperation.CaptureBlt);

            // Convert the bitmap to Image object
            var convertedBitmap = Image.FromHbitmap(bmp);

            // Select the object back
            SelectObject(memoryDc, oldBmp);

            // Delete the bitmap
            DeleteObject(bmp);

            // Delete the DC
            DeleteDC(memoryDc);

            // Release the window DC
            ReleaseDC(desktopPtr, desktopDc);

            // The cleanup order matters: the old bitmap is selected back into the memory DC before
            // the bitmap is deleted, because GDI will not delete a bitmap still selected into a
            // DC. The memory DC is then deleted and the window DC released. FromHbitmap has
            // already copied the pixels, so the returned Bitmap stays valid after the GDI bitmap
            // is gone. Native return values are not checked, so a failed BitBlt yields a bitmap
            // with undefined content rather than an exception.
            return convertedBitmap;
        }
    }
}
