/*
 * Creates real System.Data.SQLite connections and returns each one wrapped and unopened, so the
 * caller decides when to call Open. Database files are created through the static
 * SQLiteConnection.CreateFile.
 */
using System.Data.SQLite;

namespace Intel.Alrovel.Utilities.Wrappers {
   public class SqliteConnectionWrapperProvider : ISqliteConnectionWrapperProvider {
      public virtual ISqliteConnectionWrapper CreateSqliteConnectionWrapper( string connectionString ) =>
         new SqliteConnectionWrapper( new SQLiteConnection( connectionString ) );

      public virtual void CreateFile( string databaseFileName ) => SQLiteConnection.CreateFile( databaseFileName );
   }
}
