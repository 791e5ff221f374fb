/*
 * Runs the data and settings conversions end to end through the container. The constructor sets up
 * the shared container once per run and builds three template files in a new directory for each
 * test. It then writes that directory to the install key's TemplatePath. Each data test writes
 * old-version data through that version's own DAO layer and converts it with Convert. It then
 * reads the result back through the current DAOs. Dispose removes the machine key and the whole
 * per-user tree, including the old-version keys the settings test writes.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Unity;
using Xunit;
using Cur = Obtato.Seikyu.Model;
using S16 = Obtato.Seikyu.Converter.Seikyu16;
using S20 = Obtato.Seikyu.Converter.Seikyu20;

namespace Obtato.Seikyu.Tests
{
    /// <summary>
    /// Conversions through ConvertManager as the program calls it: MoveFiles, then DataConvert.
    /// The templates are made by the project's own schema code and found through the installer's
    /// registry value, as the program finds them.
    /// </summary>
    public class ConverterTest : IDisposable
    {
        /// <summary>
        /// The machine key that holds TemplatePath. DataFileTest writes and deletes the same key.
        /// </summary>
        private const string InstallKey = @"Software\Obtato\Seikyu\22.0";
        /// <summary>
        /// Static because xUnit builds a new instance for every test, while the registrations on
        /// the shared container must be made only once.
        /// </summary>
        private static bool _initialized;
        /// <summary>
        /// Set anew for each test, so every test converts against templates of its own.
        /// </summary>
        private readonly string _templates;

        public ConverterTest()
        {
            var container = TestEnvironment.Container;
            if (!_initialized)
            {
                // Registers the real environment implementation, then the converter's
                // registrations, then initialises the environment on the same container.
                // DataFileTest swaps IEnvironmentImpl for a while and restores EnvironmentImpl in
                // the same way.
                container.RegisterType<Cur.IEnvironmentImpl, Cur.EnvironmentImpl>();
                new Obtato.Seikyu.Converter.UnityInitializer().Initialize();
                Cur.ElvevioEnvironment.Initialize(container);
                _initialized = true;
            }
            _templates = TestEnvironment.NewDirectory();
            // These are the three file names the conversion expects under TemplatePath: a version
            // 16 database, a version 21 conversion template and the current template.
            S16.Data.DataSource.DataBaseSchema.CreateDataBase(Path.Combine(_templates, "ConvertTemplate16.dat"));
            DataBaseSchema.CreateConvertTemplate(Path.Combine(_templates, "ConvertTemplate21.dat"));
            DataBaseSchema.CreateDataBase(Path.Combine(_templates, "template.SD22"));
            // CreateSubKey opens the key if it exists, so TemplatePath is overwritten and points
            // at this test's directory.
            using (var key = Registry.LocalMachine.CreateSubKey(InstallKey))
            {
                key.SetValue("TemplatePath", _templates);
            }
        }

        /// <summary>
        /// Passing false to DeleteSubKeyTree makes a missing key no error, so Dispose also works
        /// for tests that never wrote the per-user tree.
        /// </summary>
        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(InstallKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Obtato\Seikyu", false);
        }

        private static IUnityContainer Container
        {
            get { return TestEnvironment.Container; }
        }

        /// <summary>
        /// MoveFiles takes the data or backup path, and its result goes straight into DataConvert.
        /// DataConvert's result is the path of the converted file, which a new DataBaseEngine
        /// opens. Single fails unless the version table holds exactly one row, and that row must
        /// carry the current DataVersion.
        /// </summary>
        private static IDaoManager Convert(string file)
        {
            var manager = Container.Resolve<IConvertManager>();
            var result = manager.DataConvert(manager.MoveFiles(file), null);
            var daoManager = Container.ResolveDaoManager(new DataBaseEngine(result));
            Assert.Equal(DataBaseSchema.DataVersion, daoManager.GetDao<ISeikyuVersionDao>().GetQuery().ToList().Single().DataVersion);
            return daoManager;
        }

        /// <summary>
        /// Builds a version 20 file and a separate container set up by that version's own
        /// initializer. This keeps the old DAO registrations away from the current ones in the
        /// shared container.
        /// </summary>
        private static S20.Data.DataSource.IDaoManager NewVersion20(string file)
        {
            S20.Data.DataSource.DataBaseSchema.CreateDataBase(file);
            var container = new UnityContainer();
            new S20.Data.BizLogicDataDIInitializer().Initialize(container);
            return S20.Data.DataSource.Core.IUnityContainerExtensions.ResolveDaoManager(container, new S20.Data.DataSource.DataBaseEngine(file));
        }

        /// <summary>
        /// Both sides are sorted, so order does not matter, but count does. A favourite added a
        /// second time would make the ID lists differ.
        /// </summary>
        private static void AssertHasTheSystemFavorites(IDaoManager converted)
        {
            var expected = new[] { Cur.SystemID.FavoriteIDViewQuote, Cur.SystemID.FavoriteIDViewDeliveryInvoice, Cur.SystemID.FavoriteIDViewReciept };
            Assert.Equal(expected.OrderBy(x => x), converted.GetDao<IFavoriteDao>().GetQuery().ToList().Select(x => x.ID).OrderBy(x => x));
        }

        [Fact]
        public void Version21IsConvertedTo22()
        {
            // The current schema is used, and the version row is rewritten to 21.0.1, so the
            // conversion treats the file as version 21 data.
            var file = Path.Combine(TestEnvironment.NewDirectory(), "Shop.SD21");
            DataBaseSchema.CreateDataBase(file);
            var daoManager = Container.ResolveDaoManager(new DataBaseEngine(file));
            var version = daoManager.GetDao<ISeikyuVersionDao>().GetQuery().ToList().Single();
            version.DataVersion = "21.0.1";
            // The version change and the new customer are written in one transaction before the
            // conversion reads the file.
            daoManager.Transaction(f =>
            {
                f.GetDao<ISeikyuVersionDao>().Update(version);
                f.GetDao<ICustomerDao>().Create(new Cur.Customer { ID = Guid.NewGuid(), CustomerCode = "K1", CustomerName = "二十一商店" });
            });

            var converted = Convert(file);

            Assert.Equal("二十一商店", converted.GetDao<ICustomerDao>().GetQuery().ToList().Single().CustomerName);
            // The data already holds the favourite searches of the default menu, so none is added twice.
            AssertHasTheSystemFavorites(converted);
        }

        [Fact]
        public void Version20IsConvertedThrough21To22WithTheSameContent()
        {
            var file = Path.Combine(TestEnvironment.NewDirectory(), "Shop.SD20");
            var old = NewVersion20(file);
            var customer = new S20.Model.Customer { ID = Guid.NewGuid(), CustomerCode = "C001", CustomerName = "山田商店" };
            var product = new S20.Model.Product { ID = Guid.NewGuid(), ProductCode = "P001", ProductName = "ボルト", EachWithoutTax = 500m };
            // FormNo is text in version 20. The form holds one normal line and one tax line whose
            // prices add up to Total: 1000 + 100 = 1100.
            var form = new S20.Model.FormQuoteDeliveryInvoice(Guid.NewGuid())
            {
                FormType = S20.Model.FormType.DeliveryInvoice,
                FormNo = "12",
                FormDate = new DateTime(2020, 5, 1),
                CustomerName = "山田商店",
                Total = 1100m,
                Paid = true,
                TaxCounting = S20.Model.TaxCounting.Excluded,
                Items = new ObservableCollection<S20.Model.FormItem>
                {
                    new S20.Model.FormItem { ProductName = "ボルト", Quantity = 2, Each = 500, Price = 1000, ItemType = S20.Model.ItemType.Normal },
                    new S20.Model.FormItem { ProductName = "消費税", Price = 100, ItemType = S20.Model.ItemType.Tax },
                },
            };
            // Uses the rounding and page count choices whose new names the assertions check after
            // conversion.
            var setting = new S20.Model.Setting
            {
                UserInfo = new S20.Model.UserInfo { BusinessName = "テスト事業所", Tel = "03-0000" },
                FormOption = new S20.Model.FormOption { TaxFractionHandling = S20.Model.FractionHandling.RoundUp, PrintPreviewPageCount = S20.Model.PrintPreviewPageCount.HighSize },
                DataManagement = new S20.Model.DataManagementSetting { Password = "pw" },
                AccountInfo = new S20.Model.AccountInfo { BankName = "二十銀行" },
            };
            old.Transaction(f =>
            {
                f.GetDao<S20.Data.DataSource.ICustomerDao>().Create(customer);
                f.GetDao<S20.Data.DataSource.IProductDao>().Create(product);
                f.GetDao<S20.Data.DataSource.IFormDao>().Create(form);
                f.GetDao<S20.Data.DataSource.ISettingDao>().Create(setting);
            });

            var converted = Convert(file);

            var newCustomer = converted.GetDao<ICustomerDao>().GetQuery().ToList().Single();
            Assert.Equal(customer.ID, newCustomer.ID);
            Assert.Equal("C001", newCustomer.CustomerCode);
            Assert.Equal("山田商店", newCustomer.CustomerName);
            var newProduct = converted.GetDao<IProductDao>().GetQuery().ToList().Single();
            Assert.Equal("ボルト", newProduct.ProductName);
            Assert.Equal(500m, newProduct.EachWithoutTax);
            var newForm = (Cur.FormQuoteDeliveryInvoice)converted.GetDao<IFormDao>().GetQuery().ToList().Single();
            Assert.Equal(Cur.FormType.DeliveryInvoice, newForm.FormType);
            // The text 12 of version 20 becomes the integer 12.
            Assert.Equal(12, newForm.FormNo);
            Assert.Equal(new DateTime(2020, 5, 1), newForm.FormDate);
            Assert.Equal(1100m, newForm.Total);
            Assert.True(newForm.Paid);
            // Each old enum value maps to the current one: Excluded becomes TaxExcluded.
            Assert.Equal(Cur.TaxCounting.TaxExcluded, newForm.TaxCounting);
            // Line order is kept, and the item types are renamed: Normal becomes Product and Tax
            // becomes BillTax.
            Assert.Equal(new[] { Cur.ItemType.Product, Cur.ItemType.BillTax }, newForm.Items.Select(x => x.ItemType).ToArray());
            Assert.Equal(new decimal?[] { 1000m, 100m }, newForm.Items.Select(x => x.Price).ToArray());
            // The form summary read through IFormInfoDao for the same ID also carries the total of
            // 1100.
            Assert.Equal(1100m, converted.GetDao<IFormInfoDao>().GetQuery().Single(x => x.ID == form.ID).Total);
            var newSetting = converted.GetDao<ISettingDao>().GetQuery().ToList().Single();
            Assert.Equal("テスト事業所", newSetting.UserInfo.BusinessName);
            Assert.Equal("二十銀行", newSetting.AccountInfo.BankName);
            // RoundUp maps to Ceiling, and HighSize maps to a preview size of 30 pages.
            Assert.Equal(Cur.FractionHandling.Ceiling, newSetting.FormOption.TaxFractionHandling);
            Assert.Equal(30, newSetting.FormOption.PrintPreviewPageCount.ToPageCount());
            // The old data had no favourite searches; those of the default menu come from the template.
            AssertHasTheSystemFavorites(converted);
        }

        [Fact]
        public void TheLowestVersionIsConvertedThroughEveryStep()
        {
            // The version 16 schema is created with the version string 15.0.1, so the file counts
            // as the lowest version and must pass every conversion step.
            var file = Path.Combine(TestEnvironment.NewDirectory(), "Shop.SD15");
            S16.Data.DataSource.DataBaseSchema.CreateDataBase(file, "15.0.1");
            var container = new UnityContainer();
            new S16.Data.BizLogicDataDIInitializer().Initialize(container);
            var old = S16.Data.DataSource.Core.IUnityContainerExtensions.ResolveDaoManager(container, new S16.Data.DataSource.DataBaseEngine(file));
            var form = new S16.Model.FormQuoteDeliveryInvoice(Guid.NewGuid())
            {
                FormType = S16.Model.FormType.DeliveryInvoice,
                Format = new S16.Model.Format(),
                FormNo = "7",
                CustomerName = "十五商店",
                Total = 60m,
                Items = new ObservableCollection<S16.Model.FormItem>
                {
                    new S16.Model.FormItem { ProductName = "ナット", Quantity = 2, Each = 30, Price = 60, ItemType = S16.Model.ItemType.Normal },
                },
            };
            // The setting carries a user menu with one data management category, so the conversion
            // meets a menu in the old setting.
            var menu = new S16.Model.Menu { MenuCategories = new ObservableCollection<S16.Model.MenuCategoryBase> { new S16.Model.CommandMenuCategory { Name = "事業所データ", CategoryType = S16.Model.MenuCategoryType.DataManagement } } };
            var setting = new S16.Model.Setting { UserSetting = new S16.Model.UserSetting { Menu = menu }, UserInfo = new S16.Model.UserInfo { BusinessName = "十五事業所" }, FormOption = new S16.Model.FormOption() };
            old.Transaction(f =>
            {
                f.GetDao<S16.Data.DataSource.ICustomerDao>().Create(new S16.Model.Customer { ID = Guid.NewGuid(), CustomerCode = "C15", CustomerName = "十五商店", Address1 = "東京都" });
                f.GetDao<S16.Data.DataSource.IFormDao>().Create(form);
                f.GetDao<S16.Data.DataSource.ISettingDao>().Create(setting);
            });

            var converted = Convert(file);

            // A field set only in the oldest data still arrives after all the steps.
            Assert.Equal("東京都", converted.GetDao<ICustomerDao>().GetQuery().ToList().Single().Address1);
            var newForm = (Cur.FormQuoteDeliveryInvoice)converted.GetDao<IFormDao>().GetQuery().ToList().Single();
            // The text 7 becomes the integer 7.
            Assert.Equal(7, newForm.FormNo);
            Assert.Equal("ナット", newForm.Items.Single().ProductName);
            Assert.Equal("十五事業所", converted.GetDao<ISettingDao>().GetQuery().ToList().Single().UserInfo.BusinessName);
            // The tax rate tables first kept by version 19 are there.
            Assert.NotEmpty(converted.GetDao<ITaxRateTypeDao>().GetQuery().ToList());
        }

        [Fact]
        public void AZippedBackupIsUnpackedAndConverted()
        {
            var dir = TestEnvironment.NewDirectory();
            var file = Path.Combine(dir, "Shop.SD20");
            // One customer is written to a version 20 file. The file is then packed into a backup
            // with the version 20 backup extension.
            NewVersion20(file).Transaction(f => f.GetDao<S20.Data.DataSource.ICustomerDao>().Create(new S20.Model.Customer { ID = Guid.NewGuid(), CustomerCode = "Z1", CustomerName = "圧縮" }));
            var zip = Path.Combine(dir, "Shop.SB20");
            Container.Resolve<IDotNetZipService>().Archive(zip, file);
            // Deleting the unpacked file leaves the backup as the only source, so the result must
            // come from unpacking it.
            File.Delete(file);

            var converted = Convert(zip);

            Assert.Equal("圧縮", converted.GetDao<ICustomerDao>().GetQuery().ToList().Single().CustomerName);
        }

        [Fact]
        public void TheSettingsOfAnOldVersionAreCarriedOver()
        {
            // Writes settings under an old version's per-user key. IME is written as a DWord of 1,
            // which ReadBool must read as true.
            const string old = @"Software\Obtato\Seikyu\18.0";
            using (var key = Registry.CurrentUser.CreateSubKey(old + @"\Setting"))
            {
                key.SetValue("IME", 1, RegistryValueKind.DWord);
                key.SetValue("BackupDirectory", "/backup");
            }
            using (var key = Registry.CurrentUser.CreateSubKey(old + @"\Window\General"))
            {
                key.SetValue("WindowWidth", 1234, RegistryValueKind.DWord);
            }

            // RegistryConvert carries the old keys into the current version's keys, which
            // IRegistoryService reads through RegistoryKey.
            Container.Resolve<IConvertManager>().RegistryConvert();

            var registry = Container.Resolve<IRegistoryService>();
            Assert.True(registry.ReadBool(RegistoryKey.SettingIME));
            Assert.Equal("/backup", registry.ReadString(RegistoryKey.SettingBackupDirectory));
            // TryReadInt must both succeed and return the stored width.
            int width;
            Assert.True(registry.TryReadInt(RegistoryKey.WindowGeneralWindowWidth, out width));
            Assert.Equal(1234, width);
        }
    }
}
