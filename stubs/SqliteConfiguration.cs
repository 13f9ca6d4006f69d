// Stand-in for SQL Server, which can't be had on these machines: SQLite serves the RealTimeDB
// context through System.Data.SQLite's EF6 provider. App.config names this configuration in its
// entityFramework element.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public class SqliteConfiguration : DbConfiguration
    {
        #region Constructor
        public SqliteConfiguration()
        {
            var services = (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));
            // EF looks the store connection's factory up by its own name, the connection string by
            // the EF6 one, so both are registered.
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", services);
            SetProviderServices("System.Data.SQLite.EF6", services);
            AddInterceptor(new TopInterceptor());
        }
        #endregion
    }

    /// <summary>
    /// Runs the T-SQL "select top N" that the library sends as SQLite's "limit N" at the end of that
    /// select, which is the closing parenthesis around it or the end of the text.
    /// </summary>
    public class TopInterceptor : DbCommandInterceptor
    {
        static readonly Regex Top = new Regex(@"select\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);

        public override void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            var match = Top.Match(command.CommandText);
            if (!match.Success)
            {
                return;
            }
            string sql = command.CommandText;
            int start = match.Index + match.Length, end = start, depth = 0;
            for (; end < sql.Length; end++)
            {
                if (sql[end] == '(')
                {
                    depth++;
                }
                else if (sql[end] == ')' && depth-- == 0)
                {
                    break;
                }
            }
            command.CommandText = sql.Substring(0, match.Index) + "select " + sql.Substring(start, end - start)
                + " limit " + match.Groups[1].Value + sql.Substring(end);
        }
    }
}
