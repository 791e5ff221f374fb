/*
 * Builds parameterized INSERT, UPDATE and DELETE statements for info tables keyed by [ID]. Each
 * subclass passes a table name, an ID getter and a list of column name and value getter pairs. The
 * base turns that list into both the SQL text and the parameters, naming each parameter @ followed
 * by the column name. Subclasses that pass no columns write only the ID.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.DbCommands
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlServerCe;
    using System.Linq;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Core;
    using Obtato.Seikyu.Converter.Seikyu16.Model;

    /// <summary>
    /// 基幹情報テーブル(主キー [ID])のコマンドの基底クラスです。ID 以外の列は列名と値の取り出し方で渡します。
    /// </summary>
    public abstract class InfoTableCommandsBase<T> : ICudCommands<T>
    {
        private readonly string _tableName;
        private readonly Func<T, Guid> _id;
        /// <summary>
        /// Column order here fixes the order in the generated SQL. Each name is used both as the
        /// bracketed column name and as the parameter name, so it must be valid as both.
        /// </summary>
        private readonly KeyValuePair<string, Func<T, object>>[] _columns;

        protected InfoTableCommandsBase(string tableName, Func<T, Guid> id, params KeyValuePair<string, Func<T, object>>[] columns)
        {
            _tableName = tableName;
            _id = id;
            _columns = columns;
        }

        /// <summary>
        /// Lets subclass constructors list their columns as Column(name, getter) in the params
        /// argument.
        /// </summary>
        protected static KeyValuePair<string, Func<T, object>> Column(string name, Func<T, object> value)
        {
            return new KeyValuePair<string, Func<T, object>>(name, value);
        }

        public int ExecuteInsert(T model, SqlCeConnection con, SqlCeTransaction tran)
        {
            // ID always comes first. Example: TaxTypeCommands produces INSERT INTO [TaxType]
            // ([ID], [Name], [OrderNo]) VALUES (@ID, @Name, @OrderNo).
            var names = new[] { "ID" }.Concat(_columns.Select(x => x.Key)).ToList();
            var sql = "INSERT INTO [" + _tableName + "] (" + string.Join(", ", names.Select(x => "[" + x + "]"))
                      + ") VALUES (" + string.Join(", ", names.Select(x => "@" + x)) + ")";
            return Execute(sql, model, con, tran);
        }

        public int ExecuteUpdate(T model, SqlCeConnection con, SqlCeTransaction tran)
        {
            // A table that has no column besides the key has nothing to update.
            if (_columns.Length == 0)
            {
                return 0;
            }
            // Example: TaxRateCommands produces UPDATE [TaxRate] SET [TaxTypeID] = @TaxTypeID,
            // [TaxRateTypeID] = @TaxRateTypeID, [FromDate] = @FromDate WHERE [ID] = @ID. An ID
            // with no row updates nothing and returns 0.
            var sql = "UPDATE [" + _tableName + "] SET " + string.Join(", ", _columns.Select(x => "[" + x.Key + "] = @" + x.Key))
                      + " WHERE [ID] = @ID";
            return Execute(sql, model, con, tran);
        }

        public int ExecuteDelete(T model, SqlCeConnection con, SqlCeTransaction tran)
        {
            // Only the ID is read from the model, so a model with just its ID set is enough to
            // delete its row.
            using (var command = new SqlCeCommand("DELETE FROM [" + _tableName + "] WHERE [ID] = @ID", con, tran))
            {
                command.Parameters.AddWithValue("@ID", _id(model));
                return command.ExecuteNonQuery();
            }
        }

        private int Execute(string sql, T model, SqlCeConnection con, SqlCeTransaction tran)
        {
            using (var command = new SqlCeCommand(sql, con, tran))
            {
                command.Parameters.AddWithValue("@ID", _id(model));
                foreach (var column in _columns)
                {
                    // Each getter is called at execution time, so the values come from the model
                    // as it is when the command runs.
                    command.Parameters.AddWithValueNullConv("@" + column.Key, column.Value(model));
                }
                return command.ExecuteNonQuery();
            }
        }
    }

    public class CustomerInfoCommands : InfoTableCommandsBase<CustomerInfo>
    {
        /// <summary>
        /// CustomerInfo, FormInfo, FormHistoryInfo, FormTemplateInfo, LayoutTemplateInfo and
        /// ProductInfo pass no columns. Their inserts write the ID column alone, and their updates
        /// return 0 without touching the database.
        /// </summary>
        public CustomerInfoCommands() : base("CustomerInfo", x => x.ID) { }
    }

    public class FormInfoCommands : InfoTableCommandsBase<FormInfo>
    {
        public FormInfoCommands()
            : base("FormInfo", x => x.ID) { }
    }

    public class FormHistoryInfoCommands : InfoTableCommandsBase<FormHistoryInfo>
    {
        public FormHistoryInfoCommands() : base("FormHistoryInfo", x => x.ID) { }
    }

    public class FormTemplateInfoCommands : InfoTableCommandsBase<FormTemplateInfo>
    {
        public FormTemplateInfoCommands() : base("FormTemplateInfo", x => x.ID) { }
    }

    /// <summary>
    /// OrderNo は IDENTITY 列なので書き込みません。
    /// </summary>
    public class LayoutTemplateInfoCommands : InfoTableCommandsBase<LayoutTemplateInfo>
    {
        public LayoutTemplateInfoCommands() : base("LayoutTemplateInfo", x => x.ID) { }
    }

    public class ProductInfoCommands : InfoTableCommandsBase<ProductInfo>
    {
        public ProductInfoCommands()
            : base("ProductInfo", x => x.ID) { }
    }

    public class SeikyuVersionCommands : InfoTableCommandsBase<SeikyuVersion>
    {
        /// <summary>
        /// Only DataVersion is written besides the ID.
        /// </summary>
        public SeikyuVersionCommands()
            : base("SeikyuVersion", x => x.ID, Column("DataVersion", x => x.DataVersion)) { }
    }

    public class TaxTypeCommands : InfoTableCommandsBase<TaxType>
    {
        public TaxTypeCommands()
            : base("TaxType", x => x.ID, Column("Name", x => x.Name), Column("OrderNo", x => x.OrderNo)) { }
    }

    public class TaxRateCommands : InfoTableCommandsBase<TaxRate>
    {
        /// <summary>
        /// TaxTypeID and TaxRateTypeID are written as plain column values; nothing here checks that
        /// the rows they refer to exist.
        /// </summary>
        public TaxRateCommands()
            : base("TaxRate", x => x.ID,
                   Column("TaxTypeID", x => x.TaxTypeID),
                   Column("TaxRateTypeID", x => x.TaxRateTypeID),
                   Column("FromDate", x => x.FromDate)) { }
    }

    public class TaxRateTypeCommands : InfoTableCommandsBase<TaxRateType>
    {
        public TaxRateTypeCommands()
            : base("TaxRateType", x => x.ID,
                   Column("TaxRate", x => x.TaxRate),
                   Column("OrderNo", x => x.OrderNo)) { }
    }
}
