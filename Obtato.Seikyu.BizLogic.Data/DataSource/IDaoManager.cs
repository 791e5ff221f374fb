using System;

namespace Obtato.Seikyu.BizLogic.Data.DataSource
{
    /// <summary>
    /// DAO のマネージャー
    /// </summary>
    public interface IDaoManager
    {
        T GetDao<T>() where T : IDao;

        T GetDao<T>(bool supressError) where T : IDao;

        void Transaction(Action<IDaoFactory> action);
    }

    /// <summary>
    /// ひとつの接続とトランザクションを共有する DAO を作成します。
    /// </summary>
    public interface IDaoFactory
    {
        T GetDao<T>();
    }
}
