using System;
using System.AddIn.Contract;

namespace Intel.Alrovel.Common.Module.Common
{
    /// <summary>
    ///     Represents a MarshalNativeHandleContract
    /// </summary>
    /// <seealso cref="MarshalByRefObject" />
    /// <seealso cref="INativeHandleContract" />
    public class MarshalNativeHandleContract : MarshalByRefObjectBase, INativeHandleContract
    {
        /// <summary>
        /// Every member below forwards to this wrapped contract; the wrapper exists so the handle
        /// contract crosses the boundary as a lease-free marshal-by-reference object.
        /// </summary>
        private readonly INativeHandleContract _sourceContract;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MarshalNativeHandleContract" /> class.
        /// </summary>
        /// <param name="source">The source.</param>
        public MarshalNativeHandleContract(INativeHandleContract source)
        {
            // A null source is accepted here and fails only when a member is first called.
            _sourceContract = source;
        }

        #region INativeHandleContract Members

        /// <summary>
        ///     Gets the handle.
        /// </summary>
        /// <returns>
        ///     IntPtr.
        /// </returns>
        public IntPtr GetHandle()
        {
            return _sourceContract.GetHandle();
        }

        #endregion

        #region IContract Members

        /// <summary>
        ///     Acquires the lifetime token.
        /// </summary>
        /// <returns>
        ///     Int32.
        /// </returns>
        public int AcquireLifetimeToken()
        {
            // Lifetime tokens are taken and revoked on the wrapped contract, so its lifetime, not
            // this wrapper's, decides when the UI is released.
            return _sourceContract.AcquireLifetimeToken();
        }

        /// <summary>
        ///     Gets the remote hash code.
        /// </summary>
        /// <returns>
        ///     Int32.
        /// </returns>
        public int GetRemoteHashCode()
        {
            return _sourceContract.GetRemoteHashCode();
        }

        /// <summary>
        ///     Queries the contract.
        /// </summary>
        /// <param name="contractIdentifier">The contract identifier.</param>
        /// <returns>
        ///     IContract.
        /// </returns>
        public IContract QueryContract(string contractIdentifier)
        {
            return _sourceContract.QueryContract(contractIdentifier);
        }

        /// <summary>
        ///     Remotes the equals.
        /// </summary>
        /// <param name="contract">The contract.</param>
        /// <returns>
        ///     Boolean.
        /// </returns>
        public bool RemoteEquals(IContract contract)
        {
            return _sourceContract.RemoteEquals(contract);
        }

        /// <summary>
        ///     Remotes to string.
        /// </summary>
        /// <returns>
        ///     String.
        /// </returns>
        public string RemoteToString()
        {
            return _sourceContract.RemoteToString();
        }

        /// <summary>
        ///     Revokes the lifetime token.
        /// </summary>
        /// <param name="token">The token.</param>
        public void RevokeLifetimeToken(int token)
        {
            _sourceContract.RevokeLifetimeToken(token);
        }

        #endregion
    }
}
