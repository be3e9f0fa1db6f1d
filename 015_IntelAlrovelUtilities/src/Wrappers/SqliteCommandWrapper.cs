/*
 * Exposes a System.Data.SQLite command through ISqliteCommandWrapper by forwarding each member to
 * the wrapped command.
 */
using System;
using System.Data.SQLite;

namespace Intel.Alrovel.Utilities.Wrappers {
   public class SqliteCommandWrapper : ISqliteCommandWrapper {
      private readonly SQLiteCommand _sqLiteCommand;

      /// <summary>
      /// Rejects a null command at construction, so later calls never fail on a missing field.
      /// </summary>
      public SqliteCommandWrapper( SQLiteCommand sqLiteCommand ) {
         _sqLiteCommand = sqLiteCommand ?? throw new ArgumentNullException( "sqLiteCommand" );
      }

      public virtual int CommandTimeout {
         get => _sqLiteCommand.CommandTimeout;
         set => _sqLiteCommand.CommandTimeout = value;
      }

      /// <summary>
      /// Each call runs the command again and wraps a new reader over the result.
      /// </summary>
      public virtual ISqliteDataReaderWrapper ExecuteReaderWrapper() =>
            new SqliteDataReaderWrapper( _sqLiteCommand.ExecuteReader() );

      public virtual int ExecuteNonQuery() => _sqLiteCommand.ExecuteNonQuery();
   }
}
