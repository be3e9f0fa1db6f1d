/*
 * Looks up directory facts about the current machine and user. GetOrgUnitFromMachineName asks the
 * current forest's global catalog for this computer's account. It returns the container path above
 * that account, or null on any miss or error. LoadNameAsync and LoadEmailAsync read the user
 * principal on a pool thread and store a non-empty result in Name or Email. Only then do they
 * raise NameLoaded or EmailLoaded and await every handler's task. Each loader touches only its own
 * property and event.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Threading.Tasks;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Utilities.Wrappers;

namespace Intel.Alrovel.Windows.Core.Connection
{
    public class ActiveDirectoryHelper : IActiveDirectoryHelper
    {
        private readonly IEnvironmentWrapper _environmentWrapper;
        private readonly ILoggingManager _logManager;
        private readonly IForestWrapperProvider _forestWrapperProvider;
        private readonly IUserPrincipalWrapper _userPrincipalWrapper;
        private readonly IWindowsIdentityWrapper _windowsIdentityWrapper;

        public event EventHandler NameLoaded;

        public event EventHandler EmailLoaded;

        public string Name { get; private set; }

        public string Email { get; private set; }

        public ActiveDirectoryHelper(IEnvironmentWrapper environmentWrapper, ILoggingManager loggingManager, IForestWrapperProvider forestWrapperProvider, IUserPrincipalWrapper userPrincipalWrapper, IWindowsIdentityWrapper windowsIdentityWrapper)
        {
            _environmentWrapper = environmentWrapper ?? throw new ArgumentNullException(nameof(environmentWrapper));
            _logManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            _forestWrapperProvider = forestWrapperProvider ?? throw new ArgumentNullException(nameof(forestWrapperProvider));
            _userPrincipalWrapper = userPrincipalWrapper ?? throw new ArgumentNullException(nameof(userPrincipalWrapper));
            _windowsIdentityWrapper = windowsIdentityWrapper ?? throw new ArgumentNullException(nameof(windowsIdentityWrapper));
        }

        /// <summary>
        /// Returns null in three cases: no global catalog, a result count other than exactly one,
        /// or any exception along the way, which is logged. Because exactly one match is required,
        /// an ambiguous name never yields a path.
        /// </summary>
        public string GetOrgUnitFromMachineName()
        {
            try
            {
                var machineName = _environmentWrapper.MachineName;
                var forest = _forestWrapperProvider.GetCurrentForest();
                var gc = forest.FindGlobalCatalog();

                if (gc != null)
                {
                    _logManager.LogMessage(LogLevel.Debug, nameof(GetOrgUnitFromMachineName), "Global Catalog was got successfully");

                    var searcher = gc.GetDirectorySearcher();
                    // Computer accounts are matched by the machine name plus a trailing dollar
                    // sign, so machine PC1 is searched as PC1$. The category term keeps other
                    // objects with that account name out of the results.
                    var sFilter = "(&(samAccountName=" + machineName + "$)(objectCategory=Computer))";

                    // Referral chasing is off, so the search stays on the global catalog that was
                    // found. Only the two named properties are fetched.
                    searcher.PageSize = 1000;
                    searcher.Filter = sFilter;
                    searcher.ReferralChasing = ReferralChasingOption.None;
                    searcher.PropertiesToLoad.AddRange(new[] { "DistinguishedName", "samAccountName" });
                    var results = searcher.FindAll();

                    if (results.Count == 1)
                    {
                        // Takes the first value of the single entry's DistinguishedName property.
                        var distinguishedName = ((List<object>)results[0].GetItemByString("DistinguishedName"))[0].ToString();
                        // Strips everything through the first "CN=", then everything through the
                        // next comma. Example: "CN=PC1,OU=Laptops,DC=example,DC=com" becomes
                        // "PC1,OU=Laptops,DC=example,DC=com" and then
                        // "OU=Laptops,DC=example,DC=com", which is returned.
                        var cnsString = distinguishedName.Remove(0, distinguishedName.IndexOf("CN=", StringComparison.Ordinal) + "CN=".Length);
                        var ous = cnsString.Remove(0, cnsString.IndexOf(",", StringComparison.Ordinal) + ",".Length);

                        _logManager.LogMessage(LogLevel.Debug, nameof(GetOrgUnitFromMachineName), "Ous were got successfully");

                        return ous;
                    }
                    else
                    {
                        _logManager.LogMessage(LogLevel.Debug, nameof(GetOrgUnitFromMachineName), "OUs were not found");
                    }

                    return null;
                }
                else
                {
                    _logManager.LogMessage(LogLevel.Debug, nameof(GetOrgUnitFromMachineName), "Global Catlog was not found");

                    return null;
                }
            }
            catch (Exception e)
            {
                _logManager.LogException(nameof(GetOrgUnitFromMachineName), "Environment or Forest were not found", e);

                return null;
            }
        }

        /// <summary>
        /// Uses the user's display name, falling back to the Windows identity SID when the display
        /// name is null or empty. If both are empty, or the lookup throws and is logged, Name keeps
        /// its previous value and NameLoaded is not raised.
        /// </summary>
        public async Task LoadNameAsync()
        {
            var name = string.Empty;
            try
            {
                // The wrapper reads run on a pool thread so a slow directory lookup does not block
                // the caller.
                name = await Task.Run(() =>
                                {
                                    var nameToLoad = _userPrincipalWrapper.DisplayName ?? string.Empty;
                                    if (string.IsNullOrEmpty(nameToLoad))
                                    {
                                        nameToLoad = _windowsIdentityWrapper.IdSid ?? string.Empty;
                                    }
                                    return nameToLoad;
                                });
            }
            catch (Exception exception)
            {
                _logManager.LogException(nameof(ActiveDirectoryHelper), nameof(LoadNameAsync), exception);
            }

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            Name = name;

            // With no subscribers the null-conditional yields null and an empty collection stands
            // in, so the WhenAll below completes at once. Exceptions reported by handlers go to
            // the logging callback.
            var subscribersTasks =
                NameLoaded?.SafeInvokeAsync(this, EventArgs.Empty,
                        exception => _logManager.LogException(nameof(ActiveDirectoryHelper), $"{nameof(LoadNameAsync)}, invoking {nameof(NameLoaded)}", exception))
                    ?? new System.Collections.ObjectModel.Collection<Task>();

            // The returned task completes only after every subscriber's task has finished.
            await Task.WhenAll(subscribersTasks.ToArray());
        }

        /// <summary>
        /// Same flow as LoadNameAsync but with no fallback: a null or empty address, or a thrown
        /// lookup, leaves Email unchanged and EmailLoaded unraised.
        /// </summary>
        public async Task LoadEmailAsync()
        {
            var email = string.Empty;
            try
            {
                email = await Task.Run(() =>
                                {
                                    var emailToLoad = _userPrincipalWrapper.EmailAddress ?? string.Empty;
                                    return emailToLoad;
                                });
            }
            catch (Exception exception)
            {
                _logManager.LogException(nameof(ActiveDirectoryHelper), nameof(LoadEmailAsync), exception);
            }

            if (string.IsNullOrEmpty(email))
            {
                return;
            }

            Email = email;

            var subscribersTasks =
                EmailLoaded?.SafeInvokeAsync(this, EventArgs.Empty,
                        exception => _logManager.LogException(nameof(ActiveDirectoryHelper), $"{nameof(LoadEmailAsync)}, invoking {nameof(EmailLoaded)}", exception))
                    ?? new System.Collections.ObjectModel.Collection<Task>();

            await Task.WhenAll(subscribersTasks.ToArray());
        }
    }
}
