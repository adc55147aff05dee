/*
 * Stand-in for SQL Server: the module's T-SQL runs on SQLite (Debian's Mono.Data.Sqlite) instead.
 * This file holds the SQLite side: one open database file per session, its transaction (always
 * BEGIN IMMEDIATE, so a transaction holds the write lock from its start and UPDLOCK and
 * sp_getapplock serialise as they would on the server), joining a System.Transactions transaction,
 * turning parameter values into SQLite values and back, and SQLite errors into SqlException numbers.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Transactions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    /// <summary>
    /// An open SQLite connection. A SqlConnection outside any ambient transaction has one of its own.
    /// Connections opened inside one System.Transactions transaction on the same file share one, so
    /// two of them in a scope see each other's work instead of waiting for each other's write lock.
    /// </summary>
    internal sealed class Session : IEnlistmentNotification
    {
        public readonly SqliteConnection Db;
        public readonly object Gate = new object();
        public readonly string File;
        public bool InTx;        // a BEGIN IMMEDIATE is open
        public string Ambient;   // the ambient transaction this session is enlisted in, until its outcome
        public bool Ended;       // the ambient transaction ended while a SqlConnection still held the session
        private int _users;

        private static readonly Dictionary<string, List<Session>> Joined = new Dictionary<string, List<Session>>();

        private Session(string file)
        {
            File = file;
            // Enlist=N: Mono.Data.Sqlite would join the ambient transaction on its own; this class does it.
            Db = new SqliteConnection("Data Source=" + file + ";Enlist=N");
            Db.Open();
            Exec("PRAGMA foreign_keys = ON");
            Exec("PRAGMA busy_timeout = 30000");
        }

        /// <summary>Opens the database file, joining the ambient transaction when there is one.</summary>
        public static Session Acquire(string file, bool enlist)
        {
            Transaction amb = enlist ? Transaction.Current : null;
            if (amb == null) return new Session(file) { _users = 1 };
            if (amb.TransactionInformation.Status != TransactionStatus.Active)
                throw new TransactionException("The operation is not valid for the state of the transaction.");
            string key = amb.TransactionInformation.LocalIdentifier;
            lock (Joined)
            {
                if (Joined.TryGetValue(key, out List<Session> list))
                    foreach (Session s in list)
                        if (s.File == file) { lock (s.Gate) s._users++; return s; }
            }
            var n = new Session(file) { _users = 1 };
            try { n.Begin(); }
            catch { n.Db.Dispose(); throw; }
            n.Ambient = key;
            lock (Joined)
            {
                if (!Joined.TryGetValue(key, out List<Session> list)) Joined[key] = list = new List<Session>();
                list.Add(n);
            }
            amb.EnlistVolatile(n, EnlistmentOptions.None);
            return n;
        }

        /// <summary>A SqlConnection lets go. An enlisted session stays open until the outcome arrives.</summary>
        public void Release()
        {
            lock (Gate)
            {
                _users--;
                if (_users == 0 && Ambient == null) Close();
            }
        }

        private void Close()
        {
            if (InTx) { try { Exec("ROLLBACK"); } catch (SqliteException) { } InTx = false; }
            Db.Dispose();
        }

        public void Exec(string sql)
        {
            using (var cmd = new SqliteCommand(sql, Db)) cmd.ExecuteNonQuery();
        }

        public void Begin()
        {
            lock (Gate)
            {
                try { Exec("BEGIN IMMEDIATE"); }
                catch (SqliteException e) { throw Errors.Map(e, this, null); }
                InTx = true;
            }
        }

        public void Commit()
        {
            lock (Gate)
            {
                try { Exec("COMMIT"); InTx = false; }
                catch (SqliteException e) { Rollback(); throw Errors.Map(e, this, null); }
            }
        }

        public void Rollback()
        {
            lock (Gate)
            {
                if (!InTx) return;
                InTx = false;
                try { Exec("ROLLBACK"); } catch (SqliteException) { }
            }
        }

        // The transaction's outcome. The work is committed while the transaction prepares, so a
        // failing COMMIT can still turn the outcome into a rollback that the scope reports.
        void IEnlistmentNotification.Prepare(PreparingEnlistment e)
        {
            try { Commit(); e.Prepared(); }
            catch (Exception ex) { Finish(); e.ForceRollback(ex); return; }
        }

        void IEnlistmentNotification.Commit(Enlistment e) { Finish(); e.Done(); }

        void IEnlistmentNotification.Rollback(Enlistment e) { Rollback(); Finish(); e.Done(); }

        void IEnlistmentNotification.InDoubt(Enlistment e) { Rollback(); Finish(); e.Done(); }

        private void Finish()
        {
            string key;
            lock (Gate)
            {
                key = Ambient;
                if (key == null) return;
                Ambient = null;
                if (_users == 0) Close(); else Ended = true;
            }
            lock (Joined)
                if (Joined.TryGetValue(key, out List<Session> list) && list.Remove(this) && list.Count == 0)
                    Joined.Remove(key);
        }

        /// <summary>The database file a connection string names, as a full path.</summary>
        public static string FileOf(string connectionString, out bool enlist, out bool mars)
        {
            var b = new Common.DbConnectionStringBuilder { ConnectionString = connectionString ?? "" };
            string Get(params string[] keys)
            {
                foreach (string k in keys)
                    if (b.TryGetValue(k, out object v) && !string.IsNullOrWhiteSpace(Convert.ToString(v))) return Convert.ToString(v).Trim();
                return null;
            }
            enlist = !string.Equals(Get("Enlist"), "false", StringComparison.OrdinalIgnoreCase);
            mars = string.Equals(Get("MultipleActiveResultSets", "MARS Connection"), "true", StringComparison.OrdinalIgnoreCase);
            string source = Get("Data Source", "DataSource", "Server", "Address", "Addr", "Network Address");
            string catalog = Get("Initial Catalog", "Database");
            // A server-style string (Server=.;Database=X) names its database as a file X.db.
            if (catalog != null && (source == null || !Regex.IsMatch(source, @"\.(db|sqlite3?)$", RegexOptions.IgnoreCase)))
                source = catalog + ".db";
            if (source == null) throw new InvalidOperationException("The ConnectionString property has not been initialized.");
            return source == ":memory:" ? source : Path.GetFullPath(source);
        }
    }

    /// <summary>Values between ADO.NET parameters, SQLite and the reader.</summary>
    internal static class Values
    {
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
        public const string Now = "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')";
        private static readonly string[] DateFormats =
            { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-dd" };
        private static readonly Regex DateText = new Regex(@"^\d{4}-\d\d-\d\d( \d\d:\d\d:\d\d(\.\d{1,7})?)?$");

        /// <summary>
        /// What SQLite stores for a parameter: text in one sortable form for dates and times, 1 or 0
        /// for bits, 64-bit integers and doubles for numbers. Text longer than the parameter's size
        /// is cut, as SqlClient does.
        /// </summary>
        public static object ToDb(SqlParameter p)
        {
            object v = p.Value;
            if (v == null || v is DBNull) return DBNull.Value;
            switch (p.SqlDbType)
            {
                case SqlDbType.Bit:
                    return v is string sb ? (bool.Parse(sb) ? 1L : 0L) : Convert.ToBoolean(v, CultureInfo.InvariantCulture) ? 1L : 0L;
                case SqlDbType.Int: case SqlDbType.BigInt: case SqlDbType.SmallInt: case SqlDbType.TinyInt:
                    return v is bool bi ? (bi ? 1L : 0L) : Convert.ToInt64(v, CultureInfo.InvariantCulture);
                case SqlDbType.Float: case SqlDbType.Real: case SqlDbType.Decimal: case SqlDbType.Money: case SqlDbType.SmallMoney:
                    return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case SqlDbType.Date:
                    return Convert.ToDateTime(v, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case SqlDbType.Time:
                    return Time(v is TimeSpan ts ? ts : Convert.ToDateTime(v, CultureInfo.InvariantCulture).TimeOfDay);
                case SqlDbType.DateTime: case SqlDbType.DateTime2: case SqlDbType.SmallDateTime:
                    if (v is DateTimeOffset dto) v = dto.DateTime;
                    return Convert.ToDateTime(v, CultureInfo.InvariantCulture).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                case SqlDbType.NVarChar: case SqlDbType.VarChar: case SqlDbType.NChar: case SqlDbType.Char:
                case SqlDbType.NText: case SqlDbType.Text:
                    string s = v is DateTime d0 ? d0.ToString(DateTimeFormat, CultureInfo.InvariantCulture)
                             : Convert.ToString(v, CultureInfo.InvariantCulture);
                    return p.Size > 0 && s.Length > p.Size ? s.Substring(0, p.Size) : s;
                case SqlDbType.UniqueIdentifier:
                    return v.ToString();
            }
            return ToDb(v);
        }

        /// <summary>A value without a declared type (DECLARE'd variables).</summary>
        public static object ToDb(object v)
        {
            switch (v)
            {
                case null: case DBNull _: return DBNull.Value;
                case bool b: return b ? 1L : 0L;
                case string _: case byte[] _: return v;
                case DateTime d: return d.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                case DateTimeOffset o: return o.DateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                case TimeSpan t: return Time(t);
                case Guid g: return g.ToString();
                case float _: case double _: case decimal _: return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case Enum _: case int _: case long _: case short _: case byte _: case uint _: case ushort _: case sbyte _: case ulong _:
                    return Convert.ToInt64(v, CultureInfo.InvariantCulture);
            }
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        private static string Time(TimeSpan t) =>
            t.ToString(t.Milliseconds == 0 ? @"hh\:mm\:ss" : @"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture);

        /// <summary>
        /// A value as read by Mono.Data.Sqlite, in the type SQL Server would give: int for integers of
        /// expressions and INTEGER (identity) columns, TimeSpan for time columns.
        /// </summary>
        public static object FromDb(object v, string declType)
        {
            string t = (declType ?? "").ToLowerInvariant();
            if (v is long l && (t == "" || t == "integer") && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            if (t.StartsWith("time", StringComparison.Ordinal))
            {
                if (v is DateTime dt) return dt.TimeOfDay;
                if (v is string ts) return TimeSpan.Parse(ts, CultureInfo.InvariantCulture);
            }
            return v;
        }

        /// <summary>Text from an expression (no declared type) that holds a stored date is read as one.</summary>
        public static object Typed(object v, string declType)
        {
            if (v is string s && string.IsNullOrEmpty(declType) && DateText.IsMatch(s)) return ParseDate(s);
            return v;
        }

        public static DateTime ParseDate(string s) =>
            DateTime.ParseExact(s.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
    }

    /// <summary>SQLite's errors as the SqlException numbers SQL Server gives for the same fault.</summary>
    internal static class Errors
    {
        public static SqlException Map(SqliteException e, Session s, string verb)
        {
            string[] lines = (e.Message ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string msg = lines.Length == 0 ? e.ErrorCode.ToString() : lines[lines.Length - 1].Trim();
            string what = verb ?? "statement";
            Match m;
            if ((m = Regex.Match(msg, @"UNIQUE constraint failed: (\w+)\.(.*)$")).Success)
            {
                string table = m.Groups[1].Value;
                var cols = new List<string>();
                foreach (string c in m.Groups[2].Value.Split(',')) cols.Add(c.Trim().Substring(c.Trim().IndexOf('.') + 1));
                string index = UniqueIndex(s, table, cols, out string origin);
                if (origin == "c")
                    return new SqlException(2601, "Cannot insert duplicate key row in object 'dbo." + table
                        + "' with unique index '" + index + "'.", e);
                return new SqlException(2627, "Violation of " + (origin == "u" ? "UNIQUE KEY" : "PRIMARY KEY")
                    + " constraint. Cannot insert duplicate key in object 'dbo." + table + "' (" + string.Join(", ", cols) + ").", e);
            }
            if ((m = Regex.Match(msg, @"CHECK constraint failed: (\S+)")).Success)
            {
                string name = m.Groups[1].Value;
                if (name.StartsWith(TSql.LengthCheck, StringComparison.Ordinal))
                    return new SqlException(8152, "String or binary data would be truncated (column "
                        + name.Substring(TSql.LengthCheck.Length) + "). The statement has been terminated.", e);
                return new SqlException(547, "The " + what + " statement conflicted with the CHECK constraint \""
                    + name + "\". The statement has been terminated.", e);
            }
            if (msg.Contains("FOREIGN KEY constraint failed"))
                return new SqlException(547, "The " + what + " statement conflicted with a FOREIGN KEY constraint. "
                    + "The statement has been terminated.", e);
            if ((m = Regex.Match(msg, @"NOT NULL constraint failed: (\w+)\.(\w+)")).Success)
                return new SqlException(515, "Cannot insert the value NULL into column '" + m.Groups[2].Value + "', table 'dbo."
                    + m.Groups[1].Value + "'; column does not allow nulls. " + what + " fails.", e);
            if (e.ErrorCode == SQLiteErrorCode.Busy || e.ErrorCode == SQLiteErrorCode.Locked || msg.Contains("database is locked"))
                return new SqlException(1222, "Lock request time out period exceeded.", e);
            if ((m = Regex.Match(msg, @"no such table: (\S+)")).Success)
                return new SqlException(208, "Invalid object name '" + m.Groups[1].Value + "'.", e);
            if ((m = Regex.Match(msg, @"no such column: (\S+)")).Success)
                return new SqlException(207, "Invalid column name '" + m.Groups[1].Value + "'.", e);
            if ((m = Regex.Match(msg, @"table (\S+) already exists")).Success)
                return new SqlException(2714, "There is already an object named '" + m.Groups[1].Value + "' in the database.", e);
            if (msg.Contains("syntax error"))
                return new SqlException(102, "Incorrect syntax (" + msg + ").", e);
            return new SqlException(50000, msg, e);
        }

        /// <summary>The unique index over exactly these columns, and how it came about (c, u or pk).</summary>
        private static string UniqueIndex(Session s, string table, List<string> cols, out string origin)
        {
            origin = "pk";
            if (s == null) return null;
            try
            {
                var found = new List<string[]>();
                using (var cmd = new SqliteCommand("SELECT name, origin FROM pragma_index_list(@t) WHERE \"unique\" = 1", s.Db))
                {
                    cmd.Parameters.Add(new SqliteParameter("@t", table));
                    using (var r = cmd.ExecuteReader())
                        while (r.Read()) found.Add(new[] { r.GetString(0), r.GetString(1) });
                }
                foreach (string[] ix in found)
                {
                    var have = new List<string>();
                    using (var cmd = new SqliteCommand("SELECT name FROM pragma_index_info(@i) ORDER BY seqno", s.Db))
                    {
                        cmd.Parameters.Add(new SqliteParameter("@i", ix[0]));
                        using (var r = cmd.ExecuteReader())
                            while (r.Read()) have.Add(r.GetString(0));
                    }
                    if (have.Count == cols.Count && have.TrueForAll(c => cols.Exists(x => string.Equals(x, c, StringComparison.OrdinalIgnoreCase))))
                    {
                        origin = ix[1];
                        return ix[0];
                    }
                }
            }
            catch (SqliteException) { }
            return null;
        }
    }
}
