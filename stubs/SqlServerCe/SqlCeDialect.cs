// Part of the stand-in for Microsoft SQL Server Compact (System.Data.SqlServerCe), which is not served:
// turns the SQL CE dialect that the callers and LINQ to SQL send into SQL that SQLite runs.
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Rewrites SQL CE statements for SQLite:
    /// - string literals that SQL CE converts to the column's type: a GUID ('{…}' or '…') becomes the
    ///   16-byte BLOB System.Data.SQLite stores for a Guid, 'true'/'false' become 1/0, and a date
    ///   'yyyy/MM/dd' becomes the text System.Data.SQLite stores for a DateTime;
    /// - SELECT [DISTINCT] TOP (n) … becomes SELECT [DISTINCT] … LIMIT n;
    /// - ALTER TABLE t ADD c1 …, c2 … becomes one ADD per column;
    /// - ALTER TABLE t ADD CONSTRAINT pk PRIMARY KEY (…) becomes the unique index pk;
    /// - an IDENTITY (seed, increment) column, in CREATE TABLE or set by ALTER TABLE t ALTER COLUMN c
    ///   IDENTITY (seed, increment), becomes a nullable column that a trigger numbers on insert: the
    ///   highest number + increment, the seed in an empty table. ALTER rebuilds the table when the
    ///   column was NOT NULL.
    /// </summary>
    internal static class SqlCeDialect
    {
        private const string Savepoint = "sqlce_alter";

        private static readonly Regex GuidText = new Regex(
            @"^\{?[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}\}?$");

        private static readonly Regex DateText = new Regex(@"^\d{4}/\d{1,2}/\d{1,2}( \d{1,2}:\d{2}(:\d{2})?)?$");

        internal static string Translate(string sql, SQLiteConnection connection)
        {
            var tokens = Tokenize(sql ?? string.Empty);
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokens[i][0] == '\'')
                {
                    tokens[i] = Literal(tokens[i]);
                }
            }
            RewriteTop(tokens);

            var result = new StringBuilder();
            int start = 0;
            for (int i = 0; i <= tokens.Count; i++)
            {
                if (i == tokens.Count || (tokens[i] == ";" && Depth(tokens, start, i) == 0))
                {
                    var statement = tokens.GetRange(start, Math.Min(i + 1, tokens.Count) - start);
                    result.Append(Statement(statement, connection));
                    start = i + 1;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// After a failed command, undoes a table rebuild that the command had begun.
        /// </summary>
        internal static void Recover(string translated, SQLiteConnection connection)
        {
            if (translated == null || !translated.Contains("SAVEPOINT " + Savepoint))
            {
                return;
            }
            try
            {
                Execute(connection, "ROLLBACK TO " + Savepoint + "; RELEASE " + Savepoint + ";");
            }
            catch (SQLiteException)
            {
                // The rebuild had not begun.
            }
        }

        private static string Statement(List<string> tokens, SQLiteConnection connection)
        {
            var w = tokens.Where(IsCode).ToList();
            if (w.Count > 0 && w[w.Count - 1] == ";")
            {
                w.RemoveAt(w.Count - 1);
            }
            if (w.Count > 4 && Is(w[0], "ALTER") && Is(w[1], "TABLE"))
            {
                var altered = Alter(w, connection);
                if (altered != null)
                {
                    return altered;
                }
            }
            if (w.Count > 3 && Is(w[0], "CREATE") && Is(w[1], "TABLE") && w.Any(t => Is(t, "IDENTITY")))
            {
                return CreateTable(w);
            }
            return string.Concat(tokens);
        }

        private static string Alter(List<string> w, SQLiteConnection connection)
        {
            string table = w[2];
            if (Is(w[3], "ALTER") && Is(w[4], "COLUMN") && w.Count > 6 && Is(w[6], "IDENTITY"))
            {
                var range = w.Count > 7 && w[7] == "(" ? Items(w, 7) : new List<List<string>>();
                string seed = range.Count == 2 ? string.Concat(range[0]) : "1";
                string increment = range.Count == 2 ? string.Concat(range[1]) : "1";
                return AlterIdentity(table, w[5], seed, increment, connection);
            }
            if (Is(w[3], "ADD") && Is(w[4], "CONSTRAINT") && w.Count > 8 && Is(w[6], "PRIMARY") && Is(w[7], "KEY"))
            {
                // In SQLite a unique index accepts any number of rows whose key columns are NULL,
                // and it leaves those columns nullable. SQL CE's PRIMARY KEY refuses NULL in its
                // columns, so rows that SQL CE would reject can get in here.
                return "CREATE UNIQUE INDEX " + w[5] + " ON " + table + " " + string.Join(" ", w.Skip(8)) + ";";
            }
            if (Is(w[3], "ADD") && !Is(w[4], "CONSTRAINT"))
            {
                var sql = new StringBuilder();
                foreach (var column in Split(w, 4, w.Count))
                {
                    sql.Append("ALTER TABLE " + table + " ADD " + string.Join(" ", column) + ";");
                }
                return sql.ToString();
            }
            return null;
        }

        private static string CreateTable(List<string> w)
        {
            int open = w.IndexOf("(");
            int close = Close(w, open);
            var items = Items(w, open);
            var triggers = new StringBuilder();
            for (int i = 0; i < items.Count; i++)
            {
                if (TakeIdentity(items[i], out var seed, out var increment))
                {
                    triggers.Append(IdentityTrigger(w[open - 1], items[i][0], seed, increment));
                }
            }
            return string.Join(" ", w.Take(open)) + " (" + string.Join(", ", items.Select(i => string.Join(" ", i)))
                + ") " + string.Join(" ", w.Skip(close + 1)) + ";" + triggers;
        }

        private static string AlterIdentity(string table, string column, string seed, string increment, SQLiteConnection connection)
        {
            string name = Unquote(table);
            string create = Scalar(connection, "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @name COLLATE NOCASE", name);
            if (create == null)
            {
                return null;
            }
            var w = Tokenize(create).Where(IsCode).ToList();
            int open = w.IndexOf("(");
            int close = Close(w, open);
            var items = Items(w, open);
            var definition = items.FirstOrDefault(i => string.Equals(Unquote(i[0]), Unquote(column), StringComparison.OrdinalIgnoreCase));
            if (definition == null)
            {
                return null;
            }
            string trigger = TriggerName(table, column);
            if (!TakeIdentity(definition, out _, out _) && !RemoveNotNull(definition))
            {
                // Already nullable: only the numbering changes.
                return "DROP TRIGGER IF EXISTS " + trigger + ";" + IdentityTrigger(table, column, seed, increment);
            }

            // SQLite cannot alter a column: build the table anew with the column nullable, as SQLite's
            // documentation describes, keeping its indexes.
            var others = new List<string>();
            using (var command = new SQLiteCommand(
                "SELECT sql FROM sqlite_master WHERE tbl_name = @name COLLATE NOCASE AND type IN ('index', 'trigger') AND sql IS NOT NULL", connection))
            {
                command.Parameters.AddWithValue("@name", name);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        others.Add(reader.GetString(0));
                    }
                }
            }
            string temp = "[sqlce_new_" + name + "]";
            var sql = new StringBuilder("SAVEPOINT " + Savepoint + ";");
            sql.Append("CREATE TABLE " + temp + " (" + string.Join(", ", items.Select(i => string.Join(" ", i))) + ") "
                + string.Join(" ", w.Skip(close + 1)) + ";");
            sql.Append("INSERT INTO " + temp + " SELECT * FROM " + table + ";");
            sql.Append("DROP TABLE " + table + ";");
            sql.Append("ALTER TABLE " + temp + " RENAME TO " + table + ";");
            foreach (var other in others.Where(o => o.IndexOf(Unquote(trigger), StringComparison.OrdinalIgnoreCase) < 0))
            {
                sql.Append(other + ";");
            }
            sql.Append(IdentityTrigger(table, column, seed, increment));
            sql.Append("RELEASE " + Savepoint + ";");
            return sql.ToString();
        }

        /// <summary>
        /// Removes IDENTITY [(seed, increment)], and with it NOT NULL, from a column definition.
        /// </summary>
        private static bool TakeIdentity(List<string> definition, out string seed, out string increment)
        {
            seed = "1";
            increment = "1";
            int at = definition.FindIndex(t => Is(t, "IDENTITY"));
            if (at < 0)
            {
                return false;
            }
            int end = at;
            if (at + 1 < definition.Count && definition[at + 1] == "(")
            {
                var range = Items(definition, at + 1);
                if (range.Count == 2)
                {
                    seed = string.Concat(range[0]);
                    increment = string.Concat(range[1]);
                }
                end = Close(definition, at + 1);
            }
            definition.RemoveRange(at, end - at + 1);
            RemoveNotNull(definition);
            return true;
        }

        private static bool RemoveNotNull(List<string> definition)
        {
            bool removed = false;
            for (int i = definition.Count - 2; i >= 0; i--)
            {
                if (Is(definition[i], "NOT") && Is(definition[i + 1], "NULL"))
                {
                    definition.RemoveRange(i, 2);
                    removed = true;
                }
            }
            return removed;
        }

        private static string IdentityTrigger(string table, string column, string seed, string increment)
        {
            string aggregate = increment.StartsWith("-") ? "MIN" : "MAX";
            // The number is the column's current highest value plus the increment, or the lowest
            // value when the increment is negative. SQL CE keeps its own identity counter, which
            // does not go back when rows are deleted. Here, deleting the row that holds the top
            // number lets the next insert reuse it. For example, with increment 1, rows 1, 2 and
            // 3, deleting 3 makes the next row 3 again.
            return "CREATE TRIGGER " + TriggerName(table, column) + " AFTER INSERT ON " + table
                + " FOR EACH ROW WHEN NEW." + column + " IS NULL BEGIN UPDATE " + table + " SET " + column
                + " = COALESCE((SELECT " + aggregate + "(" + column + ") FROM " + table + ") + (" + increment + "), " + seed
                + ") WHERE rowid = NEW.rowid; END;";
        }

        private static string TriggerName(string table, string column)
        {
            return "[sqlce_identity_" + Unquote(table) + "_" + Unquote(column) + "]";
        }

        /// <summary>
        /// SELECT [DISTINCT] TOP (n) … → SELECT [DISTINCT] … LIMIT n, at the end of that SELECT's scope.
        /// </summary>
        private static void RewriteTop(List<string> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!Is(t[i], "SELECT"))
                {
                    continue;
                }
                int top = Next(t, i);
                if (top >= 0 && (Is(t[top], "DISTINCT") || Is(t[top], "ALL")))
                {
                    top = Next(t, top);
                }
                if (top < 0 || !Is(t[top], "TOP"))
                {
                    continue;
                }
                int count = Next(t, top);
                if (count < 0)
                {
                    continue;
                }
                int last = t[count] == "(" ? Close(t, count) : count;
                string limit = t[count] == "(" ? string.Concat(t.GetRange(count + 1, last - count - 1)) : t[count];
                int end = last + 1;
                for (int depth = 0; end < t.Count; end++)
                {
                    if (t[end] == "(")
                    {
                        depth++;
                    }
                    else if (t[end] == ")" && depth-- == 0)
                    {
                        break;
                    }
                    else if (t[end] == ";" && depth == 0)
                    {
                        break;
                    }
                }
                t.InsertRange(end, new[] { " ", "LIMIT", " ", limit, " " });
                t.RemoveRange(top, last - top + 1);
            }
        }

        /// <summary>
        /// Any quoted literal shaped like a GUID, spelled true or false, or written as a yyyy/M/d
        /// date is rewritten wherever it appears, even when it goes into or is compared with a text
        /// column. SQL CE would keep such a literal as text there, so this stub can store a blob or
        /// 1/0 in a character column where SQL CE stores the string.
        /// </summary>
        private static string Literal(string token)
        {
            if (token.Length < 2 || token[token.Length - 1] != '\'')
            {
                return token;
            }
            string text = token.Substring(1, token.Length - 2).Replace("''", "'");
            if (GuidText.IsMatch(text))
            {
                return "X'" + BitConverter.ToString(new Guid(text).ToByteArray()).Replace("-", string.Empty) + "'";
            }
            if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase))
            {
                return "1";
            }
            if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase))
            {
                return "0";
            }
            if (DateText.IsMatch(text) && DateTime.TryParseExact(text, new[] { "yyyy/M/d", "yyyy/M/d H:mm", "yyyy/M/d H:mm:ss" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return "'" + SQLiteConvert.ToString(date, SQLiteDateFormats.ISO8601, DateTimeKind.Unspecified, null) + "'";
            }
            return token;
        }

        /// <summary>
        /// Splits SQL into words, literals, quoted names, operators, punctuation and (kept) white space and comments.
        /// </summary>
        private static List<string> Tokenize(string sql)
        {
            var tokens = new List<string>();
            int i = 0;
            while (i < sql.Length)
            {
                int start = i;
                char c = sql[i];
                char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
                if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                }
                else if (c == '-' && next == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                }
                else if (c == '/' && next == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                }
                else if (c == '\'' || c == '"' || c == '[')
                {
                    char quote = c == '[' ? ']' : c;
                    for (i++; i < sql.Length; i++)
                    {
                        if (sql[i] == quote)
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == quote)
                            {
                                i++;
                                continue;
                            }
                            i++;
                            break;
                        }
                    }
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$')
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || "_@#$".IndexOf(sql[i]) >= 0)) i++;
                }
                else if ("<>=!|".IndexOf(c) >= 0)
                {
                    while (i < sql.Length && "<>=!|".IndexOf(sql[i]) >= 0) i++;
                }
                else
                {
                    i++;
                }
                tokens.Add(sql.Substring(start, i - start));
            }
            return tokens;
        }

        private static bool IsCode(string token)
        {
            return !char.IsWhiteSpace(token[0]) && !token.StartsWith("--") && !token.StartsWith("/*");
        }

        private static bool Is(string token, string word)
        {
            return string.Equals(token, word, StringComparison.OrdinalIgnoreCase);
        }

        private static string Unquote(string name)
        {
            return name.Length > 1 && (name[0] == '[' || name[0] == '"') ? name.Substring(1, name.Length - 2) : name;
        }

        private static int Next(List<string> t, int i)
        {
            for (i++; i < t.Count; i++)
            {
                if (IsCode(t[i])) return i;
            }
            return -1;
        }

        private static int Depth(List<string> t, int from, int to)
        {
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                if (t[i] == "(") depth++;
                else if (t[i] == ")") depth--;
            }
            return depth;
        }

        private static int Close(List<string> t, int open)
        {
            for (int i = open, depth = 0; i < t.Count; i++)
            {
                if (t[i] == "(") depth++;
                else if (t[i] == ")" && --depth == 0) return i;
            }
            return t.Count - 1;
        }

        /// <summary>
        /// The comma-separated items between the parenthesis at open and its match.
        /// </summary>
        private static List<List<string>> Items(List<string> t, int open)
        {
            return Split(t, open + 1, Close(t, open));
        }

        private static List<List<string>> Split(List<string> t, int from, int to)
        {
            var items = new List<List<string>> { new List<string>() };
            for (int i = from, depth = 0; i < to; i++)
            {
                if (t[i] == "(") depth++;
                else if (t[i] == ")") depth--;
                if (t[i] == "," && depth == 0) items.Add(new List<string>());
                else if (IsCode(t[i])) items[items.Count - 1].Add(t[i]);
            }
            return items;
        }

        private static string Scalar(SQLiteConnection connection, string sql, string name)
        {
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@name", name);
                return command.ExecuteScalar() as string;
            }
        }

        private static void Execute(SQLiteConnection connection, string sql)
        {
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
