/*
 * Updates customers and products without changing their usage history. Each method reads the
 * stored row with the same ID, copies its UsedCount and UsedDates onto the model, and then calls
 * Update.
 */
using System.Linq;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSource
{
    public static class DaoExtensions
    {
        /// <summary>
        /// 使用回数と使用日時を保存済みのものに戻して更新します (頻度を変えない更新)。
        /// </summary>
        public static void UpdateWithoutFrecency(this ICustomerDao dao, Customer model)
        {
            // First throws when no stored row has the model's ID, so the model must already exist
            // in storage.
            IFrecency data = dao.GetQuery().Where(x => x.ID == model.ID).AsEnumerable().First();
            model.UsedCount = data.UsedCount;
            model.UsedDates = data.UsedDates;
            dao.Update(model);
        }

        /// <summary>
        /// 使用回数と使用日時を保存済みのものに戻して更新します (頻度を変えない更新)。
        /// </summary>
        public static void UpdateWithoutFrecency(this IProductDao dao, Product model)
        {
            IFrecency data = dao.GetQuery().Where(x => x.ID == model.ID).AsEnumerable().First();
            model.UsedCount = data.UsedCount;
            model.UsedDates = data.UsedDates;
            dao.Update(model);
        }
    }
}
