/*
 * Opens and checks a data file whose folder and file name are fixed by one of the Initialize
 * overloads. Every other member works from FullName or from services resolved from the injected
 * Container, so both must be set first. On opening, it brings layout templates and images in the
 * data up to date from the machine's template file. It also warns when a tax-rate row has an
 * unexpected start date, and asks for the password until the typed text matches or the user
 * cancels.
 */
using Unity;
using Slf;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    public class DataFile
    {
        /// <summary>
        /// コンテナ
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>フォルダ名</summary>
        private string _folder;

        /// <summary>ファイル名</summary>
        private string _dataSource;

        /// <summary>フルパスファイル名</summary>
        public string FullName { get { return Path.Combine(this._folder, this._dataSource); } }

        /// <summary>パスワード</summary>
        public string Password { get; private set; }

        /// <summary>
        /// 依存プロパティが初期化された後に必要な処理を行う
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="dataSource"></param>
        public void Initialize(string folder, string dataSource)
        {
            // Shorthand for a name that already carries its extension.
            Initialize(folder, dataSource, true);
        }

        /// <summary>
        /// 依存プロパティが初期化された後に必要な処理を行う
        /// </summary>
        /// <param name="fullPath"></param>
        public void Initialize(string fullPath)
        {
            // Splits a full path so that FullName rebuilds the same path, e.g. "D:\x\a.dat"
            // becomes folder "D:\x" and name "a.dat".
            Initialize(Path.GetDirectoryName(fullPath), Path.GetFileName(fullPath), true);
        }

        /// <summary>
        /// 依存プロパティが初期化された後に必要な処理を行う
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="dataName"></param>
        /// <param name="hasExtention"></param>
        public void Initialize(string folder, string dataName, bool hasExtention)
        {
            this._folder = folder;
            // When hasExtention is false, the helper appends the data-file extension to the bare
            // name.
            this._dataSource = hasExtention ? dataName : DataFileHelper.AddDataFileExtiontion(dataName);
        }

        /// <summary>
        /// レイアウトビルダーのテンプレートが更新されていたらデータにも反映させる
        /// </summary>
        public bool EnsureLayoutTemplateLatest()
        {
            var logger = this.Container.Resolve<ILogger>();
            logger.Info("レイアウトテンプレート更新チェック");

            try
            {
                // The "HKLM" named registration gives the registry service from which the template
                // folder setting is read.
                var localMachineReg = this.Container.Resolve<IRegistoryService>("HKLM");

                // レジストリをもとにローカル環境のレイアウトテンプレートファイル名を参照する                
                var localTemplatePath = DataFileHelper.GetTemplateFilePath(localMachineReg.ReadString(RegistoryKey.TemplatePath));

                // レイアウトテンプレートファイルへ接続
                var daoManager = this.Container.Resolve<IDaoManager>();

                // A second DAO manager bound to the local template file, while daoManager above is
                // the container's manager for the current data.
                var localTemplateDaoManager = this.Container.ResolveDaoManager(new DataBaseEngine(localTemplatePath));
                // IDとLayoutModifiedDateの組み合わせをリスト化                
                var templateList = localTemplateDaoManager.GetDao<ILayoutTemplateInfoDao>(true).GetQuery().Select(o => new { ID = o.ID, LayoutModifiedDate = o.LayoutModifiedDate }).ToList();
                // Only ID and modified date are loaded from each side, so the comparisons below
                // run in memory.
                var currentList = daoManager.GetDao<ILayoutTemplateInfoDao>(true).GetQuery().Select(o => new { ID = o.ID, LayoutModifiedDate = o.LayoutModifiedDate }).ToList();
                // ローカル環境にあって、データにないレイアウトは追加する
                var noExistList = templateList.Select(x => x.ID).Except(currentList.Select(x => x.ID));
                foreach (var id in noExistList)
                {
                    // The ID came from the template list, so one row exists; new layouts start as
                    // not usually used and visible.
                    var noExistLayout = localTemplateDaoManager.GetDao<ILayoutTemplateDao>().GetQuery().Where(x => x.ID == id).AsEnumerable().Take(1).First();
                    noExistLayout.UsuallyUse = false;
                    noExistLayout.Visibility = true;
                    daoManager.GetDao<ILayoutTemplateDao>(true).Create(noExistLayout);
                    logger.Info($"以下のレイアウトを更新しました。{noExistLayout.LayoutName}");
                }
                // ローカル環境もデータにもあって、ローカル環境のレイアウトビルダーのテンプレートの方がLayoutModifiedDateが新しければ
                // データに反映させる
                var updateList = (from template in templateList
                                  join current in currentList on template.ID equals current.ID
                                  select new { template, current }).Where(a => a.template.LayoutModifiedDate > a.current.LayoutModifiedDate).Select(a => a.template.ID);
                foreach (var id in updateList)
                {
                    var layout = localTemplateDaoManager.GetDao<ILayoutTemplateDao>().GetQuery().Where(x => x.ID == id).AsEnumerable().Take(1).First();
                    var current = daoManager.GetDao<ILayoutTemplateInfoDao>(true).GetQuery().Where(x => x.ID == id).AsEnumerable().Take(1).First();
                    // The template's content replaces the stored layout, but the user's UsuallyUse
                    // and Visibility choices from the current data are carried over.
                    layout.UsuallyUse = current.UsuallyUse;
                    layout.Visibility = current.Visibility;

                    daoManager.GetDao<ILayoutTemplateDao>(true).Update(layout);
                    logger.Info($"以下のレイアウトを更新しました。{layout.LayoutName}");
                }

                var localTemplateImageDao = localTemplateDaoManager.GetDao<IImageDao>();
                var imageDao = daoManager.GetDao<IImageDao>();
                var templateImageIDs = localTemplateImageDao.GetQuery().Select(x => x.ID).ToList();
                var imageIDs = imageDao.GetQuery().Select(x => x.ID).ToList();
                // Images are only added by ID, never updated, so a changed image under an existing
                // ID is not copied.
                var noExistImageIDs = templateImageIDs.Except(imageIDs);
                foreach (var id in noExistImageIDs)
                {
                    var layoutImage = localTemplateImageDao.GetQuery().Where(x => x.ID == id).AsEnumerable().Take(1).First();
                    imageDao.Create(layoutImage);
                }

                

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing registry value or template file, is logged and
                // reported as false. Rows created or updated before the failure are not undone
                // here.
                logger.Error(ex, "レイアウトテンプレートの更新チェックが出来ませんでした。");
                return false;
            }
        }

        /// <summary>
        /// 税率区分テーブルの日付データが正しくない場合は警告を表示する
        /// </summary>
        public void EnsureTaxRateTypeTbl()
        {
            var logger = this.Container.Resolve<ILogger>();
            logger.Info("税率区分テーブル整合性チェック");

            try
            {
                // Fixed ID of the one tax-rate row whose start date is checked.
                var checkID = new Guid("{43C0090A-A138-4466-AEE1-18888093A2C4}");
                var daoManager = this.Container.Resolve<IDaoManager>();
                var tax = daoManager.GetDao<ITaxRateTypeDao>(true).GetQuery().Where(x => x.ID == checkID).AsEnumerable().Take(1).First();
                // Only a warning is shown; the row is not changed. If the row is missing, First
                // throws and the catch just logs it.
                if (tax.FromDate != new DateTime(2014, 4, 1)) // 日付データがずれていた場合は警告する
                {
                    var dialogService = this.Container.Resolve<IDialogService>();
                    dialogService.ShowWarnTaxRateTypeDialog();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "税率区分テーブル整合性チェックが出来ませんでした。");
            }
        }

        /// <summary>
        /// パスワードが設定さている場合は入力画面を表示する
        /// </summary>
        /// <returns></returns>
        public bool ComfirmPassword(ViewModelBaseEX ownerViewModel = null)
        {
            var logger = this.Container.Resolve<ILogger>();
            var encryptionManager = this.Container.Resolve<IEncryptionManager>();
            var dialog = this.Container.Resolve<IDialogService>();
            try
            {
                // Reads the settings of the file at FullName itself rather than the container's
                // current data, so it can run before the file becomes current.
                var daoManager = this.Container.ResolveDaoManager(new DataBaseEngine(this.FullName));
                var setting = daoManager.GetDao<ISettingDao>().GetQuery().AsEnumerable().Take(1).First();
                // An empty stored password means no prompt and success.
                if (string.IsNullOrEmpty(setting.DataManagement.Password)) return true;

                var decryptPassword = encryptionManager.Decrypt(setting.DataManagement.Password);
                while (true)
                {
                    // An empty entry is treated as cancel, so an empty password can never be
                    // matched.
                    var adminPW = dialog.ShowPasswordInput(ownerViewModel);
                    if (string.IsNullOrEmpty(adminPW))
                    {
                        logger.Error("パスワード入力がキャンセルされました。");
                        return false;
                    }
                    else if (decryptPassword == adminPW)
                    {
                        // Keeps the stored encrypted value, not the text the user typed.
                        this.Password = setting.DataManagement.Password;

                        break;
                    }
                    else
                    {
                        // A wrong entry shows a message and the loop asks again, with no limit on
                        // attempts.
                        dialog.Show(Resources.Message007_M902, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// パスワードが設定されているか
        /// 【ユースケース：開く】からの遷移で
        /// 【ユースケース：パスワードを設定する】に遷移できるようにするのに使用
        /// </summary>
        /// <returns></returns>
        public bool IsRequirePassword()
        {
            try
            {
                var daoManager = this.Container.ResolveDaoManager(new DataBaseEngine(this.FullName));
                var setting = daoManager.GetDao<ISettingDao>(true).GetQuery().AsEnumerable().Take(1).First();
                return (!string.IsNullOrEmpty(setting.DataManagement.Password));
            }
            catch
            {
                // Any error reading the file, such as a missing settings row, counts as no
                // password required.
                return false;
            }
        }

        /// <summary>
        /// パスの文字列から大文字小文字を区別せずにパスが同じかどうかを確認します。
        /// </summary>
        /// <param name="currentDataSource">現在のデータソースのパス</param>
        /// <param name="changeDataSource">変更後のデータソースのパス</param>
        /// <returns>同じ場合はtrue、異なる場合はfalseを返します。</returns>
        public static bool IsSameDataSource(string currentDataSource, string changeDataSource)
        {
            // The changed path must be non-empty, while an empty current path simply compares as
            // different.
            if (string.IsNullOrEmpty(changeDataSource)) throw new ArgumentNullException("changeDataSource");
            if (string.IsNullOrEmpty(currentDataSource)) return false;
            // Compares upper-cased strings only, so "C:\a.dat" and "c:\A.DAT" match, but
            // "C:\x\..\a.dat" and "C:\a.dat" do not.
            return currentDataSource.ToUpper() == changeDataSource.ToUpper();
        }
    }
}
