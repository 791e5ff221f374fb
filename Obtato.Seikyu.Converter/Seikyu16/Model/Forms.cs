/*
 * Declares the serializable form models that are stored in Storage rows. FormBase carries the
 * fields every form shares, and FormBillingBase adds billing totals. FormQuoteDeliveryInvoice,
 * FormDetailed and FormRecipt are the concrete forms, each with its own line type, and FormHistory
 * wraps a saved form. The whole graph, including Layout, Format, seals and lines, is serialized
 * with the form, and BinaryFormatter restores fields without running these constructors.
 */
using System;
using System.Collections.ObjectModel;

namespace Obtato.Seikyu.Converter.Seikyu16.Model
{
    /// <summary>
    /// 帳票の表示書式
    /// </summary>
    [Serializable]
    public class Format
    {
        /// <summary>
        /// Margins are doubles, and every Show flag is false on a newly created Format.
        /// </summary>
        public double MarginLeft { get; set; }
        public double MarginTop { get; set; }
        public bool PrintSameItem { get; set; }
        public bool ShowConsumptionTax { get; set; }
        public bool ShowCustomerCode { get; set; }
        public bool ShowCustomerDepartment { get; set; }
        public bool ShowCustomerFax { get; set; }
        public bool ShowCustomerPosition { get; set; }
        public bool ShowCustomerTel { get; set; }
        public bool ShowCustomerTitle { get; set; }
        public bool ShowOwnAddress { get; set; }
        public bool ShowPageNo { get; set; }
        public bool ShowProductCode { get; set; }
        public bool ShowRecieptIncludedTax { get; set; }
        public bool ShowTotalWithoutTax { get; set; }
    }

    /// <summary>
    /// 担当者印
    /// </summary>
    [Serializable]
    public class SalesPersonSeal
    {
        /// <summary>
        /// ImageID, IsImage and SealString are independent properties; nothing here keeps them
        /// consistent with each other.
        /// </summary>
        public Guid ImageID { get; set; }
        public bool IsImage { get; set; }
        public string SealString { get; set; }
    }

    /// <summary>
    /// 入力履歴を持つ担当者印
    /// </summary>
    [Serializable]
    public class SalesPersonSealWithFrecency : SalesPersonSeal, IFrecency
    {
        /// <summary>
        /// Implements IFrecency; ISalesPersonSealDao uses this type as its model.
        /// </summary>
        public int FrecencyScore { get; set; }
        public int UsedCount { get; set; }
        public ObservableCollection<DateTime> UsedDates { get; set; }
    }

    /// <summary>
    /// 帳票の基底クラス
    /// </summary>
    [Serializable]
    public abstract class FormBase
    {
        /// <summary>
        /// The parameterless constructor leaves ID as default(Guid); the Guid overload sets it, and
        /// derived forms pass it through.
        /// </summary>
        protected FormBase()
        {
        }

        protected FormBase(Guid id)
        {
            ID = id;
        }

        public Guid ID { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        /// <summary>
        /// A plain settable property; nothing in these classes keeps it consistent with the
        /// concrete form class.
        /// </summary>
        public FormType FormType { get; set; }
        public bool Printed { get; set; }
        public string FormName { get; set; }
        public string Memo { get; set; }
        public string SystemMemo { get; set; }
        /// <summary>
        /// Nullable, unlike DateCreated and DateUpdated, so a form may have no form date.
        /// </summary>
        public DateTime? FormDate { get; set; }
        public string FormNo { get; set; }
        public string BusinessName { get; set; }
        public string OwnZip { get; set; }
        public string OwnAddress1 { get; set; }
        public string OwnAddress2 { get; set; }
        public string OwnTel { get; set; }
        public string OwnFax { get; set; }
        public string BankName { get; set; }
        public string BankKana { get; set; }
        public string BankCode { get; set; }
        public string BranchName { get; set; }
        public string BranchKana { get; set; }
        public string BranchCode { get; set; }
        public string AccountType { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public string AccountKana { get; set; }
        public string SalesPerson { get; set; }
        public string CustomerCode { get; set; }
        public string CustomerName { get; set; }
        public string CustomerZip { get; set; }
        public string CustomerAddress1 { get; set; }
        public string CustomerAddress2 { get; set; }
        public string CustomerTel { get; set; }
        public string CustomerFax { get; set; }
        public string CustomerPosition { get; set; }
        public string CustomerDepartment { get; set; }
        public string CustomerContactPerson { get; set; }
        public string CustomerTitle { get; set; }
        public string QuoteSubject { get; set; }
        public string QuoteDeliveryDueDate { get; set; }
        public string QuoteDealProcess { get; set; }
        public string QuoteDeliveryPlace { get; set; }
        public string QuoteExpirationDate { get; set; }
        public string Abstract { get; set; }
        /// <summary>
        /// The Optional collections are null on a new form, since nothing here initialises them;
        /// their elements are nullable too.
        /// </summary>
        public ObservableCollection<string> OptionalStrings { get; set; }
        public ObservableCollection<decimal?> OptionalNumbers { get; set; }
        public ObservableCollection<DateTime?> OptionalDates { get; set; }
        /// <summary>
        /// Layout holds the layout object itself, serialized inside the form; LayoutID and
        /// LayoutName are separate properties that are not derived from it.
        /// </summary>
        public LayoutBase Layout { get; set; }
        public Guid LayoutID { get; set; }
        public string LayoutName { get; set; }
        public Format Format { get; set; }
        public ObservableCollection<ObservableCollection<SalesPersonSeal>> SealList { get; set; }
    }

    /// <summary>
    /// 請求金額の集計を持つ帳票
    /// </summary>
    [Serializable]
    public abstract class FormBillingBase : FormBase
    {
        /// <summary>
        /// The constructors only forward to FormBase, so every billing amount starts as null.
        /// </summary>
        protected FormBillingBase()
        {
        }

        protected FormBillingBase(Guid id)
            : base(id)
        {
        }

        /// <summary>
        /// All amounts are nullable, so null stays distinct from zero; nothing here computes Total
        /// from the items.
        /// </summary>
        public decimal? Total { get; set; }
        public decimal? ConsumptionTax { get; set; }
        public decimal? GensenZeigaku { get; set; }
        public decimal? TotalWithoutTax { get; set; }
        public decimal? PrevTotal { get; set; }
        public decimal? PaidMoney { get; set; }
        public decimal? CarryOver { get; set; }
        public decimal? ThisBuy { get; set; }
        public decimal? ThisTotal { get; set; }
        /// <summary>
        /// Paid is a stored flag, not derived from PaidMoney.
        /// </summary>
        public bool Paid { get; set; }
    }

    /// <summary>
    /// 見積書・納品書・請求書
    /// </summary>
    [Serializable]
    public class FormQuoteDeliveryInvoice : FormBillingBase
    {
        public FormQuoteDeliveryInvoice()
        {
        }

        public FormQuoteDeliveryInvoice(Guid id)
            : base(id)
        {
        }

        /// <summary>
        /// One TaxCounting covers the whole form, whereas FormDetailedItem carries one per line.
        /// </summary>
        public TaxCounting TaxCounting { get; set; }
        public GensenZeigakuType GensenZeigakuType { get; set; }
        public bool FukkoZeiSetting { get; set; }
        /// <summary>
        /// Items is null on a new instance until it is assigned.
        /// </summary>
        public ObservableCollection<FormItem> Items { get; set; }
    }

    /// <summary>
    /// 請求明細書
    /// </summary>
    [Serializable]
    public class FormDetailed : FormBillingBase
    {
        public FormDetailed()
        {
        }

        public FormDetailed(Guid id)
            : base(id)
        {
        }

        /// <summary>
        /// Lines are FormDetailedItem, which adds a date, a number and a TaxCounting to each line.
        /// </summary>
        public ObservableCollection<FormDetailedItem> Items { get; set; }
    }

    /// <summary>
    /// 領収証
    /// </summary>
    [Serializable]
    public class FormRecipt : FormBase
    {
        public FormRecipt()
        {
        }

        public FormRecipt(Guid id)
            : base(id)
        {
        }

        /// <summary>
        /// Receipt amounts are nullable, and this form has no item list.
        /// </summary>
        public decimal? RecieptPrice { get; set; }
        public decimal? RecieptIncludedTax { get; set; }
    }

    /// <summary>
    /// 明細行の基底クラス
    /// </summary>
    [Serializable]
    public abstract class FormItemBase
    {
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Each, Quantity and Price are stored separately; these classes never compute Price from
        /// Each and Quantity.
        /// </summary>
        public decimal? Each { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? Price { get; set; }
        public string Note { get; set; }
        public decimal? TaxRate { get; set; }
        /// <summary>
        /// Stored as the ItemType number, e.g. Normal 0, Tax 1, Paid 5.
        /// </summary>
        public ItemType ItemType { get; set; }
    }

    /// <summary>
    /// 見積書・納品書・請求書の明細行
    /// </summary>
    [Serializable]
    public class FormItem : FormItemBase
    {
    }

    /// <summary>
    /// 請求明細書の明細行
    /// </summary>
    [Serializable]
    public class FormDetailedItem : FormItemBase
    {
        /// <summary>
        /// Each detailed line keeps its own form date, form number and TaxCounting.
        /// </summary>
        public DateTime? FormDate { get; set; }
        public string FormNo { get; set; }
        public TaxCounting TaxCounting { get; set; }
    }

    /// <summary>
    /// 帳票の履歴
    /// </summary>
    [Serializable]
    public class FormHistory
    {
        public Guid ID { get; set; }
        /// <summary>
        /// The referenced form is serialized together with the history, so a history row holds a
        /// full copy of the form; the history's ID is separate from Form.ID.
        /// </summary>
        public FormBase Form { get; set; }
    }
}
