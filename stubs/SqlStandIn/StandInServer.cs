// Stand-in for SQL Server with the account set's database. It is NOT a SQL engine: it translates no
// T-SQL and runs no procedure logic. Its whole rule set:
// - One in-memory DataSet per process, loaded once from a seed file (DataSet XML: what its inline
//   schema declares is typed, the rest inferred as text): the file named by the appSetting
//   "SqlStandInSeed", else seed.xml beside this assembly. Database and schema prefixes (master..,
//   [x].dbo., dbo.) and brackets are ignored; table and column names are case-insensitive.
// - Every command is appended as one line to the file named by the appSetting "SqlStandInJournal"
//   (no journal when unset): "PROC name @p=v ..." or "SQL text | @p=v ...".
// - SQL text is first handed to the T-SQL parser of Microsoft.SqlServer.TransactSql.ScriptDom
//   (TSql160Parser): a text that does not parse is refused, as SQL Server would, with an exception
//   carrying the parser's first message. Then its statements run in order. SELECT reads the first
//   table after FROM (a table absent from the seed gives no rows); a row is returned when it meets
//   every `column = @param`, `column = 'text'`, `column = number` condition of the statement whose
//   column that table has (alias prefixes such as `l.` dropped; `column = object_id(N'name')` counts
//   as `column = 'name'`, so the procedures' parameter lists that DAL.Proc reads from syscolumns come
//   from syscolumns rows keyed by id = name); other conditions, joins, TOP and ORDER BY are ignored.
//   Values compare as text without case, as numbers when both sides are numbers. A select list that
//   is only `count(...) [as] name` gives one row with that count. IF [NOT] EXISTS (SELECT ...) stmt
//   [ELSE stmt] uses the same rule. INSERT INTO t(cols) VALUES(...) adds a row (table and columns are
//   made when absent; a table's ID column, when the INSERT leaves it out, takes the next number after
//   the table's largest ID, and its uniqueID column a new GUID, as identity and NEWID() defaults do;
//   `SET @v = @@IDENTITY` gives that ID to @v for the rest of the batch). UPDATE t SET col = value,
//   ... WHERE ... and DELETE FROM t WHERE ... change the rows that meet the WHERE's conditions of the
//   forms above, and nothing when it has none. CREATE, ALTER, DECLARE, DROP, EXEC and the rest are
//   only journaled. The first SELECT's rows are the result; rows affected = rows
//   inserted/updated/deleted, else the result's row count.
// - Stored procedure: the rows of the seed table named after it whose columns equal the input
//   parameters of the same name (same rule), without its RETURN_VALUE column; an output parameter
//   takes the same-named column of the first such row, else keeps its value; the return value is
//   that row's RETURN_VALUE, else 0.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlStandIn
{
    /// <summary>
    /// One parameter of a command sent to the stand-in; output values are written back into Value.
    /// </summary>
    public class StandInParameter
    {
        public StandInParameter(string name, object value, ParameterDirection direction)
        {
            Name = name;
            Value = value;
            Direction = direction;
        }

        public string Name { get; }
        public object Value { get; set; }
        public ParameterDirection Direction { get; }
    }

    public static class StandInServer
    {
        /// <summary>
        /// The Data Source name that sends a connection's commands here.
        /// </summary>
        public const string ServerName = "sqlstandin";

        private static readonly object sync = new object();
        private static DataSet data;

        public static DataTable Execute(string commandText, bool isProcedure, IList<StandInParameter> parameters, out int returnValue, out int rowsAffected)
        {
            lock (sync)
            {
                Journal(commandText, isProcedure, parameters);
                if (data == null)
                    data = Load();
                if (isProcedure)
                    return Procedure(commandText, parameters, out returnValue, out rowsAffected);
                IList<ParseError> errors;
                new TSql160Parser(true).Parse(new StringReader(commandText), out errors);
                if (errors.Count > 0)
                    throw new InvalidOperationException(errors[0].Message);
                var batch = new SqlBatch(data, commandText, parameters);
                batch.Run();
                returnValue = 0;
                rowsAffected = batch.RowsAffected;
                return batch.Result ?? new DataTable();
            }
        }

        /// <summary>
        /// The seed: the appSetting's file, else seed.xml beside this assembly (its original place,
        /// not a shadow copy). Tables and columns of the inline schema keep their types; the others
        /// are inferred (text).
        /// </summary>
        private static DataSet Load()
        {
            string path = Setting("SqlStandInSeed") ?? Path.Combine(Path.GetDirectoryName(new Uri(typeof(StandInServer).Assembly.CodeBase).LocalPath), "seed.xml");
            var set = new DataSet();
            set.ReadXmlSchema(path);
            set.ReadXml(path, XmlReadMode.InferSchema);
            set.CaseSensitive = false;
            return set;
        }

        /// <summary>
        /// A file path from appSettings, relative ones taken from the application's base folder.
        /// </summary>
        private static string Setting(string key)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, value);
        }

        private static void Journal(string commandText, bool isProcedure, IList<StandInParameter> parameters)
        {
            string path = Setting("SqlStandInJournal");
            if (path == null)
                return;
            var line = new StringBuilder(isProcedure ? "PROC " : "SQL ").Append(OneLine(commandText));
            if (!isProcedure && parameters.Count > 0)
                line.Append(" |");
            foreach (var p in parameters)
                line.Append(" @").Append(p.Name.TrimStart('@')).Append('=').Append(p.Value == null || p.Value is DBNull ? "NULL" : OneLine(Text(p.Value)));
            File.AppendAllText(path, line.Append('\n').ToString());
        }

        private static string OneLine(string text)
        {
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        private static DataTable Procedure(string name, IList<StandInParameter> parameters, out int returnValue, out int rowsAffected)
        {
            returnValue = 0;
            var result = new DataTable();
            DataTable table = Table(data, name);
            if (table != null)
            {
                var conditions = new List<KeyValuePair<DataColumn, object>>();
                foreach (var p in parameters)
                    if (p.Direction == ParameterDirection.Input && table.Columns.Contains(p.Name.TrimStart('@')))
                        conditions.Add(new KeyValuePair<DataColumn, object>(table.Columns[p.Name.TrimStart('@')], p.Value));
                result = Matching(table, conditions);
                if (result.Rows.Count > 0)
                {
                    DataRow first = result.Rows[0];
                    foreach (var p in parameters)
                        if (p.Direction != ParameterDirection.Input && result.Columns.Contains(p.Name.TrimStart('@')))
                            p.Value = first[p.Name.TrimStart('@')];
                    if (result.Columns.Contains("RETURN_VALUE") && !(first["RETURN_VALUE"] is DBNull))
                        returnValue = Convert.ToInt32(first["RETURN_VALUE"], CultureInfo.InvariantCulture);
                }
                if (result.Columns.Contains("RETURN_VALUE"))
                    result.Columns.Remove("RETURN_VALUE");
            }
            rowsAffected = result.Rows.Count;
            return result;
        }

        /// <summary>
        /// The seed table of a name written with or without database, schema and brackets; null when absent.
        /// </summary>
        internal static DataTable Table(DataSet set, string name)
        {
            return set.Tables[Name(name)];
        }

        /// <summary>
        /// The last part of a dotted name, brackets dropped: master..x, [db].dbo.x, l.x → x.
        /// </summary>
        internal static string Name(string text)
        {
            text = text.Trim().Replace("[", "").Replace("]", "");
            return text.Substring(text.LastIndexOf('.') + 1);
        }

        /// <summary>
        /// A copy of the table holding the rows that meet every condition.
        /// </summary>
        internal static DataTable Matching(DataTable table, List<KeyValuePair<DataColumn, object>> conditions)
        {
            DataTable result = table.Clone();
            foreach (DataRow row in table.Rows)
                if (Meets(row, conditions))
                    result.ImportRow(row);
            return result;
        }

        internal static bool Meets(DataRow row, List<KeyValuePair<DataColumn, object>> conditions)
        {
            return conditions.All(c => Same(row[c.Key], c.Value));
        }

        /// <summary>
        /// Equal as numbers when both are numbers, else as text without case; NULL equals nothing.
        /// </summary>
        internal static bool Same(object a, object b)
        {
            if (a == null || a is DBNull || b == null || b is DBNull)
                return false;
            string x = Text(a), y = Text(b);
            decimal m, n;
            if (decimal.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out m) && decimal.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out n))
                return m == n;
            return string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
        }

        internal static string Text(object value)
        {
            if (value is bool)
                return (bool)value ? "1" : "0";
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// One token of SQL text: Kind 'w' word or name, 'p' @parameter, 'n' number, 's' string, 'o' other.
    /// </summary>
    internal class Token
    {
        public char Kind;
        public string Text;
        public object Value;
        public int Start;
        public int End;
    }

    /// <summary>
    /// One SQL text run by the stand-in's rules (see the top of this file).
    /// </summary>
    internal class SqlBatch
    {
        private static readonly HashSet<string> statementWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "IF", "ELSE", "BEGIN", "END", "CREATE", "ALTER", "DECLARE", "DROP",
            "EXEC", "EXECUTE", "SET", "RETURN", "PRINT", "COMMIT", "ROLLBACK", "TRUNCATE", "WHILE"
        };

        private readonly DataSet data;
        private readonly string sql;
        private readonly List<Token> tokens;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private int changed;
        private bool anyChange;
        private object identity;

        public SqlBatch(DataSet data, string sql, IList<StandInParameter> parameters)
        {
            this.data = data;
            this.sql = sql;
            tokens = Tokenize(sql);
            foreach (var p in parameters)
                this.parameters["@" + p.Name.TrimStart('@')] = p.Value;
        }

        /// <summary>
        /// The first SELECT's rows; null when no SELECT ran.
        /// </summary>
        public DataTable Result { get; private set; }

        public int RowsAffected
        {
            get { return anyChange ? changed : Result == null ? 0 : Result.Rows.Count; }
        }

        public void Run()
        {
            for (int i = 0; i < tokens.Count; )
                i = Statement(i, true);
        }

        /// <summary>
        /// Reads (and, when execute, carries out) the statement at i; gives the index after it.
        /// </summary>
        private int Statement(int i, bool execute)
        {
            if (i >= tokens.Count)
                return i;
            if (tokens[i].Text == ";")
                return i + 1;
            string word = tokens[i].Kind == 'w' ? tokens[i].Text.ToUpperInvariant() : "";
            if (word == "IF")
            {
                int j = i + 1;
                bool not = Is(j, "NOT"), known = false, holds = false;
                if (not)
                    j++;
                if (Is(j, "EXISTS") && Is(j + 1, "(") && StatementWord(Close(j + 1) + 1))
                {
                    int close = Close(j + 1);
                    known = true;
                    holds = (Select(j + 2, close).Rows.Count > 0) != not;
                    j = close + 1;
                }
                else
                    j = End(i + 1, word);
                j = Statement(j, execute && known && holds);
                int k = Is(j, ";") ? j + 1 : j;
                return Is(k, "ELSE") ? Statement(k + 1, execute && known && !holds) : j;
            }
            if (word == "BEGIN")
            {
                int j = i + 1;
                while (j < tokens.Count && !Is(j, "END"))
                    j = Statement(j, execute);
                return j + 1;
            }
            if ((word == "CREATE" || word == "ALTER") && (Is(i + 1, "PROC") || Is(i + 1, "PROCEDURE") || Is(i + 1, "FUNCTION") || Is(i + 1, "TRIGGER") || Is(i + 1, "VIEW")))
                return tokens.Count;
            int end = End(i + 1, word);
            if (execute && word == "SET" && i + 3 < end && tokens[i + 1].Kind == 'p' && Is(i + 2, "=") && Is(i + 3, "@@IDENTITY"))
                parameters[tokens[i + 1].Text] = identity;
            else if (execute && word == "SELECT")
            {
                DataTable rows = Select(i, end);
                if (Result == null)
                    Result = rows;
            }
            else if (execute && word == "INSERT")
                Insert(i, end);
            else if (execute && (word == "UPDATE" || word == "DELETE"))
                Change(i, end, word == "DELETE");
            return end;
        }

        /// <summary>
        /// The index where the statement begun before k ends: a top-level ';', ')' or statement word
        /// (UPDATE keeps its SET, INSERT its SELECT, UNION its SELECT, CASE its END).
        /// </summary>
        private int End(int k, string kind)
        {
            int depth = 0, cases = 0;
            bool set = kind == "UPDATE", select = kind == "INSERT";
            for (; k < tokens.Count; k++)
            {
                string t = tokens[k].Text;
                if (t == "(")
                    depth++;
                else if (t == ")")
                {
                    if (depth-- == 0)
                        return k;
                }
                else if (depth > 0)
                    continue;
                else if (t == ";")
                    return k;
                else if (tokens[k].Kind != 'w')
                    continue;
                else if (Is(k, "CASE"))
                    cases++;
                else if (Is(k, "END") && cases > 0)
                    cases--;
                else if (cases > 0)
                    continue;
                else if (Is(k, "VALUES"))
                    select = false;
                else if (Is(k, "SET") && set)
                    set = false;
                else if (Is(k, "SELECT") && (select || Is(k - 1, "UNION") || Is(k - 1, "ALL") || Is(k - 1, "EXCEPT") || Is(k - 1, "INTERSECT")))
                    select = false;
                else if (statementWords.Contains(t))
                    return k;
            }
            return k;
        }

        /// <summary>
        /// SELECT between s and e: the matching rows of the first table after FROM, or their count.
        /// </summary>
        private DataTable Select(int s, int e)
        {
            int from = Find(s, e, "FROM");
            DataTable table = null;
            for (int k = from; k + 1 < e; k++)
                if (Is(k, "FROM") && tokens[k + 1].Kind == 'w')
                {
                    table = StandInServer.Table(data, tokens[k + 1].Text);
                    break;
                }
            DataTable rows = table == null ? new DataTable() : StandInServer.Matching(table, Conditions(s, e, table));

            int c = s + 1;
            if (Is(c, "DISTINCT"))
                c++;
            if (Is(c, "TOP"))
                c = Is(c + 1, "(") ? Close(c + 1) + 1 : c + 2;
            if (!Is(c, "COUNT") || !Is(c + 1, "("))
                return rows;
            int n = Close(c + 1) + 1;
            if (Is(n, "AS"))
                n++;
            string name = n == from ? "Column1" : n + 1 == from && tokens[n].Kind != 'o' ? StandInServer.Name(tokens[n].Value as string ?? tokens[n].Text) : null;
            if (name == null)
                return rows;
            var count = new DataTable();
            count.Columns.Add(name, typeof(int));
            count.Rows.Add(rows.Rows.Count);
            return count;
        }

        /// <summary>
        /// INSERT [INTO] t [(cols)] VALUES (...)[, (...)]: adds the rows, making the table and columns when absent;
        /// a row left without ID or uniqueID gets the next ID after the table's largest (the identity) or a new GUID.
        /// </summary>
        private void Insert(int s, int e)
        {
            anyChange = true;
            int k = Is(s + 1, "INTO") ? s + 2 : s + 1;
            if (k >= e || tokens[k].Kind != 'w')
                return;
            string name = StandInServer.Name(tokens[k].Text);
            var columns = new List<string>();
            if (Is(++k, "("))
            {
                int close = Close(k);
                foreach (var part in Split(k + 1, close))
                    columns.Add(StandInServer.Name(Source(part.Key, part.Value)));
                k = close + 1;
            }
            if (!Is(k, "VALUES"))
                return;
            DataTable table = StandInServer.Table(data, name) ?? data.Tables.Add(name);
            if (columns.Count == 0)
                columns.AddRange(table.Columns.Cast<DataColumn>().Select(column => column.ColumnName));
            for (k++; Is(k, "(") && k < e; )
            {
                int close = Close(k);
                var parts = Split(k + 1, close);
                DataRow row = table.NewRow();
                for (int v = 0; v < parts.Count && v < columns.Count; v++)
                {
                    object value;
                    int next;
                    if (!Literal(parts[v].Key, true, out value, out next) || next != parts[v].Value)
                        value = Source(parts[v].Key, parts[v].Value);
                    Store(row, columns[v], value);
                }
                if (table.Columns.Contains("ID") && !columns.Contains("ID", StringComparer.OrdinalIgnoreCase))
                {
                    decimal id;
                    identity = table.Rows.Cast<DataRow>().Select(r => decimal.TryParse(StandInServer.Text(r["ID"]), NumberStyles.Float, CultureInfo.InvariantCulture, out id) ? id : 0).DefaultIfEmpty(0).Max() + 1;
                    Store(row, "ID", identity);
                }
                if (table.Columns.Contains("uniqueID") && !columns.Contains("uniqueID", StringComparer.OrdinalIgnoreCase))
                    Store(row, "uniqueID", Guid.NewGuid().ToString().ToUpperInvariant());
                table.Rows.Add(row);
                changed++;
                k = Is(close + 1, ",") ? close + 2 : close + 1;
            }
        }

        /// <summary>
        /// UPDATE t SET col = value, ... WHERE ... / DELETE [FROM] t WHERE ...: only rows meeting the
        /// WHERE's conditions, nothing when it has none.
        /// </summary>
        private void Change(int s, int e, bool delete)
        {
            anyChange = true;
            int k = delete && Is(s + 1, "FROM") ? s + 2 : s + 1;
            if (k >= e || tokens[k].Kind != 'w')
                return;
            DataTable table = StandInServer.Table(data, tokens[k].Text);
            int where = Find(k, e, "WHERE");
            if (table == null || where == e)
                return;
            var conditions = Conditions(where, e, table);
            if (conditions.Count == 0)
                return;
            var assignments = new List<KeyValuePair<string, object>>();
            if (!delete && Is(k + 1, "SET"))
                foreach (var part in Split(k + 2, Math.Min(where, Find(k, e, "FROM"))))
                {
                    object value;
                    int next;
                    if (tokens[part.Key].Kind == 'w' && Is(part.Key + 1, "=") && Literal(part.Key + 2, true, out value, out next) && next == part.Value)
                        assignments.Add(new KeyValuePair<string, object>(StandInServer.Name(tokens[part.Key].Text), value));
                }
            foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => StandInServer.Meets(r, conditions)).ToList())
            {
                if (delete)
                    table.Rows.Remove(row);
                foreach (var a in assignments)
                    Store(row, a.Key, a.Value);
                changed++;
            }
        }

        /// <summary>
        /// Every `column = @param`, `column = 'text'`, `column = number` between s and e whose column the table has.
        /// </summary>
        private List<KeyValuePair<DataColumn, object>> Conditions(int s, int e, DataTable table)
        {
            var list = new List<KeyValuePair<DataColumn, object>>();
            for (int k = s; k + 2 < e; k++)
            {
                object value;
                int next;
                if (tokens[k].Kind != 'w' || tokens[k + 1].Text != "=" || !Literal(k + 2, false, out value, out next) || next > e)
                    continue;
                DataColumn column = table.Columns[StandInServer.Name(tokens[k].Text)];
                if (column != null)
                    list.Add(new KeyValuePair<DataColumn, object>(column, value));
            }
            return list;
        }

        /// <summary>
        /// The value at k when it is a known @param, 'text', a number (signed) or, when withNull, NULL; next is the index after it.
        /// </summary>
        private bool Literal(int k, bool withNull, out object value, out int next)
        {
            value = null;
            next = k + 1;
            if (k >= tokens.Count)
                return false;
            Token t = tokens[k];
            if (t.Kind == 'p')
                return parameters.TryGetValue(t.Text, out value);
            if (t.Kind == 's' || t.Kind == 'n')
                value = t.Value;
            else if (withNull && Is(k, "NULL"))
                value = DBNull.Value;
            else if (Is(k, "object_id") && Is(k + 1, "(") && k + 3 < tokens.Count && tokens[k + 2].Kind == 's' && Is(k + 3, ")"))
            {
                value = tokens[k + 2].Value;
                next = k + 4;
            }
            else if (t.Text == "-" && k + 1 < tokens.Count && tokens[k + 1].Kind == 'n')
            {
                next = k + 2;
                value = tokens[k + 1].Value is int ? -(int)tokens[k + 1].Value : tokens[k + 1].Value is decimal ? -(decimal)tokens[k + 1].Value : (object)("-" + tokens[k + 1].Text);
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Sets a column (added when absent); a value the column's type cannot take is stored as NULL.
        /// </summary>
        private static void Store(DataRow row, string column, object value)
        {
            if (!row.Table.Columns.Contains(column))
                row.Table.Columns.Add(column, typeof(object));
            try
            {
                row[column] = value ?? DBNull.Value;
            }
            catch (ArgumentException)
            {
                row[column] = DBNull.Value;
            }
        }

        private bool Is(int k, string text)
        {
            return k >= 0 && k < tokens.Count && string.Equals(tokens[k].Text, text, StringComparison.OrdinalIgnoreCase);
        }

        private bool StatementWord(int k)
        {
            return k < tokens.Count && (tokens[k].Kind == 'w' && statementWords.Contains(tokens[k].Text) || tokens[k].Text == ";");
        }

        /// <summary>
        /// The index of the ')' closing the '(' at k (the token count when unclosed).
        /// </summary>
        private int Close(int k)
        {
            int depth = 0;
            for (; k < tokens.Count; k++)
                if (tokens[k].Text == "(")
                    depth++;
                else if (tokens[k].Text == ")" && --depth == 0)
                    return k;
            return tokens.Count;
        }

        /// <summary>
        /// The first top-level (not in parentheses) word between s and e; e when none.
        /// </summary>
        private int Find(int s, int e, string word)
        {
            int depth = 0;
            for (int k = s; k < e; k++)
                if (tokens[k].Text == "(")
                    depth++;
                else if (tokens[k].Text == ")")
                    depth--;
                else if (depth == 0 && Is(k, word))
                    return k;
            return e;
        }

        /// <summary>
        /// The ranges between s and e split at top-level commas.
        /// </summary>
        private List<KeyValuePair<int, int>> Split(int s, int e)
        {
            var parts = new List<KeyValuePair<int, int>>();
            int depth = 0, start = s;
            for (int k = s; k < e; k++)
                if (tokens[k].Text == "(")
                    depth++;
                else if (tokens[k].Text == ")")
                    depth--;
                else if (depth == 0 && tokens[k].Text == ",")
                {
                    parts.Add(new KeyValuePair<int, int>(start, k));
                    start = k + 1;
                }
            if (start < e)
                parts.Add(new KeyValuePair<int, int>(start, e));
            return parts;
        }

        /// <summary>
        /// The SQL text of the tokens from s up to e.
        /// </summary>
        private string Source(int s, int e)
        {
            return s < e ? sql.Substring(tokens[s].Start, tokens[e - 1].End - tokens[s].Start) : "";
        }

        private static List<Token> Tokenize(string sql)
        {
            var list = new List<Token>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n')
                        i++;
                    continue;
                }
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int close = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = close < 0 ? n : close + 2;
                    continue;
                }
                var t = new Token { Start = i };
                if (c == '\'' || (c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'')
                {
                    var text = new StringBuilder();
                    for (i += c == '\'' ? 1 : 2; i < n; i++)
                        if (sql[i] != '\'')
                            text.Append(sql[i]);
                        else if (i + 1 < n && sql[i + 1] == '\'')
                            text.Append(sql[++i]);
                        else
                        {
                            i++;
                            break;
                        }
                    t.Kind = 's';
                    t.Value = text.ToString();
                }
                else if (IsWordChar(c) || c == '[')
                {
                    while (i < n && (IsWordChar(sql[i]) || sql[i] == '['))
                        if (sql[i] == '[')
                        {
                            int close = sql.IndexOf(']', i);
                            i = close < 0 ? n : close + 1;
                        }
                        else
                            i++;
                    t.Kind = char.IsDigit(c) ? 'n' : c == '@' && !(i > t.Start + 1 && sql[t.Start + 1] == '@') ? 'p' : 'w';
                }
                else
                {
                    i++;
                    if (i < n && "<>=!".IndexOf(c) >= 0 && "<>=".IndexOf(sql[i]) >= 0)
                        i++;
                    t.Kind = 'o';
                }
                t.End = i;
                t.Text = sql.Substring(t.Start, i - t.Start);
                if (t.Kind == 'n')
                {
                    int whole;
                    decimal number;
                    t.Value = int.TryParse(t.Text, NumberStyles.None, CultureInfo.InvariantCulture, out whole) ? whole
                        : decimal.TryParse(t.Text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number) ? number : (object)t.Text;
                }
                list.Add(t);
            }
            return list;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$' || c == '.';
        }
    }
}
