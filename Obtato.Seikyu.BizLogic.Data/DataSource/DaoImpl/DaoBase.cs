/*
 * Gives each DAO a SQLite connection, an optional transaction and an error-suppression flag, and
 * builds its query from a provider over the DAO itself. When that query runs, rows are read
 * through the explicit IRowSource methods, which send the subclass loaders through Read. Read
 * loads the whole result into a list, logs any failure, shows a message unless suppressed, and
 * rethrows it as DataAccessException. TableDaoBase does its writes and reads by passing a table
 * name to TableRowMapper, with the row key taken from the model's ID property.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Slf;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
using Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl.Linq;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl
{
    /// <summary>
    /// DAO の基底クラス。接続とトランザクションを持ち、GetQuery は実行のときに行を読み込むクエリを返します。
    /// </summary>
    /// <typeparam name="T">モデルの型</typeparam>
    public abstract class DaoBase<T> : IDao<T>, IConnectionInfo, IRowSource<T>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="con">接続</param>
        /// <param name="tran">トランザクション (なければ null)</param>
        /// <param name="supressError">エラーの表示を抑制する場合 true</param>
        protected DaoBase(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
        {
            Connection = con;
            Transaction = tran;
            SupressError = supressError;
        }

        /// <summary>接続</summary>
        public SQLiteConnection Connection { get; set; }

        /// <summary>トランザクション</summary>
        public SQLiteTransaction Transaction { get; set; }

        /// <summary>データアクセス例外に対して表示を抑制する場合は true</summary>
        public bool SupressError { get; set; }

        /// <summary>
        /// クエリを取得します。行は列挙や First などで実行するときに読み込みます。
        /// </summary>
        public IQueryable<T> GetQuery()
        {
            // Each call builds a new query and provider over this DAO; nothing is read until it is
            // enumerated.
            return new Query<T>(new QueryProvider<T>(this));
        }

        public abstract void Create(T model);

        public abstract void Update(T model);

        public abstract void Delete(T model);

        /// <summary>すべての行を読み込みます。</summary>
        protected abstract IEnumerable<T> LoadAll();

        /// <summary>ID の行を読み込みます。ID で読めない場合は null。</summary>
        protected virtual IEnumerable<T> LoadById(Guid id)
        {
            // Returning null marks lookup by ID as unsupported; Read passes the null through
            // without calling ToList.
            return null;
        }

        /// <summary>
        /// ログ出力に使用するILogger。
        /// </summary>
        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary>
        /// 読み込みのエラーを利用者に知らせるメッセージ
        /// </summary>
        [Dependency]
        public IDataAccessErrorMessage Message { get; set; }

        /// <summary>
        /// The explicit interface method wraps the protected loader in Read, so every load the
        /// provider asks for gets the same logging and exception wrapping.
        /// </summary>
        IEnumerable<T> IRowSource<T>.LoadAll()
        {
            return Read(() => LoadAll());
        }

        IEnumerable<T> IRowSource<T>.LoadById(Guid id)
        {
            return Read(() => LoadById(id));
        }

        /// <summary>
        /// 行を読み込みます。読み込みのエラーはログに書き、データアクセス例外にして投げます
        /// (抑制の指定がなければメッセージを表示します)。書き込みのときのビヘイビアと同じ扱いです。
        /// </summary>
        private IEnumerable<T> Read(Func<IEnumerable<T>> load)
        {
            try
            {
                var rows = load();
                // ToList forces a lazily yielded sequence to run inside this try block, so a read
                // error is caught here and not later, when the caller enumerates.
                return rows == null ? null : rows.ToList();
            }
            catch (Exception ex)
            {
                // Logger and Message are injected as properties, so either can be null when the
                // DAO was built without the container; a null one is skipped.
                if (Logger != null)
                {
                    Logger.Error(ex, "DB エラー: ");
                }
                if (!SupressError && Message != null)
                {
                    Message.Show();
                }
                // The inner exception keeps the original error and its stack.
                throw new DataAccessException(ex.Message, ex);
            }
        }
    }

    /// <summary>
    /// 列を持つテーブルの行をそのまま読み書きする DAO (…Info、税区分、税率区分、画像、バージョン)
    /// </summary>
    /// <typeparam name="T">行のモデル (ID プロパティを持つ)</typeparam>
    public abstract class TableDaoBase<T> : DaoBase<T> where T : new()
    {
        /// <summary>
        /// The ID property is looked up by reflection once for each closed type T; GetId casts its
        /// value to Guid.
        /// </summary>
        private static readonly System.Reflection.PropertyInfo IdProperty = typeof(T).GetProperty("ID");

        private readonly string _table;

        protected TableDaoBase(SQLiteConnection con, SQLiteTransaction tran, bool supressError, string table)
            : base(con, tran, supressError)
        {
            _table = table;
        }

        private static Guid GetId(T model)
        {
            return (Guid)IdProperty.GetValue(model, null);
        }

        public override void Create(T model)
        {
            TableRowMapper.Insert(_table, model, Connection, Transaction);
        }

        public override void Update(T model)
        {
            TableRowMapper.Update(_table, model, Connection, Transaction);
        }

        public override void Delete(T model)
        {
            // Only the key is passed, so delete is done by ID alone.
            TableRowMapper.Delete(_table, GetId(model), Connection, Transaction);
        }

        protected override IEnumerable<T> LoadAll()
        {
            // A null ID asks TableRowMapper for every row of the table, while LoadById passes a
            // Guid to narrow the select.
            return TableRowMapper.Select<T>(_table, null, Connection, Transaction);
        }

        protected override IEnumerable<T> LoadById(Guid id)
        {
            return TableRowMapper.Select<T>(_table, id, Connection, Transaction);
        }
    }
}
