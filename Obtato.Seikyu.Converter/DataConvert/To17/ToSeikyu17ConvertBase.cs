/*
 * Converts invoice-style form data from the Seikyu16 model into the Seikyu18 model types and
 * writes it through the Seikyu17 data access, one converter class per step. ConvertForm reads
 * every Seikyu16 form and passes it to ConvertFormBaseModel, which picks a converter by concrete
 * form type. The chosen converter fills the shared base fields, then billing totals and line items
 * where the type has them, and finally the nested seal lists. Each converted form is saved by its
 * own ExecuteAction call on the Seikyu17 connection. ConvertFormHistory moves history records by
 * serializing and re-reading them, and ConvertFormInfo runs a single ALTER TABLE.
 */
using System;
using System.Linq;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.Converter.Seikyu16;
using Obtato.Seikyu.Converter.Seikyu18;
using Seikyu16DataSource = Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Seikyu18DataSource = Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Seikyu16Model = Obtato.Seikyu.Converter.Seikyu16.Model;
using Seikyu18Model = Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    /// <summary>
    /// Holds the Seikyu16-to-Seikyu18 form mapping helpers shared by ConvertForm and
    /// ConvertFormHistory. The data access objects and connections it reads are inherited from the
    /// base class, and the seal conversion service copies them from here.
    /// </summary>
    internal abstract class To17ConvertFormsBase : To17ConvertBase
    {
        /// <summary>
        /// Each subclass does one conversion step against the Seikyu16 and Seikyu17 connections set
        /// on the instance.
        /// </summary>
        internal abstract void Convert();

        #region LayoutTemplate

        /// <summary>
        /// Builds the template from formBase16.Layout, not from the layoutTemplate16 argument. The
        /// layout is serialized and then extracted as a Seikyu18 LayoutBase, so the Seikyu16 shape
        /// must deserialize into the Seikyu18 type. The record is flagged Deleted before Create, so
        /// it is stored already marked as deleted.
        /// </summary>
        protected void InsertLayoutTemplate(Seikyu18DataSource.ILayoutTemplateDao layoutTemplateDao17,
                                            IList<Seikyu16Model.LayoutBase> layoutTemplate16,
                                            Seikyu16Model.FormBase formBase16)
        {
            var layout16Buffer
                = Utilities.ConversionModelType.Serialize(formBase16.Layout);

            var layoutTemplate17
                = Utilities.ConversionModelType.ExtractFrom<Seikyu18Model.LayoutBase>(layout16Buffer);
            layoutTemplate17.Deleted = true;

            layoutTemplateDao17.Create(layoutTemplate17);
        }
        #endregion

        #region FormBase変換

        /// <summary>
        /// Dispatch is by runtime type, and only these three form types are accepted. A null form16
        /// fails every as-cast and falls through to ConverterException, not ArgumentNullException.
        /// Any other FormBase subtype also throws, and in ConvertForm that ends the whole run.
        /// </summary>
        protected Seikyu18Model.FormBase ConvertFormBaseModel(Seikyu16Model.FormBase form16)
        {
            var quote = form16 as Seikyu16Model.FormQuoteDeliveryInvoice;
            if (quote != null)
                return ConvertFormQuoteDeliveryInvoice(quote);

            var detail = form16 as Seikyu16Model.FormDetailed;
            if (detail != null)
                return ConvertFormDetailed(detail);

            var receipt = form16 as Seikyu16Model.FormRecipt;
            if (receipt != null)
                return ConvertFormRecipt(receipt);

            throw new ConverterException();
        }

        /// <summary>
        /// Base fields and billing fields are written into the same new instance in turn. Each
        /// helper returns the object it was given, so the casts back to FormDetailed always
        /// succeed.
        /// </summary>
        private Seikyu18Model.FormDetailed ConvertFormDetailed(Seikyu16Model.FormDetailed formDetailed16)
        {
            if (formDetailed16 == null) throw new ArgumentNullException("formDetailed16");

            var formDetailed17 = new Seikyu18Model.FormDetailed();
            formDetailed17 = (Seikyu18Model.FormDetailed)ConvertFormBase(formDetailed16, formDetailed17);
            formDetailed17 = (Seikyu18Model.FormDetailed)ConvertFormBillingBase(formDetailed16, formDetailed17);

            // Items is assigned before the null check, so a Seikyu16 form with null Items converts
            // to an empty collection, not a null one. Item order is kept.
            formDetailed17.Items = new System.Collections.ObjectModel.ObservableCollection<Seikyu18Model.FormDetailedItem>();
            if (formDetailed16.Items == null)
                return formDetailed17;

            foreach (var item16 in formDetailed16.Items)
            {
                formDetailed17.Items.Add(ConvertFormDetailedItem(item16));
            }

            return formDetailed17;
        }

        private Seikyu18Model.FormQuoteDeliveryInvoice ConvertFormQuoteDeliveryInvoice(Seikyu16Model.FormQuoteDeliveryInvoice formQuoteDeliveryInvoice16)
        {
            if (formQuoteDeliveryInvoice16 == null) throw new ArgumentNullException("formQuoteDeliveryInvoice16");

            var quote17 = new Seikyu18Model.FormQuoteDeliveryInvoice();
            quote17 = (Seikyu18Model.FormQuoteDeliveryInvoice)ConvertFormBase(formQuoteDeliveryInvoice16, quote17);
            quote17 = (Seikyu18Model.FormQuoteDeliveryInvoice)ConvertFormBillingBase(formQuoteDeliveryInvoice16, quote17);

            // Set to null instead of copied, so every converted quote, delivery note or invoice
            // starts with no tax base date.
            quote17.TaxBaseDate = null;
            quote17.TaxCounting = ConvertTaxCounting(formQuoteDeliveryInvoice16.TaxCounting);
            // An unmapped withholding type throws here. An unmapped TaxCounting on the line above
            // becomes Undefined instead.
            quote17.GensenZeigakuType = ConvertGensenZeigakuType(formQuoteDeliveryInvoice16.GensenZeigakuType);
            quote17.FukkoZeiSetting = formQuoteDeliveryInvoice16.FukkoZeiSetting;

            quote17.Items = new System.Collections.ObjectModel.ObservableCollection<Seikyu18Model.FormItem>();
            if (formQuoteDeliveryInvoice16.Items == null)
                return quote17;

            foreach (var item16 in formQuoteDeliveryInvoice16.Items)
            {
                quote17.Items.Add(ConvertFormItem(item16));
            }

            return quote17;
        }

        /// <summary>
        /// Receipts get only the base fields and the two receipt amounts. No billing totals or
        /// items are converted for them.
        /// </summary>
        private Seikyu18Model.FormRecipt ConvertFormRecipt(Seikyu16Model.FormRecipt formRecipt16)
        {
            if (formRecipt16 == null) throw new ArgumentNullException("formRecipt16");

            var receipt17 = new Seikyu18Model.FormRecipt();
            receipt17 = (Seikyu18Model.FormRecipt)ConvertFormBase(formRecipt16, receipt17);

            receipt17.RecieptPrice = formRecipt16.RecieptPrice;
            receipt17.RecieptIncludedTax = formRecipt16.RecieptIncludedTax;

            return receipt17;
        }

        /// <summary>
        /// Totals are copied as stored and are not recalculated. If line items and totals disagree
        /// in the source, they still disagree after conversion.
        /// </summary>
        private Seikyu18Model.FormBillingBase ConvertFormBillingBase(Seikyu16Model.FormBillingBase formBillingBase16, Seikyu18Model.FormBillingBase formBillingBase17)
        {
            if (formBillingBase16 == null) throw new ArgumentNullException("formBillingBase16");
            if (formBillingBase17 == null) throw new ArgumentNullException("formBillingBase17");

            formBillingBase17.Total = formBillingBase16.Total;
            formBillingBase17.ConsumptionTax = formBillingBase16.ConsumptionTax;
            formBillingBase17.GensenZeigaku = formBillingBase16.GensenZeigaku;
            formBillingBase17.TotalWithoutTax = formBillingBase16.TotalWithoutTax;
            formBillingBase17.PrevTotal = formBillingBase16.PrevTotal;
            formBillingBase17.PaidMoney = formBillingBase16.PaidMoney;
            formBillingBase17.CarryOver = formBillingBase16.CarryOver;
            formBillingBase17.ThisBuy = formBillingBase16.ThisBuy;
            formBillingBase17.ThisTotal = formBillingBase16.ThisTotal;
            formBillingBase17.Paid = formBillingBase16.Paid;

            return formBillingBase17;
        }

        /// <summary>
        /// Scalar fields are copied one to one; the form type and Format go through mapping
        /// helpers. The three optional collections are rebuilt as new ObservableCollections element
        /// by element, so the target never holds the Seikyu16 list objects. A null source list
        /// becomes an empty list.
        /// </summary>
        private Seikyu18Model.FormBase ConvertFormBase(Seikyu16Model.FormBase formBase16, Seikyu18Model.FormBase formBase17)
        {
            if (formBase16 == null) throw new ArgumentNullException("formBase16");
            if (formBase17 == null) throw new ArgumentNullException("formBase17");

            formBase17.ID = formBase16.ID;
            formBase17.DateCreated = formBase16.DateCreated;
            formBase17.DateUpdated = formBase16.DateUpdated;
            formBase17.FormType = ConvertFormType(formBase16.FormType);
            formBase17.Printed = formBase16.Printed;
            formBase17.FormName = formBase16.FormName;
            formBase17.Memo = formBase16.Memo;
            formBase17.SystemMemo = formBase16.SystemMemo;
            formBase17.FormDate = formBase16.FormDate;
            formBase17.FormNo = formBase16.FormNo;
            formBase17.BusinessName = formBase16.BusinessName;
            formBase17.OwnZip = formBase16.OwnZip;
            formBase17.OwnAddress1 = formBase16.OwnAddress1;
            formBase17.OwnAddress2 = formBase16.OwnAddress2;
            formBase17.OwnTel = formBase16.OwnTel;
            formBase17.OwnFax = formBase16.OwnFax;
            formBase17.BankName = formBase16.BankName;
            formBase17.BankKana = formBase16.BankKana;
            formBase17.BankCode = formBase16.BankCode;
            formBase17.BranchName = formBase16.BranchName;
            formBase17.BranchKana = formBase16.BranchKana;
            formBase17.BranchCode = formBase16.BranchCode;
            formBase17.AccountType = formBase16.AccountType;
            formBase17.AccountNumber = formBase16.AccountNumber;
            formBase17.AccountName = formBase16.AccountName;
            formBase17.AccountKana = formBase16.AccountKana;
            formBase17.SalesPerson = formBase16.SalesPerson;
            formBase17.CustomerCode = formBase16.CustomerCode;
            formBase17.CustomerName = formBase16.CustomerName;
            formBase17.CustomerZip = formBase16.CustomerZip;
            formBase17.CustomerAddress1 = formBase16.CustomerAddress1;
            formBase17.CustomerAddress2 = formBase16.CustomerAddress2;
            formBase17.CustomerTel = formBase16.CustomerTel;
            formBase17.CustomerFax = formBase16.CustomerFax;
            formBase17.CustomerPosition = formBase16.CustomerPosition;
            formBase17.CustomerDepartment = formBase16.CustomerDepartment;
            formBase17.CustomerContactPerson = formBase16.CustomerContactPerson;
            formBase17.CustomerTitle = formBase16.CustomerTitle;

            formBase17.QuoteSubject = formBase16.QuoteSubject;
            formBase17.QuoteDeliveryDueDate = formBase16.QuoteDeliveryDueDate;
            formBase17.QuoteDealProcess = formBase16.QuoteDealProcess;
            formBase17.QuoteDeliveryPlace = formBase16.QuoteDeliveryPlace;
            formBase17.QuoteExpirationDate = formBase16.QuoteExpirationDate;
            formBase17.Abstract = formBase16.Abstract;

            formBase17.OptionalStrings = new System.Collections.ObjectModel.ObservableCollection<String>();
            if (formBase16.OptionalStrings != null)
            {
                foreach (var optionalString16 in formBase16.OptionalStrings)
                    formBase17.OptionalStrings.Add(optionalString16);
            }

            formBase17.OptionalNumbers = new System.Collections.ObjectModel.ObservableCollection<Decimal?>();
            if (formBase16.OptionalNumbers != null)
            {
                foreach (var optionalNumber16 in formBase16.OptionalNumbers)
                    formBase17.OptionalNumbers.Add(optionalNumber16);
            }

            formBase17.OptionalDates = new System.Collections.ObjectModel.ObservableCollection<DateTime?>();
            if (formBase16.OptionalDates != null)
            {
                foreach (var optionalDate16 in formBase16.OptionalDates)
                    formBase17.OptionalDates.Add(optionalDate16);
            }

            // The layout object itself is not carried over. Only LayoutID and LayoutName keep the
            // form linked to its layout.
            formBase17.Layout = null;
            formBase17.LayoutID = formBase16.LayoutID;
            formBase17.LayoutName = formBase16.LayoutName;

            // ConvertFormat reads format members without a null check, so a form whose Format is
            // null stops here with a NullReferenceException.
            formBase17.Format = ConvertFormat(formBase16.Format);

            // Seals are converted last on purpose. The early return below, when the source seal
            // list is null, leaves every other field already filled and SealList empty but not
            // null.
            formBase17.SealList = new System.Collections.ObjectModel.ObservableCollection<System.Collections.ObjectModel.ObservableCollection<Seikyu18Model.SalesPersonSeal>>();
            {
                var sealList16 = GetSealList(formBase16);
                if (sealList16 == null) return formBase17;
                // One seal service is created per form and given this converter's connections and
                // data access. Seals are therefore resolved against the same databases as the
                // form.
                var convertSalesPersonSealService = new ConvertSalesPersonSeals()
                {
                    Seikyu16DataAccess = this.Seikyu16DataAccess,
                    Seikyu16DBConnection = this.Seikyu16DBConnection,
                    Seikyu17DataAccess = this.Seikyu17DataAccess,
                    Seikyu17DBConnection = Seikyu17DBConnection
                };

                // The nesting is kept: each inner Seikyu16 collection becomes one inner Seikyu18
                // collection. Seals keep their order in both levels. For example, source [[a, b],
                // [c]] becomes [[a', b'], [c']].
                foreach (var seals16 in sealList16)
                {
                    var seals17 = new System.Collections.ObjectModel.ObservableCollection<Seikyu18Model.SalesPersonSeal>();
                    foreach (var seal16 in seals16)
                    {
                        seals17.Add(convertSalesPersonSealService.ConvertSalesPersonSealModel(seal16));
                    }
                    formBase17.SealList.Add(seals17);
                }

                return formBase17;
            }
        }

        /// <summary>
        /// Detailed items carry their own FormDate, FormNo and TaxCounting on top of the common
        /// item fields. Each line can therefore record the source slip it came from.
        /// </summary>
        private Seikyu18Model.FormDetailedItem ConvertFormDetailedItem(Seikyu16Model.FormDetailedItem formDetailedItem16)
        {
            if (formDetailedItem16 == null) throw new ArgumentNullException("formDetailedItem16");

            var detailedItem17 = new Seikyu18Model.FormDetailedItem();
            detailedItem17 = (Seikyu18Model.FormDetailedItem)ConvertFormItemBase(formDetailedItem16, detailedItem17);

            detailedItem17.FormDate = formDetailedItem16.FormDate;
            detailedItem17.FormNo = formDetailedItem16.FormNo;
            detailedItem17.TaxCounting = ConvertTaxCounting(formDetailedItem16.TaxCounting);

            return detailedItem17;
        }

        /// <summary>
        /// Plain items need nothing beyond the common fields. The cast succeeds because
        /// ConvertFormItemBase returns the FormItem it was passed.
        /// </summary>
        private Seikyu18Model.FormItem ConvertFormItem(Seikyu16Model.FormItem formItem16)
        {
            if (formItem16 == null) throw new ArgumentNullException("formItem16");

            var formItem17 = new Seikyu18Model.FormItem();
            return (Seikyu18Model.FormItem)ConvertFormItemBase(formItem16, formItem17);
        }

        private Seikyu18Model.FormItemBase ConvertFormItemBase(Seikyu16Model.FormItemBase formItemBase16, Seikyu18Model.FormItemBase formItemBase17)
        {
            if (formItemBase16 == null) throw new ArgumentNullException("formItemBase16");
            if (formItemBase17 == null) throw new ArgumentNullException("formItemBase17");

            formItemBase17.ProductCode = formItemBase16.ProductCode;
            formItemBase17.ProductName = formItemBase16.ProductName;
            formItemBase17.Unit = formItemBase16.Unit;
            formItemBase17.Each = formItemBase16.Each;
            formItemBase17.Quantity = formItemBase16.Quantity;
            formItemBase17.Price = formItemBase16.Price;
            formItemBase17.Note = formItemBase16.Note;
            formItemBase17.TaxRate = formItemBase16.TaxRate;
            formItemBase17.ItemType = ConvertItemType(formItemBase16.ItemType);

            return formItemBase17;
        }

        /// <summary>
        /// Returns the SealList property of whichever of the three form types matches. It returns
        /// null for any other type or when that property is null, and ConvertFormBase treats both
        /// the same way.
        /// </summary>
        private IEnumerable<System.Collections.ObjectModel.ObservableCollection<Seikyu16Model.SalesPersonSeal>>
        GetSealList(Seikyu16Model.FormBase form16)
        {
            var receipt = form16 as Seikyu16Model.FormRecipt;
            if (receipt != null)
                return receipt.SealList;

            var detailed = form16 as Seikyu16Model.FormDetailed;
            if (detailed != null)
                return detailed.SealList;

            var quote = form16 as Seikyu16Model.FormQuoteDeliveryInvoice;
            if (quote != null)
                return quote.SealList;

            return null;
        }

        /// <summary>
        /// Maps each named item type to the value of the same name. Any value not listed here, such
        /// as a value outside the enum, becomes Empty rather than failing the form.
        /// </summary>
        private Seikyu18Model.ItemType ConvertItemType(Seikyu16Model.ItemType itemType16)
        {
            switch (itemType16)
            {
                case Seikyu16Model.ItemType.Tax: return Seikyu18Model.ItemType.Tax;
                case Seikyu16Model.ItemType.Sum: return Seikyu18Model.ItemType.Sum;
                case Seikyu16Model.ItemType.Normal: return Seikyu18Model.ItemType.Normal;
                case Seikyu16Model.ItemType.Gensen: return Seikyu18Model.ItemType.Gensen;
                case Seikyu16Model.ItemType.Note: return Seikyu18Model.ItemType.Note;
                case Seikyu16Model.ItemType.Paid: return Seikyu18Model.ItemType.Paid;
                default: return Seikyu18Model.ItemType.Empty;
            }
        }

        /// <summary>
        /// Only None, Calc and Input are accepted. Any other value raises ConverterException and
        /// aborts conversion of the form being processed.
        /// </summary>
        private Seikyu18Model.GensenZeigakuType ConvertGensenZeigakuType(Seikyu16Model.GensenZeigakuType gensenZeigakuType16)
        {
            switch (gensenZeigakuType16)
            {
                case Seikyu16Model.GensenZeigakuType.None: return Seikyu18Model.GensenZeigakuType.None;
                case Seikyu16Model.GensenZeigakuType.Calc: return Seikyu18Model.GensenZeigakuType.Calc;
                case Seikyu16Model.GensenZeigakuType.Input: return Seikyu18Model.GensenZeigakuType.Input;
                default: throw new ConverterException();
            }
        }

        /// <summary>
        /// Unlisted values map to Undefined, so tax counting never makes a conversion fail.
        /// </summary>
        private Seikyu18Model.TaxCounting ConvertTaxCounting(Seikyu16Model.TaxCounting taxCounting16)
        {
            switch (taxCounting16)
            {
                case Seikyu16Model.TaxCounting.Included: return Seikyu18Model.TaxCounting.Included;
                case Seikyu16Model.TaxCounting.Excluded: return Seikyu18Model.TaxCounting.Excluded;
                case Seikyu16Model.TaxCounting.ExcludedDetailed: return Seikyu18Model.TaxCounting.ExcludedDetailed;
                default: return Seikyu18Model.TaxCounting.Undefined;
            }
        }

        /// <summary>
        /// Unlisted form types throw. This check runs inside ConvertFormBase, so it applies to
        /// every form kind, receipts included.
        /// </summary>
        private Seikyu18Model.FormType ConvertFormType(Seikyu16Model.FormType formType16)
        {
            switch (formType16)
            {
                case Seikyu16Model.FormType.DeliveryInvoice: return Seikyu18Model.FormType.DeliveryInvoice;
                case Seikyu16Model.FormType.Detailed: return Seikyu18Model.FormType.Detailed;
                case Seikyu16Model.FormType.Quote: return Seikyu18Model.FormType.Quote;
                case Seikyu16Model.FormType.Reciept: return Seikyu18Model.FormType.Reciept;
                case Seikyu16Model.FormType.Total: return Seikyu18Model.FormType.Total;
                case Seikyu16Model.FormType.AddressLabel: return Seikyu18Model.FormType.AddressLabel;
                default: throw new ConverterException();
            }
        }

        /// <summary>
        /// Creates a new Seikyu18 Format holding the listed margin and display flags. Any Seikyu18
        /// Format property not named here keeps its default value.
        /// </summary>
        private Seikyu18Model.Format ConvertFormat(Seikyu16Model.Format format)
        {
            return new Seikyu18Model.Format()
            {
                MarginLeft = format.MarginLeft,
                MarginTop = format.MarginTop,
                PrintSameItem = format.PrintSameItem,
                ShowConsumptionTax = format.ShowConsumptionTax,
                ShowCustomerCode = format.ShowCustomerCode,
                ShowCustomerDepartment = format.ShowCustomerDepartment,
                ShowCustomerFax = format.ShowCustomerFax,
                ShowCustomerPosition = format.ShowCustomerPosition,
                ShowCustomerTel = format.ShowCustomerTel,
                ShowCustomerTitle = format.ShowCustomerTitle,
                ShowOwnAddress = format.ShowOwnAddress,
                ShowPageNo = format.ShowPageNo,
                ShowProductCode = format.ShowProductCode,
                ShowRecieptIncludedTax = format.ShowRecieptIncludedTax,
                ShowTotalWithoutTax = format.ShowTotalWithoutTax
            };
        }
        #endregion
    }

    /// <summary>
    /// Copies form histories by serialization, not through the per-field helpers, so the Seikyu16
    /// FormHistory must deserialize directly into the Seikyu18 type.
    /// </summary>
    internal class ConvertFormHistory : To17ConvertFormsBase
    {
        internal override void Convert()
        {
            // Only the IDs are enumerated up front. Each full history is then loaded again inside
            // its own Seikyu17 action, so only one converted history is held at a time.
            var historyIdQuery
                = Seikyu16DataAccess.GetQuery<Seikyu16Model.FormHistoryInfo, Seikyu16DataSource.IFormHistoryInfoDao>
                    (Seikyu16DBConnection)
                        .Select(x => x.ID);

            try
            {
                foreach (var historyId in historyIdQuery)
                {
                    // Copies the loop variable so the lambda captures this iteration's ID. This
                    // holds even if the action runs after the loop moves on.
                    var historyId1 = historyId;
                    Seikyu17DataAccess.ExecuteAction(Seikyu17DBConnection, x =>
                    {
                        var layoutTemplateDao17 = x.GetDao<Seikyu18DataSource.ILayoutTemplateDao>();

                        var formHistoryQuery
                            = Seikyu16DataAccess.GetQuery<Seikyu16Model.FormHistory, Seikyu16DataSource.IFormHistoryDao>(Seikyu16DBConnection);

                        // First throws InvalidOperationException if the ID no longer matches a
                        // row. The catch below wraps that exception, which ends the run.
                        var formHistory16
                            = formHistoryQuery
                                .First(f => f.ID == historyId1);

                        var formHistory16Buffer
                            = Utilities.ConversionModelType.Serialize(formHistory16);

                        var formHistory17
                            = Utilities.ConversionModelType.ExtractFrom<Seikyu18Model.FormHistory>(formHistory16Buffer);

                        var formHistoryDao17 = x.GetDao<Seikyu18DataSource.IFormHistoryDao>();
                        // Written with Update rather than Create, keyed by the ID carried through
                        // serialization.
                        formHistoryDao17.Update(formHistory17);
                    });
                }
            }
            catch (Exception ex)
            {
                // The first failure ends the loop, and later histories are not processed. The
                // message is kept and the original exception becomes the inner exception.
                throw new ConverterException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Pairs the history ID with a form converted by the type-dispatching helpers, as an
        /// alternative to the serialization path used in Convert.
        /// </summary>
        private Seikyu18Model.FormHistory ConvertFormBaseModel(Seikyu16Model.FormHistory formHistory16)
        {
            return new Obtato.Seikyu.Converter.Seikyu18.Model.FormHistory()
            {
                ID = formHistory16.ID,
                Form = ConvertFormBaseModel(formHistory16.Form)
            };
        }
    }

    /// <summary>
    /// Derives from the basic converter base, not the forms base, because this step changes only
    /// the schema and moves no rows.
    /// </summary>
    internal class ConvertFormInfo : To17ConvertBasicBase
    {
        /// <summary>
        /// NOT NULL with a DEFAULT fills existing FormInfo rows with false when the column is
        /// added. Running the statement again fails because the column already exists.
        /// </summary>
        private const string ALTER_TABLE_FORM_INFO_TEXT
                            = "ALTER TABLE FormInfo ADD ReductionUseFlag bit NOT NULL DEFAULT 'FALSE'";

        internal override void Convert()
        {
            ExecuteNonQuery(Seikyu17DBConnection, ALTER_TABLE_FORM_INFO_TEXT);
        }
    }

    internal class ConvertForm : To17ConvertFormsBase
    {
        public Slf.ILogger Logger { get; set; }

        internal override void Convert()
        {
            // 帳票情報を一旦Seikyu16から取得する
            var formQuery16
                = Seikyu16DataAccess.GetQuery<Seikyu16Model.FormBase, Seikyu16DataSource.IFormDao>(Seikyu16DBConnection);

            try
            {
                // Each form is converted and written in its own ExecuteAction call, so an
                // exception for one form stops the loop before later forms. The form ID is copied
                // by ConvertFormBase, so Update targets the row with the Seikyu16 ID.
                foreach (var form16 in formQuery16)
                    Seikyu17DataAccess.ExecuteAction(Seikyu17DBConnection, x =>
                        {
                            var formDao17 = x.GetDao<Seikyu18DataSource.IFormDao>();
                            // Conversion runs inside the action. A ConverterException from an
                            // unknown form type, form type or withholding type is therefore raised
                            // there and wrapped again by the catch below.
                            var form17 = ConvertFormBaseModel(form16);
                            formDao17.Update(form17);
                        });
            }
            catch (Exception ex)
            {
                // Rewraps every failure, including ConverterException, keeping the message and the
                // original as the inner exception.
                throw new ConverterException(ex.Message, ex);
            }
        }
    }
}
