/*
 * Tests the data file handling behind select, restore and new data. It covers DataFileHelper's
 * name rules and the file dialog filters in the program's resources. It also covers the recent
 * data list, the password check, the layout template refresh and the tax rate table check. The
 * tests work on the shared TestEnvironment container and new data files. A test that swaps a
 * registration or writes the machine key restores it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Resources;
using Microsoft.Win32;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Unity;
using Xunit;

namespace Obtato.Seikyu.Tests
{
    /// <summary>The data file handling behind select, restore and new data.</summary>
    public class DataFileTest
    {
        [Fact]
        public void FileKindsAreToldByTheirExtension()
        {
            // Extensions are matched without regard to case. Only the current data extension
            // counts for IsObtatoSeikyuFile, so a version 21 data file is rejected.
            Assert.True(DataFileHelper.Is20DataFile(@"C:\data\Shop.sd20"));
            Assert.False(DataFileHelper.Is20DataFile(@"C:\data\Shop.SB20"));
            Assert.True(DataFileHelper.Is21BackupFile("Shop.SB21"));
            Assert.True(DataFileHelper.IsBackupFile("Shop.sb15"));
            Assert.True(DataFileHelper.IsBackupFile("Shop.SB22"));
            Assert.False(DataFileHelper.IsBackupFile("Shop.SD22"));
            Assert.False(DataFileHelper.IsBackupFile(null));
            Assert.True(DataFileHelper.IsObtatoSeikyuFile("Shop.SD22"));
            Assert.False(DataFileHelper.IsObtatoSeikyuFile("Shop.SD21"));

            // An extension is added only when the name has none, and an existing one keeps its
            // case. A null name gives an empty string.
            Assert.Equal("Shop.SD22", DataFileHelper.GetDataFileName("Shop"));
            Assert.Equal("Shop.sd22", DataFileHelper.GetDataFileName("Shop.sd22"));
            Assert.Equal("Shop.SB22", DataFileHelper.GetBackupFileName("Shop"));
            Assert.Equal(string.Empty, DataFileHelper.GetDataFileName(null));
            // Every trailing period is removed, not just one.
            Assert.Equal("abc", FileNameCheckCommon.TrimEndPeriod("abc..."));
        }

        /// <summary>The program's own resources, read as its Resources class reads them.</summary>
        private static readonly ResourceManager Texts = new ResourceManager("Obtato.Seikyu.Presentation.Properties.Resources", typeof(DataFileHelper).Assembly);

        [Fact]
        public void BackupDialogsOfferBackupFilesAndNameThemOnce()
        {
            // Restore's 参照 joins these filters: each pattern names a file that restore takes for a backup.
            var all = Texts.GetString("FileDialogFilter_ALLExtensions");
            // Each filter resource must split on '|' into exactly a description and a pattern
            // list. Each pattern, for example *.SB21, loses its '*' and is appended to Shop. The
            // resulting name must count as a backup file.
            foreach (var version in new[] { "ALLExtensions", "SB22", "SB21", "SB20", "SB19", "SB18", "SB17", "SB16", "SB15" })
            {
                var pair = Texts.GetString("FileDialogFilter_" + version).Split('|');
                Assert.Equal(2, pair.Length);
                Assert.All(pair[1].Split(';'), x => Assert.True(DataFileHelper.IsBackupFile("Shop" + x.TrimStart('*')), x));
            }
            // The other way round: every extension in BACKUP_EXTENSIONS must appear among the
            // patterns of the all-extensions filter.
            Assert.All(DataFileHelper.BACKUP_EXTENSIONS, x => Assert.Contains("*" + x, all.Split('|')[1].Split(';')));

            // Backup's 参照 saves the current kind with its default extension, and the backup keeps that name.
            Assert.Equal("*" + DataFileHelper.BACKUP_EXTENSION, Texts.GetString("FileDialogFilter_SB22").Split('|')[1]);
            // Whatever the data extension resource holds, with its periods removed and appended to
            // Shop., GetBackupFileName must give a name ending in BACKUP_EXTENSION exactly once.
            var saved = "Shop." + Texts.GetString("EnterpriseDataExtension").Replace(".", "");
            Assert.Equal("Shop" + DataFileHelper.BACKUP_EXTENSION, DataFileHelper.GetBackupFileName(saved));
        }

        /// <summary>
        /// Points the work directory at a fresh directory, so the history written here stays apart
        /// from the real one.
        /// </summary>
        private class WorkDirectory : IEnvironmentImpl
        {
            public string SeikyuWorkDirectory { get; set; }
            public string Version { get { return "22.0"; } }
        }

        [Fact]
        public void TheRecentDataListHoldsOnlyDataWithAPath()
        {
            var container = TestEnvironment.Container;
            container.RegisterInstance<IEnvironmentImpl>(new WorkDirectory { SeikyuWorkDirectory = TestEnvironment.NewDirectory() });
            ElvevioEnvironment.Initialize(container);
            try
            {
                // A conversion at the start on a machine with no registry yet: the data open before is
                // unknown (null), the converted data becomes current.
                var history = container.Resolve<IFileHistoryService>();
                var folder = TestEnvironment.NewDirectory();
                // The first call passes a null folder and name, so it records an entry with no
                // path.
                history.UpdateFileHistory(null, null, false);
                history.UpdateFileHistory(folder, "Shop.SD22", true);

                // Select's recent data list builds a path from each entry.
                var files = container.Resolve<IFileSystemService>();
                // Only version 22 entries are read, and each is turned into a full path the way
                // select does it.
                var paths = history.GetFileHistoryListWithVersion(22).Select(x => files.GetFileFullPath(x.Folder, x.FileName));
                // Exactly one path comes back: the null entry gives no path.
                Assert.Equal(new[] { Path.Combine(folder, "Shop.SD22") }, paths);
            }
            finally
            {
                // Restores the real environment on the shared container, so later tests do not
                // inherit the temporary work directory.
                container.RegisterType<IEnvironmentImpl, EnvironmentImpl>();
                ElvevioEnvironment.Initialize(container);
            }
        }

        /// <summary>
        /// Initialize gets the folder and the bare file name, and the assertion checks that
        /// FullName rebuilds the same path with the extension.
        /// </summary>
        private static DataFile Open(string path)
        {
            var file = new DataFile { Container = TestEnvironment.Container };
            file.Initialize(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path), false);
            Assert.Equal(path, file.FullName);
            return file;
        }

        [Fact]
        public void APasswordIsRequiredOnlyWhenTheDataHasOne()
        {
            var path = TestEnvironment.NewDataFile();
            var file = Open(path);
            Assert.False(file.IsRequirePassword());

            var daoManager = TestEnvironment.Container.ResolveDaoManager(new DataBaseEngine(path));
            var setting = daoManager.GetDao<ISettingDao>().GetQuery().Single();
            // The password is stored in its encrypted form, as the data keeps it.
            setting.DataManagement.Password = TestEnvironment.Container.Resolve<IEncryptionManager>().Encrypt("himitsu");
            daoManager.Transaction(f => f.GetDao<ISettingDao>().Update(setting));
            Assert.True(file.IsRequirePassword());

            // A file that can't be read asks for no password.
            Assert.False(Open(Path.Combine(Path.GetDirectoryName(path), "Missing.SD22")).IsRequirePassword());
        }

        [Fact]
        public void NewerTemplateLayoutsAreCarriedIntoTheData()
        {
            // The template is created where GetTemplateFilePath looks inside the new directory.
            var templates = TestEnvironment.NewDirectory();
            var template = DataFileHelper.GetTemplateFilePath(templates);
            DataBaseSchema.CreateDataBase(template);
            var path = TestEnvironment.NewDataFile();
            // An older layout, marked in normal use and hidden, stands for the user's own choices.
            var kept = new SectionLayout { ID = Guid.NewGuid(), LayoutName = "請求書A", FormType = FormType.DeliveryInvoice, LayoutModifiedDate = new DateTime(2020, 1, 1), UsuallyUse = true, Visibility = false };
            TestEnvironment.Container.Resolve<IDaoManager>().Transaction(f => f.GetDao<ILayoutTemplateDao>().Create(kept));

            // The template holds the same layout with a newer date and a new name, plus a layout
            // the data does not have yet.
            var updated = new SectionLayout { ID = kept.ID, LayoutName = "請求書A(新)", FormType = FormType.DeliveryInvoice, LayoutModifiedDate = new DateTime(2026, 1, 1) };
            var added = new SectionLayout { ID = Guid.NewGuid(), LayoutName = "見積書B", FormType = FormType.Quote, LayoutModifiedDate = new DateTime(2026, 1, 1), UsuallyUse = true };
            TestEnvironment.Container.ResolveDaoManager(new DataBaseEngine(template)).Transaction(f =>
            {
                f.GetDao<ILayoutTemplateDao>().Create(updated);
                f.GetDao<ILayoutTemplateDao>().Create(added);
            });

            // TemplatePath is pointed at the temporary templates, and the finally block removes
            // the key even when the check fails.
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Obtato\Seikyu\22.0"))
            {
                key.SetValue("TemplatePath", templates);
            }
            try
            {
                // The call reports true when it carried layouts into the data.
                Assert.True(Open(path).EnsureLayoutTemplateLatest());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\Obtato\Seikyu\22.0", false);
            }

            var layouts = TestEnvironment.Container.Resolve<IDaoManager>().GetDao<ILayoutTemplateInfoDao>().GetQuery().ToList();
            var newer = layouts.Single(x => x.ID == kept.ID);
            Assert.Equal("請求書A(新)", newer.LayoutName);
            // The user's choices survive the refresh; a new layout arrives visible but not in normal use.
            Assert.True(newer.UsuallyUse);
            Assert.False(newer.Visibility);
            var arrived = layouts.Single(x => x.ID == added.ID);
            Assert.False(arrived.UsuallyUse);
            Assert.True(arrived.Visibility);
        }

        [Fact]
        public void AMovedTaxRateStartIsReported()
        {
            var path = TestEnvironment.NewDataFile();
            // The cast works only because the container's ILogger is TestEnvironment.Logger, which
            // records each logged line.
            var logger = (TestEnvironment.Logger)TestEnvironment.Container.Resolve<Slf.ILogger>();
            // A freshly made data file passes the check, so no warning is logged.
            Open(path).EnsureTaxRateTypeTbl();
            Assert.DoesNotContain(logger.Lines, x => x.Contains("税率区分テーブル整合性チェックが出来ませんでした"));

            var daoManager = TestEnvironment.Container.Resolve<IDaoManager>();
            // Single needs exactly one non-reduced 8 percent row. Moving its start date breaks the
            // table's consistency check.
            var kazei8 = daoManager.GetDao<ITaxRateTypeDao>().GetQuery().Single(x => x.TaxRate == 8 && x.ReductionType == 0);
            kazei8.FromDate = new DateTime(2014, 4, 2);
            daoManager.Transaction(f => f.GetDao<ITaxRateTypeDao>().Update(kazei8));

            // The warning goes through the dialog service, which only the program's start registers.
            Open(path).EnsureTaxRateTypeTbl();
            // This time the warning line is in the log.
            Assert.Contains(logger.Lines, x => x.Contains("税率区分テーブル整合性チェックが出来ませんでした"));
        }
    }
}
