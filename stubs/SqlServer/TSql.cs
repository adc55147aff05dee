/*
 * Stand-in for SQL Server: runs a T-SQL batch, as the module writes it, on SQLite. The batch is cut
 * into tokens and statements; IF/BEGIN/END, DECLARE, SET @v and EXEC sp_getapplock are carried out
 * here, and every other statement is rewritten into SQLite's dialect and run: dbo. names, N'..'
 * literals, TOP n (LIMIT), table hints, ISNULL, GETDATE, SCOPE_IDENTITY, DATEDIFF, LEFT, CAST,
 * OBJECT_ID, COL_LENGTH, + between strings (||), OUTPUT inserted/deleted (RETURNING), and the
 * column types, IDENTITY, collation and lengths of CREATE TABLE / ALTER TABLE ADD.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    internal enum TK { Word, Name, Str, Num, Param, Op, Group, Seq, Hole }

    /// <summary>A token; a Group is a parenthesised list, a Seq a list written out without parentheses.</summary>
    internal sealed class Tok
    {
        public TK K;
        public string T;
        public List<Tok> Kids;
        public Tok(TK k, string t, List<Tok> kids = null) { K = k; T = t; Kids = kids; }
        public bool Is(string w) => (K == TK.Word || K == TK.Op) && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
        public bool IsAny(params string[] ws) => ws.Any(Is);
        public override string ToString() => T ?? "(...)";
    }

    /// <summary>One result: column names, declared types (empty for expressions) and the rows.</summary>
    internal sealed class Rows
    {
        public string[] Names, Types;
        public readonly List<object[]> Data = new List<object[]>();
    }

    internal sealed class Stmt
    {
        public List<Tok> Toks, Cond;
        public List<Stmt> Then, Else;
        public bool IsIf, IsBlock;
    }

    internal static class TSql
    {
        public const string LengthCheck = "TSQL_LEN_";

        public static SqlException Syntax(string near) => new SqlException(102, "Incorrect syntax near '" + near + "'.");

        // ---------------------------------------------------------------- tokens

        public static List<Tok> Lex(string s)
        {
            var list = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    var sb = new StringBuilder();
                    for (i++; ; i++)
                    {
                        if (i >= n) throw new SqlException(105, "Unclosed quotation mark after the character string '" + sb + "'.");
                        if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i++; continue; } i++; break; }
                        sb.Append(s[i]);
                    }
                    list.Add(new Tok(c == '\'' ? TK.Str : TK.Name, sb.ToString()));
                    continue;
                }
                int j = i + 1;
                if (c == '@')
                {
                    while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '@' || s[j] == '#' || s[j] == '$')) j++;
                    string p = s.Substring(i, j - i);
                    list.Add(new Tok(p.StartsWith("@@") ? TK.Word : TK.Param, p));
                }
                else if (char.IsDigit(c) || (c == '.' && j < n && char.IsDigit(s[j])))
                {
                    while (j < n && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                    if (j < n && (s[j] == 'e' || s[j] == 'E')) { j++; if (j < n && (s[j] == '+' || s[j] == '-')) j++; while (j < n && char.IsDigit(s[j])) j++; }
                    list.Add(new Tok(TK.Num, s.Substring(i, j - i)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '$' || s[j] == '#')) j++;
                    list.Add(new Tok(TK.Word, s.Substring(i, j - i)));
                }
                else if (c == '{' && j < n && char.IsDigit(s[j]))
                {
                    while (s[j] != '}') j++;
                    list.Add(new Tok(TK.Hole, s.Substring(i + 1, j - i - 1)));
                    j++;
                }
                else
                {
                    string two = j < n ? s.Substring(i, 2) : "";
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||") j++;
                    list.Add(new Tok(TK.Op, s.Substring(i, j - i)));
                }
                i = j;
            }
            return list;
        }

        /// <summary>Nests parenthesised tokens into Groups.</summary>
        public static List<Tok> Tree(List<Tok> flat, List<Tok>[] holes = null)
        {
            var stack = new Stack<List<Tok>>();
            var cur = new List<Tok>();
            foreach (Tok t in flat)
            {
                if (t.Is("(")) { stack.Push(cur); cur = new List<Tok>(); }
                else if (t.Is(")"))
                {
                    if (stack.Count == 0) throw Syntax(")");
                    var g = new Tok(TK.Group, null, cur);
                    cur = stack.Pop();
                    cur.Add(g);
                }
                else if (t.K == TK.Hole) cur.Add(holes != null ? new Tok(TK.Seq, null, holes[int.Parse(t.T)]) : throw Syntax("{"));
                else cur.Add(t);
            }
            if (stack.Count > 0) throw Syntax("(");
            return cur;
        }

        /// <summary>SQLite text from a template whose {n} are replaced by token lists.</summary>
        public static Tok Make(string template, params List<Tok>[] args) => new Tok(TK.Seq, null, Tree(Lex(template), args));

        public static List<List<Tok>> Split(List<Tok> lv, string sep = ",")
        {
            var parts = new List<List<Tok>> { new List<Tok>() };
            foreach (Tok t in lv)
                if (t.Is(sep)) parts.Add(new List<Tok>()); else parts[parts.Count - 1].Add(t);
            return parts;
        }

        public static string Emit(IEnumerable<Tok> lv)
        {
            var sb = new StringBuilder();
            EmitTo(lv, sb);
            return sb.ToString();
        }

        private static void EmitTo(IEnumerable<Tok> lv, StringBuilder sb)
        {
            foreach (Tok t in lv)
            {
                if (t.K == TK.Seq) { EmitTo(t.Kids, sb); continue; }
                char last = sb.Length > 0 ? sb[sb.Length - 1] : '(';
                bool glue = last == '(' || last == '.' || t.Is(",") || t.Is(".") || (t.K == TK.Group && char.IsLetterOrDigit(last));
                if (!glue) sb.Append(' ');
                switch (t.K)
                {
                    case TK.Str: sb.Append('\'').Append(t.T.Replace("'", "''")).Append('\''); break;
                    case TK.Name: sb.Append('"').Append(t.T.Replace("\"", "\"\"")).Append('"'); break;
                    case TK.Group: sb.Append('('); EmitTo(t.Kids, sb); sb.Append(')'); break;
                                        default: sb.Append(t.T); break;
                }
            }
        }

        // ---------------------------------------------------------------- statements

        public static List<Stmt> ParseBlock(List<Tok> t, ref int i, bool inBegin)
        {
            var list = new List<Stmt>();
            while (i < t.Count)
            {
                if (t[i].Is(";")) { i++; continue; }
                if (inBegin && t[i].Is("END")) { i++; return list; }
                list.Add(ParseOne(t, ref i));
            }
            if (inBegin) throw Syntax("BEGIN");
            return list;
        }

        private static Stmt ParseOne(List<Tok> t, ref int i)
        {
            if (t[i].Is("BEGIN") && !(i + 1 < t.Count && t[i + 1].IsAny("TRAN", "TRANSACTION")))
            {
                i++;
                return new Stmt { IsBlock = true, Then = ParseBlock(t, ref i, true) };
            }
            if (t[i].Is("IF"))
            {
                var st = new Stmt { IsIf = true, Cond = new List<Tok>() };
                int depth = 0;
                for (i++; i < t.Count; i++)
                {
                    if (depth == 0 && (t[i].IsAny("BEGIN", "SELECT", "SET", "RETURN") || StartsStatement(t, i))) break;
                    if (t[i].Is("(")) depth++; else if (t[i].Is(")")) depth--;
                    st.Cond.Add(t[i]);
                }
                if (i >= t.Count) throw Syntax("IF");
                st.Then = new List<Stmt> { ParseOne(t, ref i) };
                if (i < t.Count && t[i].Is("ELSE")) { i++; st.Else = new List<Stmt> { ParseOne(t, ref i) }; }
                return st;
            }
            var toks = new List<Tok>();
            int d = 0, cases = 0;
            for (; i < t.Count; i++)
            {
                Tok k = t[i];
                if (d == 0 && (k.Is(";") || (cases == 0 && k.IsAny("END", "ELSE")) || (toks.Count > 0 && StartsStatement(t, i)))) break;
                if (k.Is("(")) d++;
                else if (k.Is(")")) d--;
                else if (k.Is("CASE")) cases++;
                else if (k.Is("END") && cases > 0) cases--;
                toks.Add(k);
            }
            if (toks.Count == 0) throw Syntax(t[i].T);
            return new Stmt { Toks = toks };
        }

        /// <summary>Does a new statement begin here, though the last one had no semicolon?</summary>
        private static bool StartsStatement(List<Tok> t, int i)
        {
            Tok prev = i > 0 ? t[i - 1] : null;
            if (t[i].IsAny("INSERT", "DECLARE", "EXEC", "EXECUTE", "CREATE", "ALTER", "PRINT", "TRUNCATE", "BEGIN", "MERGE")) return true;
            if (t[i].IsAny("UPDATE", "DELETE")) return prev == null || !prev.IsAny("ON", "FOR", "AFTER", "OF");
            if (t[i].Is("DROP")) return prev == null || !prev.Is("ON");
            if (t[i].Is("IF")) return !(i + 1 < t.Count && t[i + 1].Is("EXISTS")) && (prev == null || !prev.IsAny("TABLE", "INDEX", "VIEW"));
            return false;
        }

        // ---------------------------------------------------------------- expressions

        private static readonly HashSet<string> Hints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "UPDLOCK", "ROWLOCK", "HOLDLOCK", "NOLOCK", "READPAST", "XLOCK", "TABLOCK", "TABLOCKX", "PAGLOCK",
            "SERIALIZABLE", "READCOMMITTED", "READCOMMITTEDLOCK", "REPEATABLEREAD", "READUNCOMMITTED", "NOWAIT", ","
        };

        private static readonly HashSet<string> StringFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "substr", "ltrim", "rtrim", "trim", "upper", "lower", "replace", "char", "nchar"
        };

        private static readonly string[] Boundaries =
        {
            ",", "=", "<", ">", "<=", ">=", "<>", "!=", ";", "AND", "OR", "NOT", "CASE", "WHEN", "THEN", "ELSE", "END", "AS",
            "SELECT", "FROM", "WHERE", "SET", "IS", "IN", "LIKE", "BETWEEN", "ORDER", "GROUP", "BY", "HAVING", "VALUES", "ON",
            "JOIN", "RETURNING", "LIMIT", "DESC", "ASC", "UNION", "EXISTS", "OUTPUT", "DEFAULT", "CHECK", "NULL", "COLLATE"
        };

        /// <summary>Rewrites one level of a statement into SQLite, its parenthesised parts first.</summary>
        public static void Rewrite(List<Tok> lv, Func<string, bool> isStringParam)
        {
            foreach (Tok g in lv.Where(x => x.K == TK.Group)) Rewrite(g.Kids, isStringParam);
            for (int i = 0; i < lv.Count; i++)
            {
                Tok t = lv[i];
                // dbo.X, and db.dbo.X
                if ((t.K == TK.Word || t.K == TK.Name) && string.Equals(t.T, "dbo", StringComparison.OrdinalIgnoreCase)
                    && i + 1 < lv.Count && lv[i + 1].Is("."))
                {
                    int from = i >= 2 && lv[i - 1].Is(".") && (lv[i - 2].K == TK.Word || lv[i - 2].K == TK.Name) ? i - 2 : i;
                    lv.RemoveRange(from, i + 2 - from);
                    i = from - 1;
                    continue;
                }
                // WITH (UPDLOCK, ROWLOCK): SQLite's transactions already hold the write lock.
                if (t.Is("WITH") && i + 1 < lv.Count && lv[i + 1].K == TK.Group && lv[i + 1].Kids.Count > 0
                    && lv[i + 1].Kids.All(k => (k.K == TK.Word || k.K == TK.Op) && Hints.Contains(k.T)))
                {
                    lv.RemoveRange(i, 2);
                    i--;
                    continue;
                }
                // SELECT [DISTINCT] TOP n ... -> ... LIMIT n at the end of this level
                if (t.Is("TOP") && i > 0 && (lv[i - 1].Is("SELECT") || (i > 1 && lv[i - 1].IsAny("DISTINCT", "ALL") && lv[i - 2].Is("SELECT")))
                    && i + 1 < lv.Count)
                {
                    Tok n = lv[i + 1];
                    lv.RemoveRange(i, 2);
                    // TOP n PERCENT and TOP n WITH TIES raise a syntax error in this stub, while
                    // SQL Server supports both.
                    if (i < lv.Count && lv[i].IsAny("PERCENT", "WITH")) throw Syntax(lv[i].T);
                    lv.Add(new Tok(TK.Word, "LIMIT"));
                    lv.Add(n);
                    i--;
                    continue;
                }
                if (t.K == TK.Word)
                {
                    Tok r;
                    try { r = Function(t, i + 1 < lv.Count && lv[i + 1].K == TK.Group ? lv[i + 1] : null); }
                    catch (ArgumentOutOfRangeException) { throw Syntax(t.T); }
                    if (r != null)
                    {
                        bool call = i + 1 < lv.Count && lv[i + 1].K == TK.Group && r != t;
                        lv[i] = r;
                        if (call && r.K == TK.Seq) lv.RemoveAt(i + 1);
                    }
                }
            }
            Concatenation(lv, isStringParam);
        }

        /// <summary>A T-SQL function (or @@ variable) as SQLite; null when it needs no change.</summary>
        private static Tok Function(Tok name, Tok args)
        {
            string f = name.T.ToUpperInvariant();
            switch (f)
            {
                case "CURRENT_TIMESTAMP": return Make(Values.Now);
                // @@IDENTITY and SCOPE_IDENTITY() both become last_insert_rowid() here, so SQL
                // Server's distinction between them, where a trigger's insert changes only
                // @@IDENTITY, is not kept.
                case "@@IDENTITY": return Make("last_insert_rowid()");
                case "@@ROWCOUNT": return new Tok(TK.Param, "@__rowcount");
            }
            if (args == null) return null;
            List<List<Tok>> a = Split(args.Kids);
            if (a.Count == 1 && a[0].Count == 0) a.Clear();
            switch (f)
            {
                case "ISNULL": name.T = "IFNULL"; return name;
                case "GETDATE": case "SYSDATETIME": return Make(Values.Now);
                case "GETUTCDATE": case "SYSUTCDATETIME": return Make("strftime('%Y-%m-%d %H:%M:%f', 'now')");
                case "SCOPE_IDENTITY": return Make("last_insert_rowid()");
                case "LEN": return Make("length(rtrim({0}))", a[0]);
                case "LEFT": return Make("substr({0}, 1, {1})", a[0], a[1]);
                case "RIGHT": return Make("substr({0}, -({1}))", a[0], a[1]);
                case "SUBSTRING": return Make("substr({0}, {1}, {2})", a[0], a[1], a[2]);
                // CHARINDEX's optional third argument, the start position, is ignored by this
                // stub, while SQL Server starts the search there.
                case "CHARINDEX": return Make("instr({1}, {0})", a[0], a[1]);
                case "CONCAT": return Make("(" + string.Join(" || ", a.Select((x, k) => "IFNULL({" + k + "}, '')")) + ")", a.ToArray());
                case "DATEDIFF":
                    return Make(DateDiff(a[0][0].T), a[1], a[2]);
                case "DATEADD":
                    // For months and years, SQLite moves an overflowing day into the next month,
                    // so 31 January plus one month lands in early March; SQL Server's DATEADD
                    // keeps to the last day of the target month instead.
                    return Make("strftime('%Y-%m-%d %H:%M:%f', {1}, ({0}) || ' " + DatePart(a[0][0].T) + "')", a[1], a[2]);
                case "CAST":
                {
                    int at = args.Kids.FindLastIndex(k => k.Is("AS"));
                    if (at < 0) throw Syntax("CAST");
                    return Make(Cast(args.Kids[at + 1].T), args.Kids.Take(at).ToList());
                }
                // CONVERT's third argument, the style, is ignored here, while SQL Server uses it
                // to choose the text format of dates and numbers.
                case "CONVERT": return Make(Cast(a[0][0].T), a[1]);
                case "OBJECT_ID":
                {
                    string types = a.Count > 1 && a[1].Count == 1 && a[1][0].K == TK.Str
                        ? (a[1][0].T.Trim().ToUpperInvariant() == "V" ? "'view'" : a[1][0].T.Trim().ToUpperInvariant() == "U" ? "'table'" : "''")
                        : "'table', 'view'";
                    // This stub gives 1 rather than the object's id, as SQL Server does. Type
                    // codes other than U and V match nothing and give null, even for objects SQL
                    // Server would find.
                    return Make("(SELECT 1 FROM sqlite_master WHERE type IN (" + types + ") AND name = {0} COLLATE NOCASE)", ObjectName(a[0]));
                }
                case "COL_LENGTH":
                    // This stub gives 1 when the column exists, while SQL Server gives the
                    // column's defined length in bytes.
                    return Make("(SELECT 1 FROM pragma_table_info({0}) WHERE name = {1} COLLATE NOCASE)", ObjectName(a[0]), a[1]);
            }
            return null;
        }

        /// <summary>'dbo.[X]' as 'X': the object's own name, as SQLite knows it.</summary>
        private static List<Tok> ObjectName(List<Tok> arg)
        {
            if (arg.Count == 1 && arg[0].K == TK.Str)
            {
                string s = arg[0].T.Trim();
                s = s.Substring(s.LastIndexOf('.') + 1).Trim('[', ']', '"');
                return new List<Tok> { new Tok(TK.Str, s) };
            }
            return new List<Tok> { Make("replace(replace(replace({0}, 'dbo.', ''), '[', ''), ']', '')", arg) };
        }

        /// <summary>
        /// Decimal, numeric and money become a SQLite REAL, a binary floating-point value, unlike
        /// SQL Server's exact decimals. A type not listed leaves the value unconverted, where SQL
        /// Server would convert or reject it.
        /// </summary>
        private static string Cast(string type)
        {
            switch (type.ToLowerInvariant())
            {
                case "int": case "integer": case "bigint": case "smallint": case "tinyint": case "bit": return "CAST({0} AS INTEGER)";
                case "float": case "real": case "decimal": case "numeric": case "money": case "smallmoney": return "CAST({0} AS REAL)";
                case "date": return "date({0})";
                case "time": return "time({0})";
                case "datetime": case "datetime2": case "smalldatetime": return "strftime('%Y-%m-%d %H:%M:%f', {0})";
                case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "text": case "sysname": return "CAST({0} AS TEXT)";
            }
            return "({0})";
        }

        private static string DatePart(string part)
        {
            switch (part.ToLowerInvariant())
            {
                case "second": case "ss": case "s": return "seconds";
                case "minute": case "mi": case "n": return "minutes";
                case "hour": case "hh": return "hours";
                case "day": case "dd": case "d": return "days";
                case "month": case "mm": case "m": return "months";
                case "year": case "yy": case "yyyy": return "years";
            }
            // Date parts such as week, quarter or millisecond raise a syntax error in this stub,
            // though SQL Server accepts them.
            throw Syntax(part);
        }

        /// <summary>DATEDIFF counts the boundaries crossed between {0} and {1}.</summary>
        private static string DateDiff(string part)
        {
            const string sec = "CAST(strftime('%s', {1}) AS INTEGER)", sec0 = "CAST(strftime('%s', {0}) AS INTEGER)";
            switch (DatePart(part))
            {
                case "seconds": return "(" + sec + " - " + sec0 + ")";
                case "minutes": return "(" + sec + " / 60 - " + sec0 + " / 60)";
                case "hours": return "(" + sec + " / 3600 - " + sec0 + " / 3600)";
                case "days": return "CAST(julianday(date({1})) - julianday(date({0})) AS INTEGER)";
                case "months": return "((CAST(strftime('%Y', {1}) AS INTEGER) * 12 + CAST(strftime('%m', {1}) AS INTEGER)) - "
                                    + "(CAST(strftime('%Y', {0}) AS INTEGER) * 12 + CAST(strftime('%m', {0}) AS INTEGER)))";
                default: return "(CAST(strftime('%Y', {1}) AS INTEGER) - CAST(strftime('%Y', {0}) AS INTEGER))";
            }
        }

        /// <summary>
        /// T-SQL's + joins strings. Within one run of operands joined by + and - (cut at commas,
        /// comparisons and keywords), the + become || when a string literal, a text parameter or a
        /// string function is among the operands and no number is.
        /// </summary>
        private static void Concatenation(List<Tok> lv, Func<string, bool> isStringParam)
        {
            int start = 0;
            for (int i = 0; i <= lv.Count; i++)
            {
                if (i < lv.Count && !lv[i].IsAny(Boundaries)) continue;
                List<Tok> run = lv.GetRange(start, i - start);
                if (run.Any(t => t.Is("+")))
                {
                    bool text = false, number = false;
                    for (int k = 0; k < run.Count; k++)
                    {
                        Tok t = run[k];
                        if (t.K == TK.Str) text = true;
                        else if (t.K == TK.Num) number = true;
                        else if (t.K == TK.Param) { if (isStringParam(t.T)) text = true; else number = true; }
                        else if (t.K == TK.Seq && t.Kids.Count > 1 && t.Kids[0].K == TK.Word && StringFunctions.Contains(t.Kids[0].T)) text = true;
                        else if (t.K == TK.Seq && Emit(t.Kids).Contains("AS TEXT)")) text = true;
                        else if (t.K == TK.Word && k + 1 < run.Count && run[k + 1].K == TK.Group
                                 && (StringFunctions.Contains(t.T) || (t.IsAny("IFNULL", "COALESCE") && HasText(run[k + 1].Kids)))) text = true;
                    }
                    if (text && !number)
                        foreach (Tok t in run) if (t.Is("+")) t.T = "||";
                }
                start = i + 1;
            }
        }

        private static bool HasText(List<Tok> lv) => lv.Any(t => t.K == TK.Str || t.Is("||") || (t.K == TK.Group && HasText(t.Kids)));

        // ---------------------------------------------------------------- DDL

        /// <summary>CREATE TABLE: SQLite column types, IDENTITY as INTEGER PRIMARY KEY AUTOINCREMENT, text columns
        /// case-insensitive (as the server's default collation) and held to their declared length.</summary>
        public static List<Tok> CreateTable(List<Tok> lv)
        {
            int b = lv.FindIndex(t => t.K == TK.Group);
            if (b < 0) throw Syntax("CREATE TABLE");
            var body = new List<Tok>();
            foreach (List<Tok> e in Split(lv[b].Kids))
            {
                if (body.Count > 0) body.Add(new Tok(TK.Op, ","));
                if (e.Count > 0 && e[0].IsAny("CONSTRAINT", "PRIMARY", "UNIQUE", "CHECK", "FOREIGN"))
                    body.AddRange(e.Where(t => !t.IsAny("CLUSTERED", "NONCLUSTERED")));
                else body.AddRange(Column(e));
            }
            lv[b] = new Tok(TK.Group, null, body);
            return lv.Take(b + 1).ToList();   // drops ON [PRIMARY] and the like
        }

        public static List<Tok> Column(List<Tok> e)
        {
            if (e.Count < 2 || e[1].Is("AS")) return e;   // a computed column stays as it is
            Tok name = e[0], type = e[1];
            int r = 2;
            Tok size = r < e.Count && e[r].K == TK.Group ? e[r++] : null;
            var rest = e.Skip(r).Where(t => !t.IsAny("CLUSTERED", "NONCLUSTERED", "ROWGUIDCOL", "SPARSE")).ToList();
            int id = rest.FindIndex(t => t.Is("IDENTITY"));
            bool identity = id >= 0;
            // The seed and increment inside IDENTITY(...) are dropped. Ids follow SQLite's
            // AUTOINCREMENT, starting at 1 and stepping by 1, unlike SQL Server, which honours
            // both values.
            if (identity) rest.RemoveRange(id, id + 1 < rest.Count && rest[id + 1].K == TK.Group ? 2 : 1);
            bool collated = false;
            for (int i = 0; i < rest.Count; i++)
            {
                if (rest[i].Is("COLLATE") && i + 1 < rest.Count)
                {
                    string c = rest[i + 1].T.ToUpperInvariant();
                    rest[i + 1] = new Tok(TK.Word, c.Contains("_CS_") || c.Contains("_BIN") || c == "BINARY" ? "BINARY" : "NOCASE");
                    collated = true;
                }
                // DEFAULT ((0)) -> DEFAULT 0: SQLite's ALTER TABLE ADD takes constants only.
                if (rest[i].Is("DEFAULT") && i + 1 < rest.Count)
                {
                    Tok v = rest[i + 1];
                    while (v.K == TK.Group && v.Kids.Count == 1 && v.Kids[0].K == TK.Group) v = v.Kids[0];
                    if (v.K == TK.Group && (v.Kids.Count == 1 && (v.Kids[0].K == TK.Num || v.Kids[0].K == TK.Str || v.Kids[0].Is("NULL"))
                                            || v.Kids.Count == 2 && v.Kids[0].Is("-") && v.Kids[1].K == TK.Num))
                        rest[i + 1] = new Tok(TK.Seq, null, v.Kids);
                }
                if (identity && rest[i].Is("KEY") && i > 0 && rest[i - 1].Is("PRIMARY"))
                    rest.Insert(i + 1, new Tok(TK.Word, "AUTOINCREMENT"));
            }
            var col = new List<Tok> { name };
            string t0 = type.T.ToLowerInvariant();
            bool isText = t0.Contains("char") || t0 == "text" || t0 == "ntext" || t0 == "sysname";
            if (identity) col.Add(new Tok(TK.Word, "INTEGER"));
            else
            {
                col.Add(type);
                if (size != null && !size.Kids.Any(k => k.Is("MAX"))) col.Add(size);
            }
            if (isText && !collated) { col.Add(new Tok(TK.Word, "COLLATE")); col.Add(new Tok(TK.Word, "NOCASE")); }
            col.AddRange(rest);
            if (isText && size != null && size.Kids.Count == 1 && size.Kids[0].K == TK.Num)
                col.AddRange(Tree(Lex("CONSTRAINT " + LengthCheck + name.T + " CHECK (length(\"" + name.T + "\") <= " + size.Kids[0].T + ")")));
            return col;
        }
    }

    /// <summary>One command's batch being run: its variables, results and rows changed.</summary>
    internal sealed class TSqlRun
    {
        private readonly Session _s;
        private readonly Dictionary<string, object> _vars = new Dictionary<string, object>();
        private readonly Dictionary<string, SqlParameter> _params = new Dictionary<string, SqlParameter>();
        public readonly List<Rows> Sets = new List<Rows>();
        public int Affected = -1;
        public string Verb;
        private int _rowcount;

        public TSqlRun(Session s, List<SqlParameter> ps)
        {
            _s = s;
            foreach (SqlParameter p in ps) _params[SqlParameterCollection.Key(p.ParameterName)] = p;
        }

        public void Run(string sql)
        {
            List<Tok> toks = TSql.Lex(sql);
            int i = 0;
            Exec(TSql.ParseBlock(toks, ref i, false));
        }

        private void Exec(List<Stmt> list)
        {
            foreach (Stmt st in list)
            {
                if (st.IsBlock) Exec(st.Then);
                else if (st.IsIf) { if (Convert.ToInt64(Scalar("SELECT CASE WHEN " + Sql(st.Cond) + " THEN 1 ELSE 0 END")) == 1) Exec(st.Then); else if (st.Else != null) Exec(st.Else); }
                else Statement(st.Toks);
            }
        }

        private bool IsStringParam(string name)
        {
            string k = name.ToLowerInvariant();
            if (_params.TryGetValue(k, out SqlParameter p))
                return p.SqlDbType == SqlDbType.NVarChar || p.SqlDbType == SqlDbType.VarChar || p.SqlDbType == SqlDbType.NChar
                    || p.SqlDbType == SqlDbType.Char || p.SqlDbType == SqlDbType.NText || p.SqlDbType == SqlDbType.Text;
            return _vars.TryGetValue(k, out object v) && v is string;
        }

        private List<Tok> Rewritten(List<Tok> toks)
        {
            List<Tok> lv = TSql.Tree(toks);
            TSql.Rewrite(lv, IsStringParam);
            return lv;
        }

        private string Sql(List<Tok> toks) => TSql.Emit(Rewritten(toks));

        private void Statement(List<Tok> toks)
        {
            string verb = toks[0].T.ToUpperInvariant();
            Verb = verb;
            switch (verb)
            {
                case "DECLARE": Declare(toks); return;
                case "SET":
                    if (toks.Count > 2 && toks[1].K == TK.Param && toks[2].Is("=")) Assign(toks[1].T, null, toks.Skip(3).ToList());
                    return;   // SET NOCOUNT ON, SET XACT_ABORT ON and the like change nothing here
                // This stub does nothing for PRINT, while SQL Server sends the text to the client
                // as an informational message.
                case "PRINT": return;
                case "EXEC": case "EXECUTE": Proc(toks); return;
                case "SELECT": case "WITH":
                    // Assigning a variable through SELECT @v = ... raises a syntax error here,
                    // though SQL Server supports it. Only SET and DECLARE assign.
                    if (toks.Count > 2 && toks[1].K == TK.Param && toks[2].Is("=")) throw TSql.Syntax("SELECT @variable =");
                    Query(Sql(toks));
                    return;
                case "INSERT": case "UPDATE": case "DELETE": Dml(verb, Rewritten(toks)); return;
                case "CREATE": case "ALTER": case "DROP": case "TRUNCATE": Ddl(Rewritten(toks)); return;
            }
            // Any other verb, including BEGIN TRAN, COMMIT, ROLLBACK and MERGE, raises a syntax
            // error here, where SQL Server would run the statement.
            throw TSql.Syntax(toks[0].T);
        }

        private void Declare(List<Tok> toks)
        {
            int d = 0, start = 1;
            for (int i = 1; i <= toks.Count; i++)
            {
                if (i < toks.Count) { if (toks[i].Is("(")) d++; else if (toks[i].Is(")")) d--; }
                if (i < toks.Count && !(d == 0 && toks[i].Is(","))) continue;
                List<Tok> one = toks.GetRange(start, i - start);
                start = i + 1;
                if (one.Count < 2 || one[0].K != TK.Param) throw TSql.Syntax("DECLARE");
                // Table variables (DECLARE @t TABLE ...) are rejected by this stub, while SQL
                // Server supports them.
                if (one[1].Is("TABLE")) throw TSql.Syntax("TABLE");
                int eq = one.FindIndex(t => t.Is("="));
                Assign(one[0].T, one[1].T, eq < 0 ? null : one.Skip(eq + 1).ToList());
            }
        }

        private readonly Dictionary<string, string> _varTypes = new Dictionary<string, string>();

        private void Assign(string name, string type, List<Tok> expr)
        {
            string k = name.ToLowerInvariant();
            if (type != null) _varTypes[k] = type.ToLowerInvariant();
            else if (!_varTypes.ContainsKey(k)) throw new SqlException(137, "Must declare the scalar variable \"" + name + "\".");
            object v = expr == null ? DBNull.Value : Scalar("SELECT " + Sql(expr)) ?? DBNull.Value;
            string t = _varTypes[k];
            if (!(v is DBNull))
            {
                if (t.Contains("int") || t == "bit") v = Convert.ToInt64(v, CultureInfo.InvariantCulture);
                else if (t == "float" || t == "real" || t == "decimal" || t == "numeric" || t == "money") v = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                else if (t.Contains("char") || t.Contains("text")) v = Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            _vars[k] = v;
        }

        /// <summary>sp_getapplock: the transaction already holds SQLite's write lock (BEGIN IMMEDIATE), which keeps
        /// schema set-ups one at a time. sp_releaseapplock: the lock goes with the transaction.</summary>
        private void Proc(List<Tok> toks)
        {
            int i = 1;
            string status = null;
            if (i + 1 < toks.Count && toks[i].K == TK.Param && toks[i + 1].Is("=")) { status = toks[i].T; i += 2; }
            string name = i < toks.Count ? toks[i].T : "";
            if (i + 2 < toks.Count && toks[i + 1].Is(".")) name = toks[i + 2].T;
            if (name.Equals("sp_getapplock", StringComparison.OrdinalIgnoreCase) || name.Equals("sp_releaseapplock", StringComparison.OrdinalIgnoreCase))
            {
                if (status != null) Assign(status, null, TSql.Lex("0"));   // granted: the write lock is already held
                return;
            }
            // Every procedure other than the two applock procedures fails with error 2812, as if
            // it did not exist.
            throw new SqlException(2812, "Could not find stored procedure '" + name + "'.");
        }

        private void Dml(string verb, List<Tok> lv)
        {
            int o = lv.FindIndex(t => t.Is("OUTPUT"));
            if (o < 0) { Count(NonQuery(TSql.Emit(lv))); return; }
            int e = o + 1;
            while (e < lv.Count && !lv[e].IsAny("VALUES", "SELECT", "DEFAULT", "FROM", "WHERE", "INTO", "OPTION")) e++;
            // OUTPUT ... INTO a table raises a syntax error in this stub, though SQL Server
            // supports it.
            if (e < lv.Count && lv[e].Is("INTO")) throw TSql.Syntax("OUTPUT ... INTO");
            var items = new List<(bool Deleted, List<Tok> Expr, string Name)>();
            foreach (List<Tok> it in TSql.Split(lv.GetRange(o + 1, e - o - 1)))
            {
                var x = new List<Tok>(it);
                string alias = null;
                if (x.Count > 2 && x[x.Count - 2].Is("AS")) { alias = x[x.Count - 1].T; x.RemoveRange(x.Count - 2, 2); }
                bool deleted = x.Count > 2 && x[0].Is("deleted") && x[1].Is(".");
                if (x.Count > 2 && x[0].IsAny("deleted", "inserted") && x[1].Is(".")) x.RemoveRange(0, 2);
                items.Add((deleted, x, alias ?? (x.Count == 1 ? x[0].T : "")));
            }
            lv.RemoveRange(o, e - o);
            if (verb != "UPDATE" || !items.Any(x => x.Deleted))
            {
                string sql = TSql.Emit(lv) + " RETURNING " + string.Join(", ", items.Select(x => TSql.Emit(x.Expr)));
                Rows rows = Query(sql);
                rows.Names = items.Select(x => x.Name).ToArray();
                Count(rows.Data.Count);
                return;
            }
            // UPDATE ... OUTPUT deleted.x: SQLite's RETURNING gives the new values, so the old ones are read
            // first, under the same write lock, and matched up by rowid.
            if (lv.Any(t => t.Is("FROM"))) throw TSql.Syntax("UPDATE ... OUTPUT ... FROM");
            int w = lv.FindIndex(t => t.Is("WHERE"));
            string table = TSql.Emit(new[] { lv[1] });
            string where = w < 0 ? "" : TSql.Emit(lv.Skip(w));
            var olds = items.Where(x => x.Deleted).ToList();
            var news = items.Where(x => !x.Deleted).ToList();
            bool own = !_s.InTx;
            if (own) _s.Begin();
            try
            {
                Rows before = Query("SELECT rowid, " + string.Join(", ", olds.Select(x => TSql.Emit(x.Expr))) + " FROM " + table + " " + where, false);
                Rows after = Query(TSql.Emit(lv) + " RETURNING rowid" + string.Concat(news.Select(x => ", " + TSql.Emit(x.Expr))), false);
                if (own) _s.Commit();
                var result = new Rows { Names = items.Select(x => x.Name).ToArray(), Types = new string[items.Count] };
                foreach (object[] row in after.Data)
                {
                    object[] old = before.Data.FirstOrDefault(b => Equals(b[0], row[0]));
                    var cells = new object[items.Count];
                    int oi = 1, ni = 1;
                    for (int k = 0; k < items.Count; k++)
                    {
                        int src = items[k].Deleted ? oi++ : ni++;
                        cells[k] = items[k].Deleted ? old?[src] ?? DBNull.Value : row[src];
                        result.Types[k] = items[k].Deleted ? before.Types[src] : after.Types[src];
                    }
                    result.Data.Add(cells);
                }
                Sets.Add(result);
                Count(result.Data.Count);
            }
            catch
            {
                if (own) _s.Rollback();
                throw;
            }
        }

        private void Ddl(List<Tok> lv)
        {
            if (lv.Count > 1 && lv[0].Is("CREATE") && lv[1].Is("TABLE")) { NonQuery(TSql.Emit(TSql.CreateTable(lv))); return; }
            if (lv.Count > 1 && lv[0].Is("CREATE") && lv.Take(4).Any(t => t.Is("INDEX")))
            {
                for (int i = lv.Count - 1; i >= 0; i--)
                {
                    if (lv[i].IsAny("CLUSTERED", "NONCLUSTERED")) lv.RemoveAt(i);
                    else if (lv[i].IsAny("INCLUDE", "WITH") && i + 1 < lv.Count && lv[i + 1].K == TK.Group) lv.RemoveRange(i, 2);
                }
                NonQuery(TSql.Emit(lv));
                return;
            }
            if (lv.Count > 3 && lv[0].Is("ALTER") && lv[1].Is("TABLE") && lv[3].Is("ADD"))
            {
                // Adding a constraint through ALTER TABLE ... ADD raises a syntax error here,
                // while SQL Server adds it. Only columns can be added.
                foreach (List<Tok> c in TSql.Split(lv.Skip(4).ToList()))
                {
                    if (c.Count == 0 || c[0].IsAny("CONSTRAINT", "PRIMARY", "UNIQUE", "CHECK", "FOREIGN"))
                        throw TSql.Syntax("ALTER TABLE ... ADD CONSTRAINT");
                    NonQuery("ALTER TABLE " + TSql.Emit(new[] { lv[2] }) + " ADD COLUMN " + TSql.Emit(TSql.Column(c.SkipWhile(t => t.Is("COLUMN")).ToList())));
                }
                return;
            }
            // TRUNCATE runs as DELETE FROM, so the deleted rows count as affected and SQLite's
            // AUTOINCREMENT counter is not reset. SQL Server's TRUNCATE TABLE reseeds the identity
            // column.
            if (lv.Count > 2 && lv[0].Is("TRUNCATE")) { Count(NonQuery("DELETE FROM " + TSql.Emit(lv.Skip(2)))); return; }
            if (lv.Count > 2 && lv[0].Is("DROP") && lv[1].Is("INDEX"))
            {
                int on = lv.FindIndex(t => t.Is("ON"));
                if (on > 0) lv = lv.Take(on).ToList();
            }
            NonQuery(TSql.Emit(lv));
        }

        // ---------------------------------------------------------------- running on SQLite

        /// <summary>A SQLite command with the parameters and variables its text uses.</summary>
        private SqliteCommand Command(string sql)
        {
            var cmd = new SqliteCommand(sql, _s.Db);
            var prms = new HashSet<string>();
            foreach (Tok t in TSql.Lex(sql)) if (t.K == TK.Param) prms.Add(t.T.ToLowerInvariant());
            foreach (string p in prms)
            {
                object v;
                if (p == "@__rowcount") v = (long)_rowcount;
                else if (_vars.TryGetValue(p, out object local)) v = Values.ToDb(local);
                else if (_params.TryGetValue(p, out SqlParameter sp)) v = Values.ToDb(sp);
                else { cmd.Dispose(); throw new SqlException(137, "Must declare the scalar variable \"" + p + "\"."); }
                cmd.Parameters.Add(new SqliteParameter(p, v));
            }
            return cmd;
        }

        private int NonQuery(string sql)
        {
            using (SqliteCommand cmd = Command(sql)) return cmd.ExecuteNonQuery();
        }

        private void Count(int n)
        {
            _rowcount = n;
            Affected = (Affected < 0 ? 0 : Affected) + n;
        }

        private Rows Query(string sql, bool result = true)
        {
            var rows = new Rows();
            using (SqliteCommand cmd = Command(sql))
            using (SqliteDataReader r = cmd.ExecuteReader())
            {
                rows.Names = new string[r.FieldCount];
                rows.Types = new string[r.FieldCount];
                for (int i = 0; i < r.FieldCount; i++) { rows.Names[i] = r.GetName(i); rows.Types[i] = r.GetDataTypeName(i) ?? ""; }
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    for (int i = 0; i < row.Length; i++) row[i] = Values.FromDb(r.GetValue(i), rows.Types[i]);
                    rows.Data.Add(row);
                }
            }
            if (result) { Sets.Add(rows); _rowcount = rows.Data.Count; }
            return rows;
        }

        private object Scalar(string sql)
        {
            Rows r = Query(sql, false);
            return r.Data.Count == 0 ? null : r.Data[0][0];
        }
    }
}
