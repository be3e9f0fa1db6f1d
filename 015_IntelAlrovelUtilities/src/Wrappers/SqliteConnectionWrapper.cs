/*
 * Exposes a System.Data.SQLite connection through ISqliteConnectionWrapper. Commands and
 * transactions it creates are bound to this one connection and returned as wrappers.
 */
using System;
using System.Data.SQLite;

namespace Intel.Alrovel.Utilities.Wrappers {
   public class SqliteConnectionWrapper : ISqliteConnectionWrapper {
      private readonly SQLiteConnection _connectionBacking;

      public SqliteConnectionWrapper( SQLiteConnection sqLiteConnection ) {
         _connectionBacking = sqLiteConnection ?? throw new ArgumentNullException( "sqLiteConnection" );
      }

      public virtual void Open() => _connectionBacking.Open();

      /// <summary>
      /// This does not open the connection, so call Open before executing the returned command.
      /// </summary>
      public virtual ISqliteCommandWrapper CreateSqliteCommandWrapper( string sqlStatement ) =>
            new SqliteCommandWrapper( new SQLiteCommand( sqlStatement, this._connectionBacking ) );

      /// <summary>
      /// BeginTransaction on the underlying connection requires the connection to be open already.
      /// </summary>
      public virtual ISqliteTransactionWrapper BeginTransactionWrapper() =>
            new SqliteTransactionWrapper( this._connectionBacking.BeginTransaction() );
   }
}
