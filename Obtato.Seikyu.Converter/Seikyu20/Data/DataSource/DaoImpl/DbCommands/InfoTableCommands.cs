/*
 * Builds parameterized INSERT, UPDATE and DELETE statements for one info table per model type T.
 * The table name and columns come from the LINQ to SQL Table and Column attributes on T. Column
 * lists are found once per closed generic type by reflection and kept in static fields. Every
 * statement runs through CommandRunner.ExecuteNonQuery, with parameters named after the
 * properties.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.SqlServerCe;
using System.Linq;
using System.Reflection;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.DbCommands
{
    /// <summary>
    /// 情報テーブルの登録・更新・削除コマンド
    /// </summary>
    /// <typeparam name="T">行のモデル</typeparam>
    public interface ICudCommands<T>
    {
        int ExecuteInsert(T model, SqlCeConnection con, SqlCeTransaction tran);

        int ExecuteUpdate(T model, SqlCeConnection con, SqlCeTransaction tran);

        int ExecuteDelete(T model, SqlCeConnection con, SqlCeTransaction tran);
    }

    /// <summary>
    /// 情報テーブルの登録・更新・削除コマンド。
    /// テーブル名と列はモデルの Table / Column 属性から決めます。
    /// IsDbGenerated の列はデータベースが値を決めるので書き込みません。
    /// </summary>
    /// <typeparam name="T">行のモデル</typeparam>
    public class InfoTableCommands<T> : ICudCommands<T>
    {
        /// <summary>
        /// Read once per T in the type initializer, so T must carry a Table attribute for any
        /// member of this class to work.
        /// </summary>
        private static readonly string TableName = typeof(T).GetCustomAttribute<TableAttribute>().Name;

        /// <summary>
        /// Columns marked IsPrimaryKey; they alone form the WHERE clause of update and delete.
        /// </summary>
        private static readonly PropertyInfo[] Keys = GetColumns(c => c.IsPrimaryKey);

        /// <summary>
        /// Every column the database does not generate, key columns included, so an update also
        /// writes the key columns back with their current values.
        /// </summary>
        private static readonly PropertyInfo[] Writables = GetColumns(c => !c.IsDbGenerated);

        public int ExecuteInsert(T model, SqlCeConnection con, SqlCeTransaction tran)
        {
            // For a table X with writable columns ID and Name, this gives INSERT INTO [X] ([ID],
            // [Name]) VALUES (@ID, @Name); AddValues binds parameters under the same names.
            var sql = "INSERT INTO [" + TableName + "] (" + string.Join(", ", Writables.Select(p => "[" + p.Name + "]"))
                + ") VALUES (" + string.Join(", ", Writables.Select(p => "@" + p.Name)) + ")";
            return CommandRunner.ExecuteNonQuery(con, tran, sql, parameters => AddValues(parameters, Writables, model));
        }

        public int ExecuteUpdate(T model, SqlCeConnection con, SqlCeTransaction tran)
        {
            var sql = "UPDATE [" + TableName + "] SET " + string.Join(", ", Writables.Select(p => "[" + p.Name + "] = @" + p.Name))
                + " WHERE " + Where();
            return CommandRunner.ExecuteNonQuery(con, tran, sql, parameters => AddValues(parameters, Writables, model));
        }

        public int ExecuteDelete(T model, SqlCeConnection con, SqlCeTransaction tran)
        {
            var sql = "DELETE FROM [" + TableName + "] WHERE " + Where();
            // Only key values are bound, because the DELETE text refers only to key parameters.
            return CommandRunner.ExecuteNonQuery(con, tran, sql, parameters => AddValues(parameters, Keys, model));
        }

        private static string Where()
        {
            return string.Join(" AND ", Keys.Select(p => "[" + p.Name + "] = @" + p.Name));
        }

        private static void AddValues(SqlCeParameterCollection parameters, PropertyInfo[] columns, T model)
        {
            foreach (var column in columns)
            {
                // A null property value is bound as DBNull.Value, so it is written as SQL NULL.
                parameters.AddWithValue("@" + column.Name, column.GetValue(model) ?? DBNull.Value);
            }
        }

        private static PropertyInfo[] GetColumns(Func<ColumnAttribute, bool> filter)
        {
            // Only public properties that have a Column attribute count, and the filter is then
            // applied to that attribute.
            return typeof(T).GetProperties()
                .Where(p => p.GetCustomAttribute<ColumnAttribute>() != null && filter(p.GetCustomAttribute<ColumnAttribute>()))
                .ToArray();
        }
    }
}
