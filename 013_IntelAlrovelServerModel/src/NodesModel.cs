/*
 * Describes a tree node by id, parent id and name, with org unit name and hub value.
 */
namespace Intel.Alrovel.Server.Model
{
    public class NodesModel
    {
        public string ParentId { get; set; }

        public string NodeId { get; set; }

        public string NodeName { get; set; }

        public bool? IsEnabled { get; set; }

        /// <summary>
        /// Newtonsoft.Json calls ShouldSerialize methods by name; returning false keeps IsEnabled
        /// out of every serialized output.
        /// </summary>
        public bool ShouldSerializeIsEnabled()
        {
            return false;
        }

        public string OrgunitName { get; set; }

        public int IsHub { get; set; }
    }
}
