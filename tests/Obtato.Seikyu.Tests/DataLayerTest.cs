/*
 * Exercises the data layer end to end against data files reached through the shared test
 * container. Customers, products, forms with their history, favorites and settings are written
 * inside IDaoManager.Transaction and read back through each DAO's LINQ GetQuery. Most tests call
 * TestEnvironment.NewDataFile first, so assertions such as Single, Empty or a count see only the
 * rows that test wrote. Other tests cover rollback and nesting of transactions, the wrapping of a
 * SQLite error as DataAccessException, registry keys under a test-only root, a backup zip round
 * trip and password encryption.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormList.DetailList;
using Unity;
using Xunit;

namespace Obtato.Seikyu.Tests
{
    public class DataLayerTest
    {
        /// <summary>
        /// Resolves from the container on every access instead of holding one instance, so each use
        /// goes back to the container, including after a test has switched data files.
        /// </summary>
        private static IDaoManager DaoManager
        {
            get { return TestEnvironment.Container.Resolve<IDaoManager>(); }
        }

        /// <summary>
        /// Builds a tax-excluded delivery invoice with one product row per name, each row two at
        /// 500 priced 1000, and sets Total to 1000 times the row count. Two products give 2000, the
        /// total the first test asserts. The cast relies on CreateIForm returning
        /// FormQuoteDeliveryInvoice for DeliveryInvoice, which ModelTest checks.
        /// </summary>
        private static FormQuoteDeliveryInvoice NewInvoice(int formNo, string customer, params string[] products)
        {
            var form = (FormQuoteDeliveryInvoice)Model.Helpers.FormTypeHelper.CreateIForm(FormType.DeliveryInvoice, Guid.NewGuid());
            form.FormNo = formNo;
            form.FormDate = new DateTime(2026, 12, 1);
            form.CustomerName = customer;
            form.TaxCounting = TaxCounting.TaxExcluded;
            foreach (var product in products)
            {
                form.Items.Add(new FormItem { ItemType = ItemType.Product, ProductName = product, Quantity = 2, Each = 500, Price = 1000 });
            }
            form.Total = 1000 * products.Length;
            return form;
        }

        [Fact]
        public void CustomersProductsAndFormsAreKeptFoundAndRemoved()
        {
            TestEnvironment.NewDataFile();
            var utility = TestEnvironment.Container.Resolve<IFormBaseUtility>();
            var customer = new Customer { ID = Guid.NewGuid(), CustomerCode = "C001", CustomerName = "山田商店" };
            var product = new Product { ID = Guid.NewGuid(), ProductCode = "P001", ProductName = "ボルト", EachWithoutTax = 500 };
            var invoice = NewInvoice(5, "山田商店", "ボルト", "ナット");

            // One transaction writes the customer, the product, form 5 with one history entry, and
            // form 6, which has to survive the deletes at the end.
            DaoManager.Transaction(factory =>
            {
                factory.GetDao<ICustomerDao>().Create(customer);
                factory.GetDao<IProductDao>().Create(product);
                utility.CreateForm(invoice, factory);
                utility.CreateFormHistory(invoice, factory);
                utility.CreateForm(NewInvoice(6, "佐藤工業", "ワッシャー"), factory);
            });

            // The form list filters its rows with LINQ.
            var rows = DaoManager.GetDao<IFormInfoDao>().GetQuery()
                .Where(x => x.FormType == FormType.DeliveryInvoice && x.FormNo == 5 && x.ProductName.Contains("ナット"))
                .ToList();
            var row = Assert.Single(rows);
            Assert.Equal(invoice.ID, row.ID);
            Assert.Equal("山田商店", row.CustomerName);
            Assert.Equal(2000m, row.Total);
            // The customer is written through ICustomerDao but read back through ICustomerInfoDao,
            // so this checks that the separate info query sees the new row.
            Assert.Equal("C001", DaoManager.GetDao<ICustomerInfoDao>().GetQuery().Single(x => x.ID == customer.ID).CustomerCode);
            Assert.Equal("ボルト", DaoManager.GetDao<IProductDao>().GetQuery().Single(x => x.ID == product.ID).ProductName);
            Assert.Single(DaoManager.GetDao<IFormHistoryInfoDao>().GetQuery().Where(x => x.FormID == invoice.ID).ToList());

            // GetForm rebuilds the whole form with its items, and the products must come back in
            // the order they were added.
            var stored = (FormQuoteDeliveryInvoice)utility.GetForm(invoice.ID);
            Assert.Equal(new[] { "ボルト", "ナット" }, stored.Items.Select(x => x.ProductName).ToArray());

            // The changes go on the copy read back from storage, not on the original invoice, and
            // are then checked through the list query.
            stored.CustomerName = "山田商事";
            stored.Memo = "再発行";
            DaoManager.Transaction(factory => utility.UpdateForm(stored, factory));
            var updated = DaoManager.GetDao<IFormInfoDao>().GetQuery().Single(x => x.ID == invoice.ID);
            Assert.Equal("山田商事", updated.CustomerName);
            Assert.Equal("再発行", updated.Memo);

            // Form and customer are deleted together, and afterwards the form, its list row, its
            // history and the customer must all be gone.
            DaoManager.Transaction(factory =>
            {
                utility.DeleteForm(stored, factory);
                factory.GetDao<ICustomerDao>().Delete(customer);
            });
            Assert.Null(utility.GetForm(invoice.ID));
            Assert.Empty(DaoManager.GetDao<IFormInfoDao>().GetQuery().Where(x => x.ID == invoice.ID).ToList());
            Assert.Empty(DaoManager.GetDao<IFormHistoryInfoDao>().GetQuery().Where(x => x.FormID == invoice.ID).ToList());
            Assert.Empty(DaoManager.GetDao<ICustomerInfoDao>().GetQuery().Where(x => x.ID == customer.ID).ToList());
            // Form 6 is the one row left, which shows that DeleteForm removed only the form it was
            // given.
            Assert.Single(DaoManager.GetDao<IFormInfoDao>().GetQuery().ToList());
        }

        [Fact]
        public void FavoritesAndSettingsAreSavedAndReadBack()
        {
            TestEnvironment.NewDataFile();
            var favorite = new Favorite { ID = Guid.NewGuid(), FavoriteName = "今月の請求書", FormTypeCriteria = FormType.DeliveryInvoice };
            DaoManager.Transaction(factory => factory.GetDao<IFavoriteDao>().Create(favorite));

            // Single requires the settings query to hold exactly one row in a new data file. That
            // row is changed and written back with Update.
            var setting = DaoManager.GetDao<ISettingDao>().GetQuery().Single();
            setting.UserInfo.BusinessName = "オブタト商会";
            DaoManager.Transaction(factory => factory.GetDao<ISettingDao>().Update(setting));

            var readFavorite = DaoManager.GetDao<IFavoriteDao>().GetQuery().Single(x => x.ID == favorite.ID);
            Assert.Equal("今月の請求書", readFavorite.FavoriteName);
            Assert.Equal(FormType.DeliveryInvoice, readFavorite.FormTypeCriteria);
            Assert.Equal("オブタト商会", DaoManager.GetDao<ISettingDao>().GetQuery().Single().UserInfo.BusinessName);
        }

        [Fact]
        public void ATransactionWhoseActionThrowsLeavesNothing()
        {
            TestEnvironment.NewDataFile();
            var customer = new Customer { ID = Guid.NewGuid(), CustomerName = "途中で失敗" };

            // Create runs before the throw, so the empty queries below show that the insert was
            // rolled back. ThrowsAny accepts whatever exception type Transaction lets out.
            Assert.ThrowsAny<Exception>(() => DaoManager.Transaction(factory =>
            {
                factory.GetDao<ICustomerDao>().Create(customer);
                throw new InvalidOperationException("stop");
            }));

            Assert.Empty(DaoManager.GetDao<ICustomerDao>().GetQuery().ToList());
            Assert.Empty(DaoManager.GetDao<ICustomerInfoDao>().GetQuery().ToList());
        }

        [Fact]
        public void ListFiltersLeaveOutFormsWithANullMemoOrContact()
        {
            TestEnvironment.NewDataFile();
            var utility = TestEnvironment.Container.Resolve<IFormBaseUtility>();
            var kept = NewInvoice(1, "山田商店", "ボルト");
            kept.Memo = "再発行";
            kept.CustomerContactPerson = "田中";
            var blank = NewInvoice(2, "佐藤工業", "ナット");
            blank.Memo = null;
            blank.CustomerContactPerson = null;
            DaoManager.Transaction(factory =>
            {
                utility.CreateForm(kept, factory);
                utility.CreateForm(blank, factory);
            });

            // The form list's own filters, over the rows the list reads.
            var helper = new DetailListViewModel.DetailListViewModelHelper();
            var rows = DaoManager.GetDao<IFormInfoDao>().GetQuery();
            // Only the kept form matches the memo criterion. The blank form, whose memo is null,
            // is left out rather than matched.
            Assert.Equal(kept.ID, Assert.Single(helper.FilterByMemo(new Favorite { MemoCriteria = "再" }, rows).ToList()).ID);
            Assert.Equal(kept.ID, Assert.Single(helper.FilterByCutomerPerson(new Favorite { ContactPersonCriteria = "田" }, rows).ToList()).ID);
            // As in a database, a condition that reads a member of a null column does not match, negated or not.
            Assert.Equal(kept.ID, Assert.Single(rows.Where(x => !x.Memo.Contains("無")).ToList()).ID);
            // An explicit null comparison still finds the blank form, so it is stored and is only
            // left out by Contains.
            Assert.Equal(blank.ID, Assert.Single(rows.Where(x => x.Memo == null).ToList()).ID);
        }

        [Fact]
        public void AFormWithAReducedRateItemStaysListed()
        {
            TestEnvironment.NewDataFile();
            var utility = TestEnvironment.Container.Resolve<IFormBaseUtility>();
            // First requires a tax rate type with ReductionType 1 in the new data file and throws
            // if the query yields none.
            var reduced = DaoManager.GetDao<ITaxRateTypeDao>().GetQuery().First(x => x.ReductionType == 1);
            var invoice = NewInvoice(3, "山田商店", "お茶");
            invoice.Items[0].TaxRateTypeID = reduced.ID;
            DaoManager.Transaction(factory => utility.CreateForm(invoice, factory));

            // The condition DetailListViewModel.FilterQueryResult puts on every list query (that view model
            // holds WPF types, so it can't be loaded here).
            var listed = DaoManager.GetDao<IFormInfoDao>().GetQuery().Where(x => x.ReductionUseFlag == false).ToList();
            // A single reduced-rate item must not set ReductionUseFlag on the form, or the list
            // condition would hide it.
            Assert.Equal(invoice.ID, Assert.Single(listed).ID);
        }

        [Fact]
        public void ANestedTransactionJoinsTheOuterOne()
        {
            TestEnvironment.NewDataFile();
            var outer = new Customer { ID = Guid.NewGuid(), CustomerName = "外側" };
            var inner = new Customer { ID = Guid.NewGuid(), CustomerName = "内側" };
            // The inner Transaction is started through the DaoManager property while the outer one
            // is open. Both customers are counted after the commit, so the inner call joins the
            // outer transaction.
            DaoManager.Transaction(factory =>
            {
                factory.GetDao<ICustomerDao>().Create(outer);
                DaoManager.Transaction(nested => nested.GetDao<ICustomerDao>().Create(inner));
            });
            Assert.Equal(2, DaoManager.GetDao<ICustomerDao>().GetQuery().Count());

            // A nested failure that the outer action catches and goes past still rolls both back.
            var outer2 = new Customer { ID = Guid.NewGuid(), CustomerName = "外側2" };
            var inner2 = new Customer { ID = Guid.NewGuid(), CustomerName = "内側2" };
            // The outer action swallows the inner InvalidOperationException and returns normally,
            // yet the outer Transaction still throws DataAccessException and stores neither the
            // second outer customer nor the second inner one.
            Assert.Throws<DataAccessException>(() => DaoManager.Transaction(factory =>
            {
                factory.GetDao<ICustomerDao>().Create(outer2);
                try
                {
                    DaoManager.Transaction(nested =>
                    {
                        nested.GetDao<ICustomerDao>().Create(inner2);
                        throw new InvalidOperationException("stop");
                    });
                }
                catch (InvalidOperationException)
                {
                }
            }));
            // Only the two customers from the first transaction remain. IDs are sorted on both
            // sides because the query's order is not part of the check.
            Assert.Equal(new[] { outer.ID, inner.ID }.OrderBy(x => x), DaoManager.GetDao<ICustomerDao>().GetQuery().Select(x => x.ID).OrderBy(x => x));
        }

        [Fact]
        public void ASQLiteErrorInATransactionIsADataAccessException()
        {
            // The path names a file in a new directory that nothing creates, and the empty action
            // shows that the error comes from opening the data, not from any work done.
            var missing = Path.Combine(TestEnvironment.NewDirectory(), "Missing.SD22");
            var daoManager = TestEnvironment.Container.ResolveDaoManager(new DataBaseEngine(missing));
            Assert.Throws<DataAccessException>(() => daoManager.Transaction(factory => { }));
        }

        /// <summary>
        /// Overrides only the root key path, so the test writes under its own subtree, which the
        /// finally block deletes.
        /// </summary>
        private class TestRegistoryService : RegistoryService
        {
            public const string Root = @"Software\ObtatoTests\Seikyu";

            protected override string APPLICATION_ROOT_KEY_PATH
            {
                get { return Root; }
            }
        }

        [Fact]
        public void RegistryKeysAreWrittenAndReadBack()
        {
            var service = TestEnvironment.Container.Resolve<TestRegistoryService>();
            try
            {
                // The start writes each key's default where no value is set yet, and keeps set values.
                service.InitializeRegistry(RegistoryKey.StateShowFormDetail);
                service.InitializeRegistry(RegistoryKey.StateFormOrder);
                // After InitializeRegistry, StateShowFormDetail reads as its default, true.
                Assert.True(service.ReadBool(RegistoryKey.StateShowFormDetail));
                service.WriteBool(RegistoryKey.StateShowFormDetail, false);
                service.WriteString(RegistoryKey.StateFormOrder, "FormDate");
                // A second InitializeRegistry on StateFormOrder must keep the string just written
                // rather than reset it to the default.
                service.InitializeRegistry(RegistoryKey.StateFormOrder);

                Assert.False(service.ReadBool(RegistoryKey.StateShowFormDetail));
                Assert.Equal("FormDate", service.ReadString(RegistoryKey.StateFormOrder));
                // A key the start has not written reads as its default.
                bool frame;
                // TryReadBool returns false for a key that was never written and still fills the
                // out value with that key's default, here true.
                Assert.False(service.TryReadBool(RegistoryKey.StateShowFrameOption, out frame));
                Assert.True(frame);
            }
            finally
            {
                // Passing false for throwOnMissingSubKey lets the cleanup run even when a step
                // above stopped before anything was written.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\ObtatoTests", false);
            }
        }

        [Fact]
        public void ABackupZipRestoresTheSameData()
        {
            var dataFile = TestEnvironment.NewDataFile();
            var customer = new Customer { ID = Guid.NewGuid(), CustomerName = "バックアップ対象" };
            DaoManager.Transaction(factory => factory.GetDao<ICustomerDao>().Create(customer));
            // The current data source is released before Archive and File.Delete work on the data
            // file directly.
            DataBaseEngine.ReleaseCurrentDataSource();

            var zip = Path.Combine(TestEnvironment.NewDirectory(), "Company.SB22");
            var zipService = TestEnvironment.Container.Resolve<IDotNetZipService>();
            zipService.Archive(zip, dataFile);
            // With the original deleted, the customer read at the end can only come from the
            // extracted copy.
            File.Delete(dataFile);

            var restoreDir = TestEnvironment.NewDirectory();
            zipService.Extract(zip, restoreDir, true);
            // The restored file is expected under its original file name in the extraction
            // directory.
            var restored = Path.Combine(restoreDir, Path.GetFileName(dataFile));
            // Switching the current data source makes the DaoManager property read from the
            // restored file.
            DataBaseEngine.ChangeCurrentDataSource(restored);

            Assert.Equal("バックアップ対象", DaoManager.GetDao<ICustomerDao>().GetQuery().Single(x => x.ID == customer.ID).CustomerName);
        }

        [Fact]
        public void TheDataPasswordIsEncryptedAndChecked()
        {
            TestEnvironment.NewDataFile();
            var encryption = TestEnvironment.Container.Resolve<IEncryptionManager>();
            var setting = DaoManager.GetDao<ISettingDao>().GetQuery().Single();
            // Only the encrypted text is stored in the setting. The value read back must differ
            // from the plain text and must decrypt to it.
            setting.DataManagement.Password = encryption.Encrypt("himitsu");
            DaoManager.Transaction(factory => factory.GetDao<ISettingDao>().Update(setting));

            var stored = DaoManager.GetDao<ISettingDao>().GetQuery().Single().DataManagement.Password;
            Assert.NotEqual("himitsu", stored);
            Assert.Equal("himitsu", encryption.Decrypt(stored));
            // Encrypting and decrypting a text in different letter case must not give the
            // original, so the round trip keeps case.
            Assert.NotEqual("himitsu", encryption.Decrypt(encryption.Encrypt("HIMITSU")));
        }
    }
}
