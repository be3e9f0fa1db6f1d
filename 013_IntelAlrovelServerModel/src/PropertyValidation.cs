/*
 * Pairs a key with a regular expression string.
 */
namespace Intel.Alrovel.Server.Model
{
    public class PropertyValidation
    {
        public string Key { get; set; }
        public string Regex { get; set; }
    }
}
