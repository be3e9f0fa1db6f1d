/*
 * Abstracts a SQLite connection: opening it, creating wrapped commands for a statement, and
 * starting wrapped transactions.
 */
namespace Intel.Alrovel.Utilities.Wrappers {
   public interface ISqliteConnectionWrapper {
      void Open();

      ISqliteCommandWrapper CreateSqliteCommandWrapper( string sqlStatement );

      ISqliteTransactionWrapper BeginTransactionWrapper();
   }
}
