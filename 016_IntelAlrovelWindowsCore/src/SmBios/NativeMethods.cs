using System.Runtime.InteropServices;

namespace Intel.Alrovel.Windows.Core.SmBios
{
    /// <summary>
    /// Native methods to interact with low level kernels to get access to SMBios system.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// SetLastError lets callers read the Win32 error after a failed or zero return.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int EnumSystemFirmwareTables(int firmwareTableProviderSignature,
            System.IntPtr firmwareTableBuffer, int bufferSize);

        /// <summary>
        /// Reads one firmware table by provider signature and table id into the given buffer.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int GetSystemFirmwareTable(int firmwareTableProviderSignature, int firmwareTableId,
            System.IntPtr firmwareTableBuffer, int bufferSize);
    }
}
