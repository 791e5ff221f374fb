using System;
using System.Collections.Generic;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSourceUtlities
{
    /// <summary>
    /// 商品の税区分 (課税、非課税など) を取得します。
    /// </summary>
    public interface ITaxTypeUtility
    {
        /// <summary>削除されていない税区分 (表示順)</summary>
        IEnumerable<TaxType> GetTaxType();

        /// <summary>ID の税区分。なければ null。</summary>
        TaxType GetTaxType(Guid id);

        /// <summary>論理削除された税区分 (表示順)</summary>
        IEnumerable<TaxType> GetLogicalDeletedTaxType();

        /// <summary>既定の税区分 (課税)</summary>
        TaxType GetDefaultTaxType();

        /// <summary>非課税の税区分</summary>
        TaxType GetTaxExemptionTaxType();
    }
}
