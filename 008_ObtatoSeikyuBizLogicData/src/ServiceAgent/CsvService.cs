using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 得意先台帳、商品台帳を CSV ファイル (Shift_JIS、1 行目は見出し) に書き出します。
    /// CSV の取り込みと同じ文字コードです。
    /// </summary>
    public class CsvService : ICsvService
    {
        private static readonly string[] CustomerHeaders =
        {
            "得意先コード", "得意先名", "フリガナ", "郵便番号", "住所1", "住所2", "電話番号", "FAX番号", "部署名", "役職", "担当者名", "敬称", "メモ",
        };

        private static readonly string[] ProductHeaders =
        {
            "商品コード", "商品名", "フリガナ", "単位", "税込単価", "税抜単価", "税区分", "メモ",
        };

        public void OutputCustomerCsv(string filePath, List<Customer> customers)
        {
            Write(filePath, CustomerHeaders, customers.Select(x => new[]
            {
                x.CustomerCode, x.CustomerName, x.CustomerKana, x.Zip, x.Address1, x.Address2, x.Tel, x.Fax,
                x.Department, x.Position, x.ContactPerson, x.Title, x.Memo,
            }));
        }

        public void OutputProductUnitUpdateCsv(string filePath, List<Product> products)
        {
            var taxTypeUtility = UnitySingleton.Instance.Container.Resolve<ITaxTypeUtility>();
            var taxTypeNames = taxTypeUtility.GetTaxType().Concat(taxTypeUtility.GetLogicalDeletedTaxType())
                .GroupBy(x => x.ID).ToDictionary(g => g.Key, g => g.First().Name);
            Write(filePath, ProductHeaders, products.Select(x => new[]
            {
                x.ProductCode, x.ProductName, x.ProductKana, x.Unit, ToText(x.EachWithTax), ToText(x.EachWithoutTax),
                taxTypeNames.ContainsKey(x.TaxTypeID) ? taxTypeNames[x.TaxTypeID] : string.Empty, x.Memo,
            }));
        }

        private static string ToText(decimal? value)
        {
            return value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
        }

        private static void Write(string filePath, string[] headers, IEnumerable<string[]> rows)
        {
            using (var writer = new StreamWriter(filePath, false, Encoding.GetEncoding("Shift_JIS")))
            {
                writer.WriteLine(string.Join(",", headers.Select(Quote)));
                foreach (var row in rows)
                {
                    writer.WriteLine(string.Join(",", row.Select(Quote)));
                }
            }
        }

        /// <summary>
        /// 値をダブルクォートで囲み、中のダブルクォートは二重にします。
        /// </summary>
        private static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
