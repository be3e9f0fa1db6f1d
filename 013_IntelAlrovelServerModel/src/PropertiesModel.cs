using System;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// A module property with its definition and current value.
    /// </summary>
    public class PropertiesModel
    {
        public string ModuleId { get; set; }

        public string ModuleName { get; set; }

        public bool IsCore { get; set; }

        public string Version { get; set; }

        public string PropertyId { get; set; }

        public string PropertyKeyName { get; set; }

        public string PropertyName { get; set; }

        public string PropertyDescription { get; set; }

        public string PropertyDefaultValue { get; set; }

        public int DataTypeId { get; set; }

        public string DataTypeRegexp { get; set; }

        public string PropertySelectOptions { get; set; }

        public string PropertyAlrovelType { get; set; }

        public string PropertyValueId { get; set; }

        public string PropertyValue { get; set; }

        public bool IsMine { get; set; }

        public string Message
        {
            get
            {
                // Always returns the literal "Success".
                return "Success";
            }
        }

        public string PropertyRegex { get; set; }

        public bool PropertyAllowEmpty { get; set; }

        // Since this contains the credentials modules it will only be used by the 
        // sql command that gets the credentials list. The reason why this is not 
        // in the PropertiesBaseModel is because the other command that call this model 
        // can be used with an org-less call so there is no org id to check for this property
        public string CredentialsModuleId { get; set; }
    }
}
