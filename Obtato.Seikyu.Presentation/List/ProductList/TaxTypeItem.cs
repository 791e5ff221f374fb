/*
 * Wraps a TaxType as a list entry and exposes its ID and name for display, while keeping the
 * source object in Model. The constructor copies both values only once, so a later change to the
 * TaxType's name does not reach DisplayName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Unity;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// 軽減税率の単価を表示するための項目
    /// </summary>
    public class TaxTypeItem
    {
        /// <summary>
        /// 税種別ID
        /// </summary>
        public Guid TaxTypeId { get; private set; }

        /// <summary>
        /// 同じ区分の、もともとの税種別
        /// </summary>
        public TaxType Model { get; private set; }

        /// <summary>
        /// 表示用の名称
        /// </summary>
        public String DisplayName { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TaxTypeItem(TaxType model)
        {
            this.Model = model;
            // The model must not be null, because reading Name from a null model throws here.
            DisplayName = model.Name;
            TaxTypeId = model.ID;
        }

        /// <summary>
        /// 軽減税率取得クラスをDIする
        /// DIコンテナで作成された場合は、DIコンテナから必要な情報を
        /// このプロパティが取得します
        /// </summary>
        [Dependency]
        public ITaxRateTypeUtility TaxRateTypeUtility { get; set; }

    }
}
