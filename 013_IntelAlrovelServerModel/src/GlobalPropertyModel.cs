/*
 * Holds a global property key, its value and a validating regular expression string.
 */
namespace Intel.Alrovel.Server.Model
{
    public class GlobalPropertyModel
    {
        public string GlobalPropertyKey { get; set; }

        public string GlobalPropertyValue { get; set; }

        public string GlobalPropertyRegex { get; set; }
    }
}
