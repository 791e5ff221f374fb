using System;
using System.Collections.Generic;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSourceUtlities
{
    /// <summary>
    /// 税率区分 (税区分ごとの、適用開始日つきの税率) を取得します。
    /// useCache が true のときは読み込み済みの一覧 (CachedTaxRateTypeList) を使います。
    /// </summary>
    public interface ITaxRateTypeUtility
    {
        /// <summary>読み込み済みの税率区分の一覧 (最初に使うときに読み込みます)</summary>
        IEnumerable<TaxRateType> CachedTaxRateTypeList { get; }

        /// <summary>読み込み済みの一覧を捨てます (データを切り替えたときなど)。</summary>
        void ClearCache();

        /// <summary>基準日の課税の税率区分</summary>
        TaxRateType GetDefaultTaxRateType(DateTime baseDate);

        /// <summary>基準日の、税区分の税率区分</summary>
        TaxRateType GetDefaultTaxRateType(DateTime baseDate, Guid taxTypeID, bool useCache);

        /// <summary>
        /// 基準日の、品名に合う税率区分 (品名に軽減税率の印 "※" があれば軽減税率)。
        /// incompatible は、今の税率区分を置き換えるべき (品名と合わない) とき true。
        /// </summary>
        TaxRateType GetDefaultTaxRateType(DateTime baseDate, string productName, out bool incompatible);

        /// <summary>税率区分の税率。なければ 0。</summary>
        decimal GetTaxRateFromTaxRateTypeID(Guid taxRateTypeID);

        /// <summary>税率区分の軽減区分 (1 が軽減)。なければ 0。</summary>
        int GetReductionTypeFromTaxRateType(Guid taxRateTypeID);

        /// <summary>税率区分が軽減税率なら true</summary>
        bool IsReductionType(Guid taxRateTypeID);

        /// <summary>税率区分の税区分の ID</summary>
        Guid GetTaxRateTypeID(Guid taxRateTypeID);

        /// <summary>非課税の税率区分の ID</summary>
        Guid GetExemptionTaxRateTypeId();

        /// <summary>非課税の税率区分</summary>
        TaxRateType GetTaxExemptionTaxRateType(bool useCache);

        /// <summary>税率と軽減区分の組ごとにひとつずつの税率区分 (表示順)</summary>
        List<TaxRateType> GetDistinctTaxRateTypeList(bool useCache);

        /// <summary>
        /// 基準日の課税の税率区分と、そのひとつ前の税率区分 ([0] が前、[1] が今)。前がなければ null。
        /// </summary>
        TaxRateType[] GetRecentAndPreviousTaxRateType(DateTime baseDate, bool useCache);

        /// <summary>一覧の中に税率があればその税率を、なければ 0 を返します。</summary>
        decimal GetTaxRateById(decimal taxRate, IEnumerable<TaxRateType> taxRateTypes);
    }
}
