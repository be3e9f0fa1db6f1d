using Intel.Alrovel.Common.Context.Hub;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Module.Credentials
{
    /// <summary>
    /// Represents a CredentialsModuleBase
    /// </summary>
    public abstract class CredentialsModuleBase : ModuleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialsModuleBase"/> class.
        /// </summary>
        protected CredentialsModuleBase()
        {
            // Parameterless constructor for MarshalByRefObjectBase
        }

        /// <summary>
        /// Abstract method Translate.
        /// </summary>
        /// <param name="credential">Is the string of the credential.</param>
        /// <returns>Return string translated.</returns>
        public abstract string Translate(string credential);

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialsModuleBase"/> class.
        /// </summary>
        /// <param name="context">IHubModuleRuntimeContext.</param>
        protected CredentialsModuleBase(IHubModuleRuntimeContext context) : base(context)
        {
        }

        
    }
}
