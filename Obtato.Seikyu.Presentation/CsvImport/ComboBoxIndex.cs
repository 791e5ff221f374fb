/*
 * Plain container of column assignments, one nullable int per customer or product field, plus
 * flags summarising the mapping. Nothing is computed here; whoever fills it decides the indexes,
 * IsNameSelected and DuplicatedItem.
 */
using System.Collections.Generic;

namespace Obtato.Seikyu.Presentation.CsvImport
{
    /// <summary>
    /// CSV 取り込みで、各項目に割り当てた CSV の列番号。割り当てていない項目は null。
    /// </summary>
    public class ComboBoxIndex
    {
        /// <summary>
        /// A null value means the field has no CSV column. A number is the column position chosen
        /// for the field.
        /// </summary>
        public int? CustomerId { get; set; }
        public int? CustomerCode { get; set; }
        public int? CustomerName { get; set; }
        public int? CustomerNameKana { get; set; }
        public int? CustomerZip { get; set; }
        public int? CustomerAddress1 { get; set; }
        public int? CustomerAddress2 { get; set; }
        public int? CustomerTel { get; set; }
        public int? CustomerFax { get; set; }
        public int? CustomerDepartment { get; set; }
        public int? CustomerPosition { get; set; }
        public int? CustomerSalesPeople { get; set; }
        public int? CustomerTitle { get; set; }
        public int? CustomerMemo { get; set; }

        /// <summary>
        /// Product fields follow the same rule as customer fields.
        /// </summary>
        public int? ProductId { get; set; }
        public int? ProductCode { get; set; }
        public int? ProductName { get; set; }
        public int? ProductNameKana { get; set; }
        public int? ProductUnit { get; set; }
        public int? ProductEach { get; set; }
        public int? ProductEachWith { get; set; }
        public int? ProductTaxClass { get; set; }
        public int? ProductMemo { get; set; }

        /// <summary>名前(得意先名・商品名)を割り当てたかどうか。</summary>
        public bool IsNameSelected { get; set; }

        /// <summary>複数の列に割り当てた項目。無ければ null。</summary>
        public List<string> DuplicatedItem { get; set; }
    }
}
