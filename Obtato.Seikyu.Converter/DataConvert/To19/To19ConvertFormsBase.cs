/*
 * Converts 1.8 form models into new Seikyu20 model objects that are written to the 1.9 database.
 * ConvertFormBaseModel picks a builder from the runtime type of the 1.8 form: delivery invoice,
 * detailed or receipt. Each builder creates an empty Seikyu20 object and fills it through shared
 * steps: ConvertFormBase copies header, bank, customer, optional lists, format and seals;
 * ConvertFormBillingBase copies totals; and the item converters copy line items. Small switch
 * helpers map enums, and an unknown value either becomes a default or throws ConverterException,
 * depending on the helper. InitConvert must be called before converting, because it loads the
 * fallback rounding from the 1.8 settings.
 */
#region
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using FormBase = Obtato.Seikyu.Converter.Seikyu18.Model.FormBase;
using FormDetailed = Obtato.Seikyu.Converter.Seikyu18.Model.FormDetailed;
using FormDetailedItem = Obtato.Seikyu.Converter.Seikyu18.Model.FormDetailedItem;
using FormItem = Obtato.Seikyu.Converter.Seikyu18.Model.FormItem;
using FormItemBase = Obtato.Seikyu.Converter.Seikyu18.Model.FormItemBase;
using FormQuoteDeliveryInvoice = Obtato.Seikyu.Converter.Seikyu18.Model.FormQuoteDeliveryInvoice;
using FormRecipt = Obtato.Seikyu.Converter.Seikyu18.Model.FormRecipt;
using GensenZeigakuType = Obtato.Seikyu.Converter.Seikyu18.Model.GensenZeigakuType;
using ItemType = Obtato.Seikyu.Converter.Seikyu18.Model.ItemType;
using LayoutBase = Obtato.Seikyu.Converter.Seikyu18.Model.LayoutBase;
using Setting = Obtato.Seikyu.Converter.Seikyu18.Model.Setting;
using TaxCounting = Obtato.Seikyu.Converter.Seikyu18.Model.TaxCounting;
using SalesPersonSeal = Obtato.Seikyu.Converter.Seikyu18.Model.SalesPersonSeal;
using Format = Obtato.Seikyu.Converter.Seikyu18.Model.Format;
using FormType = Obtato.Seikyu.Converter.Seikyu18.Model.FormType;
using FractionHandling = Obtato.Seikyu.Converter.Seikyu20.Model.FractionHandling;
using System.Linq;
#endregion

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    /// <summary>
    /// Derived converters supply Convert. The data-access objects and connections used here are
    /// also handed on to ConvertSalesPersonSeals when seals are converted.
    /// </summary>
    internal abstract class To19ConvertFormsBase : To19ConvertBase
    {
        /// <summary>
        /// Entry point for a derived converter. ConvertFormHistory calls InitConvert before any
        /// form is converted.
        /// </summary>
        internal abstract void Convert();

        /// <summary>
        /// Fallback rounding for delivery-invoice forms whose own Rounding is not one of the three
        /// known values. It holds the enum default until InitConvert sets it.
        /// </summary>
        private FractionHandling OptionRounding { get; set; }

        protected void InitConvert()
        {
            // Only the first settings row is read. The switch dereferences it directly, so with no
            // settings row this ends in an exception instead of a default rounding.
            var setting = Seikyu18DataAccess.GetQuery<Setting, Seikyu18.Data.DataSource.ISettingDao>((Seikyu18DBConnection)).FirstOrDefault();
            // RoundUp and RoundOff map across by name. RoundDown and every other value become
            // RoundDown.
            switch (setting.FormOption.TaxFractionHandling)
            {
                case Seikyu18.Model.FractionHandling.RoundUp:
                    OptionRounding = FractionHandling.RoundUp;
                    break;
                case Seikyu18.Model.FractionHandling.RoundOff:
                    OptionRounding = FractionHandling.RoundOff;
                    break;
                default:
                    OptionRounding = FractionHandling.RoundDown;
                    break;
            }
        }

        /// <summary>
        /// Layoutの変換
        /// 1.9のDBへLayoutTemplateをDeletedをtrueで保存する
        /// </summary>
        protected void InsertLayoutTemplate(Seikyu20.Data.DataSource.ILayoutTemplateDao layoutTemplateDao19
                                              , IList<LayoutBase> layoutTemplate18, FormBase formBase18)
        {
            // The layout is copied by serializing the 1.8 layout and reading it back as a Seikyu20
            // LayoutBase, so members that match by serialized form carry over without a
            // property-by-property copy.
            var serializeLayout18 = Utilities.ConversionModelType.Serialize(formBase18.Layout);
            var lay20 = Utilities.ConversionModelType.ExtractFrom<Seikyu20.Model.LayoutBase>(serializeLayout18);
            // The copied layout is stored with Deleted set to true before Create.
            lay20.Deleted = true;
            layoutTemplateDao19.Create(lay20);
        }

        /// <summary>
        /// The 1.8 form is tested against each supported type in turn. A null form, or any other
        /// form type, fails every cast and reaches the ConverterException at the end.
        /// </summary>
        protected Seikyu20.Model.FormBase ConvertFormBaseModel(FormBase form18)
        {
            // 納品書品名伝票モデルへ変換判定
            var formQuoteDeliveryInvoice18 = form18 as FormQuoteDeliveryInvoice;
            if (formQuoteDeliveryInvoice18 != null)
            {
                return ConvertFormQuoteDeliveryInvoice(formQuoteDeliveryInvoice18);
            }

            var formDetailed18 = form18 as FormDetailed;
            if (formDetailed18 != null)
            {
                return ConvertFormDetailed(formDetailed18);
            }

            var formRecipt18 = form18 as FormRecipt;
            if (formRecipt18 != null)
            {
                return ConvertFormRecipt(formRecipt18);
            }
            throw new ConverterException();
        }

        /// <summary>
        /// Builds a detailed form in three steps: common fields, then billing totals, then line
        /// items.
        /// </summary>
        private Seikyu20.Model.FormDetailed ConvertFormDetailed(FormDetailed formDetailed18)
        {
            if (formDetailed18 == null)
                throw new ArgumentNullException("formDetailed18");

            Seikyu20.Model.FormDetailed formDetailed19 = new Seikyu20.Model.FormDetailed();
            // The casts succeed because ConvertFormBase and ConvertFormBillingBase fill and return
            // the same instance they were given.
            formDetailed19 = (Seikyu20.Model.FormDetailed)ConvertFormBase(formDetailed18, formDetailed19);
            formDetailed19 = (Seikyu20.Model.FormDetailed)ConvertFormBillingBase(formDetailed18, formDetailed19);

            // 各条項目作成
            formDetailed19.Items = new ObservableCollection<Seikyu20.Model.FormDetailedItem>();
            var items = formDetailed18.Items;
            if (items == null)
                return formDetailed19;

            foreach (var item in items)
            {
                // A null entry in the 1.8 list throws ArgumentNullException from
                // ConvertFormDetailedItem, and that aborts the whole form.
                formDetailed19.Items.Add(ConvertFormDetailedItem(item));
            }
            return formDetailed19;
        }

        /// <summary>
        /// Same common and billing steps as the detailed form, plus tax counting, withholding type,
        /// tax settings, rounding and plain line items.
        /// </summary>
        private Seikyu20.Model.FormQuoteDeliveryInvoice ConvertFormQuoteDeliveryInvoice(FormQuoteDeliveryInvoice formQuoteDeliveryInvoice18)
        {
            if (formQuoteDeliveryInvoice18 == null)
                throw new ArgumentNullException("formQuoteDeliveryInvoice18");

            Seikyu20.Model.FormQuoteDeliveryInvoice formQuoteDeliveryInvoice19 = new Seikyu20.Model.FormQuoteDeliveryInvoice();
            formQuoteDeliveryInvoice19 = (Seikyu20.Model.FormQuoteDeliveryInvoice)ConvertFormBase(formQuoteDeliveryInvoice18, formQuoteDeliveryInvoice19);
            formQuoteDeliveryInvoice19 = (Seikyu20.Model.FormQuoteDeliveryInvoice)ConvertFormBillingBase(formQuoteDeliveryInvoice18, formQuoteDeliveryInvoice19);

            formQuoteDeliveryInvoice19.TaxCounting = ConvertTaxCounting(formQuoteDeliveryInvoice18.TaxCounting);
            // An unknown withholding type throws ConverterException, whereas an unknown tax
            // counting only becomes Undefined.
            formQuoteDeliveryInvoice19.GensenZeigakuType = ConvertGensenZeigakuType(formQuoteDeliveryInvoice18.GensenZeigakuType);
            formQuoteDeliveryInvoice19.FukkoZeiSetting = formQuoteDeliveryInvoice18.FukkoZeiSetting;
            formQuoteDeliveryInvoice19.TaxBaseDate = formQuoteDeliveryInvoice18.TaxBaseDate;
            // If the form's own rounding is RoundDown, RoundOff or RoundUp, that value is kept.
            // Otherwise the settings value loaded by InitConvert is used.
            formQuoteDeliveryInvoice19.Rounding = ConvertFractionHandling(formQuoteDeliveryInvoice18);

            // 各条項目作成
            formQuoteDeliveryInvoice19.Items = new ObservableCollection<Seikyu20.Model.FormItem>();
            var items = formQuoteDeliveryInvoice18.Items;
            if (items == null)
                return formQuoteDeliveryInvoice19;

            foreach (var item in items)
            {
                formQuoteDeliveryInvoice19.Items.Add(ConvertFormItem(item));
            }
            return formQuoteDeliveryInvoice19;
        }

        /// <summary>
        /// A receipt gets only the common fields plus its price and tax-included amount.
        /// ConvertFormBillingBase is not applied and there are no items.
        /// </summary>
        private Seikyu20.Model.FormRecipt ConvertFormRecipt(FormRecipt formRecipt18)
        {
            if (formRecipt18 == null)
                throw new ArgumentNullException("formRecipt18");

            Seikyu20.Model.FormRecipt formRecipt19 = new Seikyu20.Model.FormRecipt();
            formRecipt19 = (Seikyu20.Model.FormRecipt)ConvertFormBase(formRecipt18, formRecipt19);

            formRecipt19.RecieptPrice = formRecipt18.RecieptPrice;
            formRecipt19.RecieptIncludedTax = formRecipt18.RecieptIncludedTax;
            return formRecipt19;
        }

        /// <summary>
        /// Copies the ten billing totals unchanged into the given instance and returns that same
        /// instance, so callers can cast the result back to their concrete type.
        /// </summary>
        private Seikyu20.Model.FormBillingBase ConvertFormBillingBase(Seikyu18.Model.FormBillingBase formBillingBase18
                                                                       , Seikyu20.Model.FormBillingBase formBillingBase19)
        {
            if (formBillingBase18 == null)
                throw new ArgumentNullException("formBillingBase18");
            if (formBillingBase19 == null)
                throw new ArgumentNullException("formBillingBase19");

            formBillingBase19.Total = formBillingBase18.Total;
            formBillingBase19.ConsumptionTax = formBillingBase18.ConsumptionTax;
            formBillingBase19.GensenZeigaku = formBillingBase18.GensenZeigaku;
            formBillingBase19.TotalWithoutTax = formBillingBase18.TotalWithoutTax;
            formBillingBase19.PrevTotal = formBillingBase18.PrevTotal;
            formBillingBase19.PaidMoney = formBillingBase18.PaidMoney;
            formBillingBase19.CarryOver = formBillingBase18.CarryOver;
            formBillingBase19.ThisBuy = formBillingBase18.ThisBuy;
            formBillingBase19.ThisTotal = formBillingBase18.ThisTotal;
            formBillingBase19.Paid = formBillingBase18.Paid;
           
            return formBillingBase19;
        }

        /// <summary>
        /// Fills the given Seikyu20 form in place and returns it. Both arguments must be non-null,
        /// or ArgumentNullException is thrown.
        /// </summary>
        private Seikyu20.Model.FormBase ConvertFormBase(FormBase formBase18, Seikyu20.Model.FormBase formBase19)
        {
            if (formBase18 == null)
                throw new ArgumentNullException("formBase18");
            if (formBase19 == null)
                throw new ArgumentNullException("formBase19");

            formBase19.ID = formBase18.ID;
            formBase19.DateCreated = formBase18.DateCreated;
            formBase19.DateUpdated = formBase18.DateUpdated;
            // FormType is mapped explicitly. A type outside the six known ones throws
            // ConverterException, which stops conversion of this form.
            formBase19.FormType = ConvertFormType(formBase18.FormType);
            formBase19.Printed = formBase18.Printed;
            formBase19.FormName = formBase18.FormName;
            formBase19.Memo = formBase18.Memo;
            formBase19.SystemMemo = formBase18.SystemMemo;
            formBase19.FormDate = formBase18.FormDate;
            formBase19.FormNo = formBase18.FormNo;
            formBase19.BusinessName = formBase18.BusinessName;
            formBase19.OwnZip = formBase18.OwnZip;
            formBase19.OwnAddress1 = formBase18.OwnAddress1;
            formBase19.OwnAddress2 = formBase18.OwnAddress2;
            formBase19.OwnTel = formBase18.OwnTel;
            formBase19.OwnFax = formBase18.OwnFax;
            formBase19.BusinessNumber = formBase18.BusinessNumber;
            formBase19.BankName = formBase18.BankName;
            formBase19.BankKana = formBase18.BankKana;
            formBase19.BankCode = formBase18.BankCode;
            formBase19.BranchName = formBase18.BranchName;
            formBase19.BranchKana = formBase18.BranchKana;
            formBase19.BranchCode = formBase18.BranchCode;
            formBase19.AccountType = formBase18.AccountType;
            formBase19.AccountNumber = formBase18.AccountNumber;
            formBase19.AccountName = formBase18.AccountName;
            formBase19.AccountKana = formBase18.AccountKana;
            formBase19.SalesPerson = formBase18.SalesPerson;
            formBase19.CustomerCode = formBase18.CustomerCode;
            formBase19.CustomerName = formBase18.CustomerName;
            formBase19.CustomerZip = formBase18.CustomerZip;
            formBase19.CustomerAddress1 = formBase18.CustomerAddress1;
            formBase19.CustomerAddress2 = formBase18.CustomerAddress2;
            formBase19.CustomerTel = formBase18.CustomerTel;
            formBase19.CustomerFax = formBase18.CustomerFax;
            formBase19.CustomerPosition = formBase18.CustomerPosition;
            formBase19.CustomerDepartment = formBase18.CustomerDepartment;
            formBase19.CustomerContactPerson = formBase18.CustomerContactPerson;
            formBase19.CustomerTitle = formBase18.CustomerTitle;
            formBase19.QuoteSubject = formBase18.QuoteSubject;
            formBase19.QuoteDeliveryDueDate = formBase18.QuoteDeliveryDueDate;
            formBase19.QuoteDealProcess = formBase18.QuoteDealProcess;
            formBase19.QuoteDeliveryPlace = formBase18.QuoteDeliveryPlace;
            formBase19.QuoteExpirationDate = formBase18.QuoteExpirationDate;
            formBase19.Abstract = formBase18.Abstract;

            // OptionalStrings
            formBase19.OptionalStrings =  new ObservableCollection<string>();
            if (formBase18.OptionalStrings != null)
            {
                foreach (string optionalString in formBase18.OptionalStrings)
                {
                    formBase19.OptionalStrings.Add(optionalString);
                }
            }

            // OptionalNumbers
            formBase19.OptionalNumbers = new ObservableCollection<decimal?>();
            if (formBase18.OptionalNumbers != null)
            {
                foreach (decimal? optionalNumber in formBase18.OptionalNumbers)
                {
                    formBase19.OptionalNumbers.Add(optionalNumber);
                }
            }

            // OptionalDates
            formBase19.OptionalDates = new ObservableCollection<DateTime?>();
            if (formBase18.OptionalDates != null)
            {
                foreach (DateTime? optionalDate in formBase18.OptionalDates)
                {
                    formBase19.OptionalDates.Add(optionalDate);
                }
            }

            // The layout object itself is not carried over. Only LayoutID and LayoutName are
            // copied from the 1.8 form.
            formBase19.Layout = null;
            formBase19.LayoutID = formBase18.LayoutID;
            formBase19.LayoutName = formBase18.LayoutName;
            formBase19.Format = ConvertFormat(formBase18.Format);
            
            // SealList
            formBase19.SealList = new ObservableCollection<ObservableCollection<Seikyu20.Model.SalesPersonSeal>>();
            var sealList = GetSealList(formBase18);
            if (sealList == null)
                return formBase19;

            // One seal converter is built per form, sharing this converter's data-access objects
            // and both connections.
            var toNineteen20 = new ConvertSalesPersonSeals()
                               {
                                   Seikyu18DataAccess = Seikyu18DataAccess,
                                   Seikyu18DBConnection = Seikyu18DBConnection,
                                   Seikyu19DataAccess = Seikyu19DataAccess,
                                   Seikyu19DBConnection = Seikyu19DBConnection,
                               };
            // The two-level structure is kept: each 1.8 group becomes its own new inner
            // collection, in the same order and with seals in the same order. For example, groups
            // of 2 and 3 seals give an outer list of two collections with 2 and 3 entries.
            foreach (var seal in sealList)
            {
                var tmpSeal = new ObservableCollection<Seikyu20.Model.SalesPersonSeal>();
                foreach (var salesPersonSeal in seal)
                {
                    tmpSeal.Add(toNineteen20.ConvertSalesPersonSealModel(salesPersonSeal));
                }
                formBase19.SealList.Add(tmpSeal);
            }
            return formBase19;
        }

        /// <summary>
        /// A detailed line item receives the common item fields, then its own tax counting, date
        /// and form number.
        /// </summary>
        private Seikyu20.Model.FormDetailedItem ConvertFormDetailedItem(FormDetailedItem formDetailedItem18)
        {
            if (formDetailedItem18 == null)
                throw new ArgumentNullException("formDetailedItem18");

            Seikyu20.Model.FormDetailedItem formDetailedItem19 = new Seikyu20.Model.FormDetailedItem();
            formDetailedItem19 = (Seikyu20.Model.FormDetailedItem)ConvertFormItemBase(formDetailedItem18, formDetailedItem19);

            formDetailedItem19.TaxCounting = ConvertTaxCounting(formDetailedItem18.TaxCounting);
            formDetailedItem19.FormDate = formDetailedItem18.FormDate;
            formDetailedItem19.FormNo = formDetailedItem18.FormNo;
            return formDetailedItem19;
        }

        /// <summary>
        /// A plain line item carries only the fields copied by ConvertFormItemBase.
        /// </summary>
        private Seikyu20.Model.FormItem ConvertFormItem(FormItem formItem18)
        {
            if (formItem18 == null)
                throw new ArgumentNullException("formItem18");

            Seikyu20.Model.FormItem formItem19 = new Seikyu20.Model.FormItem();
            formItem19 = (Seikyu20.Model.FormItem)ConvertFormItemBase(formItem18, formItem19);

            return formItem19;
        }

        /// <summary>
        /// Copies the common item fields into the given instance and returns it, so callers can
        /// cast back. Both arguments must be non-null.
        /// </summary>
        private Seikyu20.Model.FormItemBase ConvertFormItemBase(
            FormItemBase formItemBase18, Seikyu20.Model.FormItemBase formItemBase19)
        {
            if (formItemBase18 == null)
                throw new ArgumentNullException("formItemBase18");
            if (formItemBase19 == null)
                throw new ArgumentNullException("formItemBase19");

            formItemBase19.ProductCode = formItemBase18.ProductCode;
            formItemBase19.ProductName = formItemBase18.ProductName;
            formItemBase19.Unit = formItemBase18.Unit;
            formItemBase19.Each = formItemBase18.Each;
            formItemBase19.Quantity = formItemBase18.Quantity;
            formItemBase19.Price = formItemBase18.Price;
            formItemBase19.Note = formItemBase18.Note;
            // The 1.8 tax rate and reduction type are combined into one 1.9 tax-rate-type ID
            // through ConvertTaxRateToTaxRateTypeID.
            formItemBase19.TaxRateTypeID = ConvertTaxRateToTaxRateTypeID( formItemBase18.TaxRate
                                                                         , formItemBase18.ReductionType);
            // The item type is mapped through ConvertItemType, so an unknown type becomes Empty
            // instead of throwing.
            formItemBase19.ItemType = ConvertItemType(formItemBase18.ItemType);

            return formItemBase19;
        }

        /// <summary>
        /// 端数処理を返却
        /// </summary>
        /// <param name="formItem18">納品書品名伝票</param>
        private FractionHandling? ConvertFractionHandling(FormQuoteDeliveryInvoice formItem18)
        {
            // Only the three named values map directly. Any other value skips the switch and
            // returns OptionRounding, which InitConvert filled from the settings.
            switch (formItem18.Rounding)
            {
                case Seikyu18.Model.FractionHandling.RoundDown:
                    return FractionHandling.RoundDown;
                case Seikyu18.Model.FractionHandling.RoundOff:
                    return FractionHandling.RoundOff;
                case Seikyu18.Model.FractionHandling.RoundUp:
                    return FractionHandling.RoundUp;
            }

            return OptionRounding;
        }

        private Seikyu20.Model.ItemType ConvertItemType(ItemType itemType18)
        {
            // Eight item types map by name. Any other value becomes Empty, so an unrecognised item
            // is kept rather than rejected.
            switch (itemType18)
            {
                case ItemType.Tax:
                    return Seikyu20.Model.ItemType.Tax;
                case ItemType.Sum:
                    return Seikyu20.Model.ItemType.Sum;
                case ItemType.Normal:
                    return Seikyu20.Model.ItemType.Normal;
                case ItemType.Gensen:
                    return Seikyu20.Model.ItemType.Gensen;
                case ItemType.Note:
                    return Seikyu20.Model.ItemType.Note;
                case ItemType.Paid:
                    return Seikyu20.Model.ItemType.Paid;
                case ItemType.TotalAmountWithTaxRate:
                    return Seikyu20.Model.ItemType.TotalAmountWithTaxRate;
                case ItemType.TotalConsumptionTaxWithTaxRate:
                    return Seikyu20.Model.ItemType.TotalConsumptionTaxWithTaxRate;
                default:
                    return Seikyu20.Model.ItemType.Empty;
            }
        }

        private Seikyu20.Model.GensenZeigakuType ConvertGensenZeigakuType(GensenZeigakuType gensenZeigakuType18)
        {
            // Only None, Calc and Input are accepted. Any other value throws ConverterException
            // and stops conversion of the form.
            switch (gensenZeigakuType18)
            {
                case GensenZeigakuType.None:
                    return Seikyu20.Model.GensenZeigakuType.None;
                case GensenZeigakuType.Calc:
                    return Seikyu20.Model.GensenZeigakuType.Calc;
                case GensenZeigakuType.Input:
                    return Seikyu20.Model.GensenZeigakuType.Input;
                default:
                    throw new ConverterException();
            }
        }

        private Seikyu20.Model.Format ConvertFormat(Format format)
        {
            // Builds a new Format from the margins and show flags. Members not set in this
            // initializer keep whatever the Seikyu20 Format constructor gives them.
            return new Seikyu20.Model.Format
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
                       ShowTotalWithoutTax = format.ShowTotalWithoutTax,
                       ShowTaxTypeString = format.ShowTaxTypeString
                   };
        }

        private Seikyu20.Model.FormType ConvertFormType(FormType formType18)
        {
            // Six form types map by name. Any other value throws ConverterException.
            switch (formType18)
            {
                case FormType.DeliveryInvoice:
                    return Seikyu20.Model.FormType.DeliveryInvoice;
                case FormType.Detailed:
                    return Seikyu20.Model.FormType.Detailed;
                case FormType.Quote:
                    return Seikyu20.Model.FormType.Quote;
                case FormType.Reciept:
                    return Seikyu20.Model.FormType.Reciept;
                case FormType.Total:
                    return Seikyu20.Model.FormType.Total;
                case FormType.AddressLabel:
                    return Seikyu20.Model.FormType.AddressLabel;
                default:
                    throw new ConverterException();
            }
        }

        private Seikyu20.Model.TaxCounting ConvertTaxCounting(TaxCounting taxCounting18)
        {
            // Included, Excluded and ExcludedDetailed map by name. Any other value becomes
            // Undefined rather than throwing.
            switch (taxCounting18)
            {
                case TaxCounting.Included:
                    return Seikyu20.Model.TaxCounting.Included;
                case TaxCounting.Excluded:
                    return Seikyu20.Model.TaxCounting.Excluded;
                case TaxCounting.ExcludedDetailed:
                    return Seikyu20.Model.TaxCounting.ExcludedDetailed;
                default:
                    return Seikyu20.Model.TaxCounting.Undefined;
            }
        }

        /// <summary>
        /// Returns the seal list for the same three form types that ConvertFormBaseModel accepts,
        /// and null for any other type. A null result leaves the converted form with an empty
        /// SealList.
        /// </summary>
        private IEnumerable<ObservableCollection<SalesPersonSeal>> GetSealList(FormBase form18)
        {
            var recipt = form18 as FormRecipt;
            if (recipt != null)
                return recipt.SealList;

            var detailed = form18 as FormDetailed;
            if (detailed != null)
                return detailed.SealList;

            var quoteDeliveryInvoice = form18 as FormQuoteDeliveryInvoice;
            if (quoteDeliveryInvoice != null)
                return quoteDeliveryInvoice.SealList;

            return null;
        }

        private Guid ConvertTaxRateToTaxRateTypeID(decimal? taxRate, int? reductionType)
        {
            // The ID comes from the shared TaxRateTypeList lookup for the given rate and reduction
            // type pair. Both values are passed through exactly as they are, including null.
            return ConvertTaxRateType.TaxRateTypeList.GetTaxRateTypeIDfromTaxRateAndReductionType(taxRate, reductionType);
        }
    }
}
