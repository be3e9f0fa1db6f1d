using System;
using System.IO;
using Intel.Alrovel.Utilities.Wrappers;
using Xunit;

namespace Common.Tests
{
    public class SqliteWrapperTests
    {
        [Fact]
        public void RowWrittenInACommittedTransactionIsReadBack()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
            try
            {
                ISqliteConnectionWrapperProvider provider = new SqliteConnectionWrapperProvider();
                provider.CreateFile(file);
                var connection = provider.CreateSqliteConnectionWrapper($"Data Source={file};Version=3;");
                connection.Open();
                connection.CreateSqliteCommandWrapper("CREATE TABLE Logging (Id INTEGER PRIMARY KEY, Message TEXT)").ExecuteNonQuery();
                using (var transaction = connection.BeginTransactionWrapper())
                {
                    Assert.Equal(1, connection.CreateSqliteCommandWrapper("INSERT INTO Logging (Message) VALUES ('kept')").ExecuteNonQuery());
                    transaction.Commit();
                }
                using (var transaction = connection.BeginTransactionWrapper())
                {
                    connection.CreateSqliteCommandWrapper("INSERT INTO Logging (Message) VALUES ('dropped')").ExecuteNonQuery();
                    transaction.Rollback();
                }

                var reader = connection.CreateSqliteCommandWrapper("SELECT Id, Message FROM Logging").ExecuteReaderWrapper();
                Assert.True(reader.Read());
                Assert.Equal(1L, reader.GetInt64(0));
                Assert.Equal("kept", reader["Message"]);
                Assert.False(reader.Read());
            }
            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                File.Delete(file);
            }
        }
    }
}
