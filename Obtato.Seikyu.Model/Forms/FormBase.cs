/*
 * Defines the stored form model. FormBase holds the fields every form shares and two helpers that
 * copy master data into them, FormBillingBase adds money totals, and the concrete classes add line
 * items. Quotes, delivery notes and invoices share one class told apart by FormType, while
 * receipts derive from FormBase directly with no totals or items. Every class is serializable so a
 * whole form, layout and items included, is written as one graph.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 帳票の基底クラス。データ層がシリアライズ(BinaryFormatter)して保存する。
    /// </summary>
    [Serializable]
    public abstract class FormBase
    {
        /// <summary>
        /// Format and every list start non-null so callers can add to them at once; BinaryFormatter
        /// runs no constructor when reading, so a loaded form has exactly the stored values, nulls
        /// included.
        /// </summary>
        protected FormBase()
        {
            Format = new Format();
            OptionalStrings = new List<string>();
            OptionalNumbers = new List<decimal?>();
            OptionalDates = new List<DateTime?>();
            SealList = new List<ObservableCollection<SalesPersonSeal>>();
        }

        public Guid ID { get; set; }
        /// <summary>
        /// Decides which parts apply, for example whether SetUserInfo fills BusinessNumber.
        /// </summary>
        public FormType FormType { get; set; }
        /// <summary>帳票テンプレートとして保存したときの名前</summary>
        public string FormName { get; set; }
        /// <summary>
        /// Null means no number or date has been set.
        /// </summary>
        public int? FormNo { get; set; }
        public DateTime? FormDate { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public bool Printed { get; set; }
        public string Memo { get; set; }
        public string SystemMemo { get; set; }
        public string Abstract { get; set; }

        /// <summary>
        /// LayoutID and LayoutName are kept beside the Layout object itself, and nothing here keeps
        /// them in step.
        /// </summary>
        public Guid LayoutID { get; set; }
        public string LayoutName { get; set; }
        public LayoutBase Layout { get; set; }
        public Format Format { get; set; }

        /// <summary>
        /// The recipient fields are free text and are not checked or normalized here.
        /// </summary>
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

        /// <summary>
        /// The sender fields are filled by SetUserInfo, which does not touch SalesPerson.
        /// </summary>
        public string BusinessName { get; set; }
        /// <summary>登録番号(適格請求書発行事業者)</summary>
        public string BusinessNumber { get; set; }
        public string OwnZip { get; set; }
        public string OwnAddress1 { get; set; }
        public string OwnAddress2 { get; set; }
        public string OwnTel { get; set; }
        public string OwnFax { get; set; }
        public string SalesPerson { get; set; }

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

        /// <summary>
        /// Quote terms are free text, so a due date or expiration date can hold any wording rather
        /// than a DateTime.
        /// </summary>
        public string QuoteSubject { get; set; }
        public string QuoteDeliveryDueDate { get; set; }
        public string QuoteDealProcess { get; set; }
        public string QuoteDeliveryPlace { get; set; }
        public string QuoteExpirationDate { get; set; }

        /// <summary>
        /// Each list of extra values starts empty, and its entries may be null.
        /// </summary>
        public List<string> OptionalStrings { get; set; }
        public List<decimal?> OptionalNumbers { get; set; }
        public List<DateTime?> OptionalDates { get; set; }
        /// <summary>担当者印欄ごとの印影</summary>
        public List<ObservableCollection<SalesPersonSeal>> SealList { get; set; }

        /// <summary>
        /// 自社情報を差出人欄に写す。登録番号は納品書・請求書と請求明細書だけが持つ。
        /// </summary>
        public void SetUserInfo(UserInfo userInfo)
        {
            // A null source throws instead of clearing the sender fields.
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }
            BusinessName = userInfo.BusinessName;
            OwnZip = userInfo.Zip;
            OwnAddress1 = userInfo.Address1;
            OwnAddress2 = userInfo.Address2;
            OwnTel = userInfo.Tel;
            OwnFax = userInfo.Fax;
            // For quotes and receipts the existing BusinessNumber is left as it was, not cleared.
            if (FormType == FormType.DeliveryInvoice || FormType == FormType.Detailed)
            {
                BusinessNumber = userInfo.BusinessNumber;
            }
        }

        /// <summary>
        /// 振込先口座を写す。
        /// </summary>
        public void SetAccountInfo(AccountInfo accountInfo)
        {
            if (accountInfo == null)
            {
                throw new ArgumentNullException("accountInfo");
            }
            // Every field is overwritten, so null values in the source clear the form's values.
            BankName = accountInfo.BankName;
            BankKana = accountInfo.BankKana;
            BankCode = accountInfo.BankCode;
            BranchName = accountInfo.BranchName;
            BranchKana = accountInfo.BranchKana;
            BranchCode = accountInfo.BranchCode;
            AccountType = accountInfo.AccountType;
            AccountNumber = accountInfo.AccountNumber;
            AccountName = accountInfo.AccountName;
            AccountKana = accountInfo.AccountKana;
        }
    }

    /// <summary>
    /// 金額を請求する帳票(見積書・納品書・請求書・請求明細書)の基底クラス。
    /// </summary>
    [Serializable]
    public abstract class FormBillingBase : FormBase
    {
        /// <summary>入金済みなら true、未入金なら false、対象外なら null</summary>
        public bool? Paid { get; set; }
        /// <summary>
        /// Null amounts mean no value, which is distinct from 0.
        /// </summary>
        public decimal? Total { get; set; }
        public decimal? TotalWithoutTax { get; set; }
        public decimal? ConsumptionTax { get; set; }
        public decimal? GensenZeigaku { get; set; }
        /// <summary>前回御請求額</summary>
        public decimal? PrevTotal { get; set; }
        /// <summary>御入金額</summary>
        public decimal? PaidMoney { get; set; }
        /// <summary>繰越金額</summary>
        public decimal? CarryOver { get; set; }
        /// <summary>今回お買上額</summary>
        public decimal? ThisBuy { get; set; }
        /// <summary>今回御請求額</summary>
        public decimal? ThisTotal { get; set; }
    }

    /// <summary>
    /// 見積書・納品書・請求書。見積書と納品書・請求書はこのクラスを共有し、FormType で区別する。
    /// </summary>
    [Serializable]
    public class FormQuoteDeliveryInvoice : FormBillingBase
    {
        public FormQuoteDeliveryInvoice()
        {
            Items = new ObservableCollection<FormItem>();
        }

        public ObservableCollection<FormItem> Items { get; set; }
        /// <summary>
        /// Tax counting is kept per form here, while FormDetailed keeps it per line on
        /// FormDetailedItem.
        /// </summary>
        public TaxCounting TaxCounting { get; set; }
        /// <summary>消費税の端数処理。null は未設定</summary>
        public FractionHandling? Rounding { get; set; }
        public GensenZeigakuType GensenZeigakuType { get; set; }
        /// <summary>復興特別所得税を源泉徴収税額に含めるか</summary>
        public bool FukkoZeiSetting { get; set; }
        /// <summary>税率を決める基準日。null なら帳票日付による</summary>
        public DateTime? TaxBaseDate { get; set; }
    }

    /// <summary>
    /// 請求明細書(合計請求書もこのクラスで持つ)。
    /// </summary>
    [Serializable]
    public class FormDetailed : FormBillingBase
    {
        public FormDetailed()
        {
            Items = new ObservableCollection<FormDetailedItem>();
        }

        public ObservableCollection<FormDetailedItem> Items { get; set; }
    }

    /// <summary>
    /// 領収証。
    /// </summary>
    [Serializable]
    public class FormRecipt : FormBase
    {
        /// <summary>
        /// Receipts keep their own amount fields instead of the FormBillingBase totals.
        /// </summary>
        public decimal? RecieptPrice { get; set; }
        /// <summary>領収金額のうち消費税額</summary>
        public decimal? RecieptIncludedTax { get; set; }
    }
}
