// Stand-in for SQL Server's in-process context connection ("context connection=true"), which only
// SQL Server supplies. Compiled with DraveNia's sources into the SQL Server stand-in, never into
// DraveNia.dll.
namespace System.Data.SqlClient
{
    /// <summary>
    /// The connection of the caller, as SQL Server opens it for code that it runs.
    /// </summary>
    public sealed class SqlConnection : IDisposable
    {
        public SqlConnection(string connectionString) { }

        public void Open() { }

        public void Close() { }

        public void Dispose() { }
    }

    /// <summary>
    /// A command on the context connection. It answers SELECT @@SPID with the host's current
    /// connection id, the session's login_time with the time that connection was made, and
    /// refuses any other text.
    /// </summary>
    public sealed class SqlCommand
    {
        readonly string _text;

        public SqlCommand(string text, SqlConnection connection)
        {
            _text = text;
        }

        public object ExecuteScalar()
        {
            if (_text.Trim() == LoginTimeQuery)
                return SqlServerStub.Host.LoginTime;
            if (_text.Trim() != "SELECT @@SPID")
                throw new NotSupportedException("The SQL Server stand-in runs only SELECT @@SPID and " + LoginTimeQuery + ", not: " + _text);
            return SqlServerStub.Host.Spid;
        }

        const string LoginTimeQuery = "SELECT login_time FROM sys.dm_exec_sessions WHERE session_id = @@SPID";
    }
}
