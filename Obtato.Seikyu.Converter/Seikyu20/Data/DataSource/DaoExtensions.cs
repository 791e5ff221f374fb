/*
 * Updates a customer or product without touching its stored usage history. Each method reads the
 * current row by ID, copies UsedCount and UsedDates from it onto the model, then calls Update, so
 * whatever the caller put in those two fields is discarded.
 */
using System;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu20.Model;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource
{
    /// <summary>
    /// Daoの拡張メソッド
    /// </summary>
    public static class DaoExtensions
    {
        /// <summary>
        /// [お客様の一覧表示順変更]機能対応
        /// 入力履歴(度数、日時)の情報を更新しないDaoUpdateメソッド
        /// </summary>
        /// <param name="dao"></param>
        /// <param name="model"></param>
        public static void UpdateWithoutFrecency(this ICustomerDao dao, Customer model)
        {
            // First throws if no row has model.ID, so the record must already exist, and Update is
            // then never reached.
            IFrecency data = dao.GetQuery().Where(x => x.ID == model.ID).First();
            model.UsedCount = data.UsedCount;
            model.UsedDates = data.UsedDates;
            dao.Update(model);
        }

        /// <summary>
        /// [お客様の一覧表示順変更]機能対応
        /// 入力履歴(度数、日時)の情報を更新しないDaoUpdateメソッド
        /// </summary>
        /// <param name="dao"></param>
        /// <param name="model"></param>
        public static void UpdateWithoutFrecency(this IProductDao dao, Product model)
        {
            // Same read-copy-update sequence as the customer overload, over the product query.
            IFrecency data = dao.GetQuery().Where(x => x.ID == model.ID).First();
            model.UsedCount = data.UsedCount;
            model.UsedDates = data.UsedDates;
            dao.Update(model);
        }
    }
}
