using System;
using System.Collections.Generic;
using System.Windows;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Ui;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Windows.Core.Context.Hub;

namespace Intel.Alrovel.Windows.Core.Ui
{
    /// <summary>
    /// Look and fell manager class.
    /// </summary>
    [Serializable]
    public class LafManager : MarshalByRefObjectBase, ICoreLookAndFeelManager
    {
        private readonly Dictionary<string, string> _uxProperties = new Dictionary<string, string>();

        /// <summary>
        /// Event trigger, whenever a value of the UxProperties is updated.
        /// </summary>
        public event EventHandler<string> UxPropertiesUpdated;

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="LafManager"/> class.
        /// </summary>
        public LafManager()
        {
            // Every key in the theme's Common.xaml dictionary becomes a UX property, with its
            // value stored as a string.
            ResourceDictionary colors = Application.LoadComponent(new System.Uri("/Intel.Alrovel.Theme;component/Colors/Common.xaml", System.UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            if (colors != null)
            {
                foreach (var key in colors.Keys)
                {
                    // Add throws on a duplicate key, so a theme key named FontSize, Font or
                    // BackgroundColor would make the later Adds below fail.
                    _uxProperties.Add(key.ToString(), colors[key].ToString());
                }
            }

            // In the common layer(Accessories) we don't have access to the Look and Feel component, that why we are passing down this values.
            _uxProperties.Add("FontSize", 14.ToString());
            _uxProperties.Add("Font", "IntelClear-Regular");
            _uxProperties.Add("BackgroundColor", "#0071C5");
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES

        /// <summary>
        /// Gets a copy of the dictionary with the Ux properties, like Font, colors and so on.
        /// </summary>
        public Dictionary<string, string> UxProperties
        {
            // Callers get a copy, so changes must go through UpdateUxProperty to raise
            // UxPropertiesUpdated.
            get { return _uxProperties.CloneDictionaryWithLock(); }
        }

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Write a UX Property, if the key already exists the value is replaced.
        /// </summary>
        /// <param name="property">Intel.Alrovel.Common.Core.KeyValuePair</param>
        public void UpdateUxProperty(KeyValuePair property)
        {
            // Only the key is checked; a null value is stored as it stands.
            if (property.Key == null)
                throw new NullReferenceException("Invalid value, property Key is null.");

            // The lock must be on the same dictionary instance that the cloning getter uses, so
            // that reads never see a write half done.
            lock (_uxProperties)
            {
                if (_uxProperties.ContainsKey(property.Key))
                    _uxProperties[property.Key] = property.Value;
                else
                    _uxProperties.Add(property.Key, property.Value);
            }

            // Subscribers are notified after the lock is released and asynchronously; they receive
            // only the key and must read UxProperties to get the new value.
            UxPropertiesUpdated?.SafeInvokeAsync(this, property.Key,
                exception => { HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At UpdateUxProperty, invoked async UxPropertiesUpdated", exception); });
        }

        #endregion METHODS
    }
}
