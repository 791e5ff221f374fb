using System.Data.SQLite;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;

namespace Obtato.Seikyu.BizLogic.Data.DataSource
{
    /// <summary>
    /// 作成する DAO はすべて同じ接続とトランザクションを使い、ひとつの作業単位の中で動きます。
    /// </summary>
    public class DaoFactory : IDaoFactory
    {
        private IUnityContainer _container;
        private SQLiteConnection _con;
        private SQLiteTransaction _tran;

        public DaoFactory(IUnityContainer container, SQLiteConnection con, SQLiteTransaction tran)
        {
            _container = container;
            _con = con;
            _tran = tran;
        }

        public T GetDao<T>()
        {
            return _container.ResolveDao<T>(_con, _tran);
        }
    }
}
