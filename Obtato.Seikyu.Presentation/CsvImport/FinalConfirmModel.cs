/*
 * One row of the final confirmation table for CSV import, holding the raw text of each mapped
 * field for a customer or product. It also holds the row's add or update status and its error
 * texts. Values are stored exactly as text, and no parsing or checking happens in this class.
 */
using System.Collections.Generic;

namespace Obtato.Seikyu.Presentation.CsvImport
{
    /// <summary>
    /// CSV 取り込みの最終確認表の 1 行。CSV の 1 行の値と、その行の状態(追加・更新・エラー)と入力エラーを持つ。
    /// </summary>
    public class FinalConfirmModel
    {
        /// <summary>取り込み画面のビューモデル。</summary>
        public CsvImportPopupViewModel Parent { get; set; }

        /// <summary>行のエラー。</summary>
        public string _dataError;

        /// <summary>項目ごとのエラー(項目名→内容)。</summary>
        public Dictionary<string, string> _dataErrors;

        /// <summary>行の状態。ID の列を割り当てていなければ「追加」のまま。</summary>
        public string CustomerStatus { get; set; } = CsvImportPopupPage3ViewModel.AddUpdateListResource.ProductAdd;
        /// <summary>
        /// An empty or unset ID here says nothing by itself; only CustomerStatus records whether
        /// the row adds or updates.
        /// </summary>
        public string CustomerId { get; set; }
        public string CustomerCode { get; set; }
        public string CustomerName { get; set; }
        public string CustomerNameKana { get; set; }
        public string CustomerZip { get; set; }
        public string CustomerAddress1 { get; set; }
        public string CustomerAddress2 { get; set; }
        public string CustomerTel { get; set; }
        public string CustomerFax { get; set; }
        public string CustomerDepartment { get; set; }
        public string CustomerPosition { get; set; }
        public string CustomerSalesPeople { get; set; }
        public string CustomerTitle { get; set; }
        /// <summary>
        /// The customer fields line up one for one with the customer entries in ComboBoxIndex.
        /// </summary>
        public string CustomerMemo { get; set; }

        /// <summary>行の状態。ID の列を割り当てていなければ「追加」のまま。</summary>
        public string ProductStatus { get; set; } = CsvImportPopupPage3ViewModel.AddUpdateListResource.ProductAdd;
        public string ProductId { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string ProductNameKana { get; set; }
        public string ProductUnit { get; set; }
        public string ProductEach { get; set; }
        public string ProductEachWith { get; set; }
        /// <summary>
        /// ProductTaxClass holds the tax-class text as read from the CSV.
        /// </summary>
        public string ProductTaxClass { get; set; }
        /// <summary>
        /// ComboBoxIndex has no ProductTaxId entry, so this value does not come from a column
        /// assignment.
        /// </summary>
        public string ProductTaxId { get; set; }
        public string ProductMemo { get; set; }
    }
}
