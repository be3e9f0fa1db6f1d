using System;
using Intel.Alrovel.Common.Display;
using Newtonsoft.Json;

namespace Intel.Alrovel.Common.Module.Common
{
    /// <summary>
    ///     Represents a ModuleFullInfo
    /// </summary>
    public class ModuleFullInfo : MarshalByRefObjectBase
    {
        /// <summary>
        ///     Gets or sets the module info.
        /// </summary>
        public ModuleInfo Info { get; set; }

        /// <summary>
        ///     Gets or sets the feature module type.
        /// </summary>
        public FeatureModuleType FeatureModuleType { get; set; }

        /// <summary>
        ///     Gets or sets the HTML content or URL.
        /// </summary>
        public string HtmlContentOrUrl { get; set; }

        /// <summary>
        ///     Gets or sets the image.
        /// </summary>
        public AlrovelImage Image { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the module is blocked.
        /// </summary>
        [JsonIgnore]
        public bool IsBlocked { get; set; }

        /// <summary>
        ///     Be the returned string of all attributes
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the presence of the HTML content and the image is printed, not their values,
            // which keeps the text short when either is large.
            return GetType().Name + Environment.NewLine
                   + string.Format("{0}: {1}{2}", "Info", Info, Environment.NewLine)
                   + string.Format("{0}: {1}{2}", "FeatureModuleType", FeatureModuleType, Environment.NewLine)
                   + string.Format("Has {0}: {1}{2}", "HtmlContentOrUrl", !string.IsNullOrWhiteSpace(HtmlContentOrUrl), Environment.NewLine)
                   + string.Format("Has {0}: {1}{2}", "Image", Image != null, Environment.NewLine)
                   + string.Format("{0}: {1}{2}", "IsBlocked", IsBlocked, Environment.NewLine);
        }
    }
}
