/*
 * Holds one TXT record result: the queried host name and its text strings.
 */
namespace Intel.Alrovel.Windows.Core.Utils
{
    using System.Collections.ObjectModel;

    public class DnsTxtRecord
    {
        public string Hostname { get; set; }

        public Collection<string> Strings { get; set; }
    }
}
