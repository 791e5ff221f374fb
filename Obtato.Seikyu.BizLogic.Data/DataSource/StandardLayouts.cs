/*
 * Builds the six built-in A4 layouts, one for each form type, that a new data file starts with.
 * Create yields them in a fixed order. Each per-form method starts from NewSectionLayout or
 * NewTileLayout, which both call SetLayout for the shared page, theme and flag settings. It then
 * fills the layout's control collection through shared block builders such as AddFormHeader,
 * AddBank, AddSummary, AddFormFooter and ItemTable. Every box is positioned in centimetres through
 * Place, which converts with Cm and sets font, alignment and frame lines. It is then added through
 * Add, which gives it a Z order from the collection's current count. Section layouts put their
 * controls on FirstPage.Controls; tile layouts put them on the layout's own Controls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;

namespace Obtato.Seikyu.BizLogic.Data.DataSource
{
    /// <summary>
    /// 新しいデータのひな形 (template.SD22) が持つ標準レイアウトです。帳票の種類ごとに一つ、「いつも使う」レイアウトとして作ります。
    /// 帳票編集は見積書・納品書請求書・請求明細書をセクションのページ、領収証・宛名ラベル・合計請求書をタイルのページで表示するため、
    /// 前の三つはセクションレイアウト (2 ページ目以降も 1 ページ目の部品で印刷)、後の三つはタイルレイアウトにします。
    /// 部品は帳票編集がデータを流し込む形で置きます: 流し込む項目は Data に LayoutControlType の名前を持ち、
    /// 文字列・日付・領収金額などはテキストボックス (DataType Set)、合計や消費税などの集計は集計ラベル、見出しはラベル (DataType String)、
    /// 明細は表の明細行のボックスです。位置と大きさはレイアウトの単位 (1/96 インチ) で、ここでは cm から換算します。
    /// 標準レイアウトは編集できず (CanChange false)、利用者はコピーして変更します。
    /// </summary>
    internal static class StandardLayouts
    {
        /// <summary>
        /// 標準レイアウトの更新日時。標準レイアウトを直したときは進めます (既存のデータには DataFile.EnsureLayoutTemplateLatest が反映します)。
        /// </summary>
        internal static readonly DateTime ModifiedDate = new DateTime(2026, 1, 1);

        /// <summary>
        /// These IDs are constants that SetLayout copies into each layout, so every run of Create
        /// gives each form type's standard layout the same ID.
        /// </summary>
        internal static readonly Guid QuoteID = new Guid("{83144DA3-FA68-4452-A5A4-D2F17258AC1D}");
        internal static readonly Guid DeliveryInvoiceID = new Guid("{C550A353-0054-423D-964C-DC9A0548C50B}");
        internal static readonly Guid DetailedID = new Guid("{48B0114E-EE39-47C7-99A9-9479E06D245D}");
        internal static readonly Guid ReceiptID = new Guid("{8CE392E3-E7EB-49D9-A0CE-56690D7A0303}");
        internal static readonly Guid AddressLabelID = new Guid("{45CC7B12-1FC3-40C9-8B58-BE9998FDAD90}");
        internal static readonly Guid TotalSheetID = new Guid("{55A762BA-253C-4172-B5A9-80584044AC48}");

        /// <summary>帳票編集が新しい部品に使う書体</summary>
        private const string FontName = "MS Mincho";
        /// <summary>
        /// This is the default fontSize argument of Place. Titles, names and amounts pass larger
        /// values, such as 24, 16, 14 or 20.
        /// </summary>
        private const double FontSize = 12d;

        /// <summary>表の行の高さ (cm)</summary>
        private const double RowHeight = 0.7d;

        /// <summary>
        /// 標準レイアウトを帳票の種類の順に作ります。
        /// </summary>
        internal static IEnumerable<LayoutBase> Create()
        {
            // Create is an iterator, so each layout is built only when the sequence is enumerated,
            // and each enumeration builds new layout and control objects.
            yield return Quote();
            yield return DeliveryInvoice();
            yield return Detailed();
            yield return Receipt();
            yield return AddressLabel();
            yield return TotalSheet();
        }

        #region 帳票の種類ごとのレイアウト

        /// <summary>見積書: 表題、番号・日付、得意先、自社、見積条件、金額、明細表、備考</summary>
        private static SectionLayout Quote()
        {
            // The section layout has SectionCount 1, so all of the quote's controls go on
            // FirstPage.
            var layout = NewSectionLayout(QuoteID, FormType.Quote, "見積書");
            var controls = layout.FirstPage.Controls;
            AddFormHeader(controls, "御見積書", "下記の通りお見積り申し上げます。");

            var conditions = new[]
            {
                Tuple.Create("件名", LayoutControlType.QuoteSubject),
                Tuple.Create("納入期限", LayoutControlType.QuoteDeliveryDueDate),
                Tuple.Create("取引方法", LayoutControlType.QuoteDealProcess),
                Tuple.Create("納入場所", LayoutControlType.QuoteDeliveryPlace),
                Tuple.Create("有効期限", LayoutControlType.QuoteExpirationDate),
            };
            // The condition rows start at 7.5 cm, below the greeting line that AddFormHeader puts
            // at 6.6 cm. Five rows of 0.6 cm land at 7.5, 8.1, 8.7, 9.3 and 9.9 and end at 10.5
            // cm, just above the summary at 11.0 cm.
            var y = 7.5d;
            foreach (var condition in conditions)
            {
                // The heading label spans 1.5–3.7 cm and its field starts at exactly 3.7 cm. The
                // field is 7.3 cm wide, so it ends at 11.0 cm, the right edge of the customer
                // block.
                Add(controls, Place(Text(condition.Item1), 1.5, y, 2.2, 0.6));
                Add(controls, Place(Field(condition.Item2), 3.7, y, 7.3, 0.6, frame: Frame.Underline));
                y += 0.6d;
            }

            // Cell widths of 4 + 4 + 5 cm start at x 1.5 and so end at 14.5 cm. Only the final
            // total gets the yen prefix.
            AddSummary(controls, 11.0,
                SummaryCell("小計", 4.0, Amount(LayoutControlType.AfterTaxFee, NumberPrefix.None)),
                SummaryCell("消費税", 4.0, Amount(LayoutControlType.ConsumptionTax, NumberPrefix.None)),
                SummaryCell("御見積金額", 5.0, Amount(LayoutControlType.SumAmountNum, NumberPrefix.Yen)));
            // With 17 item rows plus a header and a footer, the table is 19 × 0.7 = 13.3 cm tall.
            // Starting at 13.0 cm, it ends at 26.3 cm, just above the notes that AddFormFooter
            // places at 26.6 cm. Index 4 of ItemColumns is 金額, so the footer total sits under the
            // amounts.
            Add(controls, ItemTable(13.0, 17, ItemColumns(), 4));
            AddFormFooter(controls);
            return layout;
        }

        /// <summary>納品書・請求書: 表題、番号・日付、得意先、自社、振込先、金額、明細表、備考</summary>
        private static SectionLayout DeliveryInvoice()
        {
            // The layout is named 請求書 although its form type is DeliveryInvoice. Its header title
            // is also 請求書.
            var layout = NewSectionLayout(DeliveryInvoiceID, FormType.DeliveryInvoice, "請求書");
            var controls = layout.FirstPage.Controls;
            AddFormHeader(controls, "請求書", "下記の通りご請求申し上げます。");
            // The bank block takes three 0.6 cm rows from 7.5 to 9.3 cm, the space the quote uses
            // for its conditions.
            AddBank(controls, 7.5);
            AddSummary(controls, 11.0,
                SummaryCell("小計", 4.0, Amount(LayoutControlType.AfterTaxFee, NumberPrefix.None)),
                SummaryCell("消費税", 4.0, Amount(LayoutControlType.ConsumptionTax, NumberPrefix.None)),
                SummaryCell("御請求金額", 5.0, Amount(LayoutControlType.SumAmountNum, NumberPrefix.Yen)));
            Add(controls, ItemTable(13.0, 17, ItemColumns(), 4));
            AddFormFooter(controls);
            return layout;
        }

        /// <summary>請求明細書: 表題、番号・日付、得意先、自社、振込先、前回請求額から今回請求額までの集計、日付と伝票番号のある明細表、備考</summary>
        private static SectionLayout Detailed()
        {
            var layout = NewSectionLayout(DetailedID, FormType.Detailed, "請求明細書");
            var controls = layout.FirstPage.Controls;
            AddFormHeader(controls, "請求書", "下記の通りご請求申し上げます。");
            AddBank(controls, 7.5);
            // Six summary cells of 3 cm each span 18 cm from x 1.5, the same width as the title,
            // the table and the notes.
            AddBillingSummary(controls, 11.0);

            // These column widths sum to 1.6 + 2.0 + 6.0 + 1.6 + 1.1 + 2.3 + 3.4 = 18.0 cm, so
            // this table is as wide as the one built from ItemColumns.
            var columns = new[]
            {
                Column("日付", 1.6, Item(LayoutControlType.DetailDate, BoxFormatType.Date, HorizontalAlignment.Center, "MM/dd")),
                Column("伝票番号", 2.0, Item(LayoutControlType.DetailNo, BoxFormatType.UserDefined, HorizontalAlignment.Center)),
                Column("品名", 6.0, Item(LayoutControlType.ProductName, BoxFormatType.UserDefined, HorizontalAlignment.Left)),
                Column("数量", 1.6, Item(LayoutControlType.DetailQuantity, BoxFormatType.Num, HorizontalAlignment.Right)),
                Column("単位", 1.1, Item(LayoutControlType.DetailUnit, BoxFormatType.UserDefined, HorizontalAlignment.Center)),
                Column("単価", 2.3, Item(LayoutControlType.DetailPrice, BoxFormatType.Num, HorizontalAlignment.Right)),
                Column("金額", 3.4, Item(LayoutControlType.DetailFee, BoxFormatType.Num, HorizontalAlignment.Right)),
            };
            // Index 6 is 金額, so the footer total goes under the amounts and 合計 under 単価 at index
            // 5.
            Add(controls, ItemTable(13.0, 17, columns, 6));
            AddFormFooter(controls);
            return layout;
        }

        /// <summary>領収証: A4 に縦 3 枚。表題、番号・日付、宛名、金額、但し書き、内消費税、自社</summary>
        private static TileLayout Receipt()
        {
            // The layout is a single column of three tiles. The controls describe one tile: the
            // lowest row, the TEL/FAX line of AddOwnCompany, ends at 5.8 + 2.5 + 0.6 = 8.9 cm,
            // inside a third of the 29.7 cm A4 height.
            var layout = NewTileLayout(ReceiptID, FormType.Receipt, "領収証", 1, 3);
            var controls = layout.Controls;
            // The title spans 7.45–13.45 cm, centring it near the 10.5 cm middle of the A4 width.
            Add(controls, Place(Text("領収証"), 7.45, 0.6, 6.0, 1.0, 24d, HorizontalAlignment.Center, true));
            Add(controls, Place(Field(LayoutControlType.No, "No. "), 14.9, 0.6, 5.0, 0.6, align: HorizontalAlignment.Right));
            Add(controls, Place(DateField(LayoutControlType.Date), 14.9, 1.2, 5.0, 0.6, align: HorizontalAlignment.Right));

            // The name (1.0–10.0 cm) and the honorific (10.0–11.5 cm) touch and are both
            // underlined, so they read as one underlined line.
            Add(controls, Place(Field(LayoutControlType.CustomerName), 1.0, 2.2, 9.0, 0.8, 16d, frame: Frame.Underline));
            Add(controls, Place(Field(LayoutControlType.CustomerSalesPersonHonor), 10.0, 2.2, 1.5, 0.8, 16d, frame: Frame.Underline));

            Add(controls, Place(Text("金額"), 1.0, 3.4, 2.0, 1.0, 14d, HorizontalAlignment.Center));
            // The received amount uses NumberField, an editable TextBox, rather than the Amount
            // counting label. It is framed by a yen prefix and a hyphen suffix.
            Add(controls, Place(NumberField(LayoutControlType.ReceiptFee, NumberPrefix.Yen, NumberSuffix.Hyphen), 3.0, 3.4, 8.5, 1.0, 20d, HorizontalAlignment.Center, true, Frame.Underline));
            Add(controls, Place(Text("但し"), 1.0, 4.8, 1.5, 0.6));
            Add(controls, Place(Field(LayoutControlType.Abstract), 2.5, 4.8, 9.0, 0.6, frame: Frame.Underline));
            Add(controls, Place(Text("上記正に領収いたしました。"), 1.0, 5.5, 10.5, 0.6));
            Add(controls, Place(Text("内消費税"), 1.0, 6.4, 2.0, 0.6));
            Add(controls, Place(NumberField(LayoutControlType.ReceiptConsumptionTax, NumberPrefix.Yen, NumberSuffix.None), 3.0, 6.4, 3.5, 0.6, align: HorizontalAlignment.Right, frame: Frame.Underline));

            // The company block is called without the sales-person row, so it ends with TEL/FAX at
            // 8.9 cm. At x 12.9 it is 7.0 cm wide, ending at 19.9 cm.
            AddOwnCompany(controls, 12.9, 5.8, false);
            return layout;
        }

        /// <summary>宛名ラベル: A4 に 2 列 3 段の 6 面。得意先の郵便番号、住所、名前、部署、担当者、敬称</summary>
        private static TileLayout AddressLabel()
        {
            // The layout is two columns by three rows of tiles. Its controls reach at most 9.4 cm
            // across and 5.0 cm down, so they describe one label.
            var layout = NewTileLayout(AddressLabelID, FormType.AddressList6, "宛名ラベル", 2, 3);
            var controls = layout.Controls;
            // The "〒" prefix is put in front of the postcode through StringPrefix.
            Add(controls, Place(Field(LayoutControlType.CustomerPostCode, "〒"), 1.0, 1.0, 3.0, 0.6));
            Add(controls, Place(Field(LayoutControlType.CustomerAddress1), 1.0, 1.7, 8.4, 0.6));
            Add(controls, Place(Field(LayoutControlType.CustomerAddress2), 1.0, 2.3, 8.4, 0.6));
            // The name row is 0.8 cm tall with a 16 pt font, so the next row starts at 4.4 cm,
            // leaving a gap below 4.2 cm.
            Add(controls, Place(Field(LayoutControlType.CustomerName), 1.0, 3.4, 8.4, 0.8, 16d));
            Add(controls, Place(Field(LayoutControlType.CustomerSalesPersonDept), 1.0, 4.4, 3.2, 0.6));
            Add(controls, Place(Field(LayoutControlType.CustomerSalesPerson), 4.3, 4.4, 3.6, 0.6));
            // Department (1.0–4.2 cm), person (4.3–7.9 cm) and honorific (8.0–9.4 cm) share one
            // row.
            Add(controls, Place(Field(LayoutControlType.CustomerSalesPersonHonor), 8.0, 4.4, 1.4, 0.6));
            return layout;
        }

        /// <summary>合計請求書 (請求明細書の集計を一枚で): 表題、番号・日付、得意先、自社、振込先、前回請求額から今回請求額までの集計表、備考</summary>
        private static TileLayout TotalSheet()
        {
            // A single 1 × 1 tile makes this a one-page layout. It has no item table, and it uses
            // AddNotes directly instead of AddFormFooter, so it has no page-number label.
            var layout = NewTileLayout(TotalSheetID, FormType.集計表, "合計請求書", 1, 1);
            var controls = layout.Controls;
            AddFormHeader(controls, "合計請求書", "下記の通りご請求申し上げます。");
            AddBank(controls, 7.5);
            AddBillingSummary(controls, 11.0);
            // The billing summary occupies 11.0 + 0.6 + 0.9 = 12.5 cm, so the notes at 13.0 cm
            // start just below it.
            AddNotes(controls, 13.0);
            return layout;
        }

        #endregion

        #region 部品のまとまり

        /// <summary>
        /// 表題、帳票番号と日付 (右上)、得意先 (左)、あいさつ文、自社 (右)
        /// </summary>
        private static void AddFormHeader(ObservableCollection<LayoutControlBase> controls, string title, string greeting)
        {
            // The title spans 1.5–19.5 cm. The own-company block ends at the same right edge.
            Add(controls, Place(Text(title), 1.5, 1.2, 18.0, 1.2, 24d, HorizontalAlignment.Center, true));
            // The number and date boxes are right-aligned within 14.5–19.5 cm, above the
            // own-company block that starts at 4.8 cm.
            Add(controls, Place(Field(LayoutControlType.No, "No. "), 14.5, 2.8, 5.0, 0.6, align: HorizontalAlignment.Right));
            Add(controls, Place(DateField(LayoutControlType.Date), 14.5, 3.4, 5.0, 0.6, align: HorizontalAlignment.Right));

            // The customer block on the left runs from 2.8 to 6.3 cm. Its right edge is 11.0 cm.
            Add(controls, Place(Field(LayoutControlType.CustomerPostCode, "〒"), 1.5, 2.8, 3.0, 0.6));
            Add(controls, Place(Field(LayoutControlType.CustomerAddress1), 1.5, 3.4, 9.5, 0.6));
            Add(controls, Place(Field(LayoutControlType.CustomerAddress2), 1.5, 4.0, 9.5, 0.6));
            // The name (8.0 cm) and the honorific (1.5 cm) meet at 9.5 cm and end at 11.0 cm,
            // matching the 9.5 cm address lines that start at 1.5 cm.
            Add(controls, Place(Field(LayoutControlType.CustomerName), 1.5, 4.8, 8.0, 0.8, 16d, frame: Frame.Underline));
            Add(controls, Place(Field(LayoutControlType.CustomerSalesPersonHonor), 9.5, 4.8, 1.5, 0.8, 16d, frame: Frame.Underline));
            Add(controls, Place(Field(LayoutControlType.CustomerSalesPersonDept), 1.5, 5.7, 4.5, 0.6));
            Add(controls, Place(Field(LayoutControlType.CustomerSalesPerson), 6.0, 5.7, 4.5, 0.6));
            Add(controls, Place(Text(greeting), 1.5, 6.6, 9.5, 0.6));

            // With the sales-person row included, the company rows sit at 4.8, 5.5, 6.1, 6.7, 7.3
            // and 7.9 cm and end at 8.5 cm. They are kept right of 12.5 cm, so they do not collide
            // with the blocks placed from 7.5 cm on the left.
            AddOwnCompany(controls, 12.5, 4.8, true);
        }

        /// <summary>
        /// 自社名、郵便番号、住所、TEL・FAX、(担当者)
        /// </summary>
        private static void AddOwnCompany(ObservableCollection<LayoutControlBase> controls, double x, double y, bool withSalesPerson)
        {
            // The name row is 0.7 cm tall, so the next row starts at y + 0.7 and each later row
            // steps by 0.6 cm.
            Add(controls, Place(Field(LayoutControlType.OwnCorpName), x, y, 7.0, 0.7, 14d, bold: true));
            Add(controls, Place(Field(LayoutControlType.OwnCorpPostCode, "〒"), x, y + 0.7, 3.0, 0.6));
            Add(controls, Place(Field(LayoutControlType.OwnCorpAddress1), x, y + 1.3, 7.0, 0.6));
            Add(controls, Place(Field(LayoutControlType.OwnCorpAddress2), x, y + 1.9, 7.0, 0.6));
            Add(controls, Place(Field(LayoutControlType.OwnCorpTel, "TEL "), x, y + 2.5, 3.5, 0.6));
            // FAX starts at x + 3.5, directly after the 3.5 cm TEL box, so together they fill the
            // block's 7.0 cm width.
            Add(controls, Place(Field(LayoutControlType.OwnCorpFax, "FAX "), x + 3.5, y + 2.5, 3.5, 0.6));
            if (withSalesPerson)
            {
                // This row appears only when withSalesPerson is true; the header passes true and
                // the receipt passes false.
                Add(controls, Place(Field(LayoutControlType.SalesPerson, "担当 "), x, y + 3.1, 7.0, 0.6));
            }
        }

        /// <summary>
        /// 振込先 (銀行名、支店名、口座種類、口座番号、口座名義)
        /// </summary>
        private static void AddBank(ObservableCollection<LayoutControlBase> controls, double y)
        {
            // The label sits at 1.5–3.7 cm and the fields are indented to 3.7 cm. Their rows are
            // bank and branch (3.7–7.3 and 7.4–11.0), account type and number (3.7–5.3 and
            // 5.4–8.0), and account name (3.7–11.0).
            Add(controls, Place(Text("お振込先"), 1.5, y, 2.2, 0.6));
            Add(controls, Place(Field(LayoutControlType.BankName), 3.7, y, 3.6, 0.6));
            Add(controls, Place(Field(LayoutControlType.BranchName), 7.4, y, 3.6, 0.6));
            Add(controls, Place(Field(LayoutControlType.AccountTypeString), 3.7, y + 0.6, 1.6, 0.6));
            Add(controls, Place(Field(LayoutControlType.AccountNumber), 5.4, y + 0.6, 2.6, 0.6));
            Add(controls, Place(Field(LayoutControlType.AccountName), 3.7, y + 1.2, 7.3, 0.6));
        }

        /// <summary>
        /// 請求明細書と合計請求書の集計: 前回御請求額、御入金額、繰越金額、今回御買上額、消費税、今回御請求額
        /// </summary>
        private static void AddBillingSummary(ObservableCollection<LayoutControlBase> controls, double y)
        {
            // Only the previous billed amount uses NumberField, an editable TextBox; the other
            // five are Amount counting labels. Only the final amount carries the yen prefix.
            AddSummary(controls, y,
                SummaryCell("前回御請求額", 3.0, NumberField(LayoutControlType.PreviousSeikyuFee, NumberPrefix.None, NumberSuffix.None)),
                SummaryCell("御入金額", 3.0, Amount(LayoutControlType.PaymendFee, NumberPrefix.None)),
                SummaryCell("繰越金額", 3.0, Amount(LayoutControlType.CarriedOverFee, NumberPrefix.None)),
                SummaryCell("今回御買上額", 3.0, Amount(LayoutControlType.TotalPruchaseFee, NumberPrefix.None)),
                SummaryCell("消費税", 3.0, Amount(LayoutControlType.ConsumptionTax, NumberPrefix.None)),
                SummaryCell("今回御請求額", 3.0, Amount(LayoutControlType.CurrenstSeikyuFee, NumberPrefix.Yen)));
        }

        /// <summary>
        /// 金額の集計欄: 左から順に、枠付きの見出し (上段) と金額 (下段) を並べます。
        /// </summary>
        private static void AddSummary(ObservableCollection<LayoutControlBase> controls, double y, params Tuple<string, double, TextBoxBase>[] cells)
        {
            // The cells are packed left to right from x 1.5, with x advanced by each width. For
            // example, the quote's 4, 4 and 5 cm cells start at 1.5, 5.5 and 9.5 cm.
            var x = 1.5d;
            foreach (var cell in cells)
            {
                // The boxed heading is 0.6 cm tall and the boxed amount below it is 0.9 cm tall,
                // so every summary row is 1.5 cm high.
                Add(controls, Place(Text(cell.Item1), x, y, cell.Item2, 0.6, align: HorizontalAlignment.Center, frame: Frame.Box));
                // Place sets the amount box's font to 14 and its alignment to right-aligned,
                // whatever the box had before.
                Add(controls, Place(cell.Item3, x, y + 0.6, cell.Item2, 0.9, 14d, HorizontalAlignment.Right, frame: Frame.Box));
                x += cell.Item2;
            }
        }

        /// <summary>集計欄の一つ (見出し、幅 cm、金額のボックス)</summary>
        private static Tuple<string, double, TextBoxBase> SummaryCell(string title, double width, TextBoxBase amount)
        {
            return Tuple.Create(title, width, amount);
        }

        /// <summary>
        /// 備考欄 (摘要) とページ番号
        /// </summary>
        private static void AddFormFooter(ObservableCollection<LayoutControlBase> controls)
        {
            // The notes heading spans 26.6–27.2 cm and the notes body 27.2–28.4 cm. The page label
            // at 28.6–29.1 cm still fits within the 29.7 cm A4 height.
            AddNotes(controls, 26.6);
            var page = Place(new PageLabel(), 16.5, 28.6, 3.0, 0.5, 10d, HorizontalAlignment.Right);
            // Data is assigned after Place because Place sets only position, font and lines. The
            // page label's BoxData is therefore set here.
            page.Data = new BoxData { DataType = BoxDataType.String, FormatType = BoxFormatType.Pagination, FormatString = "CurrentSlashTotal" };
            Add(controls, page);
        }

        /// <summary>
        /// The notes are a boxed 0.6 cm heading and a boxed 1.2 cm body, both 18 cm wide from x
        /// 1.5, so the block is 1.8 cm tall from y.
        /// </summary>
        private static void AddNotes(ObservableCollection<LayoutControlBase> controls, double y)
        {
            Add(controls, Place(Text("備考"), 1.5, y, 18.0, 0.6, frame: Frame.Box));
            var notes = Place(Field(LayoutControlType.Abstract), 1.5, y + 0.6, 18.0, 1.2, frame: Frame.Box);
            // Place always centres text vertically, so this line must come after Place to make the
            // remarks start at the top of the 1.2 cm box.
            notes.VerticalAlignment = VerticalAlignment.Top;
            Add(controls, notes);
        }

        /// <summary>
        /// 見積書と請求書の明細の列: 品名、数量、単位、単価、金額、備考
        /// </summary>
        private static Tuple<string, double, ItemBox>[] ItemColumns()
        {
            // These widths sum to 7.0 + 1.8 + 1.2 + 2.5 + 3.0 + 2.5 = 18.0 cm. Callers pass 4, the
            // index of 金額, as amountColumn.
            return new[]
            {
                Column("品名", 7.0, Item(LayoutControlType.ProductName, BoxFormatType.UserDefined, HorizontalAlignment.Left)),
                Column("数量", 1.8, Item(LayoutControlType.DetailQuantity, BoxFormatType.Num, HorizontalAlignment.Right)),
                Column("単位", 1.2, Item(LayoutControlType.DetailUnit, BoxFormatType.UserDefined, HorizontalAlignment.Center)),
                Column("単価", 2.5, Item(LayoutControlType.DetailPrice, BoxFormatType.Num, HorizontalAlignment.Right)),
                Column("金額", 3.0, Item(LayoutControlType.DetailFee, BoxFormatType.Num, HorizontalAlignment.Right)),
                Column("備考", 2.5, Item(LayoutControlType.DetailRemarks, BoxFormatType.UserDefined, HorizontalAlignment.Left)),
            };
        }

        private static Tuple<string, double, ItemBox> Column(string title, double width, ItemBox item)
        {
            return Tuple.Create(title, width, item);
        }

        /// <summary>
        /// 明細表。見出し行、1 段の明細行、フッタ行 (金額の列に合計、その左に「合計」) を持ちます。罫線はすべて実線です。
        /// </summary>
        /// <param name="y">表の上端 (cm)</param>
        /// <param name="itemCount">1 ページの明細の行数</param>
        /// <param name="columns">列 (見出し、幅 cm、明細行のボックス)</param>
        /// <param name="amountColumn">合計を置く列</param>
        private static TablePanel ItemTable(double y, int itemCount, Tuple<string, double, ItemBox>[] columns, int amountColumn)
        {
            // The width is the sum of the column widths, and the height counts itemCount rows plus
            // the header and footer rows. For example, itemCount 17 gives 0.7 × 19 = 13.3 cm.
            var table = new TablePanel
            {
                X = Cm(1.5),
                Y = Cm(y),
                Width = Cm(columns.Sum(c => c.Item2)),
                Height = Cm(RowHeight * (itemCount + 2)),
                ItemCount = itemCount,
                HasFooter = true,
                HeaderRow = new TableHeaderFooterRowInfo { SectionCount = 1, RowHeight = Cm(RowHeight) },
                ItemRow = new TableItemRowInfo { SectionCount = 1, RowHeight = Cm(RowHeight) },
                FooterRow = new TableHeaderFooterRowInfo { SectionCount = 1, RowHeight = Cm(RowHeight) },
                LeftTopArcLine = Line(LineType.Solid),
                RightTopArcLine = Line(LineType.Solid),
                LeftBottomArcLine = Line(LineType.Solid),
                RightBottomArcLine = Line(LineType.Solid),
                HeaderTopLine = Line(LineType.Solid),
                HeaderBottomLine = Line(LineType.Solid),
                FooterTopLine = Line(LineType.Solid),
                FooterBottomLine = Line(LineType.Solid),
                LeftLine = Line(LineType.Solid),
                RightLine = Line(LineType.Solid),
                ItemHorizontalLine = Line(LineType.Solid),
                VerticalLine = Line(LineType.Solid),
            };

            // Each column adds its width to both Columns and FooterColumns, and one cell with
            // ColumnIndex i to each of the header, item and footer rows. This keeps the three rows
            // aligned column by column.
            for (var i = 0; i < columns.Length; i++)
            {
                var width = columns[i].Item2;
                table.Columns.Add(new TableColumnInfo { ColumnWidth = Cm(width) });
                table.FooterColumns.Add(new TableFooterColumnInfo { ColumnWidth = Cm(width) });

                // Cell controls are placed at 0, 0 with the column width and RowHeight, so each
                // fills exactly one cell.
                table.HeaderRow.Cells.Add(Cell(i, Place(Text(columns[i].Item1), 0, 0, width, RowHeight, align: HorizontalAlignment.Center)));
                // The ItemBox's own alignment is passed back into Place, because otherwise Place
                // would reset it to the Left default.
                table.ItemRow.Cells.Add(Cell(i, Place(columns[i].Item3, 0, 0, width, RowHeight, align: columns[i].Item3.HorizontalAlignment)));

                TextBoxBase footer;
                // The amount column gets a SumAmountNum label, the column just left of it gets 合計,
                // and every other column gets an empty label. If amountColumn is 0, no column gets
                // 合計; if it is outside the column range, the footer shows no total.
                if (i == amountColumn)
                {
                    footer = Place(Amount(LayoutControlType.SumAmountNum, NumberPrefix.None), 0, 0, width, RowHeight, align: HorizontalAlignment.Right);
                }
                else
                {
                    footer = Place(Text(i == amountColumn - 1 ? "合計" : string.Empty), 0, 0, width, RowHeight, align: HorizontalAlignment.Center);
                }
                table.FooterRow.Cells.Add(Cell(i, footer));
            }
            return table;
        }

        private static TableCellInfo Cell(int column, TextBoxBase control)
        {
            return new TableCellInfo { SectionIndex = 0, ColumnIndex = column, Control = control };
        }

        #endregion

        #region レイアウトと部品

        private static SectionLayout NewSectionLayout(Guid id, FormType formType, string name)
        {
            // Only one section is set up, and the per-form methods fill only FirstPage.
            var layout = new SectionLayout { SectionCount = 1 };
            SetLayout(layout, id, formType, name);
            return layout;
        }

        private static TileLayout NewTileLayout(Guid id, FormType formType, string name, int columnCount, int rowCount)
        {
            // Top/bottom and left/right margins are zero, so the tiles are not inset by any margin
            // here.
            var layout = new TileLayout { TileColumnCount = columnCount, TileRowCount = rowCount, TopBottomMargin = 0d, RightLeftMargin = 0d };
            SetLayout(layout, id, formType, name);
            return layout;
        }

        /// <summary>A4 縦、いつも使う、表示する、編集できない (コピーして使う)</summary>
        private static void SetLayout(LayoutBase layout, Guid id, FormType formType, string name)
        {
            // PageSize.A4 is converted once, and both PageSize and the PageWidth/PageHeight taken
            // from it are stored on the layout.
            var size = PageSize.A4.ToSize();
            layout.ID = id;
            layout.FormType = formType;
            layout.LayoutName = name;
            layout.UsuallyUse = true;
            // With CanChange false the layout is shipped read-only; users work on copies.
            layout.CanChange = false;
            layout.Visibility = true;
            layout.Deleted = false;
            layout.ImageID = null;
            // Every standard layout is stamped with the shared ModifiedDate, so advancing that one
            // field marks all six layouts as changed.
            layout.LayoutModifiedDate = ModifiedDate;
            layout.PageSize = PageSize.A4;
            layout.PageWidth = size.Width;
            layout.PageHeight = size.Height;
            // Each theme gets its own ColorInfo instance from Black, so no two properties share a
            // colour object.
            layout.LineTheme = Black();
            layout.FontTheme = Black();
        }

        /// <summary>部品を重なり順 (置いた順) を付けて加えます。</summary>
        private static void Add(ObservableCollection<LayoutControlBase> controls, LayoutControlBase control)
        {
            // Z equals the number of controls already present, so controls added later stack above
            // earlier ones. This holds only if every control goes through Add.
            control.Z = controls.Count;
            controls.Add(control);
        }

        /// <summary>固定の文字のラベル</summary>
        private static Label Text(string text)
        {
            // DataType String holds the literal text in Data, unlike the fields, which hold a
            // LayoutControlType name.
            return new Label { Data = new BoxData { Data = text, DataType = BoxDataType.String, FormatType = BoxFormatType.UserDefined } };
        }

        /// <summary>帳票の文字列の項目を流し込むテキストボックス</summary>
        private static TextBox Field(LayoutControlType type, string prefix = null)
        {
            // Data holds the enum name from ToString, for example "CustomerName", with DataType
            // Set. A null prefix leaves StringPrefix unset.
            return new TextBox { Data = new BoxData { Data = type.ToString(), DataType = BoxDataType.Set, FormatType = BoxFormatType.UserDefined, StringPrefix = prefix } };
        }

        /// <summary>帳票の日付を流し込むテキストボックス</summary>
        private static TextBox DateField(LayoutControlType type)
        {
            // The date is printed as year, month and day with the kanji unit separators in the
            // format string.
            return new TextBox { Data = new BoxData { Data = type.ToString(), DataType = BoxDataType.Set, FormatType = BoxFormatType.Date, FormatString = "yyyy年MM月dd日" } };
        }

        /// <summary>入力できる金額 (領収金額、前回請求額など) を流し込むテキストボックス</summary>
        private static TextBox NumberField(LayoutControlType type, NumberPrefix prefix, NumberSuffix suffix)
        {
            // NumberField and Amount share NumberData and differ only in the control type: an
            // editable TextBox here, and a CountingLabel in Amount.
            return new TextBox { Data = NumberData(type, BoxDataType.Set, prefix, suffix) };
        }

        /// <summary>計算される金額 (合計、消費税など) の集計ラベル</summary>
        private static CountingLabel Amount(LayoutControlType type, NumberPrefix prefix)
        {
            return new CountingLabel { Data = NumberData(type, BoxDataType.Set, prefix, NumberSuffix.None) };
        }

        private static BoxData NumberData(LayoutControlType type, BoxDataType dataType, NumberPrefix prefix, NumberSuffix suffix)
        {
            // Numbers are shown with comma grouping and a minus sign for negatives. The prefix and
            // suffix come from the caller.
            return new BoxData
            {
                Data = type.ToString(),
                DataType = dataType,
                FormatType = BoxFormatType.Num,
                NumberDisplayComma = true,
                NumberNegate = NegateFormat.Minus,
                NumberPrefix = prefix,
                NumberSuffix = suffix,
            };
        }

        /// <summary>明細行のボックス</summary>
        private static ItemBox Item(LayoutControlType type, BoxFormatType formatType, HorizontalAlignment align, string formatString = null)
        {
            // Comma grouping is turned on only for the Num format, so dates and text columns are
            // not grouped. NumberNegate is set on every item either way.
            return new ItemBox
            {
                HorizontalAlignment = align,
                Data = new BoxData
                {
                    Data = type.ToString(),
                    DataType = BoxDataType.Set,
                    FormatType = formatType,
                    FormatString = formatString,
                    NumberDisplayComma = formatType == BoxFormatType.Num,
                    NumberNegate = NegateFormat.Minus,
                },
            };
        }

        /// <summary>
        /// Frame tells Place which border lines to draw.
        /// </summary>
        private enum Frame
        {
            /// <summary>線なし</summary>
            None,
            /// <summary>下線</summary>
            Underline,
            /// <summary>四辺を囲む</summary>
            Box,
        }

        /// <summary>
        /// ボックスの位置 (cm)、大きさ (cm)、文字 (黒、明朝) と枠線を設定します。
        /// </summary>
        private static T Place<T>(T box, double x, double y, double width, double height, double fontSize = FontSize,
            HorizontalAlignment align = HorizontalAlignment.Left, bool bold = false, Frame frame = Frame.None) where T : TextBoxBase
        {
            // Place sets the box's properties and returns the same instance typed as T, so calls
            // can be nested directly inside Add or assigned to a typed variable.
            box.X = Cm(x);
            box.Y = Cm(y);
            box.Width = Cm(width);
            box.Height = Cm(height);
            box.FontName = FontName;
            box.FontSize = fontSize;
            box.IsBold = bold;
            box.IsItalic = false;
            box.IsUnderline = false;
            box.HorizontalAlignment = align;
            box.VerticalAlignment = VerticalAlignment.Center;
            box.Color = Black();
            // A null Background leaves the box without a fill colour.
            box.Background = null;

            // Box draws all four sides and all four corner arcs solid. Underline draws only the
            // bottom line, because the bottom line is solid whenever frame is not None. None draws
            // no lines.
            var side = frame == Frame.Box ? LineType.Solid : LineType.No;
            box.LeftLine = Line(side);
            box.TopLine = Line(side);
            box.RightLine = Line(side);
            box.BottomLine = Line(frame == Frame.None ? LineType.No : LineType.Solid);
            box.LeftTopArcLine = Line(side);
            box.RightTopArcLine = Line(side);
            box.RightBottomArcLine = Line(side);
            box.LeftBottomArcLine = Line(side);
            return box;
        }

        private static LineInfo Line(LineType lineType)
        {
            // UseLineTheme is false, so every line carries its own black colour instead of
            // following the layout's LineTheme.
            return new LineInfo { Color = Black(), LineType = lineType, UseLineTheme = false };
        }

        private static ColorInfo Black()
        {
            // This is fully opaque black: alpha 255 with zero red, green and blue.
            return new ColorInfo { A = 255, R = 0, G = 0, B = 0 };
        }

        /// <summary>cm をレイアウトの単位 (1/96 インチ) にします。</summary>
        private static double Cm(double cm)
        {
            // The conversion multiplies by 96 units per inch and divides by 2.54 cm per inch. For
            // example, 2.54 cm gives 96 units and 1 cm gives about 37.8 units.
            return cm * 96d / 2.54d;
        }

        #endregion
    }
}
