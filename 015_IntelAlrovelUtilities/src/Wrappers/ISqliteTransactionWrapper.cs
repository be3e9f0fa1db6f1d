/*
 * Abstracts a transaction that is committed or rolled back and then disposed.
 */
using System;

namespace Intel.Alrovel.Utilities.Wrappers {
   public interface ISqliteTransactionWrapper : IDisposable {
      void Commit();

      void Rollback();
   }
}
