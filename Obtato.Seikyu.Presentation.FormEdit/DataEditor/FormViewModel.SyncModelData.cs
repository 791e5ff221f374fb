/*
 * Copies form-level values held on FormViewModel into the control view models of one page. For
 * each value, the method walks the page's control tree through GetControlsAllWithRecursive. It
 * keeps the controls of one view-model type whose LayoutControlType matches one tag, and writes
 * the same value into Data on every match, so a field placed several times on a layout shows one
 * value everywhere. The fixed fields run in a set order: form header, own company, bank, customer,
 * amounts, then quote details. After them, four helper calls fill the seal, optional string,
 * optional number and optional date controls.
 */
using System.Linq;
using System.Windows;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    public partial class FormViewModel : Common.MainContentViewModel
    {
        #region 初期化とモデルのデータを対応UI部品へ同期
        /// <summary>
        /// 帳票情報Modelをでeditor用ViewModelの該当プロパティにセットする
        /// </summary>
        internal void SyncModelData(Common.PageViewModel page)
        {
            // 型で絞り込む
            var FormNoTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.No);
            // それぞれに同じ値を代入する
            foreach (var textbox in FormNoTextBoxes)
            {
                // The query is deferred, so the tree walk runs when this loop starts, and every
                // block below repeats it: one full traversal of the page per field. A control
                // tagged No but not a StringBindTextBoxViewModel is dropped by OfType and keeps
                // its old Data.
                textbox.Data = FormNo;
            }
            // 型で絞り込む
            var FormDateTextBoxes = page.GetControlsAllWithRecursive().OfType<DateBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.Date);
            // それぞれに同じ値を代入する
            foreach (var textbox in FormDateTextBoxes)
            {
                // FormDate is the only value here routed through DateBindTextBoxViewModel, so a
                // string text box tagged Date is not found by this block.
                textbox.Data = FormDate;
            }
            // 型で絞り込む
            var AbstractTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.Abstract);
            // それぞれに同じ値を代入する
            foreach (var textbox in AbstractTextBoxes)
            {
                // Matching is by tag. For example, if two string text boxes on the page carry the
                // Abstract tag, both receive the same Abstract value, and if none do, the loop
                // body never runs.
                textbox.Data = Abstract;
            }
            // 型で絞り込む
            var BusinessNameTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.OwnCorpName);
            // それぞれに同じ値を代入する
            foreach (var textbox in BusinessNameTextBoxes)
            {
                // The tag is OwnCorpName while the source property is BusinessName, so searching
                // by one name will not find the other half of this pairing.
                textbox.Data = BusinessName;
            }
            // 型で絞り込む
            var OwnZipTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.OwnCorpPostCode);
            // それぞれに同じ値を代入する
            foreach (var textbox in OwnZipTextBoxes)
            {
                // OwnZip feeds controls tagged OwnCorpPostCode. Every own-company block up to the
                // fax block targets StringBindTextBoxViewModel only.
                textbox.Data = OwnZip;
            }
            // 型で絞り込む
            var OwnAddress1TextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.OwnCorpAddress1);
            // それぞれに同じ値を代入する
            foreach (var textbox in OwnAddress1TextBoxes)
            {
                textbox.Data = OwnAddress1;
            }
            // 型で絞り込む
            var OwnAddress2TextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.OwnCorpAddress2);
            // それぞれに同じ値を代入する
            foreach (var textbox in OwnAddress2TextBoxes)
            {
                // If the layout has no OwnCorpAddress2 box, the sequence is empty and OwnAddress2
                // is simply not shown on this page.
                textbox.Data = OwnAddress2;
            }
            // 型で絞り込む
            var OwnTellTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.OwnCorpTel);
            // それぞれに同じ値を代入する
            foreach (var textbox in OwnTellTextBoxes)
            {
                // This matches LayoutControlType.OwnCorpTel, even though the local variable is spelled
                // differently.
                textbox.Data = OwnTel;
            }
            // 型で絞り込む
            var OwnFaxTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.OwnCorpFax);
            // それぞれに同じ値を代入する
            foreach (var textbox in OwnFaxTextBoxes)
            {
                // Like the telephone block above, this block uses the string text box type, so a
                // numeric view model tagged OwnCorpFax is ignored.
                textbox.Data = OwnFax;
            }
            // 型で絞り込む
            var SalesPersonTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.SalesPerson);
            // それぞれに同じ値を代入する
            foreach (var textbox in SalesPersonTextBoxes)
            {
                // The SalesPerson tag is distinct from CustomerSalesPerson further down, which
                // receives CustomerContactPerson instead.
                textbox.Data = SalesPerson;
            }
            // 型で絞り込む
            var BusinessNumberTitleTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindLabelViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CorpInvoiceNumber);
            // それぞれに同じ値を代入する
            foreach (var textBox in BusinessNumberTitleTextBoxes)
            {
                // This block and the next search StringBindLabelViewModel rather than the text-box
                // type, so a StringBindTextBoxViewModel tagged CorpInvoiceNumber is left
                // untouched.
                textBox.Data = BusinessNumberTitle;
            }
            // 型で絞り込む
            var BusinessNumberTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindLabelViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CorpInvoiceNumberVal);
            // それぞれに同じ値を代入する
            foreach (var textBox in BusinessNumberTextBoxes)
            {
                // BusinessNumber goes to labels tagged CorpInvoiceNumberVal, while
                // BusinessNumberTitle above goes to CorpInvoiceNumber. Swapping the two tags would
                // put the value where the title belongs.
                textBox.Data = BusinessNumber;
            }
            // 型で絞り込む
            var BankNameTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.BankName);
            // それぞれに同じ値を代入する
            foreach (var textbox in BankNameTextBoxes)
            {
                // Bank and branch fields start here. Each has its own tag, and all six go through
                // StringBindTextBoxViewModel.
                textbox.Data = BankName;
            }
            // 型で絞り込む
            var BankKanaTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.BankKanaName);
            // それぞれに同じ値を代入する
            foreach (var textbox in BankKanaTextBoxes)
            {
                // BankKana maps to the BankKanaName tag. Name and kana are separate controls, and
                // each receives only its own value.
                textbox.Data = BankKana;
            }
            // 型で絞り込む
            var BankCodeTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.BankCode);
            // それぞれに同じ値を代入する
            foreach (var textbox in BankCodeTextBoxes)
            {
                // BankCode uses the same string text box type as the name fields, so a
                // NumBindTextBoxViewModel tagged BankCode would be skipped.
                textbox.Data = BankCode;
            }
            // 型で絞り込む
            var BranchNameTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.BranchName);
            // それぞれに同じ値を代入する
            foreach (var textbox in BranchNameTextBoxes)
            {
                // The branch blocks mirror the three bank blocks (name, kana, code), each matched
                // on its own tag.
                textbox.Data = BranchName;
            }
            // 型で絞り込む
            var BranchKanaTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.BranchKanaName);
            // それぞれに同じ値を代入する
            foreach (var textbox in BranchKanaTextBoxes)
            {
                // BranchKana goes to boxes tagged BranchKanaName. A tag absent from the page
                // yields an empty sequence and no write.
                textbox.Data = BranchKana;
            }
            // 型で絞り込む
            var BranchCodeTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.BranchCode);
            // それぞれに同じ値を代入する
            foreach (var textbox in BranchCodeTextBoxes)
            {
                // BranchCode completes the branch group. The account blocks that follow use the
                // same string text box type.
                textbox.Data = BranchCode;
            }
            // 型で絞り込む
            var AccountTypeTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.AccountTypeString);
            // それぞれに同じ値を代入する
            foreach (var textbox in AccountTypeTextBoxes)
            {
                // AccountType is matched to the AccountTypeString tag and written through
                // StringBindTextBoxViewModel like the other account fields.
                textbox.Data = AccountType;
            }
            // 型で絞り込む
            var AccountNumberTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.AccountNumber);
            // それぞれに同じ値を代入する
            foreach (var textbox in AccountNumberTextBoxes)
            {
                // AccountNumber also goes through the string text box type, so any numeric view
                // model tagged AccountNumber keeps its earlier Data.
                textbox.Data = AccountNumber;
            }
            // 型で絞り込む
            var AccountNameTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.AccountName);
            // それぞれに同じ値を代入する
            foreach (var textbox in AccountNameTextBoxes)
            {
                // AccountName and AccountKana below use separate tags (AccountName and
                // AccountKanaName), so the name and its kana can sit in different places on the
                // layout.
                textbox.Data = AccountName;
            }
            // 型で絞り込む
            var AccountKanaTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.AccountKanaName);
            // それぞれに同じ値を代入する
            foreach (var textbox in AccountKanaTextBoxes)
            {
                // AccountKana goes to AccountKanaName boxes, closing the bank account group.
                textbox.Data = AccountKana;
            }
            // 型で絞り込む
            var CustomerCodeTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CustomerCode);
            // それぞれに同じ値を代入する
            foreach (var textbox in CustomerCodeTextBoxes)
            {
                // Customer fields start here. Every customer block targets
                // StringBindTextBoxViewModel.
                textbox.Data = CustomerCode;
            }
            // 型で絞り込む
            var CustomerNameTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CustomerName);
            // それぞれに同じ値を代入する
            foreach (var textbox in CustomerNameTextBoxes)
            {
                // CustomerName goes to boxes tagged CustomerName. The value is repeated into each
                // match, not split across them.
                textbox.Data = CustomerName;
            }
            // 型で絞り込む
            var CustomerZipTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CustomerPostCode);
            // それぞれに同じ値を代入する
            foreach (var textbox in CustomerZipTextBoxes)
            {
                // CustomerZip maps to the CustomerPostCode tag, so the property name and tag name
                // differ here.
                textbox.Data = CustomerZip;
            }
            // 型で絞り込む
            var CustomerAddress1TextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CustomerAddress1);
            // それぞれに同じ値を代入する
            foreach (var textbox in CustomerAddress1TextBoxes)
            {
                // Customer address lines use separate tags, as the own-company address does, and
                // each line reaches only its own boxes.
                textbox.Data = CustomerAddress1;
            }
            // 型で絞り込む
            var CustomerAddress2TextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CustomerAddress2);
            // それぞれに同じ値を代入する
            foreach (var textbox in CustomerAddress2TextBoxes)
            {
                // With no CustomerAddress2 box on the page, CustomerAddress2 is not displayed, and
                // this block makes no other change.
                textbox.Data = CustomerAddress2;
            }
            // 型で絞り込む
            var CustomerTelTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CustomerTel);
            // それぞれに同じ値を代入する
            foreach (var textbox in CustomerTelTextBoxes)
            {
                // CustomerTel goes to controls tagged CustomerTel.
                textbox.Data = CustomerTel;
            }
            // 型で絞り込む
            var CustomerFaxTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CustomerFax);
            // それぞれに同じ値を代入する
            foreach (var textbox in CustomerFaxTextBoxes)
            {
                // CustomerFax goes to controls tagged CustomerFax. A label-type view model with
                // this tag is not matched.
                textbox.Data = CustomerFax;
            }
            // 型で絞り込む
            var CustomerPositionTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CustomerSalesPersonTitle);
            // それぞれに同じ値を代入する
            foreach (var textbox in CustomerPositionTextBoxes)
            {
                // CustomerPosition is written to controls tagged CustomerSalesPersonTitle, so the
                // property and tag names differ.
                textbox.Data = CustomerPosition;
            }
            // 型で絞り込む
            var CustomerDepartmentTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CustomerSalesPersonDept);
            // それぞれに同じ値を代入する
            foreach (var textbox in CustomerDepartmentTextBoxes)
            {
                // CustomerDepartment is written to controls tagged CustomerSalesPersonDept.
                textbox.Data = CustomerDepartment;
            }
            // 型で絞り込む
            var CustomerContactPersonTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CustomerSalesPerson);
            // それぞれに同じ値を代入する
            foreach (var textbox in CustomerContactPersonTextBoxes)
            {
                // CustomerContactPerson goes to the CustomerSalesPerson tag, not to the
                // SalesPerson tag used earlier for SalesPerson.
                textbox.Data = CustomerContactPerson;
            }
            // 型で絞り込む
            var CustomerTitleTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CustomerSalesPersonHonor);
            // それぞれに同じ値を代入する
            foreach (var textbox in CustomerTitleTextBoxes)
            {
                // CustomerTitle is written to CustomerSalesPersonHonor boxes, ending the customer
                // group.
                textbox.Data = CustomerTitle;
            }
            // 型で絞り込む
            var TotalTextBoxes = page.GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.SumAmountNum);
            // それぞれに同じ値を代入する
            foreach (var textbox in TotalTextBoxes)
            {
                // The amount fields use numeric view models from here on. Total, ConsumptionTax,
                // GensenZeigaku and TotalWithoutTax go to NumBindLabelViewModel, so a
                // NumBindTextBoxViewModel carrying one of these tags is not updated.
                textbox.Data = Total;
            }
            // 型で絞り込む
            var ConsumptionTaxTextBoxes = page.GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.ConsumptionTax);
            // それぞれに同じ値を代入する
            foreach (var textbox in ConsumptionTaxTextBoxes)
            {
                // ConsumptionTax goes to labels tagged ConsumptionTax.
                textbox.Data = ConsumptionTax;
            }
            // 型で絞り込む
            var GensenZeigakuTextBoxes = page.GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.WithholdingTax);
            // それぞれに同じ値を代入する
            foreach (var textbox in GensenZeigakuTextBoxes)
            {
                // GensenZeigaku is written to labels tagged WithholdingTax.
                textbox.Data = GensenZeigaku;
            }
            // 型で絞り込む
            var TotalWithoutTaxTextBoxes = page.GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.AfterTaxFee);
            // それぞれに同じ値を代入する
            foreach (var textbox in TotalWithoutTaxTextBoxes)
            {
                // TotalWithoutTax is written to labels tagged AfterTaxFee, so searching by the
                // property name alone will not reveal this pairing.
                textbox.Data = TotalWithoutTax;
            }
            // 型で絞り込む
            var RecieptPriceTextBoxes = page.GetControlsAllWithRecursive().OfType<NumBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.ReceiptFee);
            // それぞれに同じ値を代入する
            foreach (var textbox in RecieptPriceTextBoxes)
            {
                // RecieptPrice, RecieptIncludedTax and PrevTotal switch to
                // NumBindTextBoxViewModel, so a label view model tagged ReceiptFee,
                // ReceiptConsumptionTax or PreviousSeikyuFee is skipped.
                textbox.Data = RecieptPrice;
            }
            // 型で絞り込む
            var RecieptIncludedTaxTextBoxes = page.GetControlsAllWithRecursive().OfType<NumBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.ReceiptConsumptionTax);
            // それぞれに同じ値を代入する
            foreach (var textbox in RecieptIncludedTaxTextBoxes)
            {
                // RecieptIncludedTax goes to text boxes tagged ReceiptConsumptionTax.
                textbox.Data = RecieptIncludedTax;
            }
            // 型で絞り込む
            var PrevTotalTextBoxes = page.GetControlsAllWithRecursive().OfType<NumBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.PreviousSeikyuFee);
            // それぞれに同じ値を代入する
            foreach (var textbox in PrevTotalTextBoxes)
            {
                // PrevTotal goes to text boxes tagged PreviousSeikyuFee.
                textbox.Data = PrevTotal;
            }
            // 型で絞り込む
            var PaidMoneyTextBoxes = page.GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.PaymendFee);
            // それぞれに同じ値を代入する
            foreach (var textbox in PaidMoneyTextBoxes)
            {
                // The type returns to NumBindLabelViewModel for PaidMoney, CarryOver, ThisBuy and
                // ThisTotal. Within the amounts it runs label, text box, label, so changing a
                // control's view-model type in a layout means changing the OfType call here too.
                textbox.Data = PaidMoney;
            }
            // 型で絞り込む
            var CarryOverTextBoxes = page.GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CarriedOverFee);
            // それぞれに同じ値を代入する
            foreach (var textbox in CarryOverTextBoxes)
            {
                // CarryOver is written to labels tagged CarriedOverFee.
                textbox.Data = CarryOver;
            }
            // 型で絞り込む
            var ThisBuyTextBoxes = page.GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.TotalPruchaseFee);
            // それぞれに同じ値を代入する
            foreach (var textbox in ThisBuyTextBoxes)
            {
                // ThisBuy is written to labels tagged TotalPruchaseFee.
                textbox.Data = ThisBuy;
            }
            // 型で絞り込む
            var ThisTotalTextBoxes = page.GetControlsAllWithRecursive().OfType<NumBindLabelViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.CurrenstSeikyuFee);
            // それぞれに同じ値を代入する
            foreach (var textbox in ThisTotalTextBoxes)
            {
                // ThisTotal is written to labels tagged CurrenstSeikyuFee, the last of the numeric
                // blocks.
                textbox.Data = ThisTotal;
            }
            // 型で絞り込む
            var QuoteSubjectTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.QuoteSubject);
            // それぞれに同じ値を代入する
            foreach (var textbox in QuoteSubjectTextBoxes)
            {
                // The quote fields go back to StringBindTextBoxViewModel.
                textbox.Data = QuoteSubject;
            }
            // 型で絞り込む
            var QuoteDeliveryDueDateTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.QuoteDeliveryDueDate);
            // それぞれに同じ値を代入する
            foreach (var textbox in QuoteDeliveryDueDateTextBoxes)
            {
                // QuoteDeliveryDueDate goes through the string text box type, not the
                // DateBindTextBoxViewModel used for FormDate, so a date-type view model tagged
                // QuoteDeliveryDueDate is not found.
                textbox.Data = QuoteDeliveryDueDate;
            }
            // 型で絞り込む
            var QuoteDealProcessTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.QuoteDealProcess);
            // それぞれに同じ値を代入する
            foreach (var textbox in QuoteDealProcessTextBoxes)
            {
                // QuoteDealProcess goes to boxes tagged QuoteDealProcess.
                textbox.Data = QuoteDealProcess;
            }
            // 型で絞り込む
            var QuoteDeliveryPlaceTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.QuoteDeliveryPlace);
            // それぞれに同じ値を代入する
            foreach (var textbox in QuoteDeliveryPlaceTextBoxes)
            {
                // QuoteDeliveryPlace goes to boxes tagged QuoteDeliveryPlace.
                textbox.Data = QuoteDeliveryPlace;
            }
            // 型で絞り込む
            var QuoteExpirationDateTextBoxes = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>()
                .Where(s => s.LayoutControlType == LayoutControlType.QuoteExpirationDate);
            // それぞれに同じ値を代入する
            foreach (var textbox in QuoteExpirationDateTextBoxes)
            {
                // QuoteExpirationDate is also written as a string. It is the last fixed field, and
                // the four Sync calls that follow run only after every fixed field above has been
                // written.
                textbox.Data = QuoteExpirationDate;
            }
            // ハンコのデータを設定
            SyncSalesPersonSeals(page);
            // オプション文字列項目のデータを設定
            SyncOptionalStrings(page);
            // オプション数値項目のデータを設定
            SyncOptionalNumbers(page);
            // オプション日付項目のデータを設定
            SyncOptionalDates(page);
        }
        #endregion
    }
}
