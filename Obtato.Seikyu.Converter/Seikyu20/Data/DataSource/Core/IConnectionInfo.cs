/*
 * Declares the SQL Server Compact connection and transaction a DAO works with, and a Show hook
 * that reports data access errors to the user.
 */
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core
{
    /// <summary>
    /// DAO が使う接続とトランザクション
    /// </summary>
    public interface IConnectionInfo
    {
        SqlCeConnection Connection { get; set; }

        SqlCeTransaction Transaction { get; set; }
    }

    /// <summary>
    /// データアクセスのエラーを利用者に知らせます。
    /// </summary>
    public interface IDataAccessErrorMessage
    {
        void Show();
    }
}
