/*
 * Round-trips data through the export and the import wizard. Each test stores a record and exports
 * it with ICsvService. It then reads the file into a DataTable the way the import's first page
 * does, fills the wizard with that table, runs the page-3 checks through Check and inspects the
 * resulting confirm rows. The rows must be recognised as updates of the stored record, with every
 * exported value intact.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.VisualBasic.FileIO;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.CsvImport;
using Unity;
using Xunit;

namespace Obtato.Seikyu.Tests
{
    /// <summary>
    /// The program's own CSV exports, read back by the CSV import's fixed layouts ("このソフトで書き出した CSV"
    /// and "商品の単価だけを更新する"). The import's first page (file reading) uses WPF types and can't run under
    /// Mono, so the file is split into a table as that page does (its parser settings, fields by position);
    /// the import's own row checks (page 3) then read the table.
    /// </summary>
    public class CsvExportTest
    {
        /// <summary>
        /// Columns are added as rows widen, so a short first line still leaves room for longer
        /// lines; a row shorter than the table fills its remaining columns with DBNull.
        /// </summary>
        private static DataTable ReadAsTheImportDoes(string file)
        {
            var table = new DataTable();
            using (var parser = new TextFieldParser(file, Encoding.GetEncoding("shift_jis")))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(",");
                // Quoted fields keep their embedded commas and doubled quotes, which the
                // customer's name and memo depend on.
                parser.HasFieldsEnclosedInQuotes = true;
                parser.TrimWhiteSpace = true;
                while (!parser.EndOfData)
                {
                    var fields = parser.ReadFields();
                    while (table.Columns.Count < fields.Length)
                    {
                        table.Columns.Add();
                    }
                    table.Rows.Add(fields);
                }
            }
            return table;
        }

        /// <summary>
        /// Ticks the layout's check boxes on page 3 as the screen does (they run their commands), then runs the
        /// page's checks as its 次へ does.
        /// </summary>
        private static List<FinalConfirmModel> Check(CsvImportPopupViewModel wizard, bool unitOnly)
        {
            // Each check box value is set before its command runs, matching the order a bound
            // check box gives when it is clicked.
            wizard.IsDefaultProductCsvChecked = true;
            wizard.CsvImportPopupPage3ViewModel.DefaultProductCsvCommand.Execute(null);
            wizard.IsProductUnitUpdateChecked = unitOnly;
            wizard.CsvImportPopupPage3ViewModel.ProductUnitCsvCommand.Execute(null);
            // FinalConfirmStream is private, so it is called by reflection. It must return true
            // even when a row carries an error, as the empty-line test shows.
            var checks = typeof(CsvImportPopupPage3ViewModel).GetMethod("FinalConfirmStream", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)checks.Invoke(wizard.CsvImportPopupPage3ViewModel, null));
            return wizard.FinalConfirmOC.ToList();
        }

        private static string NewFile()
        {
            // A fresh directory per call keeps tests from reading each other's export files.
            return Path.Combine(TestEnvironment.NewDirectory(), "export.csv");
        }

        [Fact]
        public void TheCustomerExportIsReadBackAsAnUpdateOfTheSameCustomer()
        {
            TestEnvironment.NewDataFile();
            // The name holds quotes and the memo holds a comma, so both the export's quoting and
            // the parser's unquoting are exercised.
            var customer = new Customer
            {
                ID = Guid.NewGuid(), CustomerCode = "C001", CustomerName = "山田\"商店\"", CustomerKana = "ﾔﾏﾀﾞ", Zip = "100-0001",
                Address1 = "東京都千代田区", Address2 = "1-1", Tel = "03-0000-0000", Fax = "03-0000-0001", Department = "総務部",
                Position = "部長", ContactPerson = "山田太郎", Title = "様", Memo = "一行目, 二行目",
            };
            // The customer is stored before exporting so the imported row can be matched to an
            // existing customer by its ID.
            TestEnvironment.Container.Resolve<IDaoManager>().Transaction(f => f.GetDao<ICustomerDao>().Create(customer));
            var file = NewFile();
            TestEnvironment.Container.Resolve<ICsvService>().OutputCustomerCsv(file, new List<Customer> { customer });

            var wizard = new CsvImportPopupViewModel { IsTokuisakiChecked = true };
            wizard.DefaultCustomerDataTable = ReadAsTheImportDoes(file);
            // Assert.Single requires the one exported customer to produce exactly one confirm row.
            var row = Assert.Single(Check(wizard, false));

            Assert.Null(row._dataError);
            Assert.Equal(CsvImportPopupPage3ViewModel.AddUpdateListResource.ProductUpdate, row.CustomerStatus);
            Assert.Equal(customer.ID, new Guid(row.CustomerId));
            // The two arrays are compared in order, so each customer field must line up with the
            // row property at the same position.
            Assert.Equal(
                new[] { customer.CustomerCode, customer.CustomerName, customer.CustomerKana, customer.Zip, customer.Address1, customer.Address2,
                    customer.Tel, customer.Fax, customer.Department, customer.Position, customer.ContactPerson, customer.Title, customer.Memo },
                new[] { row.CustomerCode, row.CustomerName, row.CustomerNameKana, row.CustomerZip, row.CustomerAddress1, row.CustomerAddress2,
                    row.CustomerTel, row.CustomerFax, row.CustomerDepartment, row.CustomerPosition, row.CustomerSalesPeople, row.CustomerTitle, row.CustomerMemo });
        }

        [Fact]
        public void TheUnitPriceExportIsReadBackByTheUnitOnlyImport()
        {
            TestEnvironment.NewDataFile();
            var taxTypes = TestEnvironment.Container.Resolve<ITaxTypeUtility>();
            // Prices with fractional parts check that the unit-price export and import keep
            // decimals exactly.
            var product = new Product
            {
                ID = Guid.NewGuid(), ProductCode = "P001", ProductName = "ボルト", ProductKana = "ボルト", Unit = "個",
                EachWithoutTax = 1234.5m, EachWithTax = 1357.95m, TaxTypeID = taxTypes.GetDefaultTaxType().ID, Memo = "",
            };
            TestEnvironment.Container.Resolve<IDaoManager>().Transaction(f => f.GetDao<IProductDao>().Create(product));
            var file = NewFile();
            TestEnvironment.Container.Resolve<ICsvService>().OutputProductUnitUpdateCsv(file, new List<Product> { product });

            var wizard = new CsvImportPopupViewModel { IsShohinChecked = true };
            wizard.DefaultProductDataTable = ReadAsTheImportDoes(file);
            // Passing true selects the unit-only layout, the import that updates only prices.
            var row = Assert.Single(Check(wizard, true));

            Assert.Null(row._dataError);
            Assert.Equal(CsvImportPopupPage3ViewModel.AddUpdateListResource.ProductUpdate, row.ProductStatus);
            Assert.Equal(product.ID, new Guid(row.ProductId));
            Assert.Equal(1234.5m, decimal.Parse(row.ProductEach));
            Assert.Equal(1357.95m, decimal.Parse(row.ProductEachWith));
        }

        [Fact]
        public void AnEmptyLineBeforeAnExportedProductDoesNotStopItsUnitUpdate()
        {
            TestEnvironment.NewDataFile();
            var product = new Product
            {
                ID = Guid.NewGuid(), ProductCode = "P001", ProductName = "ボルト", ProductKana = "ボルト", Unit = "個",
                EachWithoutTax = 100m, EachWithTax = 110m, TaxTypeID = TestEnvironment.Container.Resolve<ITaxTypeUtility>().GetDefaultTaxType().ID, Memo = "",
            };
            TestEnvironment.Container.Resolve<IDaoManager>().Transaction(f => f.GetDao<IProductDao>().Create(product));
            var file = NewFile();
            TestEnvironment.Container.Resolve<ICsvService>().OutputProductUnitUpdateCsv(file, new List<Product> { product });
            // A spreadsheet writes an emptied row as a line of commas.
            File.WriteAllText(file, ",,,,\r\n" + File.ReadAllText(file, Encoding.GetEncoding("shift_jis")), Encoding.GetEncoding("shift_jis"));

            var wizard = new CsvImportPopupViewModel { IsShohinChecked = true };
            wizard.DefaultProductDataTable = ReadAsTheImportDoes(file);
            var rows = Check(wizard, true);

            // The empty row becomes rows[0] with the error status, and the product after it still
            // becomes an update with no data error.
            Assert.Equal(CsvImportPopupPage3ViewModel.AddUpdateListResource.ProductError, rows[0].ProductStatus);
            Assert.Null(rows[1]._dataError);
            Assert.Equal(CsvImportPopupPage3ViewModel.AddUpdateListResource.ProductUpdate, rows[1].ProductStatus);
        }
    }
}
