namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource
{
    using System.Data.SqlServerCe;
    using Unity;
    using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Core;

    /// <summary>
    ///   DaoFactory の実装です。
    /// </summary>
    public class DaoFactory : IDaoFactory
    {
        private IUnityContainer _container;
        private SqlCeConnection _con;
        private SqlCeTransaction _tran;

        /// <summary>
        ///   DaoFactory のコンストラクタです。
        /// </summary>
        /// <param name="container">コンテナ</param>
        /// <param name="con">db接続情報</param>
        /// <param name="tran">トランザクション情報</param>
        public DaoFactory(
            IUnityContainer container,
            SqlCeConnection con,
            SqlCeTransaction tran)
        {
            _container = container;
            _con = con;
            _tran = tran;
        }

        /// <summary>
        ///   指定された型の Dao を取得します。
        /// </summary>
        /// <typeparam name="T">引数の型</typeparam>
        /// <returns>Dao</returns>
        public T GetDao<T>()
        {
            // Every DAO made by this factory shares the same connection and transaction, so their
            // writes commit or roll back together.
            return _container.ResolveDao<T>(_con, _tran);
        }
    }
}
