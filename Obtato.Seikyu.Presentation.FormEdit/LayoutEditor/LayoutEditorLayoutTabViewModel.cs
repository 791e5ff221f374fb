/*
 * Builds the layout editor's toolbox once, in the constructor, as a two-level tree. There are nine
 * folder entries, for parts, detail, form, own company, bank account, customer, amount, quote and
 * registration number, and each holds one draggable entry per control type. Folders and parts are
 * both DragSourceControlViewModel objects, told apart by IsDirectory, and the view reads them
 * through ToolBoxItems. Nothing in this class changes the tree after the constructor has finished.
 */
using System.Collections.ObjectModel;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウトエディタのレイアウトタブ。キャンバスへドラッグして置く部品 (ツールボックス) を、
    /// 種類ごとのフォルダーに分けて持つ。ドラッグの開始は LayoutEditorLayoutTabView が行う。
    /// </summary>
    public class LayoutEditorLayoutTabViewModel : FormEditChildViewModel
    {
        /// <summary>
        /// ツールボックスの部品
        /// </summary>
        private readonly ObservableCollection<DragSourceControlViewModel> _toolBoxItems = new ObservableCollection<DragSourceControlViewModel>();

        public LayoutEditorLayoutTabViewModel()
        {
            DisplayName = "レイアウト";

            // フォルダーと部品の並びは LayoutControlType の並びのとおり。最初のフォルダー (部品) だけ開いておく
            AddDirectory("部品", true,
                LayoutControlType.Textbox, LayoutControlType.NumberTextbox, LayoutControlType.DateTextbox,
                LayoutControlType.Line, LayoutControlType.Label, LayoutControlType.Rectangle, LayoutControlType.Table,
                LayoutControlType.PageNumberLabel, LayoutControlType.Image, LayoutControlType.LeftAlignPanel);
            // Each control type is listed in only one folder. For example, SalesPerson sits under
            // own company, while the CustomerSalesPerson types sit under customer.
            AddDirectory("明細", false,
                LayoutControlType.DetailDate, LayoutControlType.DetailNo, LayoutControlType.ProductCode,
                LayoutControlType.ProductName, LayoutControlType.DetailUnit, LayoutControlType.DetailQuantity,
                LayoutControlType.DetailPrice, LayoutControlType.DetailFee, LayoutControlType.DetailRemarks,
                LayoutControlType.DetailTaxKbnString);
            AddDirectory("帳票", false,
                LayoutControlType.Date, LayoutControlType.No, LayoutControlType.Abstract);
            AddDirectory("自社", false,
                LayoutControlType.OwnCorpName, LayoutControlType.OwnCorpPostCode, LayoutControlType.OwnCorpAddress1,
                LayoutControlType.OwnCorpAddress2, LayoutControlType.OwnCorpTel, LayoutControlType.OwnCorpFax,
                LayoutControlType.SalesPerson, LayoutControlType.CorpSeals);
            AddDirectory("振込先", false,
                LayoutControlType.BankName, LayoutControlType.BankKanaName, LayoutControlType.BankCode,
                LayoutControlType.BranchName, LayoutControlType.BranchKanaName, LayoutControlType.BranchCode,
                LayoutControlType.AccountTypeString, LayoutControlType.AccountNumber, LayoutControlType.AccountName,
                LayoutControlType.AccountKanaName);
            AddDirectory("得意先", false,
                LayoutControlType.CustomerCode, LayoutControlType.CustomerName, LayoutControlType.CustomerPostCode,
                LayoutControlType.CustomerAddress1, LayoutControlType.CustomerAddress2, LayoutControlType.CustomerTel,
                LayoutControlType.CustomerFax, LayoutControlType.CustomerSalesPersonTitle,
                LayoutControlType.CustomerSalesPersonDept, LayoutControlType.CustomerSalesPerson,
                LayoutControlType.CustomerSalesPersonHonor);
            AddDirectory("金額", false,
                LayoutControlType.SumAmountNum, LayoutControlType.ConsumptionTax, LayoutControlType.WithholdingTax,
                LayoutControlType.AfterTaxFee, LayoutControlType.ReceiptFee, LayoutControlType.ReceiptConsumptionTax,
                LayoutControlType.PreviousSeikyuFee, LayoutControlType.PaymendFee, LayoutControlType.CarriedOverFee,
                LayoutControlType.TotalPruchaseFee, LayoutControlType.CurrenstSeikyuFee);
            AddDirectory("見積", false,
                LayoutControlType.QuoteSubject, LayoutControlType.QuoteDeliveryDueDate,
                LayoutControlType.QuoteDealProcess, LayoutControlType.QuoteDeliveryPlace,
                LayoutControlType.QuoteExpirationDate);
            AddDirectory("登録番号", false,
                LayoutControlType.CorpInvoiceNumber, LayoutControlType.CorpInvoiceNumberVal);
        }

        /// <summary>
        /// ツールボックスの部品 (フォルダーの下に部品)
        /// </summary>
        public ObservableCollection<DragSourceControlViewModel> ToolBoxItems
        {
            // Only a getter is exposed, so the view always sees the same collection instance that
            // the constructor filled.
            get { return _toolBoxItems; }
        }

        /// <summary>
        /// フォルダーを作り、種類ごとの部品を入れる
        /// </summary>
        private void AddDirectory(string name, bool isExpanded, params LayoutControlType[] controlTypes)
        {
            // A folder entry has a name, IsDirectory and its expanded state. It sets no
            // LayoutControlType of its own.
            var directory = new DragSourceControlViewModel
            {
                DisplayName = name,
                IsDirectory = true,
                IsExpanded = isExpanded,
            };
            // Children follow the order of controlTypes. An empty list would give an empty folder.
            foreach (var controlType in controlTypes)
            {
                // 表示名、アイコン、ツールチップは種類から決まる
                directory.Children.Add(new DragSourceControlViewModel { LayoutControlType = controlType });
            }
            // Folders are appended, so the order of the calls decides their position in
            // ToolBoxItems.
            _toolBoxItems.Add(directory);
        }
    }
}
