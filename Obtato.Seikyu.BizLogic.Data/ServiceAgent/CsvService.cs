/*
 * Writes customers or products as CSV. Each record becomes an array of strings, and Write quotes
 * every field, joins the fields with commas and writes one line per record in Shift_JIS, replacing
 * any existing file. IDs are written in braced GUID form ("B") and prices in invariant culture, so
 * the decimal separator is always a point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 得意先台帳、商品台帳を CSV ファイル (Shift_JIS、見出しなし、1 列目は {ID}) に書き出します。
    /// CSV の取り込みの「このソフトで書き出した CSV」(商品は「単価だけを更新する」) の列の並びです。
    /// </summary>
    public class CsvService : ICsvService
    {
        /// <summary>
        /// 得意先ID、コード、名、カナ、郵便番号、住所1、住所2、TEL、FAX、部署、役職、担当者、敬称、メモ
        /// </summary>
        public void OutputCustomerCsv(string filePath, List<Customer> customers)
        {
            Write(filePath, customers.Select(x => new[]
            {
                x.ID.ToString("B"), x.CustomerCode, x.CustomerName, x.CustomerKana, x.Zip, x.Address1, x.Address2, x.Tel, x.Fax,
                x.Department, x.Position, x.ContactPerson, x.Title, x.Memo,
            }));
        }

        /// <summary>
        /// 商品ID、コード、名、税抜単価、税込単価
        /// </summary>
        public void OutputProductUnitUpdateCsv(string filePath, List<Product> products)
        {
            Write(filePath, products.Select(x => new[]
            {
                x.ID.ToString("B"), x.ProductCode, x.ProductName, ToText(x.EachWithoutTax), ToText(x.EachWithTax),
            }));
        }

        private static string ToText(decimal? value)
        {
            // A missing price becomes an empty field rather than 0. For example, null gives an
            // empty field and 1200.5 gives 1200.5.
            return value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
        }

        private static void Write(string filePath, IEnumerable<string[]> rows)
        {
            // Passing false for append truncates an existing file, so the rows replace its
            // contents.
            using (var writer = new StreamWriter(filePath, false, Encoding.GetEncoding("Shift_JIS")))
            {
                foreach (var row in rows)
                {
                    // Rows are written as the sequence is enumerated, so a failing record leaves
                    // the earlier lines already written.
                    writer.WriteLine(string.Join(",", row.Select(Quote)));
                }
            }
        }

        /// <summary>
        /// 値をダブルクォートで囲み、中のダブルクォートは二重にします。
        /// </summary>
        private static string Quote(string value)
        {
            // Null is written as an empty quoted field, and a"b becomes "a""b". Commas and line
            // breaks inside a value stay within the quotes.
            return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
