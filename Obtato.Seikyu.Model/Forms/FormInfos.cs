/*
 * Lightweight records for lists, history and recent items. Each copies a subset of a form's header
 * and totals so a list can be shown without loading a full FormBase, and only FormHistory carries
 * a complete form.
 */
using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 帳票一覧の 1 行分の情報。
    /// </summary>
    [Serializable]
    public class FormInfo
    {
        public Guid ID { get; set; }
        public FormType FormType { get; set; }
        public int? FormNo { get; set; }
        public DateTime? FormDate { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public string CustomerName { get; set; }
        public string CustomerContactPerson { get; set; }
        public string LayoutName { get; set; }
        public string Memo { get; set; }
        /// <summary>明細の品名をつなげたもの(検索用)</summary>
        public string ProductName { get; set; }
        public bool Printed { get; set; }
        /// <summary>入金済みなら true、未入金なら false、対象外なら null</summary>
        public bool? Paid { get; set; }
        /// <summary>
        /// The totals mirror FormBillingBase and are nullable, so forms without them can leave them
        /// null.
        /// </summary>
        public decimal? Total { get; set; }
        public decimal? TotalWithoutTax { get; set; }
        public decimal? ConsumptionTax { get; set; }
        public decimal? GensenZeigaku { get; set; }
        /// <summary>帳票一覧に出さない帳票なら true (一覧はこの行を除く)</summary>
        public bool ReductionUseFlag { get; set; }
    }

    /// <summary>
    /// 帳票の保存履歴。
    /// </summary>
    [Serializable]
    public class FormHistory
    {
        public Guid ID { get; set; }
        /// <summary>
        /// The property is typed as FormBase so that any concrete form fits; serialization records
        /// the runtime type.
        /// </summary>
        public FormBase Form { get; set; }
    }

    /// <summary>
    /// 帳票の保存履歴の一覧用情報。
    /// </summary>
    [Serializable]
    public class FormHistoryInfo
    {
        /// <summary>
        /// This is the ID of the history entry itself, separate from FormID.
        /// </summary>
        public Guid ID { get; set; }
        /// <summary>履歴の元の帳票の ID</summary>
        public Guid FormID { get; set; }
        public FormType FormType { get; set; }
        public int? FormNo { get; set; }
        public DateTime? FormDate { get; set; }
        public string CustomerName { get; set; }
        public decimal? Total { get; set; }
        /// <summary>履歴にした版を保存した日時 (その版の更新日時)</summary>
        public DateTime DateUpdated { get; set; }
    }

    /// <summary>
    /// 帳票テンプレートの一覧用情報。
    /// </summary>
    [Serializable]
    public class FormTemplateInfo
    {
        public Guid ID { get; set; }
        public FormType FormType { get; set; }
        public string FormName { get; set; }
        public DateTime DateUpdated { get; set; }
        public decimal? Total { get; set; }
    }

    /// <summary>
    /// 最近作成した帳票。
    /// </summary>
    [Serializable]
    public class RecentlyCreatedForm
    {
        /// <summary>
        /// FormID points back to the form, and the other fields are copies of its values.
        /// </summary>
        public Guid FormID { get; set; }
        public FormType FormType { get; set; }
        public int? FormNo { get; set; }
        public string CustomerName { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
