// Stand-in for SQL Server, which no machine here runs: the store's database is a SQLite file, and
// the T-SQL that the back end hands over is read as SQLite's. SQLite takes [bracketed] names as
// they are; T-SQL's two-argument isnull( becomes SQLite's ifnull(.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlServerConnection : SqliteConnection
    {
        public SqlServerConnection(string connectionString) : base(connectionString)
        {
        }

        public override SqliteCommand CreateCommand()
        {
            var command = base.CreateCommand();
            return new TransactSqlCommand
            {
                Connection = this,
                Transaction = command.Transaction,
                CommandTimeout = command.CommandTimeout,
            };
        }
    }

    public class TransactSqlCommand : SqliteCommand
    {
        private static readonly Regex IsNull = new Regex(@"\bisnull\s*\(", RegexOptions.IgnoreCase);

        public override string CommandText
        {
            get => base.CommandText;
            set => base.CommandText = value is null ? null : IsNull.Replace(value, "ifnull(");
        }
    }
}
