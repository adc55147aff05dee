/*
 * Stand-in for System.Data.SqlClient: the ADO.NET classes the module calls, running its T-SQL on
 * SQLite (see Session.cs for the database side and TSql.cs for the translation). Compiled into the
 * app, so these types win over System.Data.dll's. Only the members the module and the suite's
 * stand-ins call are here. Results are read whole when a command runs, so a reader holds no lock.
 */
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    /// <summary>
    /// SqlConnection turns its connection string into a Session and holds at most one local
    /// SqlTransaction and one reader when MARS is off. SqlCommand checks the connection,
    /// transaction and reader state, runs its text through TSqlRun under the session's Gate, and
    /// maps SQLite errors to SqlException numbers. SqlDataReader then steps through rows that are
    /// already in memory.
    /// </summary>
    public sealed class SqlException : DbException
    {
        public SqlException(int number, string message, Exception inner = null) : base(message, inner) { Number = number; }

        /// <summary>SQL Server's error number: 2601/2627 duplicate key, 547 check or foreign key, 515 NULL, 1222 lock timeout.</summary>
        public int Number { get; }
    }

    public sealed class SqlConnection : IDisposable
    {
        internal Session Session;
        internal SqlTransaction Local;
        internal SqlDataReader Reader;
        internal bool Mars;

        public SqlConnection(string connectionString) { ConnectionString = connectionString; }

        public string ConnectionString { get; set; }

        /// <summary>Opens the database file (created when missing) and joins the ambient transaction, if any.</summary>
        public void Open()
        {
            if (Session != null) throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            string file = Session.FileOf(ConnectionString, out bool enlist, out Mars);
            try { Session = Session.Acquire(file, enlist); }
            catch (SqliteException e) { throw new SqlException(4060, "Cannot open database \"" + file + "\". " + e.Message, e); }
        }

        public SqlTransaction BeginTransaction() => BeginTransaction(IsolationLevel.ReadCommitted);

        /// <summary>Every level runs as SQLite's serializable BEGIN IMMEDIATE: the write lock is taken at once.</summary>
        public SqlTransaction BeginTransaction(IsolationLevel level)
        {
            if (Session == null) throw new InvalidOperationException("BeginTransaction requires an open and available Connection. The connection's current state is closed.");
            if (Session.Ambient != null) throw new InvalidOperationException("Connection currently has transaction enlisted.  Finish current transaction and retry.");
            if (Local != null) throw new InvalidOperationException("SqlConnection does not support parallel transactions.");
            Session.Begin();
            return Local = new SqlTransaction(this);
        }

        public void Close()
        {
            if (Session == null) return;
            if (Local != null) { Local.Zombie(); Local = null; }
            Reader?.Close();
            Session s = Session;
            Session = null;
            s.Release();
        }

        public void Dispose() => Close();
    }

    public sealed class SqlTransaction : IDisposable
    {
        private SqlConnection _cn;
        internal SqlTransaction(SqlConnection cn) { _cn = cn; }

        public SqlConnection Connection => _cn;

        public void Commit()
        {
            SqlConnection cn = Done();
            cn.Reader?.Close();
            cn.Session.Commit();
        }

        public void Rollback()
        {
            SqlConnection cn = Done();
            cn.Reader?.Close();
            cn.Session.Rollback();
        }

        /// <summary>Rolls back when neither Commit nor Rollback was called.</summary>
        public void Dispose() { if (_cn != null) Rollback(); }

        private SqlConnection Done()
        {
            SqlConnection cn = _cn ?? throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
            _cn = null;
            cn.Local = null;
            return cn;
        }

        internal void Zombie() => _cn = null;
    }

    public sealed class SqlParameter
    {
        public SqlParameter(string name, SqlDbType type, int size = 0) { ParameterName = name; SqlDbType = type; Size = size; }

        public string ParameterName { get; set; }
        public SqlDbType SqlDbType { get; set; }
        public int Size { get; set; }
        public object Value { get; set; }
    }

    public sealed class SqlParameterCollection
    {
        internal readonly List<SqlParameter> Items = new List<SqlParameter>();

        public SqlParameter Add(SqlParameter p) { Items.Add(p); return p; }
        public SqlParameter Add(string name, SqlDbType type) => Add(new SqlParameter(name, type));
        public SqlParameter Add(string name, SqlDbType type, int size) => Add(new SqlParameter(name, type, size));

        internal static string Key(string name) => (name != null && name.StartsWith("@") ? name : "@" + name).ToLowerInvariant();
    }

    public sealed class SqlCommand : IDisposable
    {
        public SqlCommand(string sql, SqlConnection cn) { CommandText = sql; Connection = cn; }
        public SqlCommand(string sql, SqlConnection cn, SqlTransaction tx) : this(sql, cn) { Transaction = tx; }

        public string CommandText { get; set; }
        public SqlConnection Connection { get; set; }
        public SqlTransaction Transaction { get; set; }
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        /// <summary>Rows changed by the batch's INSERT, UPDATE and DELETE statements, or -1 when it had none.</summary>
        public int ExecuteNonQuery() => Run("ExecuteNonQuery").Affected;

        /// <summary>The first column of the first row of the first result, or null when there is no row.</summary>
        public object ExecuteScalar()
        {
            TSqlRun run = Run("ExecuteScalar");
            if (run.Sets.Count == 0 || run.Sets[0].Data.Count == 0) return null;
            return Values.Typed(run.Sets[0].Data[0][0], run.Sets[0].Types[0]);
        }

        public SqlDataReader ExecuteReader()
        {
            TSqlRun run = Run("ExecuteReader");
            var r = new SqlDataReader(run.Sets, Connection);
            if (!Connection.Mars) Connection.Reader = r;
            return r;
        }

        /// <summary>
        /// This stub's body is empty, because Run leaves nothing on the command to release.
        /// </summary>
        public void Dispose() { }

        private TSqlRun Run(string method)
        {
            SqlConnection cn = Connection;
            if (cn == null) throw new InvalidOperationException(method + ": Connection property has not been initialized.");
            if (cn.Session == null)
                throw new InvalidOperationException(method + " requires an open and available Connection. The connection's current state is closed.");
            if (string.IsNullOrWhiteSpace(CommandText))
                throw new InvalidOperationException(method + ": CommandText property has not been initialized");
            if (cn.Reader != null && !cn.Reader.IsClosed)
                throw new InvalidOperationException("There is already an open DataReader associated with this Command which must be closed first.");
            if (Transaction == null && cn.Local != null)
                throw new InvalidOperationException(method + " requires the command to have a transaction when the connection assigned to the command "
                    + "is in a pending local transaction.  The Transaction property of the command has not been initialized.");
            if (Transaction != null && (Transaction.Connection != cn || cn.Local != Transaction))
                throw new InvalidOperationException("The transaction is either not associated with the current connection or has been completed.");
            Session s = cn.Session;
            lock (s.Gate)
            {
                if (s.Ended)
                    throw new InvalidOperationException("The transaction associated with the current connection has completed but has not been disposed.  "
                        + "The transaction must be disposed before the connection can be used to execute SQL statements.");
                var run = new TSqlRun(s, Parameters.Items);
                try { run.Run(CommandText); }
                catch (SqliteException e) { throw Errors.Map(e, s, run.Verb); }
                return run;
            }
        }
    }

    /// <summary>Reads the results a command produced; they were read whole when it ran.</summary>
    public sealed class SqlDataReader : IDisposable
    {
        private readonly List<Rows> _sets;
        private readonly SqlConnection _cn;
        private int _row = -1;

        internal SqlDataReader(List<Rows> sets, SqlConnection cn)
        {
            _sets = sets;
            _cn = cn;
        }

        /// <summary>The first result; the module reads no other.</summary>
        private Rows Cur => _sets.Count > 0 ? _sets[0] : null;
        private object Raw(int i)
        {
            if (IsClosed) throw new InvalidOperationException("Invalid attempt to read when the reader is closed.");
            if (Cur == null || _row < 0 || _row >= Cur.Data.Count) throw new InvalidOperationException("Invalid attempt to read when no data is present.");
            return Cur.Data[_row][i];
        }

        public bool IsClosed { get; private set; }
        public int FieldCount => Cur?.Names.Length ?? 0;

        public bool Read() => Cur != null && ++_row < Cur.Data.Count;

        public string GetName(int i) => Cur.Names[i];

        public object GetValue(int i) => Values.Typed(Raw(i), Cur.Types[i]);
        public bool IsDBNull(int i) => Raw(i) is DBNull;

        public string GetString(int i) => Raw(i) is string s ? s : (string)Null(i);
        /// <summary>
        /// SqlClient's typed getters throw InvalidCastException when the column's type differs, but
        /// these convert instead: GetInt32 takes a long (an overflow throws), GetDouble an int,
        /// long or decimal, GetBoolean any integer (nonzero is true), and GetDateTime date text.
        /// </summary>
        public int GetInt32(int i) { object v = Raw(i); return v is int n ? n : v is long l ? checked((int)l) : (int)Null(i); }
        public double GetDouble(int i) { object v = Raw(i); return v is double d ? d : v is int || v is long || v is decimal ? Convert.ToDouble(v) : (double)Null(i); }
        public bool GetBoolean(int i) { object v = Raw(i); return v is bool b ? b : v is long || v is int ? Convert.ToInt64(v) != 0 : (bool)Null(i); }
        public DateTime GetDateTime(int i) { object v = Raw(i); return v is DateTime d ? d : v is string s ? Values.ParseDate(s) : (DateTime)Null(i); }
        public TimeSpan GetTimeSpan(int i)
        {
            object v = Raw(i);
            return v is TimeSpan t ? t : v is string s ? TimeSpan.Parse(s, Globalization.CultureInfo.InvariantCulture) : (TimeSpan)Null(i);
        }

        /// <summary>A typed getter on NULL or on a value of another type fails as SqlClient's does.</summary>
        private object Null(int i)
        {
            object v = Raw(i);
            if (v is DBNull) throw new InvalidCastException("Data is Null. This method or property cannot be called on Null values.");
            return v;
        }

        public void Close()
        {
            IsClosed = true;
            if (_cn != null && _cn.Reader == this) _cn.Reader = null;
        }

        public void Dispose() => Close();
    }
}
