using System.Data.SqlServerCe;
using System.Linq;
using Unity;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core;

namespace Obtato.Seikyu.Converter.Seikyu20
{
    /// <summary>
    /// 請求20形式のデータファイルを読みます。
    /// </summary>
    public class Seikyu20DataAccess
    {
        /// <summary>
        /// 請求20のデータアクセス層を登録したコンテナ
        /// </summary>
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// データファイルへの接続を作成します (開くのは呼び出し元)。
        /// </summary>
        /// <param name="filePath">データファイルのパス</param>
        /// <returns>接続</returns>
        public static SqlCeConnection CreateConnection(string filePath)
        {
            return new SqlCeConnection(DataBaseEngine.CreateConnectionStringBuilder(filePath).ConnectionString);
        }

        /// <summary>
        /// 接続を使う DAO でクエリを取得します。
        /// </summary>
        /// <typeparam name="TModel">モデルの型</typeparam>
        /// <typeparam name="TDao">DAO の型 (IDao&lt;TModel&gt;)</typeparam>
        /// <param name="connection">接続</param>
        /// <returns>クエリ</returns>
        public IQueryable<TModel> GetQuery<TModel, TDao>(SqlCeConnection connection)
        {
            var dao = (IDao<TModel>)Container.ResolveDao<TDao>(connection);
            return dao.GetQuery();
        }
    }
}
