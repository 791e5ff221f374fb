/*
 * Defines the SQLite connection and transaction that a data access object uses, and a way to show
 * a data access error to the user.
 */
using System.Data.SQLite;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.Core
{
    /// <summary>
    /// DAO が使う接続とトランザクション
    /// </summary>
    public interface IConnectionInfo
    {
        SQLiteConnection Connection { get; set; }

        SQLiteTransaction Transaction { get; set; }
    }

    /// <summary>
    /// データアクセスのエラーを利用者に知らせます。
    /// </summary>
    public interface IDataAccessErrorMessage
    {
        void Show();
    }
}
