/*
 * Reads and writes the storage tables, each holding a uniqueidentifier [ID] and an image [Data]
 * column of serialized bytes. StorageCommandsBase holds all the SQL, and each subclass supplies
 * only a table name. That name is also a public Table constant, which the DAOs use as the Unity
 * dependency name for their command set. Writes go through CommandRunner, which opens a closed
 * connection only for the call. Reads go through Select, which runs its reader on the connection
 * as given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Models;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.DbCommands
{
    /// <summary>
    /// 格納テーブル (ID と シリアライズしたデータ) の読み書きコマンド
    /// </summary>
    public interface IStorageCrudCommands
    {
        int ExecuteInsert(Storage storage, SqlCeConnection con, SqlCeTransaction tran);

        int ExecuteUpdate(Storage storage, SqlCeConnection con, SqlCeTransaction tran);

        int ExecuteDelete(Storage storage, SqlCeConnection con, SqlCeTransaction tran);

        /// <summary>
        /// ID の行を読みます。なければ null。
        /// </summary>
        Storage ExecuteSelect(Guid id, SqlCeConnection con, SqlCeTransaction tran);

        /// <summary>
        /// すべての行を読みます。
        /// </summary>
        List<Storage> ExecuteSelectAll(SqlCeConnection con, SqlCeTransaction tran);
    }

    /// <summary>
    /// 格納テーブルの読み書きコマンド。テーブルは [ID] uniqueidentifier と [Data] image の 2 列です。
    /// </summary>
    public abstract class StorageCommandsBase : IStorageCrudCommands
    {
        /// <summary>
        /// テーブル名
        /// </summary>
        protected abstract string TableName { get; }

        public int ExecuteInsert(Storage storage, SqlCeConnection con, SqlCeTransaction tran)
        {
            // Data is cast to object so the ?? can fall back to DBNull.Value when the byte array
            // is null.
            return CommandRunner.ExecuteNonQuery(con, tran,
                "INSERT INTO [" + TableName + "] ([ID], [Data]) VALUES (@ID, @Data)",
                p =>
                {
                    p.AddWithValue("@ID", storage.ID);
                    p.AddWithValue("@Data", (object)storage.Data ?? DBNull.Value);
                });
        }

        public int ExecuteUpdate(Storage storage, SqlCeConnection con, SqlCeTransaction tran)
        {
            // Only Data changes; the row is found by ID, and 0 is returned when no row has that
            // ID.
            return CommandRunner.ExecuteNonQuery(con, tran,
                "UPDATE [" + TableName + "] SET [Data] = @Data WHERE [ID] = @ID",
                p =>
                {
                    p.AddWithValue("@ID", storage.ID);
                    p.AddWithValue("@Data", (object)storage.Data ?? DBNull.Value);
                });
        }

        public int ExecuteDelete(Storage storage, SqlCeConnection con, SqlCeTransaction tran)
        {
            return CommandRunner.ExecuteNonQuery(con, tran,
                "DELETE FROM [" + TableName + "] WHERE [ID] = @ID",
                p => p.AddWithValue("@ID", storage.ID));
        }

        public Storage ExecuteSelect(Guid id, SqlCeConnection con, SqlCeTransaction tran)
        {
            // Passing the id makes Select bind @ID; all matching rows are read into a list before
            // this returns.
            var list = Select(con, tran, "SELECT [ID], [Data] FROM [" + TableName + "] WHERE [ID] = @ID", id);
            // No row gives null; if several rows matched, the first one read is returned.
            return list.Count == 0 ? null : list[0];
        }

        public List<Storage> ExecuteSelectAll(SqlCeConnection con, SqlCeTransaction tran)
        {
            // A null id leaves the command without parameters, which matches this SQL having none.
            return Select(con, tran, "SELECT [ID], [Data] FROM [" + TableName + "]", null);
        }

        /// <summary>
        /// Expects con to be open already, because, unlike CommandRunner, it does not open it;
        /// StorageQueryProviderBase.GetSource opens the connection before Read calls into here.
        /// </summary>
        private static List<Storage> Select(SqlCeConnection con, SqlCeTransaction tran, string sql, Guid? id)
        {
            var result = new List<Storage>();
            using (var command = new SqlCeCommand(sql, con, tran))
            {
                if (id.HasValue)
                {
                    command.Parameters.AddWithValue("@ID", id.Value);
                }
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Column 0 is ID and column 1 is Data, following the SELECT list; a NULL
                        // Data becomes a null array.
                        result.Add(new Storage
                        {
                            ID = reader.GetGuid(0),
                            Data = reader.IsDBNull(1) ? null : (byte[])reader.GetValue(1)
                        });
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// 設定、お気に入りなどの共通格納領域 (1 データ 1 行)
    /// </summary>
    public class CommonStorageCommands : StorageCommandsBase
    {
        public const string Table = "CommonStorage";

        protected override string TableName { get { return Table; } }
    }

    public class CustomerCommands : StorageCommandsBase
    {
        /// <summary>
        /// Serves as the table name and as the Unity dependency name on CustomerDao.CudCommands;
        /// the constants below play the same role for their DAOs.
        /// </summary>
        public const string Table = "CustomerStorage";

        protected override string TableName { get { return Table; } }
    }

    public class ProductCommands : StorageCommandsBase
    {
        public const string Table = "ProductStorage";

        protected override string TableName { get { return Table; } }
    }

    public class FormCommands : StorageCommandsBase
    {
        public const string Table = "FormStorage";

        protected override string TableName { get { return Table; } }
    }

    public class FormHistoryCommands : StorageCommandsBase
    {
        public const string Table = "FormHistoryStorage";

        protected override string TableName { get { return Table; } }
    }

    public class FormTemplateCommands : StorageCommandsBase
    {
        public const string Table = "FormTemplateStorage";

        protected override string TableName { get { return Table; } }
    }

    public class LayoutTemplateCommands : StorageCommandsBase
    {
        public const string Table = "LayoutTemplateStorage";

        protected override string TableName { get { return Table; } }
    }

    /// <summary>
    /// コマンドの実行
    /// </summary>
    internal static class CommandRunner
    {
        /// <summary>
        /// 更新系の SQL を実行します。接続が閉じていれば、実行する間だけ開きます。
        /// </summary>
        /// <returns>影響した行数</returns>
        internal static int ExecuteNonQuery(SqlCeConnection con, SqlCeTransaction tran, string sql, Action<SqlCeParameterCollection> setParameters)
        {
            // Remembers whether this call opened the connection, so a connection the caller
            // already opened, such as one carrying a transaction from DaoManager.Transaction,
            // stays open afterwards.
            var needClose = con.State != ConnectionState.Open;
            if (needClose)
            {
                con.Open();
            }
            try
            {
                using (var command = new SqlCeCommand(sql, con, tran))
                {
                    // The caller's callback adds the parameters, so its names must match those in
                    // the SQL text.
                    setParameters(command.Parameters);
                    return command.ExecuteNonQuery();
                }
            }
            finally
            {
                // Runs even when the command throws, so a connection opened here is always closed
                // again.
                if (needClose)
                {
                    con.Close();
                }
            }
        }
    }
}
