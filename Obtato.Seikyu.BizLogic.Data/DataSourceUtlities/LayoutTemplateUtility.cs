/*
 * Removes a layout template by ID, or swaps one stored layout for another, through the layout
 * template DAO taken from the caller's factory on each call.
 */
using System;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSourceUtlities
{
    /// <summary>
    /// レイアウトテンプレートを保存、削除します。
    /// </summary>
    public class LayoutTemplateUtility : ILayoutTemplateUtility
    {
        /// <summary>
        /// レイアウトテンプレートを削除します。レイアウトを写して持つ帳票や画像はそのままです。
        /// </summary>
        public void DeleteLayoutTemplateOnly(Guid id, IDaoFactory factory)
        {
            var dao = factory.GetDao<ILayoutTemplateDao>();
            // An ID with no row gives null, so deleting an unknown ID does nothing.
            var layout = dao.GetQuery().Where(x => x.ID == id).AsEnumerable().FirstOrDefault();
            if (layout != null)
            {
                dao.Delete(layout);
            }
        }

        /// <summary>
        /// 上書きされるレイアウトを、保存するレイアウトに置き換えます。
        /// </summary>
        public void UpdateLayoutTemplate(LayoutBase oldEntity, LayoutBase newEntity, IDaoFactory factory)
        {
            var dao = factory.GetDao<ILayoutTemplateDao>();
            // With the same ID the row is updated in place; with different IDs the old row is
            // deleted first and then the new one is created.
            if (oldEntity.ID == newEntity.ID)
            {
                dao.Update(newEntity);
                return;
            }
            dao.Delete(oldEntity);
            dao.Create(newEntity);
        }
    }
}
