/*
 * Reads tax types from the tax type DAO resolved through the Unity container, ordered by OrderNo.
 * Nothing is cached, so every call queries again. The list overload hides logically deleted rows
 * and the other list returns only those. The ID lookup behind the taxable and tax-exempt defaults
 * finds a row whether or not it is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSourceUtlities
{
    /// <summary>
    /// 商品の税区分を取得します。
    /// </summary>
    public class TaxTypeUtility : ITaxTypeUtility
    {
        private static List<TaxType> Load()
        {
            return UnitySingleton.Instance.Container.Resolve<IDaoManager>().GetDao<ITaxTypeDao>().GetQuery().OrderBy(x => x.OrderNo).ToList();
        }

        public IEnumerable<TaxType> GetTaxType()
        {
            return Load().Where(x => !x.Deleted).ToList();
        }

        public TaxType GetTaxType(Guid id)
        {
            return Load().FirstOrDefault(x => x.ID == id);
        }

        public IEnumerable<TaxType> GetLogicalDeletedTaxType()
        {
            return Load().Where(x => x.Deleted).ToList();
        }

        public TaxType GetDefaultTaxType()
        {
            return GetTaxType(TaxID.TaxTypeKazei);
        }

        public TaxType GetTaxExemptionTaxType()
        {
            return GetTaxType(TaxID.TaxTypeHikazei);
        }
    }
}
