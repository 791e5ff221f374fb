using System.Data.SqlServerCe;
using System.Data.Linq;
using System.Linq;
using Unity;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.DbCommands;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Linq;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// Dao基底クラス
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class InfoTableDaoBase<T> : IDao<T>, IConnectionInfo
        where T : class
    {
        /// <summary>
        /// LINQ コンテキスト
        /// </summary>
        private readonly DataContext _context;

        /// <summary>
        /// コネクション情報。
        /// </summary>
        public SqlCeConnection Connection { get; set; }

        /// <summary>
        /// トランザクション情報。
        /// </summary>
        public SqlCeTransaction Transaction { get; set; }

        /// <summary>
        /// LINQ クエリプロバイダ。
        /// </summary>
        [Dependency]
        public ILinqTableQueryProviderInterceptor<T> Provider { get; set; }

        /// <summary>
        /// 登録・更新・削除コマンド。
        /// </summary>
        [Dependency]
        public ICudCommands<T> CudCommands { get; set; }

        /// <summary>
        /// データアクセス例外に対して表示を抑制する場合は true.
        /// </summary>
        public bool SupressError { get; set; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="con">パラメータ。</param>
        /// <param name="tran">パラメータ。</param>
        /// <param name="supressError">エラーの抑制。</param>
        public InfoTableDaoBase(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
        {
            Connection = con;
            Transaction = tran;
            SupressError = supressError;
            // Queries run through this context, which is built from the connection and transaction
            // given to the constructor. Create, Update and Delete instead pass the current
            // Connection and Transaction properties on each call.
            _context = DataContextHelper.CreateDataContext(con, tran);
        }

        /// <summary>
        /// クエリオブジェクト取得
        /// </summary>
        /// <returns>クエリオブジェクト取得</returns>
        public IQueryable<T> GetQuery()
        {
            // The injected provider is reconfigured on every call, so it always uses this DAO's
            // context and flag.
            Provider.Context = _context;
            Provider.SupressError = SupressError;

            return new Query<T>(Provider);
        }

        #region --- コマンドメソッド ---

        /// <summary>
        /// エンティティ登録
        /// </summary>
        /// <param name="model">対象エンティティ</param>
        public void Create(T model)
        {
            // Connection and Transaction are read at call time, so a transaction set on this DAO
            // by TransactionManagerBehavior is used.
            CudCommands.ExecuteInsert(model, Connection, Transaction);
        }

        /// <summary>
        /// エンティティ更新
        /// </summary>
        /// <param name="model">対象エンティティ</param>
        public void Update(T model)
        {
            CudCommands.ExecuteUpdate(model, Connection, Transaction);
        }

        /// <summary>
        /// エンティティ削除
        /// </summary>
        /// <param name="model">対象エンティティ</param>
        public void Delete(T model)
        {
            CudCommands.ExecuteDelete(model, Connection, Transaction);
        } 
        #endregion
    }
}
