using System;

namespace Intel.Alrovel.Common.Module.Common
{
    /// <summary>
    ///     Uses "reference types" instead of "value types" when remoting.
    /// </summary>
    [Serializable]
    public class MarshalByRefObjectBase : MarshalByRefObject
    {
        /// <summary>
        /// Returning null from InitializeLifetimeService gives the remoting lease no expiry, so
        /// proxies to these objects are never collected by lease timeout.
        /// </summary>
        public const object LiveForever = null;

        /// <summary>
        ///     Lease is forced to be eternal.
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            return LiveForever;
        }
    }
}
