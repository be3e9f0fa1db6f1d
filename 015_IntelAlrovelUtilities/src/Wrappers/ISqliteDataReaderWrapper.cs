/*
 * Abstracts reading results row by row. Call Read to advance to the next row, then fetch columns
 * by ordinal with the typed getters or by column name through the indexer.
 */
using System;

namespace Intel.Alrovel.Utilities.Wrappers {
   public interface ISqliteDataReaderWrapper {
      int FieldCount { get; }

      string GetName( int id );

      bool Read();

      int GetInt32( int ordinal );

      long GetInt64( int ordinal );

      string GetString( int ordinal );

      Guid GetGuid( int ordinal );

      object this[ string index ] { get; }
   }
}
