using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Intel.Alrovel.Common.Configuration;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Manifest;

namespace Intel.Alrovel.Windows.Core.Configuration
{
    /// <summary>
    /// <para>Abstract class that defines the Configuration Manager.</para>
    /// </summary>
    [Serializable]
    public abstract class ConfigurationManager : MarshalByRefObjectBase, ICoreConfigurationManager
    {
        /// <summary>
        /// Event notifying that the <see cref="ConfigurationManager"/> has been loaded.
        /// </summary>
        public event EventHandler ConfigurationLoaded;

        /// <summary>
        /// Event signling when the <see cref="ConfigurationManager"/> has been updated.
        /// </summary>
        public event EventHandler ConfigurationUpdated;

        /// <summary>
        /// Event signling when the <see cref="ConfigurationManager.Modules"/> list has been updated.
        /// </summary>
        public event EventHandler ModulesUpdated;

        /// <summary>
        /// Event signling when the <see cref="ConfigurationManager.CommonProperties"/> list has been updated.
        /// </summary>
        public event EventHandler CommonPropertiesUpdated;

        /// <summary>
        /// Indicates if the configuration was loaded.
        /// </summary>
        public bool IsConfigurationLoaded { get; set; }

        /// <summary>
        /// Indicates if the <see cref="ConfigurationManager.Modules"/> list was updated.
        /// </summary>
        public bool AreModulesUpdated { get; set; }

        /// <summary>
        /// Collection of all <see cref="Module"/>. Contains the <see cref="ConfigurationManager"/> as well.
        /// </summary>
        public Collection<ManifestJson> Modules { get; protected set; }

        /// <summary>
        /// Ranger service. Used to get the ranger properties.
        /// </summary>
        public IRangerService RangerService { get; }

        public List<ConfigurationProperty> ModulePropertiesList { get; set; }

        public List<ConfigurationProperty> CorePropertiesList { get; set; }

        /// <summary>
        /// Raw list kept for derived classes; the getters read only CorePropertiesList and
        /// ModulePropertiesList.
        /// </summary>
        protected internal List<ConfigurationProperty> PropertiesList;

        public List<KeyValuePair> CommonProperties { get; }

        /// <summary>
        /// Set and read only by derived classes.
        /// </summary>
        protected string PairingToken;

        #region Logging

        protected readonly ILoggingManager LoggingManager;

        #endregion Logging

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rangerService">Instance of the <see cref="IRangerService"/> which is used to register to the ranger properties event</param>
        /// <param name="loggingManager">Object on which logging is performed</param>
        protected ConfigurationManager(IRangerService rangerService, ILoggingManager loggingManager)
        {
            RangerService = rangerService ?? throw new ArgumentNullException(nameof(rangerService));
            LoggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));

            Modules = new Collection<ManifestJson>();
            PropertiesList = new List<ConfigurationProperty>();
            ModulePropertiesList = new List<ConfigurationProperty>();
            CorePropertiesList = new List<ConfigurationProperty>();
            CommonProperties = new List<KeyValuePair>();
        }

        // for test
        protected ConfigurationManager(ILoggingManager loggingManager)
        {
            RangerService = null;
            LoggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));

            Modules = new Collection<ManifestJson>();
            PropertiesList = new List<ConfigurationProperty>();
            ModulePropertiesList = new List<ConfigurationProperty>();
            CorePropertiesList = new List<ConfigurationProperty>();
            CommonProperties = new List<KeyValuePair>();
        }

        /// <summary>
        /// Raises the <see cref="ConfigurationLoaded"/> event and updates <see cref="IsConfigurationLoaded"/> to true.
        /// </summary>
        /// <param name="sender">The object invoking the Event.</param>
        /// <param name="e">The <see cref="EventArgs"/> of the Event.</param>
        public void RaiseConfigurationLoaded(object sender, EventArgs e)
        {
            // The flag is set before handlers run, so it stays true even if a handler throws; that
            // exception is logged and not rethrown.
            try
            {
                LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, "Raising ConfigurationLoaded event");
                IsConfigurationLoaded = true;
                ConfigurationLoaded?.Invoke(sender, e);
            }
            catch (Exception exception)
            {
                LoggingManager.LogException(GetType().Name, "At RaiseConfigurationLoaded", exception);
            }
        }

        /// <summary>
        /// Raises the <see cref="ConfigurationUpdated"/> event and updates <see cref="IsConfigurationLoaded"/> to true.
        /// </summary>
        /// <param name="sender">The object invoking the Event.</param>
        /// <param name="e">The <see cref="EventArgs"/> of the Event.</param>
        public virtual void RaiseConfigurationUpdated(object sender, EventArgs e)
        {
            // Sets IsConfigurationLoaded as well, so an update that arrives first also marks the
            // configuration as loaded.
            try
            {
                LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, "Raising ConfigurationUpdated event");
                IsConfigurationLoaded = true;
                ConfigurationUpdated?.Invoke(sender, e);
            }

            catch (Exception exception)
            {
                LoggingManager.LogException(GetType().Name, "At RaiseConfigurationUpdated", exception);
            }
        }

        /// <summary>
        /// Raises the <see cref="ModulesUpdated"/> event and updates <see cref="AreModulesUpdated"/> to true.
        /// </summary>
        /// <param name="sender">The object invoking the Event.</param>
        /// <param name="e">The <see cref="EventArgs"/> of the Event.</param>
        public virtual void RaiseModulesUpdated(object sender, EventArgs e)
        {
            try
            {
                // The flag is set synchronously, while handlers run asynchronously; a caller that
                // checks AreModulesUpdated right after this call may still find handlers that have
                // not run.
                LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, "Raising ModulesUpdated event");
                AreModulesUpdated = true;
                // Handler exceptions surface in the callback and are logged there; the catch below
                // only covers failures while logging or starting the invoke.
                ModulesUpdated?.SafeInvokeAsync(sender, e,
                    exception =>
                    {
                        LoggingManager.LogException(GetType().Name,
                            "At RaiseModulesUpdated, async invoking ModulesUpdated", exception);
                    });
            }
            catch (Exception exception)
            {
                LoggingManager.LogException(GetType().Name, "At RaiseModulesUpdated", exception);
            }
        }

        /// <summary>
        /// Raises the <see cref="CommonPropertiesUpdated"/> event.
        /// </summary>
        /// <param name="sender">The object invoking the Event.</param>
        /// <param name="e">The <see cref="EventArgs"/> of the Event.</param>
        public virtual void RaiseCommonPropertiesUpdated(object sender, EventArgs e)
        {
            // Logs through the global CoreRuntimeContext instead of LoggingManager, and does
            // nothing when that log manager is null.
            CommonPropertiesUpdated?.SafeInvokeAsync(sender, e,
                exception =>
                {
                    CoreRuntimeContext.Instance.LogManager?.LogException(GetType().Name,
                        "At RaiseCommonPropertiesUpdated, safe invoke async CommonPropertiesUpdated", exception);
                });
        }

        /// <summary>
        /// Method that should be invoked once the alrovel uri is loaded.
        /// </summary>
        /// <param name="sender">The object invoking the On Alrovel Uri Loaded.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> of the On Alrovel Uri Loaded.</param>
        public virtual void OnAlrovelUriLoaded(object sender, EventArgs eventArgs) { }

        /// <summary>
        /// Initializes the values for the <see cref="ConfigurationManager"/> <see cref="List{ConfigurationProperty}"/> of <see cref="CorePropertiesList"/>.
        /// </summary>
        public abstract void InitializeCorePropertiesDefaultValue();

        /// <summary>
        /// Loads the configuration synchronously.
        /// </summary>
        public abstract void LoadConfigurationSync();

        /// <summary>
        /// Loads the properties of <see cref="ConfigurationManager"/> <see cref="ConfigurationManager.CorePropertiesList"/>.
        /// </summary>
        /// <returns>A <see cref="List{ConfigurationProperty}"/> the properties of <see cref="ConfigurationManager"/> type <see cref="ConfigurationProperty.ConfigurationPropertyType.Core"/></returns>
        public virtual List<ConfigurationProperty> GetCoreProperties()
        {
            // This returns the live list, not a copy, so callers iterate it outside the lock. The
            // lock is taken on the list object itself, so replacing the list through its public
            // setter changes which object is locked.
            lock (CorePropertiesList) 
            {
                // The fallback cannot apply: a null CorePropertiesList already makes the lock
                // throw ArgumentNullException.
                var list = CorePropertiesList ?? new List<ConfigurationProperty>();
                return list;
            }
        }

        /// <summary>
        /// Gets the property of the CorePropertiesList that has the given wanted key.
        /// </summary>
        /// <param name="wantedKey">The Key of the property.</param>
        /// <returns>A property whose key is <paramref name="wantedKey"/></returns>
        public virtual KeyValuePair GetCoreProperty(string wantedKey)
        {
            // Checked before locking because lock throws on a null object; the setter can still
            // swap the list between this check and the lock.
            if (CorePropertiesList == null)
                return null;

            lock (CorePropertiesList)
            {
                foreach (var configurationProperty in CorePropertiesList)
                {
                    // Unlike GetModuleProperty, a null Property is not skipped here and throws
                    // NullReferenceException.
                    if (configurationProperty.Property.Key == wantedKey)
                    {
                        // Returns a new pair holding the key and value, so the caller gets a fresh
                        // object rather than the stored pair.
                        return new KeyValuePair(configurationProperty.Property.Key, configurationProperty.Property.Value);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Loads the properties of all the <see cref="Module"/> in <see cref="ConfigurationManager.ModulePropertiesList"/> whose Id matches the parameter <paramref name="moduleId"/>.
        /// </summary>
        /// <param name="moduleId">The Id of the requested <see cref="Module"/>.</param>
        /// <returns>
        /// A <see cref="List{ConfigurationProperty}"/> of all the properties whose moduleId is equal to the parameter <paramref name="moduleId"/>
        /// </returns>
        public virtual List<ConfigurationProperty> GetModuleProperties(Guid moduleId)
        {
            if (ModulePropertiesList == null)
                return new List<ConfigurationProperty>();

            lock (ModulePropertiesList)
            {
                // ToList copies the matches while the lock is held, so the caller gets its own
                // list. An unknown moduleId yields an empty list.
                var list = ModulePropertiesList.Where(x => x.ModuleId == moduleId).ToList();
                return list;
            }
        }

        /// <summary>
        /// Load the properties of all the <see cref="Module"/> in <see cref="ConfigurationManager.ModulePropertiesList"/> whose Id matches the given<paramref name="moduleId"/> 
        /// and whose Key matches the given Key.
        /// </summary>
        /// <param name="moduleId">The Id of the requested <see cref="Module"/>.</param>
        /// <param name="key">The Key of the requested property.</param>
        /// <returns>Returns a <see cref="ConfigurationProperty"/> whose <see cref="KeyValuePair.Key"/> matches the given key.</returns>
        public virtual ConfigurationProperty GetModuleProperty(Guid moduleId, string key)
        {
            if (ModulePropertiesList == null)
                return null;

            lock (ModulePropertiesList)
            {
                // The first match wins; duplicates for the same module and key are never returned.
                foreach (var configurationProperty in ModulePropertiesList.Where(x => x.ModuleId == moduleId))
                {
                    if (configurationProperty.Property == null || configurationProperty.Property.Key != key)
                        continue;

                    // A new wrapper is created, but it shares the same Property object, so changes
                    // to its key or value reach the stored entry.
                    var requestedProperty =
                        new ConfigurationProperty(configurationProperty.ModuleId, configurationProperty.Property);
                    return requestedProperty;
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieves a copy of the <see cref="ConfigurationManager.CommonProperties"/>. 
        /// </summary>
        /// <returns>A <see cref="List{KeyValuePair}"/> of the Common Properties list.</returns>
        public List<KeyValuePair> GetCommonProperties()
        {
            // Returns the live list with no lock and no copy, even though its summary says copy.
            return CommonProperties ?? new List<KeyValuePair>();
        }

        /// <summary>
        /// Method that will get the value of given Common Property.
        /// </summary>
        /// <param name="key">The key of the Common Property.</param>
        /// <returns>A <see cref="KeyValuePair"/>, whose Key matches the given <paramref name="key"/>or null if none is found</returns>
        public KeyValuePair GetCommonProperty(string key)
        {
            // Reads without a lock; returns null when the key is absent or the list is empty.
            return CommonProperties.FirstOrDefault(k => k.Key == key);
        }

        /// <summary>
        /// Method that will update the value of the Common Property in the given Key
        /// </summary>
        /// <param name="key">The Key of the Common to Update<see cref="KeyValuePair"/></param>
        public abstract void UpdateCommonProperty(KeyValuePair key);

        /// <summary>
        /// Method that will insert the Connection in the Database and will Raise that the User has Connected.
        /// </summary>
        /// <param name="sender">The object invoking the On Connection Ready.</param>
        /// <param name="userInfo">The <see cref="UserInfo"/> of the On Connection Ready.</param>
        public abstract void OnConnectionReady(object sender, UserInfo userInfo);

        /// <summary>
        /// Method that will update the Connection in the Database and will Raise that the User has Disconnected.
        /// </summary>
        /// <param name="sender">The object invoking the On Connection Lost.</param>
        /// <param name="userInfo">The <see cref="UserInfo"/> of the On Connection Lost.</param>
        public abstract void OnConnectionLost(object sender, UserInfo userInfo);

        /// <summary>
        /// Starts the Session, applying new configuration, persisting the current Session on the Database and finally notifies all the <see cref="Module"/> with a Start Session message.
        /// </summary>
        /// <param name="sender">The object invoking the Start Session.</param>
        /// <param name="e">The <see cref="EventArgs"/> of the Start Session.</param>
        public abstract void StartSession(object sender, EventArgs e);

        /// <summary>
        /// Ends the Session, persisting the ending on the Database and finally notifies all the <see cref="Module"/> with a End Session message.
        /// </summary>
        /// <param name="sender">The object invoking the End Session.</param>
        /// <param name="e">The <see cref="EventArgs"/> of the End Session.</param>
        public abstract void EndSession(object sender, EventArgs e);
    }
}
