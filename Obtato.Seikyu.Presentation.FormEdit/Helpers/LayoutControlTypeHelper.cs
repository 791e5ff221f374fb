/*
 * Maps each LayoutControlType value to what the form layout editor needs in order to show and
 * create a control of that type. That covers its Japanese display name, a toolbox icon held as a
 * resource in this assembly, a new view model for the design surface or for a table cell, whether
 * it counts as a label, a tooltip, and a starting height and width converted from centimetres by
 * DoubleHelper.CmToPixcel. Every method is a pure switch on the enum value with no shared state,
 * so they can be called in any order. The switches differ in how they treat a value they do not
 * list. ToDisplayString and ToIconUri throw, the two view-model factories fall back to
 * string-bound types, and the remaining methods return false, an empty string or zero.
 */
using System;

using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.Helpers
{
    /// <summary>
    /// Holds no fields; every member is an extension method on LayoutControlType, so callers write
    /// controlType.ToViewModel() and the like. Several groupings below repeat across methods, so a
    /// new enum member or a moved member has to be placed in each switch that should know about it.
    /// </summary>
    public static class LayoutControlTypeHelper
    {
        /// <summary>
        /// Returns the name shown for the type in the editor by a direct case-per-value lookup.
        /// There is no fallback text, so a value missing from this switch ends in the exception at
        /// the default branch.
        /// </summary>
        public static string ToDisplayString(this LayoutControlType controlType)
        {
            switch (controlType)
            {
                case LayoutControlType.Textbox:
                    return "テキスト(文字列)";
                case LayoutControlType.NumberTextbox:
                    return "テキスト(数値)";
                case LayoutControlType.DateTextbox:
                    return "テキスト(日付)";
                case LayoutControlType.Line:
                    return "線";
                case LayoutControlType.Label:
                    return "ラベル";
                case LayoutControlType.Rectangle:
                    return "四角";
                case LayoutControlType.Table:
                    return "テーブル";
                case LayoutControlType.PageNumberLabel:
                    return "ページ番号ラベル";
                case LayoutControlType.Image:
                    return "画像";
                case LayoutControlType.LeftAlignPanel:
                    return "左詰めパネル";
                case LayoutControlType.DetailDate:
                    return "帳票日付";
                case LayoutControlType.DetailNo:
                    return "帳票番号";
                case LayoutControlType.ProductCode:
                    return "商品コード";
                case LayoutControlType.ProductName:
                    return "商品名";
                case LayoutControlType.DetailUnit:
                    return "単位";
                case LayoutControlType.DetailQuantity:
                    return "数量";
                case LayoutControlType.DetailPrice:
                    return "単価";
                case LayoutControlType.DetailFee:
                    return "金額";
                case LayoutControlType.DetailRemarks:
                    return "備考";
                case LayoutControlType.DetailTaxKbnString:
                    return "課税区分";
                // DetailDate above and Date here return the same text, as do DetailNo and No, so
                // this string alone cannot tell a detail type from the matching non-detail type.
                case LayoutControlType.Date:
                    return "帳票日付";
                case LayoutControlType.No:
                    return "帳票番号";
                case LayoutControlType.Abstract:
                    return "摘要";
                case LayoutControlType.OwnCorpName:
                    return "自社名";
                case LayoutControlType.OwnCorpPostCode:
                    return "自社郵便番号";
                case LayoutControlType.OwnCorpAddress1:
                    return "自社住所1";
                case LayoutControlType.OwnCorpAddress2:
                    return "自社住所2";
                case LayoutControlType.OwnCorpTel:
                    return "自社TEL";
                case LayoutControlType.OwnCorpFax:
                    return "自社FAX";
                case LayoutControlType.SalesPerson:
                    return "自社担当者";
                case LayoutControlType.CorpSeals:
                    return "担当者印";
                case LayoutControlType.BankName:
                    return "銀行名";
                case LayoutControlType.BankKanaName:
                    return "銀行名カナ";
                case LayoutControlType.BankCode:
                    return "銀行コード";
                case LayoutControlType.BranchName:
                    return "支店名";
                case LayoutControlType.BranchKanaName:
                    return "支店名カナ";
                case LayoutControlType.BranchCode:
                    return "支店コード";
                case LayoutControlType.AccountTypeString:
                    return "口座種類";
                case LayoutControlType.AccountNumber:
                    return "口座番号";
                case LayoutControlType.AccountName:
                    return "口座名義";
                case LayoutControlType.AccountKanaName:
                    return "口座名義カナ";
                case LayoutControlType.CustomerCode:
                    return "得意先コード";
                case LayoutControlType.CustomerName:
                    return "得意先名";
                case LayoutControlType.CustomerPostCode:
                    return "得意先郵便番号";
                case LayoutControlType.CustomerAddress1:
                    return "得意先住所1";
                case LayoutControlType.CustomerAddress2:
                    return "得意先住所2";
                case LayoutControlType.CustomerTel:
                    return "得意先TEL";
                case LayoutControlType.CustomerFax:
                    return "得意先FAX";
                case LayoutControlType.CustomerSalesPersonTitle:
                    return "得意先担当者役職";
                case LayoutControlType.CustomerSalesPersonDept:
                    return "得意先担当者部署";
                case LayoutControlType.CustomerSalesPerson:
                    return "得意先担当者";
                case LayoutControlType.CustomerSalesPersonHonor:
                    return "得意先担当者敬称";
                case LayoutControlType.SumAmountNum:
                    return "合計金額";
                case LayoutControlType.ConsumptionTax:
                    return "消費税";
                case LayoutControlType.WithholdingTax:
                    return "源泉徴収税額";
                case LayoutControlType.AfterTaxFee:
                    return "税抜額";
                case LayoutControlType.ReceiptFee:
                    return "領収証金額";
                case LayoutControlType.ReceiptConsumptionTax:
                    return "領収証内消費税";
                case LayoutControlType.PreviousSeikyuFee:
                    return "前回請求額";
                case LayoutControlType.PaymendFee:
                    return "入金額";
                case LayoutControlType.CarriedOverFee:
                    return "繰越金額";
                case LayoutControlType.TotalPruchaseFee:
                    return "今回買上額";
                case LayoutControlType.CurrenstSeikyuFee:
                    return "今回請求額";
                case LayoutControlType.QuoteSubject:
                    return "件名";
                case LayoutControlType.QuoteDeliveryDueDate:
                    return "納入期限";
                case LayoutControlType.QuoteDealProcess:
                    return "取引方法";
                case LayoutControlType.QuoteDeliveryPlace:
                    return "納入場所";
                case LayoutControlType.QuoteExpirationDate:
                    return "有効期限";
                // CorpInvoiceNumber and CorpInvoiceNumberVal are distinct types: the first is
                // named as the title and the second as the number itself, and ToControlWidth sizes
                // them separately.
                case LayoutControlType.CorpInvoiceNumber:
                    return "登録番号タイトル";
                case LayoutControlType.CorpInvoiceNumberVal:
                    return "登録番号";

                // Thrown for any value not listed above, including an integer cast to the enum
                // that matches no member, so callers enumerating types must only pass values
                // handled here.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Chooses the toolbox icon by grouping types that share a look: the text-entry and field
        /// types use the text-box icon, the label-style types use the label icon, and each shape or
        /// container has its own. Each result is a new Uri in WPF pack form,
        /// "/Assembly;component/path", which points at a resource compiled into this assembly.
        /// Because the string starts with "/" it is a relative reference, so RelativeOrAbsolute is
        /// passed; UriKind.Absolute would reject it.
        /// </summary>
        public static Uri ToIconUri(this LayoutControlType controlType)
        {
            switch (controlType)
            {
                // Date, numeric and detail fields also take the text-box icon here; what sets them
                // apart is the view model chosen in ToViewModel, not the icon.
                case LayoutControlType.Textbox:
                case LayoutControlType.NumberTextbox:
                case LayoutControlType.DateTextbox:
                case LayoutControlType.DetailDate:
                case LayoutControlType.DetailNo:
                case LayoutControlType.ProductCode:
                case LayoutControlType.ProductName:
                case LayoutControlType.DetailUnit:
                case LayoutControlType.DetailQuantity:
                case LayoutControlType.DetailPrice:
                case LayoutControlType.DetailFee:
                case LayoutControlType.DetailRemarks:
                case LayoutControlType.Date:
                case LayoutControlType.No:
                case LayoutControlType.Abstract:
                case LayoutControlType.OwnCorpName:
                case LayoutControlType.OwnCorpPostCode:
                case LayoutControlType.OwnCorpAddress1:
                case LayoutControlType.OwnCorpAddress2:
                case LayoutControlType.OwnCorpTel:
                case LayoutControlType.OwnCorpFax:
                case LayoutControlType.CustomerCode:
                case LayoutControlType.CustomerName:
                case LayoutControlType.CustomerPostCode:
                case LayoutControlType.CustomerAddress1:
                case LayoutControlType.CustomerAddress2:
                case LayoutControlType.CustomerTel:
                case LayoutControlType.CustomerFax:
                case LayoutControlType.CustomerSalesPersonTitle:
                case LayoutControlType.CustomerSalesPersonDept:
                case LayoutControlType.CustomerSalesPerson:
                case LayoutControlType.CustomerSalesPersonHonor:
                case LayoutControlType.ReceiptFee:
                case LayoutControlType.ReceiptConsumptionTax:
                case LayoutControlType.PreviousSeikyuFee:
                case LayoutControlType.QuoteSubject:
                case LayoutControlType.QuoteDeliveryDueDate:
                case LayoutControlType.QuoteDealProcess:
                case LayoutControlType.QuoteDeliveryPlace:
                case LayoutControlType.QuoteExpirationDate:
                case LayoutControlType.SalesPerson:
                case LayoutControlType.BankName:
                case LayoutControlType.BankKanaName:
                case LayoutControlType.BankCode:
                case LayoutControlType.BranchName:
                case LayoutControlType.BranchKanaName:
                case LayoutControlType.BranchCode:
                case LayoutControlType.AccountTypeString:
                case LayoutControlType.AccountNumber:
                case LayoutControlType.AccountName:
                case LayoutControlType.AccountKanaName:
                    return new Uri("/Obtato.Seikyu.Presentation.FormEdit;component/Resources/Images/TextboxTool.ico", UriKind.RelativeOrAbsolute);

                // This group lists exactly the thirteen types for which IsLabel returns true. A
                // type moved into or out of one list should be moved in the other as well, so that
                // icon and label status agree.
                case LayoutControlType.Label:
                case LayoutControlType.PageNumberLabel:
                case LayoutControlType.DetailTaxKbnString:
                case LayoutControlType.CorpInvoiceNumberVal:
                case LayoutControlType.CorpInvoiceNumber:
                case LayoutControlType.SumAmountNum:
                case LayoutControlType.ConsumptionTax:
                case LayoutControlType.WithholdingTax:
                case LayoutControlType.AfterTaxFee:
                case LayoutControlType.PaymendFee:
                case LayoutControlType.CarriedOverFee:
                case LayoutControlType.TotalPruchaseFee:
                case LayoutControlType.CurrenstSeikyuFee:
                    return new Uri("/Obtato.Seikyu.Presentation.FormEdit;component/Resources/Images/LabelTool.ico", UriKind.RelativeOrAbsolute);

                case LayoutControlType.Line:
                    return new Uri("/Obtato.Seikyu.Presentation.FormEdit;component/Resources/Images/LineTool.ico", UriKind.RelativeOrAbsolute);

                case LayoutControlType.Rectangle:
                    return new Uri("/Obtato.Seikyu.Presentation.FormEdit;component/Resources/Images/SquareTool.ico", UriKind.RelativeOrAbsolute);

                case LayoutControlType.Image:
                    return new Uri("/Obtato.Seikyu.Presentation.FormEdit;component/Resources/Images/ImageTool.ico", UriKind.RelativeOrAbsolute);

                case LayoutControlType.Table:
                    return new Uri("/Obtato.Seikyu.Presentation.FormEdit;component/Resources/Images/TableTool.ico", UriKind.RelativeOrAbsolute);

                case LayoutControlType.LeftAlignPanel:
                    return new Uri("/Obtato.Seikyu.Presentation.FormEdit;component/Resources/Images/PanelTool.ico", UriKind.RelativeOrAbsolute);

                // CorpSeals is the only type with the mark icon, and ToViewModel builds it as
                // SalesPersonSealsViewModel.
                case LayoutControlType.CorpSeals:
                    return new Uri("/Obtato.Seikyu.Presentation.FormEdit;component/Resources/Images/MarkTool.ico", UriKind.RelativeOrAbsolute);

                // As in ToDisplayString, an unlisted value throws instead of getting a default
                // icon.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Creates a fresh design-surface view model for one control. The switch picks the concrete
        /// subclass, and each branch calls Initialize with the same control type before the shared
        /// return. A new instance is made on every call, so two results never share state through
        /// this method. Types that share one subclass, such as the eight summary amounts, differ at
        /// creation only in the controlType passed to Initialize.
        /// </summary>
        public static LayoutControlViewModel ToViewModel(this LayoutControlType controlType)
        {
            LayoutControlViewModel viewModel;

            switch(controlType)
            {
                // These eight amounts share NumBindLabelViewModel. Together with the Label,
                // PageNumberLabel, DetailTaxKbnString and invoice-number branches below, they
                // cover every type for which IsLabel returns true.
                case LayoutControlType.SumAmountNum:
                case LayoutControlType.ConsumptionTax:
                case LayoutControlType.WithholdingTax:
                case LayoutControlType.AfterTaxFee:
                case LayoutControlType.PaymendFee:
                case LayoutControlType.CarriedOverFee:
                case LayoutControlType.TotalPruchaseFee:
                case LayoutControlType.CurrenstSeikyuFee:
                    viewModel = new NumBindLabelViewModel();
                    // Initialize follows construction in every branch. A new case needs the same
                    // call, or its view model would reach the return without Initialize having
                    // run.
                    viewModel.Initialize(controlType);
                    break;

                // Text-valued detail columns. DetailTaxKbnString is kept out of this group and
                // gets its own label view model below.
                case LayoutControlType.DetailNo:
                case LayoutControlType.ProductCode:
                case LayoutControlType.ProductName:
                case LayoutControlType.DetailUnit:
                case LayoutControlType.DetailRemarks:
                    viewModel = new DetailStringBindTextBoxViewModel();
                    viewModel.Initialize(controlType);
                    break;

                // Only these three detail columns take DetailNumBindTextBoxViewModel; DetailDate
                // has its own branch further down.
                case LayoutControlType.DetailQuantity:
                case LayoutControlType.DetailPrice:
                case LayoutControlType.DetailFee:
                    viewModel = new DetailNumBindTextBoxViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.DetailTaxKbnString:
                    viewModel = new DetailStringBindLabelViewModel();
                    viewModel.Initialize(controlType);
                    break;

                // These three are amounts, yet unlike the eight above they get a text-box view
                // model, and IsLabel returns false for them.
                case LayoutControlType.ReceiptFee:
                case LayoutControlType.ReceiptConsumptionTax:
                case LayoutControlType.PreviousSeikyuFee:
                    viewModel = new NumBindTextBoxViewModel();
                    viewModel.Initialize(controlType);
                    break;

                // Textbox, NumberTextbox and DateTextbox each map one-to-one to their own view
                // model subclass.
                case LayoutControlType.Textbox:
                    viewModel = new StringTextBoxViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.NumberTextbox:
                    viewModel = new NumTextBoxViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.DateTextbox:
                    viewModel = new DateTextBoxViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.Line:
                    viewModel = new LineViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.Label:
                    viewModel = new StaticLabelViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.Rectangle:
                    viewModel = new RectangleViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.Table:
                    viewModel = new TableViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.PageNumberLabel:
                    viewModel = new PageNumLabelViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.Image:
                    viewModel = new ImageViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.LeftAlignPanel:
                    viewModel = new LeftAlignPanelViewModel();
                    viewModel.Initialize(controlType);
                    break;

                // DetailDate and Date take separate branches and separate view models even though
                // ToDisplayString gives them the same text.
                case LayoutControlType.DetailDate:
                    viewModel = new DetailDateBindTextBoxViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.Date:
                    viewModel = new DateBindTextBoxViewModel();
                    viewModel.Initialize(controlType);
                    break;

                case LayoutControlType.CorpSeals:
                    viewModel = new SalesPersonSealsViewModel();
                    viewModel.Initialize(controlType);
                    break;

                // Both invoice-number types share StringBindLabelViewModel; the only difference at
                // creation is the control type passed to Initialize.
                case LayoutControlType.CorpInvoiceNumber:
                case LayoutControlType.CorpInvoiceNumberVal:
                    viewModel = new StringBindLabelViewModel();
                    viewModel.Initialize(controlType);
                    break;

                // Every unlisted type lands here, including No, Abstract, SalesPerson and all
                // OwnCorp, Bank, Branch, Account, Customer and Quote types. A new plain field type
                // therefore needs no new case, and unlike ToDisplayString this switch has no
                // throwing branch.
                default:
                    viewModel = new StringBindTextBoxViewModel();
                    viewModel.Initialize(controlType);
                    break;
            }

            // viewModel is assigned in every branch, default included, which the compiler requires
            // before this return.
            return viewModel;
        }

        /// <summary>
        /// Creates the view model for a control placed inside a table cell. Unlike ToViewModel it
        /// does not call Initialize, and it merges several distinctions that ToViewModel keeps
        /// apart: label-style and text-box-style amounts, and detail and non-detail dates, each
        /// share one cell type.
        /// </summary>
        public static TableCellViewModel ToCellViewModel(this LayoutControlType controlType)
        {
            TableCellViewModel viewModel;

            switch (controlType)
            {
                // Detail quantity, price and fee, the summary amounts, the receipt amounts and
                // PreviousSeikyuFee all become NumBindTableCellViewModel here. ToViewModel splits
                // the same set across three different view models.
                case LayoutControlType.DetailQuantity:
                case LayoutControlType.DetailPrice:
                case LayoutControlType.DetailFee:
                case LayoutControlType.SumAmountNum:
                case LayoutControlType.ConsumptionTax:
                case LayoutControlType.WithholdingTax:
                case LayoutControlType.AfterTaxFee:
                case LayoutControlType.ReceiptFee:
                case LayoutControlType.ReceiptConsumptionTax:
                case LayoutControlType.PreviousSeikyuFee:
                case LayoutControlType.PaymendFee:
                case LayoutControlType.CarriedOverFee:
                case LayoutControlType.TotalPruchaseFee:
                case LayoutControlType.CurrenstSeikyuFee:
                    viewModel = new NumBindTableCellViewModel();
                    break;

                // DetailDate and Date, which are separate in ToViewModel, share one date cell
                // type.
                case LayoutControlType.DetailDate:
                case LayoutControlType.Date:
                    viewModel = new DateBindTableCellViewModel();
                    break;

                // Textbox, NumberTextbox and DateTextbox keep one-to-one cell types, mirroring
                // their ToViewModel branches.
                case LayoutControlType.Textbox:
                    viewModel = new StringTableCellViewModel();
                    break;

                case LayoutControlType.NumberTextbox:
                    viewModel = new NumTableCellViewModel();
                    break;

                case LayoutControlType.DateTextbox:
                    viewModel = new DateTableCellViewModel();
                    break;

                case LayoutControlType.PageNumberLabel:
                    viewModel = new PageNumTableCellViewModel();
                    break;

                // Label and DetailTaxKbnString get the base TableCellViewModel itself rather than
                // a subclass, although ToViewModel gives them different label view models.
                case LayoutControlType.Label:
                case LayoutControlType.DetailTaxKbnString:
                    viewModel = new TableCellViewModel();
                    break;

                // Any other type becomes a string-bound cell, including the text detail columns
                // such as ProductName and both invoice-number types; no value throws.
                default:
                    viewModel = new StringBindTableCellViewModel();
                    break;
            }

            return viewModel;
        }

        /// <summary>
        /// Reports whether the type is treated as a label. The true set is the same thirteen types
        /// that ToIconUri gives the label icon and that ToViewModel builds as label view models.
        /// Every other value, an unknown one included, gives false.
        /// </summary>
        public static bool IsLabel(this LayoutControlType controlType)
        {
            switch(controlType)
            {
                case LayoutControlType.Label:
                case LayoutControlType.PageNumberLabel:
                case LayoutControlType.DetailTaxKbnString:
                case LayoutControlType.CorpInvoiceNumberVal:
                case LayoutControlType.CorpInvoiceNumber:
                case LayoutControlType.SumAmountNum:
                case LayoutControlType.ConsumptionTax:
                case LayoutControlType.WithholdingTax:
                case LayoutControlType.AfterTaxFee:
                case LayoutControlType.PaymendFee:
                case LayoutControlType.CarriedOverFee:
                case LayoutControlType.TotalPruchaseFee:
                case LayoutControlType.CurrenstSeikyuFee:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Only LeftAlignPanel has a tooltip, which says the panel places its controls left-aligned
        /// when printed. Every other value yields string.Empty rather than null, so callers need
        /// not check for null.
        /// </summary>
        public static string ToTooltipText(this LayoutControlType controlType)
        {
            switch (controlType)
            {
                case LayoutControlType.LeftAlignPanel:
                    return "印刷時にコントロールを左詰めに配置";

                default:
                    return string.Empty;
            }
        }

        public static double ToControlHeight(this LayoutControlType controlType)
        {
            switch (controlType)
            {
                case LayoutControlType.Textbox:
                case LayoutControlType.NumberTextbox:
                case LayoutControlType.DateTextbox:
                case LayoutControlType.Label:
                case LayoutControlType.PageNumberLabel:
                case LayoutControlType.LeftAlignPanel:
                case LayoutControlType.Date:
                case LayoutControlType.No:
                case LayoutControlType.Abstract:
                case LayoutControlType.OwnCorpName:
                case LayoutControlType.OwnCorpPostCode:
                case LayoutControlType.OwnCorpAddress1:
                case LayoutControlType.OwnCorpAddress2:
                case LayoutControlType.OwnCorpTel:
                case LayoutControlType.OwnCorpFax:
                case LayoutControlType.SalesPerson:
                case LayoutControlType.BankName:
                case LayoutControlType.BankKanaName:
                case LayoutControlType.BankCode:
                case LayoutControlType.BranchName:
                case LayoutControlType.BranchKanaName:
                case LayoutControlType.BranchCode:
                case LayoutControlType.AccountTypeString:
                case LayoutControlType.AccountNumber:
                case LayoutControlType.AccountName:
                case LayoutControlType.AccountKanaName:
                case LayoutControlType.CustomerCode:
                case LayoutControlType.CustomerName:
                case LayoutControlType.CustomerPostCode:
                case LayoutControlType.CustomerAddress1:
                case LayoutControlType.CustomerAddress2:
                case LayoutControlType.CustomerTel:
                case LayoutControlType.CustomerFax:
                case LayoutControlType.CustomerSalesPersonTitle:
                case LayoutControlType.CustomerSalesPersonDept:
                case LayoutControlType.CustomerSalesPerson:
                case LayoutControlType.CustomerSalesPersonHonor:
                case LayoutControlType.SumAmountNum:
                case LayoutControlType.ConsumptionTax:
                case LayoutControlType.WithholdingTax:
                case LayoutControlType.AfterTaxFee:
                case LayoutControlType.ReceiptFee:
                case LayoutControlType.ReceiptConsumptionTax:
                case LayoutControlType.PreviousSeikyuFee:
                case LayoutControlType.PaymendFee:
                case LayoutControlType.CarriedOverFee:
                case LayoutControlType.TotalPruchaseFee:
                case LayoutControlType.CurrenstSeikyuFee:
                case LayoutControlType.QuoteSubject:
                case LayoutControlType.QuoteDeliveryDueDate:
                case LayoutControlType.QuoteDealProcess:
                case LayoutControlType.QuoteDeliveryPlace:
                case LayoutControlType.QuoteExpirationDate:
                case LayoutControlType.CorpInvoiceNumberVal:
                case LayoutControlType.CorpInvoiceNumber:
                    return DoubleHelper.CmToPixcel(0.6);

                // A Line starts 0.5 cm tall here and, from ToControlWidth, 3.0 cm wide.
                case LayoutControlType.Line:
                    return DoubleHelper.CmToPixcel(0.5);

                // These three also take 3.0 cm in ToControlWidth, so each starts as a 3.0 by 3.0
                // cm square.
                case LayoutControlType.Rectangle:
                case LayoutControlType.Image:
                case LayoutControlType.CorpSeals:
                    return DoubleHelper.CmToPixcel(3.0);

                // Table and the detail types DetailDate, DetailNo, ProductCode, ProductName,
                // DetailUnit, DetailQuantity, DetailPrice, DetailFee, DetailRemarks and
                // DetailTaxKbnString fall here and get 0, as does any unknown value.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Gives the starting width, with the same conversion as ToControlHeight. For example,
        /// CustomerName maps to 4.5 cm here and 0.6 cm there, and both pass through CmToPixcel, so
        /// that control starts 4.5 cm wide by 0.6 cm tall.
        /// </summary>
        public static double ToControlWidth(this LayoutControlType controlType)
        {
            switch (controlType)
            {
                // 3.0 cm covers the generic text and shape types together with Date, the phone and
                // fax fields, SalesPerson and the customer contact-person fields.
                case LayoutControlType.Textbox:
                case LayoutControlType.NumberTextbox:
                case LayoutControlType.DateTextbox:
                case LayoutControlType.Line:
                case LayoutControlType.Label:
                case LayoutControlType.Rectangle:
                case LayoutControlType.Image:
                case LayoutControlType.Date:
                case LayoutControlType.OwnCorpTel:
                case LayoutControlType.OwnCorpFax:
                case LayoutControlType.AccountTypeString:
                case LayoutControlType.SalesPerson:
                case LayoutControlType.CorpSeals:
                case LayoutControlType.CustomerTel:
                case LayoutControlType.CustomerFax:
                case LayoutControlType.CustomerSalesPersonTitle:
                case LayoutControlType.CustomerSalesPersonDept:
                case LayoutControlType.CustomerSalesPerson:
                case LayoutControlType.CustomerSalesPersonHonor:
                case LayoutControlType.ReceiptConsumptionTax:
                    return DoubleHelper.CmToPixcel(3.0);

                // 2.0 cm is used for PageNumberLabel, No, CustomerCode and most amount types. Of
                // the other amounts, WithholdingTax and ReceiptFee take 2.5 cm and
                // ReceiptConsumptionTax takes 3.0 cm.
                case LayoutControlType.PageNumberLabel:
                case LayoutControlType.No:
                case LayoutControlType.CustomerCode:
                case LayoutControlType.SumAmountNum:
                case LayoutControlType.ConsumptionTax:
                case LayoutControlType.AfterTaxFee:
                case LayoutControlType.PreviousSeikyuFee:
                case LayoutControlType.PaymendFee:
                case LayoutControlType.CarriedOverFee:
                case LayoutControlType.TotalPruchaseFee:
                case LayoutControlType.CurrenstSeikyuFee:
                    return DoubleHelper.CmToPixcel(2.0);

                // 6.0 cm, the widest here, covers the panel, the address lines, the kana names,
                // Abstract and the Quote fields.
                case LayoutControlType.LeftAlignPanel:
                case LayoutControlType.Abstract:
                case LayoutControlType.OwnCorpAddress1:
                case LayoutControlType.OwnCorpAddress2:
                case LayoutControlType.BankKanaName:
                case LayoutControlType.BranchKanaName:
                case LayoutControlType.AccountKanaName:
                case LayoutControlType.CustomerAddress1:
                case LayoutControlType.CustomerAddress2:
                case LayoutControlType.QuoteSubject:
                case LayoutControlType.QuoteDeliveryDueDate:
                case LayoutControlType.QuoteDealProcess:
                case LayoutControlType.QuoteDeliveryPlace:
                case LayoutControlType.QuoteExpirationDate:
                    return DoubleHelper.CmToPixcel(6.0);

                // 2.5 cm covers the post codes, the bank and branch codes, AccountNumber and two
                // of the amounts.
                case LayoutControlType.OwnCorpPostCode:
                case LayoutControlType.BankCode:
                case LayoutControlType.BranchCode:
                case LayoutControlType.AccountNumber:
                case LayoutControlType.CustomerPostCode:
                case LayoutControlType.WithholdingTax:
                case LayoutControlType.ReceiptFee:
                    return DoubleHelper.CmToPixcel(2.5);

                // 4.5 cm covers OwnCorpName, BankName, BranchName, AccountName and CustomerName.
                case LayoutControlType.OwnCorpName:
                case LayoutControlType.BankName:
                case LayoutControlType.BranchName:
                case LayoutControlType.AccountName:
                case LayoutControlType.CustomerName:
                    return DoubleHelper.CmToPixcel(4.5);

                // CorpInvoiceNumber and CorpInvoiceNumberVal are the only types with widths of
                // their own: 1.6 cm here and 2.8 cm below.
                case LayoutControlType.CorpInvoiceNumber:
                    return DoubleHelper.CmToPixcel(1.6);

                case LayoutControlType.CorpInvoiceNumberVal:
                    return DoubleHelper.CmToPixcel(2.8);

                // This is the same default set as in ToControlHeight, so Table and the detail
                // types start with zero width and zero height.
                default:
                    return 0;
            }
        }
    }
}
