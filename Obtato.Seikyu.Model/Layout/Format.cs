using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 帳票の表示設定(どの項目を印刷するか)
    /// </summary>
    [Serializable]
    public class Format
    {
        /// <summary>同じ明細を続けて印刷する (連続印刷)</summary>
        public bool PrintSameItem { get; set; }
        public bool ShowCustomerCode { get; set; }
        public bool ShowCustomerDepartment { get; set; }
        public bool ShowCustomerPosition { get; set; }
        public bool ShowCustomerTitle { get; set; }
        public bool ShowCustomerTel { get; set; }
        public bool ShowCustomerFax { get; set; }
        public bool ShowProductCode { get; set; }
        public bool ShowTaxTypeString { get; set; }
        public bool ShowPageNo { get; set; }
        public bool ShowOwnAddress { get; set; }
        public bool ShowConsumptionTax { get; set; }
        public bool ShowTotalWithoutTax { get; set; }
        public bool ShowRecieptIncludedTax { get; set; }
    }
}
