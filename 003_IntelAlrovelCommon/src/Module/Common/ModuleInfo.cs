using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Intel.Alrovel.Common.Module.Common
{
    /// <summary>
    ///     Representation of the Module and contains data that describes the module. 
    /// </summary>
    public class ModuleInfo : MarshalByRefObjectBase
    {
        /// <summary>
        ///     Get and Set of Module Type info.
        /// </summary>
        public ModuleType ModuleType { get; set; }

        /// <summary>
        ///     Get and Set of Guid Id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        ///     Get and Set of Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Get and Set of Description Name.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        ///     Get and Set of Copyright Name.
        /// </summary>
        public string Copyright { get; set; }

        /// <summary>
        ///     Get and Set of Vendor Name.
        /// </summary>
        public string Vendor { get; set; }

        /// <summary>
        ///     Get and Set of Version Name.
        /// </summary>
        [JsonConverter(typeof(VersionConverter))]
        public Version Version { get; set; }

        /// <summary>
        ///     Get and Set of Supported Platform Enum.
        /// </summary>
        public ModuleSupportedPlatform SupportedPlatforms { get; set; }

        /// <summary>
        ///     Be the returned string of all attributes
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return GetType().Name + Environment.NewLine
                   + string.Format("{0}: {1}{2}", "Id", Id, Environment.NewLine)
                   + string.Format("{0}: {1}{2}", "ModuleType", ModuleType, Environment.NewLine)
                   + "Name: " + Name + Environment.NewLine
                   + "Description: " + Description + Environment.NewLine
                   + "Copyright: " + Copyright + Environment.NewLine
                   + "Vendor: " + Vendor + Environment.NewLine
                   + string.Format("{0}: {1}{2}", "Version", Version, Environment.NewLine)
                   + string.Format("{0}: {1}{2}", "SupportedPlatforms", SupportedPlatforms, Environment.NewLine);
        }
    }
}
