/*
 * Opens a copy of the template data file shipped with the program and checks what new data
 * inherits from it: the data version, each form type's standard layout and bound fields, and the
 * menu's list items. Both tests copy the file into a fresh directory and switch the current data
 * source to that copy before resolving data access. Check holds the per-layout rules shared by
 * every form type.
 */
using System;
using System.IO;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.FormList.DetailList;
using Unity;
using Xunit;
using StandardLayout = Obtato.Seikyu.Presentation.Dialog.FormTypeHelper;

namespace Obtato.Seikyu.Tests
{
    /// <summary>The template.SD22 shipped with the program (Obtato.Seikyu.Presentation/Templates), as new data is made from it.</summary>
    public class ShippedTemplateTest
    {
        /// <summary>
        /// These field names are shared by several form types and are written exactly as the
        /// layouts' bound boxes name them; Check requires each one to appear.
        /// </summary>
        private static readonly string[] Header = { "No", "Date", "CustomerName", "CustomerAddress1", "OwnCorpName", "OwnCorpAddress1", "Abstract" };
        private static readonly string[] Items = { "ProductName", "DetailQuantity", "DetailUnit", "DetailPrice", "DetailFee" };
        private static readonly string[] Billing = { "PreviousSeikyuFee", "PaymendFee", "CarriedOverFee", "TotalPruchaseFee", "ConsumptionTax", "CurrenstSeikyuFee" };

        [Fact]
        public void NewDataMadeFromTheShippedTemplateCanMakeEveryFormType()
        {
            // New data is a copy of the template in the installer's TemplatePath folder; the test output holds the shipped one.
            var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "template.SD22");
            var dataFile = Path.Combine(TestEnvironment.NewDirectory(), "Company.SD22");
            File.Copy(shipped, dataFile);
            var container = TestEnvironment.Container;
            DataBaseEngine.ChangeCurrentDataSource(dataFile);
            var daoManager = container.Resolve<IDaoManager>();

            // Single requires exactly one version row, and its version must equal the one the
            // schema code expects.
            Assert.Equal(DataBaseSchema.DataVersion, daoManager.GetDao<ISeikyuVersionDao>().GetQuery().ToList().Single().DataVersion);

            // The form editor shows these three on section pages and the other three on tile pages.
            Check<SectionLayout>(FormType.Quote, Header.Concat(Items).Concat(new[] { "QuoteSubject", "AfterTaxFee", "ConsumptionTax", "SumAmountNum" }));
            Check<SectionLayout>(FormType.DeliveryInvoice, Header.Concat(Items).Concat(new[] { "BankName", "AfterTaxFee", "ConsumptionTax", "SumAmountNum" }));
            Check<SectionLayout>(FormType.Detailed, Header.Concat(Items).Concat(Billing).Concat(new[] { "DetailDate", "DetailNo", "BankName" }));
            Check<TileLayout>(FormType.Receipt, new[] { "No", "Date", "CustomerName", "ReceiptFee", "ReceiptConsumptionTax", "Abstract", "OwnCorpName" });
            Check<TileLayout>(FormType.AddressList6, new[] { "CustomerPostCode", "CustomerAddress1", "CustomerAddress2", "CustomerName", "CustomerSalesPerson" });
            // FormType.集計表 is checked against the header and billing fields only, with no item
            // fields.
            Check<TileLayout>(FormType.集計表, Header.Concat(Billing));

            // The item table gives a new invoice its consumption tax line, shown when the form's format asks for it.
            var invoice = FormType.DeliveryInvoice.CreateIForm(Guid.NewGuid());
            invoice.Layout = StandardLayout.GetStandardLayout(FormType.DeliveryInvoice);
            invoice.Format = new Format { ShowConsumptionTax = true, ShowTotalWithoutTax = true };
            Assert.True(invoice.IsConsumptionTaxControlVisible());
            Assert.True(invoice.IsTotalWithoutTaxControlVisible());
        }

        [Fact]
        public void TheListItemsOfTheDefaultMenuFindTheFormsOfTheirType()
        {
            var dataFile = Path.Combine(TestEnvironment.NewDirectory(), "Company.SD22");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "template.SD22"), dataFile);
            var container = TestEnvironment.Container;
            DataBaseEngine.ChangeCurrentDataSource(dataFile);
            var daoManager = container.Resolve<IDaoManager>();
            var utility = container.Resolve<IFormBaseUtility>();
            var formTypes = new[] { FormType.Quote, FormType.DeliveryInvoice, FormType.Detailed, FormType.Receipt };
            // One form of each of four types is created in a single transaction before the menu is
            // read.
            daoManager.Transaction(factory =>
            {
                foreach (var formType in formTypes)
                {
                    utility.CreateForm(formType.CreateIForm(Guid.NewGuid()), factory);
                }
            });

            // The menu of new data, each list item opened as MenuItemViewModel.ExecuteFormList opens it, its forms queried as the list does.
            var items = daoManager.GetDao<ISettingDao>().GetQuery().Single().UserSetting.Menu.MenuCategories.OfType<CommandMenuCategory>()
                .SelectMany(x => x.MenuItems).Where(x => x.ActionType == MenuActionType.FormList).ToList();
            var helper = new DetailListViewModel.DetailListViewModelHelper();
            var found = items.Select(item =>
            {
                var favoriteID = ((FormListActionArgument)item.Args).FavoriteID;
                var favorite = daoManager.GetDao<IFavoriteDao>().GetQuery().Where(f => f.ID == favoriteID).AsEnumerable().Take(1).FirstOrDefault();
                Assert.NotNull(favorite);
                // Each favorite must match exactly one of the four created forms, and that form's
                // type is returned.
                return Assert.Single(helper.FilterByFormType(favorite, daoManager.GetDao<IFormInfoDao>().GetQuery()).ToList()).FormType;
            });
            // Select is lazy, so the lookups and their asserts run here. The menu must hold
            // exactly three list items in this order, so no item finds the Detailed form created
            // above.
            Assert.Equal(new[] { FormType.Quote, FormType.DeliveryInvoice, FormType.Receipt }, found.ToArray());
        }

        private static void Check<TLayout>(FormType formType, System.Collections.Generic.IEnumerable<string> boundFields) where TLayout : LayoutBase
        {
            // The standard layout must be of the expected layout class and belong to the form type
            // asked for.
            var layout = StandardLayout.GetStandardLayout(formType);
            var typed = Assert.IsType<TLayout>(layout);
            Assert.Equal(formType, typed.FormType);
            Assert.True(typed.UsuallyUse && typed.Visibility && !typed.Deleted);
            Assert.Equal(PageSize.A4, typed.PageSize);

            var boxes = typed.GetControlsAllWithRecursive().OfType<TextBoxBase>().ToList();
            Assert.All(boxes, box => Assert.False(string.IsNullOrEmpty(box.FontName)));
            // Only boxes whose data type is Set are bound to a field, and their Data holds the
            // field name.
            var bound = boxes.Where(box => box.Data.DataType == BoxDataType.Set).Select(box => box.Data.Data).ToList();
            // Every bound box names a field the form editor knows.
            Assert.All(bound, name => Assert.True(Enum.IsDefined(typeof(LayoutControlType), name), name));
            // The expected list is a minimum: a layout may bind more fields, and a field may
            // appear in several boxes.
            Assert.All(boundFields, name => Assert.Contains(name, bound));

            var section = typed as SectionLayout;
            if (section != null)
            {
                // A section layout must carry exactly one item table on its first page, with at
                // least one item row and one cell per column in both the item row and the header
                // row.
                var table = Assert.Single(section.FirstPage.Controls.OfType<TablePanel>());
                Assert.True(table.ItemCount > 0);
                Assert.Equal(table.Columns.Count, table.ItemRow.Cells.Count);
                Assert.Equal(table.Columns.Count, table.HeaderRow.Cells.Count);
            }
        }
    }
}
