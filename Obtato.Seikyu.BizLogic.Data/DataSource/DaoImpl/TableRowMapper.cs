/*
 * Builds INSERT, UPDATE, DELETE and SELECT statements from a table's column list in
 * DataBaseSchema, and binds each column by reflection to the model property of the same name.
 * Writes go through Execute, which reads each property and converts it with ToDb. Reads create a
 * new T for each row and convert each column with FromDb. Every statement runs inside
 * ConnectionScope.Run on the given connection and optional transaction, and the row count is
 * written to a captured local so it can be returned after Run.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl
{
    /// <summary>
    /// 列を持つテーブル (…Info、税区分など) の行とモデルを、列名と同じ名前のプロパティで対応させて読み書きします。
    /// 列は DataBaseSchema に書いたものです。
    /// </summary>
    internal static class TableRowMapper
    {
        public static void Insert<T>(string table, T row, SQLiteConnection con, SQLiteTransaction tran)
        {
            var columns = DataBaseSchema.ColumnNames(table);
            var text = string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", table,
                string.Join(", ", columns.Select(c => "[" + c + "]")),
                string.Join(", ", columns.Select(c => "@" + c)));
            Execute(text, table, columns, row, con, tran);
        }

        public static int Update<T>(string table, T row, SQLiteConnection con, SQLiteTransaction tran)
        {
            var columns = DataBaseSchema.ColumnNames(table);
            var text = string.Format("UPDATE [{0}] SET {1} WHERE [ID] = @ID", table,
                string.Join(", ", columns.Where(c => c != "ID").Select(c => "[" + c + "] = @" + c)));
            return Execute(text, table, columns, row, con, tran);
        }

        /// <summary>
        /// Returns the number of deleted rows, which is 0 when the ID is absent.
        /// </summary>
        public static int Delete(string table, Guid id, SQLiteConnection con, SQLiteTransaction tran)
        {
            var count = 0;
            ConnectionScope.Run(con, () =>
            {
                using (var command = new SQLiteCommand(string.Format("DELETE FROM [{0}] WHERE [ID] = @ID", table), con, tran))
                {
                    // With BinaryGUID set in the connection string, the Guid is bound as 16 bytes,
                    // the same form the ID columns hold.
                    command.Parameters.AddWithValue("@ID", id);
                    count = command.ExecuteNonQuery();
                }
            });
            return count;
        }

        /// <summary>
        /// 行を読みます。id が null ならすべての行。
        /// </summary>
        public static List<T> Select<T>(string table, Guid? id, SQLiteConnection con, SQLiteTransaction tran) where T : new()
        {
            var columns = DataBaseSchema.ColumnNames(table);
            // The SELECT list keeps the schema order, so reader index i below stands for
            // columns[i].
            var text = string.Format("SELECT {1} FROM [{0}]", table, string.Join(", ", columns.Select(c => "[" + c + "]")))
                + (id.HasValue ? " WHERE [ID] = @ID" : "");
            // An empty table, or an ID that matches nothing, gives an empty list rather than null.
            var result = new List<T>();
            ConnectionScope.Run(con, () =>
            {
                using (var command = new SQLiteCommand(text, con, tran))
                {
                    if (id.HasValue)
                    {
                        command.Parameters.AddWithValue("@ID", id.Value);
                    }
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var row = new T();
                            for (var i = 0; i < columns.Length; i++)
                            {
                                var property = typeof(T).GetProperty(columns[i]);
                                // Columns with no writable property of the same name are skipped,
                                // and the property keeps whatever value new T() gave it.
                                if (property == null || !property.CanWrite)
                                {
                                    continue;
                                }
                                property.SetValue(row, FromDb(reader.IsDBNull(i) ? null : reader.GetValue(i), property.PropertyType), null);
                            }
                            result.Add(row);
                        }
                    }
                }
            });
            return result;
        }

        private static int Execute<T>(string text, string table, string[] columns, T row, SQLiteConnection con, SQLiteTransaction tran)
        {
            var count = 0;
            ConnectionScope.Run(con, () =>
            {
                using (var command = new SQLiteCommand(text, con, tran))
                {
                    foreach (var column in columns)
                    {
                        var property = typeof(T).GetProperty(column);
                        // A column with no matching property is written as NULL through ToDb.
                        var value = property == null ? null : property.GetValue(row, null);
                        command.Parameters.AddWithValue("@" + column, ToDb(value));
                    }
                    count = command.ExecuteNonQuery();
                }
            });
            return count;
        }

        /// <summary>
        /// 値を列に入れる形にします。decimal は桁を落とさないよう文字列にします。
        /// </summary>
        private static object ToDb(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            // Money columns are TEXT, so 1234.50m is stored as the string 1234.50 and keeps its
            // scale.
            if (value is decimal)
            {
                return ((decimal)value).ToString(CultureInfo.InvariantCulture);
            }
            // Enums are stored as their Int64 value, so a member whose value is 2 is stored as 2;
            // FromDb turns it back with Enum.ToObject.
            if (value.GetType().IsEnum)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>
        /// 列の値をプロパティの型にします。
        /// </summary>
        private static object FromDb(object value, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                // A NULL column becomes the default of a non-nullable value type (0, false,
                // Guid.Empty, DateTime.MinValue), and null for Nullable and reference types.
                return underlying == type && type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (underlying == typeof(Guid))
            {
                return ToGuid(value);
            }
            if (underlying.IsEnum)
            {
                return Enum.ToObject(underlying, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (underlying == typeof(decimal))
            {
                // Text written by ToDb comes back as a string, so 150.00 parses to 150.00m; a
                // value stored as a number goes through Convert.ToDecimal instead.
                return value is string
                    ? decimal.Parse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture)
                    : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            if (underlying == typeof(DateTime))
            {
                // A date read as text is parsed with the invariant culture.
                return value is DateTime ? value : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            }
            // BLOB and text values are passed through unchanged.
            if (underlying == typeof(byte[]) || underlying == typeof(string))
            {
                return value;
            }
            // Anything else, such as an INTEGER read as Int64 for an int OrderNo, is converted to
            // the target type, and the conversion throws if the value does not fit.
            return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 16 バイトの BLOB か Guid を Guid にします。
        /// </summary>
        public static Guid ToGuid(object value)
        {
            if (value is Guid)
            {
                return (Guid)value;
            }
            var bytes = value as byte[];
            if (bytes != null)
            {
                // new Guid(byte[]) throws unless the array holds exactly 16 bytes; values that are
                // neither Guid nor bytes are parsed as Guid text.
                return new Guid(bytes);
            }
            return new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
