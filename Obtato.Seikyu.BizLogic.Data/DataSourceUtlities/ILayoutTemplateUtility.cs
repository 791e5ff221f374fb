using System;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSourceUtlities
{
    /// <summary>
    /// レイアウトテンプレートを保存、削除します。書き込みは呼び出し元のトランザクションの中で行います。
    /// </summary>
    public interface ILayoutTemplateUtility
    {
        /// <summary>
        /// レイアウトテンプレートを削除します (使っている帳票はそのまま)。
        /// </summary>
        void DeleteLayoutTemplateOnly(Guid id, IDaoFactory factory);

        /// <summary>
        /// レイアウトテンプレートを上書きします。
        /// </summary>
        /// <param name="oldEntity">上書きされるレイアウト</param>
        /// <param name="newEntity">保存するレイアウト</param>
        /// <param name="factory">トランザクション</param>
        void UpdateLayoutTemplate(LayoutBase oldEntity, LayoutBase newEntity, IDaoFactory factory);
    }
}
