/*
 * Returns a screen capture as raw bytes, in a format this interface leaves open.
 */
namespace Intel.Alrovel.Windows.Core.Display
{
    public interface IScreenCaptureHandler
    {
        byte[] GetScreenCapture();
    }
}
