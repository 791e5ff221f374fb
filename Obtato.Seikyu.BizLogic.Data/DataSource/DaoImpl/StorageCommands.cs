/*
 * Runs the INSERT, UPDATE, DELETE and SELECT statements on storage tables that hold an ID and a
 * Data blob for each row. The table name is formatted into the SQL text, while ID and Data are
 * bound as parameters, and the given transaction is attached to each command. Every call goes
 * through ConnectionScope, so a closed connection is opened for that one command and closed again.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl
{
    /// <summary>
    /// 保存領域 (ID と Data の列を持つテーブル) を読み書きします。
    /// </summary>
    internal static class StorageCommands
    {
        public static void Insert(string table, Guid id, byte[] data, SQLiteConnection con, SQLiteTransaction tran)
        {
            // Returns nothing; the outcome of the insert shows only through an exception from
            // ExecuteNonQuery.
            Execute(string.Format("INSERT INTO [{0}] ([ID], [Data]) VALUES (@ID, @Data)", table), id, data, con, tran);
        }

        public static int Update(string table, Guid id, byte[] data, SQLiteConnection con, SQLiteTransaction tran)
        {
            // Returns the number of changed rows, which is 0 when no row has that ID.
            return Execute(string.Format("UPDATE [{0}] SET [Data] = @Data WHERE [ID] = @ID", table), id, data, con, tran);
        }

        public static int Delete(string table, Guid id, SQLiteConnection con, SQLiteTransaction tran)
        {
            // Passes null data, so only @ID is bound; returns the number of deleted rows.
            return Execute(string.Format("DELETE FROM [{0}] WHERE [ID] = @ID", table), id, null, con, tran);
        }

        /// <summary>
        /// 行の Data を読みます。id が null ならすべての行。
        /// </summary>
        public static List<KeyValuePair<Guid, byte[]>> Select(string table, Guid? id, SQLiteConnection con, SQLiteTransaction tran)
        {
            var result = new List<KeyValuePair<Guid, byte[]>>();
            // Without an ID, both the WHERE clause and its parameter are left out, so
            // Select(table, null, ...) returns every row.
            var text = string.Format("SELECT [ID], [Data] FROM [{0}]", table) + (id.HasValue ? " WHERE [ID] = @ID" : "");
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
                            // A NULL Data column becomes a null array in the pair; the ID column
                            // is converted through TableRowMapper.ToGuid.
                            var data = reader.IsDBNull(1) ? null : (byte[])reader.GetValue(1);
                            result.Add(new KeyValuePair<Guid, byte[]>(TableRowMapper.ToGuid(reader.GetValue(0)), data));
                        }
                    }
                }
            });
            return result;
        }

        private static int Execute(string text, Guid id, byte[] data, SQLiteConnection con, SQLiteTransaction tran)
        {
            var count = 0;
            ConnectionScope.Run(con, () =>
            {
                using (var command = new SQLiteCommand(text, con, tran))
                {
                    command.Parameters.AddWithValue("@ID", id);
                    // @Data is bound only for non-null data; Delete relies on this, since its SQL
                    // has no @Data.
                    if (data != null)
                    {
                        command.Parameters.AddWithValue("@Data", data);
                    }
                    count = command.ExecuteNonQuery();
                }
            });
            return count;
        }
    }

    /// <summary>
    /// 閉じている接続は開いて処理し、処理の後で閉じます。開いている接続はそのまま使います。
    /// </summary>
    internal static class ConnectionScope
    {
        public static void Run(SQLiteConnection con, Action action)
        {
            // needClose records whether this call opened the connection, so a connection the
            // caller opened is never closed here.
            var needClose = false;
            if (con.State != System.Data.ConnectionState.Open)
            {
                con.Open();
                needClose = true;
            }
            try
            {
                action();
            }
            finally
            {
                // The finally block closes the connection even when the action throws.
                if (needClose)
                {
                    con.Close();
                }
            }
        }
    }
}
