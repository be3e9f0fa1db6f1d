/*
 * Abstracts creating connection wrappers from a connection string and creating a database file by
 * name.
 */
namespace Intel.Alrovel.Utilities.Wrappers {
   public interface ISqliteConnectionWrapperProvider {
      ISqliteConnectionWrapper CreateSqliteConnectionWrapper( string connectionString );

      void CreateFile( string databaseFileName );
   }
}
