/*
 * Wraps one SQLite transaction behind an interface, forwarding commit, rollback and dispose calls
 * to it; the wrapper owns the transaction and disposes it with itself.
 */
namespace Intel.Alrovel.Utilities.Wrappers
{
    using System;
    using System.Data.SQLite;

    public class SqliteTransactionWrapper : ISqliteTransactionWrapper, IDisposable
    {
        #region Fields
        private readonly SQLiteTransaction _sqLiteTransaction;
        #endregion

        #region Constructor
        public SqliteTransactionWrapper(SQLiteTransaction sqLiteTransaction)
        {
            // Rejecting null here lets every later call use the field without checks.
            _sqLiteTransaction = sqLiteTransaction ?? throw new ArgumentNullException(nameof(sqLiteTransaction));
        }
        #endregion

        #region Public methods
        protected virtual void Dispose(bool disposing)
        {
            // The transaction is a managed object, so it is released only on explicit disposal,
            // not when disposing is false.
            if (disposing)
            {
                _sqLiteTransaction.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Commit()
        {
            // Commit and Rollback forward exceptions from the transaction unchanged.
            _sqLiteTransaction.Commit();
        }

        public virtual void Rollback()
        {
            _sqLiteTransaction.Rollback();
        }
        #endregion
    }
}
