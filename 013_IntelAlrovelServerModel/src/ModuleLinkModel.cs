/*
 * Wraps a single module id string.
 */
namespace Intel.Alrovel.Server.Model
{
    public class ModuleLinkModel
    {
        public string ModuleId { get; set; }
    }
}
