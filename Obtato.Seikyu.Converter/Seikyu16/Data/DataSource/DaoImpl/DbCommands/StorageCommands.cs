/*
 * Runs SQL for storage tables that hold one serialized blob per Guid key. The base class builds
 * fixed INSERT, UPDATE, DELETE and SELECT statements around a table name given by each subclass,
 * and maps rows to and from Storage objects. Subclasses differ only in that table name, and
 * callers supply the connection and transaction.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.DbCommands
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlServerCe;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Core;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.Models;

    /// <summary>
    /// ストレージテーブル([ID] uniqueidentifier, [Data] image)のコマンドの基底クラスです。
    /// </summary>
    public abstract class StorageCommandsBase : IStorageCrudCommands
    {
        /// <summary>
        /// Put into every statement; it is set only by the subclass constructors.
        /// </summary>
        private readonly string _tableName;

        protected StorageCommandsBase(string tableName)
        {
            _tableName = tableName;
        }

        public int ExecuteInsert(Storage model, SqlCeConnection con, SqlCeTransaction tran)
        {
            return Execute("INSERT INTO [" + _tableName + "] ([ID], [Data]) VALUES (@ID, @Data)", model, con, tran);
        }

        /// <summary>
        /// Only [Data] changes, because the ID is the row key. This returns 0 when no row has that
        /// ID, and no row is inserted in that case.
        /// </summary>
        public int ExecuteUpdate(Storage model, SqlCeConnection con, SqlCeTransaction tran)
        {
            return Execute("UPDATE [" + _tableName + "] SET [Data] = @Data WHERE [ID] = @ID", model, con, tran);
        }

        public int ExecuteDelete(Storage model, SqlCeConnection con, SqlCeTransaction tran)
        {
            return Execute("DELETE FROM [" + _tableName + "] WHERE [ID] = @ID", model, con, tran);
        }

        public IList<Storage> ExecuteSelect(SqlCeConnection con, SqlCeTransaction tran)
        {
            using (var command = new SqlCeCommand("SELECT [ID], [Data] FROM [" + _tableName + "]", con, tran))
            {
                return Read(command);
            }
        }

        public Storage ExecuteSelect(Guid id, SqlCeConnection con, SqlCeTransaction tran)
        {
            using (var command = new SqlCeCommand("SELECT [ID], [Data] FROM [" + _tableName + "] WHERE [ID] = @ID", con, tran))
            {
                command.Parameters.AddWithValue("@ID", id);
                var list = Read(command);
                // Only the first row read is returned, and an ID with no row gives null rather
                // than an exception.
                return list.Count == 0 ? null : list[0];
            }
        }

        private static int Execute(string sql, Storage model, SqlCeConnection con, SqlCeTransaction tran)
        {
            using (var command = new SqlCeCommand(sql, con, tran))
            {
                command.Parameters.AddWithValue("@ID", model.ID);
                command.Parameters.AddWithValueNullConv("@Data", model.Data);
                return command.ExecuteNonQuery();
            }
        }

        private static IList<Storage> Read(SqlCeCommand command)
        {
            var list = new List<Storage>();
            // All rows are copied into the list while the reader is open, so the reader is closed
            // before the command that owns it is disposed.
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // A NULL [Data] becomes a null byte array instead of failing the cast.
                    list.Add(new Storage
                    {
                        ID = reader.GetGuid(0),
                        Data = reader.IsDBNull(1) ? null : (byte[])reader.GetValue(1)
                    });
                }
            }
            return list;
        }
    }

    /// <summary>共通格納庫(設定、入力履歴など固定 ID の行)</summary>
    public class CommonStorageCommands : StorageCommandsBase
    {
        public CommonStorageCommands() : base("CommonStorage") { }
    }

    public class CustomerCommands : StorageCommandsBase
    {
        /// <summary>
        /// Each entity table below is written one row per entity, and the entity Daos use the
        /// entity's ID as the row key.
        /// </summary>
        public CustomerCommands() : base("CustomerStorage") { }
    }

    public class FormCommands : StorageCommandsBase
    {
        public FormCommands() : base("FormStorage") { }
    }

    public class FormHistoryCommands : StorageCommandsBase
    {
        public FormHistoryCommands() : base("FormHistoryStorage") { }
    }

    public class FormTemplateCommands : StorageCommandsBase
    {
        public FormTemplateCommands() : base("FormTemplateStorage") { }
    }

    public class LayoutTemplateCommands : StorageCommandsBase
    {
        public LayoutTemplateCommands() : base("LayoutTemplateStorage") { }
    }

    public class ProductCommands : StorageCommandsBase
    {
        public ProductCommands() : base("ProductStorage") { }
    }
}
