/*
 * Updates a customer or product while keeping its stored usage count and usage dates. Each method
 * reloads the row with the same ID, copies those two fields onto the passed model, changing it in
 * place, and then calls Update.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource
{
    using System;
    using System.Linq;
    using Obtato.Seikyu.Converter.Seikyu18.Model;

    public static class DaoExtensions
    {
        /// <summary> CustumerDao 用 拡張メソッド 最終使用日時、使用回数の更新をおこなわず</summary>
        public static void UpdateWithoutFrecency(this ICustomerDao dao, Customer model)
        {
            // First throws when no row has the model's ID, so nothing is updated in that case.
            var removeFrecency = dao.GetQuery().Where(x => x.ID == model.ID).First();
            model.UsedCount = removeFrecency.UsedCount;
            model.UsedDates = removeFrecency.UsedDates;
            dao.Update(model);
        }
        /// <summary> ProductDao 用 拡張メソッド 最終使用日時、使用回数の更新をおこなわず</summary>
        public static void UpdateWithoutFrecency(this IProductDao dao, Product model)
        {
            var removeFrecency = dao.GetQuery().Where(x => x.ID == model.ID).First();
            model.UsedCount = removeFrecency.UsedCount;
            model.UsedDates = removeFrecency.UsedDates;
            dao.Update(model);
        }
    }
}
