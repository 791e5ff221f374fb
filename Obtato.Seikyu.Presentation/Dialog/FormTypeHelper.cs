/*
 * Finds a form type's standard layout in two steps. It uses the caller's DAO factory, or the
 * container's DAO manager when none is given. It first picks a layout info row, then loads the
 * layout with that ID.
 */
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// 帳票の種類ごとの既定値を取得する
    /// </summary>
    public static class FormTypeHelper
    {
        /// <summary>
        /// 帳票の種類の標準レイアウト (「いつも使う」レイアウト、無ければ並び順で先頭のレイアウト) を取得する。
        /// </summary>
        /// <param name="formType">帳票の種類</param>
        /// <param name="daoFactory">トランザクション中なら、そのファクトリ。null なら新たに読み込む</param>
        /// <returns>レイアウト。その種類のレイアウトが無ければ null</returns>
        public static LayoutBase GetStandardLayout(FormType formType, IDaoFactory daoFactory = null)
        {
            ILayoutTemplateInfoDao infoDao;
            ILayoutTemplateDao layoutDao;
            // A supplied factory keeps both reads in the caller's transaction.
            if (daoFactory != null)
            {
                infoDao = daoFactory.GetDao<ILayoutTemplateInfoDao>();
                layoutDao = daoFactory.GetDao<ILayoutTemplateDao>();
            }
            else
            {
                var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                infoDao = daoManager.GetDao<ILayoutTemplateInfoDao>();
                layoutDao = daoManager.GetDao<ILayoutTemplateDao>();
            }

            // Deleted rows are left out in the query. Sorting by OrderNo happens in memory after
            // the first ToList.
            var infos = infoDao.GetQuery().Where(x => x.FormType == formType && !x.Deleted).ToList().OrderBy(x => x.OrderNo).ToList();
            // A row marked UsuallyUse wins, the first by OrderNo if several are marked. With none
            // marked, the lowest OrderNo is used.
            var info = infos.FirstOrDefault(x => x.UsuallyUse) ?? infos.FirstOrDefault();
            if (info == null)
            {
                return null;
            }
            // The ID is copied to a local, so the query captures a plain value and not the info
            // object.
            var id = info.ID;
            // If no layout has that ID, null is returned just as when no info row exists.
            return layoutDao.GetQuery().Where(x => x.ID == id).ToList().FirstOrDefault();
        }
    }
}
