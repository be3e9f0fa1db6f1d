/*
 * Abstracts a SQLite command so callers can run statements and read results through types that can
 * be replaced in tests.
 */
namespace Intel.Alrovel.Utilities.Wrappers {
   public interface ISqliteCommandWrapper {
      int ExecuteNonQuery();
      int CommandTimeout { get; set; }
      ISqliteDataReaderWrapper ExecuteReaderWrapper();
   }
}
