/*
 * Holds one navigation tree entry as strings: a display name plus the values Ou and ParentOu.
 */
namespace Intel.Alrovel.Server.Model
{
    public class ActiveDirectoryNavTreeModel
    {
        public string ParentOu { get; set; }
        public string Ou { get; set; }
        public string Name { get; set; }

    }
}
