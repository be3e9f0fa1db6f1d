using System;

namespace Intel.Alrovel.Windows.Core
{
    /// <summary>
    /// Core assembly resolver interface, used to find core and domain assemblies reference.
    /// </summary>
    public interface IAssemblyResolver
    {
        /// <summary>
        /// Setup the AppDomain so that core and domain assemblies can be found.
        /// </summary>
        void Setup();
    }
}
