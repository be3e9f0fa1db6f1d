/*
 * Exposes a System.Data.SQLite data reader through ISqliteDataReaderWrapper. Every member forwards
 * directly, so the library's own behavior on a bad ordinal, name or type applies unchanged.
 */
using System;
using System.Data.SQLite;

namespace Intel.Alrovel.Utilities.Wrappers {
   public class SqliteDataReaderWrapper : ISqliteDataReaderWrapper {
      private readonly SQLiteDataReader _sqLiteDataReader;

      public SqliteDataReaderWrapper( SQLiteDataReader sqLiteDataReader ) {
         _sqLiteDataReader = sqLiteDataReader ?? throw new ArgumentNullException( "sqLiteDataReader" );
      }

      public virtual int FieldCount => _sqLiteDataReader.FieldCount;

      public virtual string GetName( int id ) => _sqLiteDataReader.GetName( id );

      /// <summary>
      /// Returns false once no rows remain. The typed getters and the indexer read the current row,
      /// so Read must return true before they are used.
      /// </summary>
      public virtual bool Read() => _sqLiteDataReader.Read();

      public virtual int GetInt32( int ordinal ) => _sqLiteDataReader.GetInt32( ordinal );

      public virtual long GetInt64( int ordinal ) => _sqLiteDataReader.GetInt64( ordinal );

      public virtual string GetString( int ordinal ) => _sqLiteDataReader.GetString( ordinal );

      public virtual Guid GetGuid( int ordinal ) => _sqLiteDataReader.GetGuid( ordinal );

      /// <summary>
      /// Looks up the column by name and returns the value as object, so callers must cast or
      /// convert it themselves.
      /// </summary>
      public virtual object this[ string index ] => _sqLiteDataReader[ index ];
   }
}
