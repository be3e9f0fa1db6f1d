/*
 * Lists a configuration by id, name and numeric type.
 */
namespace Intel.Alrovel.Server.Model
{
    public class ConfigurationListsModel
    {
        public string ConfigurationId { get; set; }

        public string ConfigurationName { get; set; }

        public int ConfigurationType
        {
            get { return _configurationType; }
            set { _configurationType = value; }
        }

        /// <summary>
        /// Defaults to -1 so an unset type differs from type 0.
        /// </summary>
        private int _configurationType = -1;
    }
}
