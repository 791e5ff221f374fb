/*
 * Looks up tax rate types, each carrying a tax type, a start date (FromDate), a rate, a reduction
 * type, an order number and a visibility flag. Rows come from the tax rate type DAO resolved
 * through the Unity container, ordered by OrderNo, and each caller chooses between a lazily
 * filled, lock-guarded cache and a fresh load. The base-date rule picks, within one tax type, the
 * latest row that started on or before the base date, and falls back to the earliest row when none
 * has started yet. Lookups by rate type ID always read the cache.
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
    /// 税率区分を取得します。税率区分は税区分ごとに適用開始日 (FromDate) を持ち、
    /// 基準日の税率区分は、基準日までに始まったもののうち最も新しいものです。
    /// </summary>
    public class TaxRateTypeUtility : ITaxRateTypeUtility
    {
        /// <summary>
        /// Guards both the filling and the clearing of _cache, so concurrent readers load the list
        /// at most once between clears.
        /// </summary>
        private readonly object _lockObject = new object();

        private List<TaxRateType> _cache;

        public IEnumerable<TaxRateType> CachedTaxRateTypeList
        {
            get
            {
                lock (_lockObject)
                {
                    if (_cache == null)
                    {
                        _cache = Load();
                    }
                    // Every cached reader gets the same list instance until ClearCache is called.
                    return _cache;
                }
            }
        }

        /// <summary>
        /// The next cached read loads again from the DAO; uncached reads are not affected.
        /// </summary>
        public void ClearCache()
        {
            lock (_lockObject)
            {
                _cache = null;
            }
        }

        private static List<TaxRateType> Load()
        {
            return UnitySingleton.Instance.Container.Resolve<IDaoManager>().GetDao<ITaxRateTypeDao>().GetQuery().OrderBy(x => x.OrderNo).ToList();
        }

        private IEnumerable<TaxRateType> GetList(bool useCache)
        {
            // With useCache false, the DAO is queried on every call and the cache is neither read
            // nor filled.
            return useCache ? CachedTaxRateTypeList : Load();
        }

        public TaxRateType GetDefaultTaxRateType(DateTime baseDate)
        {
            // Uses the taxable tax type and a fresh load, not the cache.
            return GetDefaultTaxRateType(baseDate, TaxID.TaxTypeKazei, false);
        }

        public TaxRateType GetDefaultTaxRateType(DateTime baseDate, Guid taxTypeID, bool useCache)
        {
            var list = GetList(useCache).Where(x => x.TaxTypeID == taxTypeID).ToList();
            // Example: rows start at A and later at B; a base date between them gives A, one on or
            // after B gives B, and one before A falls back to the earliest row, A. The result is
            // null only when the tax type has no rows.
            return list.Where(x => x.FromDate <= baseDate).OrderByDescending(x => x.FromDate).FirstOrDefault()
                ?? list.OrderBy(x => x.FromDate).FirstOrDefault();
        }

        /// <summary>
        /// 品名が商品台帳にあればその商品の税区分の、なければ課税の、基準日の税率区分を返します。
        /// incompatible は、商品台帳の税区分に従うべきとき (品名が商品台帳にあるとき) true。
        /// </summary>
        public TaxRateType GetDefaultTaxRateType(DateTime baseDate, string productName, out bool incompatible)
        {
            // A null or empty name skips the product query; otherwise the first product with
            // exactly that name decides the tax type.
            var product = string.IsNullOrEmpty(productName)
                ? null
                : UnitySingleton.Instance.Container.Resolve<IDaoManager>().GetDao<IProductInfoDao>().GetQuery()
                    .Where(x => x.ProductName == productName).AsEnumerable().FirstOrDefault();
            incompatible = product != null;
            // Unlike the base-date-only overload, this reads the cached list.
            return GetDefaultTaxRateType(baseDate, product != null ? product.TaxTypeID : TaxID.TaxTypeKazei, true);
        }

        private TaxRateType Find(Guid taxRateTypeID)
        {
            // Always reads the cache, so rows added after it was filled are not found until
            // ClearCache.
            return CachedTaxRateTypeList.FirstOrDefault(x => x.ID == taxRateTypeID);
        }

        public decimal GetTaxRateFromTaxRateTypeID(Guid taxRateTypeID)
        {
            var taxRateType = Find(taxRateTypeID);
            // An unknown ID gives 0, the same as a real zero rate.
            return taxRateType == null ? 0 : taxRateType.TaxRate;
        }

        public int GetReductionTypeFromTaxRateType(Guid taxRateTypeID)
        {
            var taxRateType = Find(taxRateTypeID);
            return taxRateType == null ? 0 : taxRateType.ReductionType;
        }

        public bool IsReductionType(Guid taxRateTypeID)
        {
            // Reduction type 1 counts as reduced; an unknown ID gives 0 and so false.
            return GetReductionTypeFromTaxRateType(taxRateTypeID) == 1;
        }

        public Guid GetTaxRateTypeID(Guid taxRateTypeID)
        {
            var taxRateType = Find(taxRateTypeID);
            // Returns the tax type ID of the found rate type, or Guid.Empty when the ID is
            // unknown.
            return taxRateType == null ? Guid.Empty : taxRateType.TaxTypeID;
        }

        public Guid GetExemptionTaxRateTypeId()
        {
            return TaxID.TaxRateTypeHikazei;
        }

        public TaxRateType GetTaxExemptionTaxRateType(bool useCache)
        {
            return GetList(useCache).FirstOrDefault(x => x.ID == TaxID.TaxRateTypeHikazei);
        }

        public List<TaxRateType> GetDistinctTaxRateTypeList(bool useCache)
        {
            // GroupBy keeps source order, so each group keeps its lowest-OrderNo visible row. For
            // example, two visible rows with the same rate and reduction type and OrderNo 3 and 5
            // yield only the row with OrderNo 3.
            return GetList(useCache)
                .Where(x => x.Visibility)
                .OrderBy(x => x.OrderNo)
                .GroupBy(x => new { x.TaxRate, x.ReductionType })
                .Select(g => g.First())
                .ToList();
        }

        public TaxRateType[] GetRecentAndPreviousTaxRateType(DateTime baseDate, bool useCache)
        {
            // Only taxable rows that have already started by the base date, newest first.
            var list = GetList(useCache).Where(x => x.TaxTypeID == TaxID.TaxTypeKazei && x.FromDate <= baseDate)
                .OrderByDescending(x => x.FromDate).ToList();
            // Fewer than two started taxable rows gives null, not an empty array.
            if (list.Count < 2)
            {
                return null;
            }
            // The older rate comes first, then the current one.
            return new[] { list[1], list[0] };
        }

        public decimal GetTaxRateById(decimal taxRate, IEnumerable<TaxRateType> taxRateTypes)
        {
            // Returns the given rate when some row has it and 0 otherwise; it never yields a rate
            // other than the one passed in.
            var taxRateType = taxRateTypes.FirstOrDefault(x => x.TaxRate == taxRate);
            return taxRateType == null ? 0 : taxRateType.TaxRate;
        }
    }
}
