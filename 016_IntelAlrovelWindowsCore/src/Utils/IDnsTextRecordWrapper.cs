using System.Collections.ObjectModel;

namespace Intel.Alrovel.Windows.Core.Utils
{
    // Needed for Unit Tests I'm not sure why but GetTxtRecords() can not be mocked.
    // Even with the GetTxtRecords marked as virtual.
    public interface IDnsTextRecordWrapper
    {
        /// <summary>
        /// Wrapper so DNS text record lookups can be replaced with a mock in unit tests.
        /// </summary>
        Collection<DnsTxtRecord> GetTxtRecords(string hostname);
    }
}
