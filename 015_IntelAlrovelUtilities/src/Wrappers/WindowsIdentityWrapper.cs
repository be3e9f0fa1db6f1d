/*
 * IdSid returns the Name of the current Windows identity, read anew on each access.
 */
using System.Security.Principal;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class WindowsIdentityWrapper : IWindowsIdentityWrapper
    {
        public virtual string IdSid => WindowsIdentity.GetCurrent().Name;
    }
}
