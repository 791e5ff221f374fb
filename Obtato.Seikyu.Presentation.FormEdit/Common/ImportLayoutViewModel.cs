/*
 * Imports a layout from a zip made by layout export. ShowDialog takes a path or asks for a file,
 * extracts the zip into a fixed temporary folder, reads the export info and the layout XML, builds
 * the list of destinations and shows the dialog. Execute, called from the OK button, copies the
 * loaded layout and stores its images and an optional thumbnail. It then creates a new layout or
 * overwrites the chosen one inside one DaoManager.Transaction call. _layoutInfo and
 * _importDirectory carry the extraction result from ReadLayoutFile to Execute, so Execute depends
 * on a successful ShowDialog first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.PrintViewer;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// レイアウトファイル (レイアウトの出力で作った zip) の取込画面。ファイルを展開して
    /// レイアウトと画像を読み込み、新しいレイアウトとして、または同じ種類の既存のレイアウトに
    /// 上書きして保存する。
    /// </summary>
    public class ImportLayoutViewModel : ChildViewModelBase, IImportLayoutDialog
    {
        /// <summary>
        /// This is kept so that Execute can refresh the owner's layout tabs afterwards.
        /// </summary>
        private IWorkspace _owner;
        /// <summary>
        /// ReadLayoutFile sets this, and Execute reads the list of images to store from it.
        /// </summary>
        private HanbaiExportLayoutInfo _layoutInfo;
        /// <summary>
        /// Image files are read from this folder by their ID.
        /// </summary>
        private string _importDirectory;

        /// <summary>
        /// レイアウトファイルを読み込んだ後 (画面のプレビューを作るため)
        /// </summary>
        public event EventHandler<PostLayoutFileSelectedEventArgs> PostLayoutFileSelected;

        /// <summary>
        /// These services are filled in by the Unity container when the object is resolved or built
        /// up.
        /// </summary>
        [Dependency]
        public IDaoManager DaoManager { get; set; }

        [Dependency]
        public IDialogService DialogService { get; set; }

        [Dependency]
        public IRegistoryService RegistoryService { get; set; }

        [Dependency]
        public IFileSystemService FileSystemService { get; set; }

        /// <summary>
        /// 取り込むレイアウト
        /// </summary>
        public LayoutBase Layout { get; private set; }

        /// <summary>
        /// 取り込んだ後のレイアウト名
        /// </summary>
        public string LayoutName { get; set; }

        /// <summary>
        /// 取込先 (新規、または同じ種類のレイアウトへの上書き)
        /// </summary>
        public IList<ImportDestination> Destinations { get; private set; }

        /// <summary>
        /// 選ばれている取込先
        /// </summary>
        public ImportDestination SelectedDestination { get; set; }

        /// <summary>
        /// 取込画面を表示する。ファイルが指定されていなければ、ファイルを選ぶダイアログを先に表示する。
        /// </summary>
        /// <param name="filePath">取り込むファイル</param>
        /// <param name="owner">表示元のワークスペース</param>
        public void ShowDialog(string filePath, IWorkspace owner)
        {
            this._owner = owner;

            // A null or empty path opens the file picker. Cancelling the picker ends the import
            // without showing anything.
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = this.SelectFile();
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }
            }

            // A failure while extracting or deserializing is logged and shown as one error
            // message, and the import dialog is not opened.
            try
            {
                this.ReadLayoutFile(filePath);
            }
            catch (Exception e)
            {
                Logger.Error(e, "レイアウトファイルが読み込めませんでした。");
                DialogService.Show(Resources.Message004_M029, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The layout's own name becomes both the window title and the starting value of the
            // editable name.
            this.DisplayName = this.Layout.LayoutName;
            this.LayoutName = this.Layout.LayoutName;
            this.Destinations = this.CreateDestinations(this.Layout.FormType);
            // CreateDestinations always puts the new-layout entry first, so First cannot fail here
            // and "new" is the initial choice.
            this.SelectedDestination = this.Destinations.First();

            // 画面が読み込まれてから (画面がイベントを受け取れるようになってから) プレビューを作る
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                new Action(this.RaisePostLayoutFileSelected));
            DialogService.ShowImportLayoutDialog(this);
        }

        /// <summary>
        /// 取り込む (OK ボタン)
        /// </summary>
        /// <param name="thumbnail">プレビューから作ったサムネイル (PNG)</param>
        public void Execute(byte[] thumbnail)
        {
            try
            {
                // The work is done on a deep copy, so the loaded Layout is left unchanged by the
                // fields set below, and the fallback name still comes from the file.
                var layout = DeepCopyHelper.DeepCopy(this.Layout);
                // With no selection, a parameterless ImportDestination is used. This is the same
                // kind of entry that CreateDestinations puts first for "new".
                var destination = this.SelectedDestination ?? new ImportDestination();

                // A blank name keeps the name from the file. For example, a layout named A that is
                // imported with the name field cleared is saved as A.
                layout.LayoutName = string.IsNullOrEmpty(this.LayoutName) ? this.Layout.LayoutName : this.LayoutName;
                // The imported layout is made visible, changeable, not deleted and not the usual
                // layout, and it is stamped with the current time. When overwriting, UsuallyUse is
                // taken from the old layout later.
                layout.UsuallyUse = false;
                layout.Visibility = true;
                layout.CanChange = true;
                layout.Deleted = false;
                layout.LayoutModifiedDate = DateTime.Now;

                // All image rows, the thumbnail and the layout are written through the factory
                // that this one Transaction call passes in.
                DaoManager.Transaction(factory =>
                {
                    var imageDao = factory.GetDao<IImageDao>();

                    // レイアウトが使う画像 (同じ ID の画像がまだ無い時だけ登録する)
                    foreach (var imageInfo in this._layoutInfo.Images)
                    {
                        var id = imageInfo.Id;
                        // An image whose ID is already stored is skipped. Its existing data is
                        // kept, so importing the same file twice, or two layouts that share an
                        // image, never adds a second copy.
                        if (imageDao.GetQuery().Where(x => x.ID == id).AsEnumerable().Any())
                        {
                            continue;
                        }
                        // The image bytes come from a file in the import folder whose name is the
                        // ID's string form.
                        imageDao.Create(new Image
                        {
                            ID = id,
                            Name = imageInfo.ImageFileName,
                            ImageData = File.ReadAllBytes(Path.Combine(this._importDirectory, id.ToString())),
                            UseType = ImageUseType.UserSpecific,
                            Visible = true,
                        });
                    }

                    // サムネイル
                    if (thumbnail != null)
                    {
                        // The thumbnail gets a fresh ID, is hidden, and is linked through ImageID.
                        // Without a thumbnail, ImageID keeps the value that came with the imported
                        // layout.
                        var thumbnailImage = new Image
                        {
                            ID = Guid.NewGuid(),
                            Name = layout.LayoutName,
                            ImageData = thumbnail,
                            UseType = ImageUseType.Thumbnail,
                            Visible = false,
                        };
                        imageDao.Create(thumbnailImage);
                        layout.ImageID = thumbnailImage.ID;
                    }

                    var layoutDao = factory.GetDao<ILayoutTemplateDao>();
                    // The new-layout entry is marked by NewImportID. A fresh ID is assigned, so
                    // importing the same file again adds another layout instead of reusing the
                    // file's ID.
                    if (destination.LayoutID == ImportDestination.NewImportID)
                    {
                        layout.ID = Guid.NewGuid();
                        layoutDao.Create(layout);
                    }
                    else
                    {
                        var destinationId = destination.LayoutID;
                        // The chosen layout keeps its ID and its UsuallyUse flag, so a layout that
                        // was the usual one stays the usual one. The overwrite itself is done by
                        // the layout template utility, using the same factory.
                        var oldLayout = layoutDao.GetQuery().Where(x => x.ID == destinationId).AsEnumerable().First();
                        layout.ID = oldLayout.ID;
                        layout.UsuallyUse = oldLayout.UsuallyUse;
                        UnitySingleton.Instance.Container.Resolve<ILayoutTemplateUtility>().UpdateLayoutTemplate(oldLayout, layout, factory);
                    }
                });

                // The owner's lists are refreshed, and the dialog is asked to close with a true
                // result, only after the transaction call returns.
                this.RefreshOwnerLayoutList();
                this.RaiseCloseRequest(true);
            }
            catch (DataAccessException)
            {
                // A DataAccessException ends Execute without a message and leaves the dialog open.
                // Other exceptions pass to the caller after the cleanup below.
                return;
            }
            finally
            {
                // The extraction folder is removed on every path out of Execute, whether it
                // succeeds or fails.
                this.DeleteImportDirectory();
            }
        }

        internal void RaisePostLayoutFileSelected()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null call.
            var handler = this.PostLayoutFileSelected;
            if (handler != null)
            {
                handler(this, new PostLayoutFileSelectedEventArgs(this.Layout));
            }
        }

        /// <summary>
        /// 取り込むファイルを選ぶ。前に使ったフォルダから始める。
        /// </summary>
        private string SelectFile()
        {
            string initialDirectory;
            // The picker starts in the folder last stored in the registry. If nothing was stored
            // or that folder no longer exists, the user's Documents folder is used instead.
            if (!RegistoryService.TryReadString(RegistoryKey.StateExchangePath, out initialDirectory) || !FileSystemService.DirectoryExists(initialDirectory))
            {
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            var dialogHandler = UnitySingleton.Instance.Container.Resolve<ExchangeLayoutDialogHandler>();
            // The modal state is announced through the Mediator before the dialog opens and
            // cleared after it closes.
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            var result = dialogHandler.ShowReferDialog(string.Empty, initialDirectory);
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
            // Any result other than OK is treated as a cancel. It returns null, which ShowDialog
            // reads as nothing to import.
            if (result != DialogResult.OK)
            {
                return null;
            }

            // The chosen file's folder is remembered for next time, even before the file is read.
            RegistoryService.TryWriteString(RegistoryKey.StateExchangePath, Path.GetDirectoryName(dialogHandler.FileName));
            return dialogHandler.FileName;
        }

        /// <summary>
        /// レイアウトファイルを一時フォルダに展開し、帳票情報ファイルとレイアウトを読み込む
        /// </summary>
        private void ReadLayoutFile(string filePath)
        {
            var container = UnitySingleton.Instance.Container;
            // The parent temporary folder is created first. Any extraction folder left from an
            // earlier import is then deleted recursively, so old files cannot mix with the new
            // ones.
            FileSystemService.DirectoryCreateDirectory(ExchangeLayoutPathHelper.GetLayoutTempFolder());
            var extractDirectory = ExchangeLayoutPathHelper.GetHanbaiImportDirectory();
            if (FileSystemService.DirectoryExists(extractDirectory))
            {
                FileSystemService.DirectoryDelete(extractDirectory, true);
            }
            FileSystemService.DirectoryCreateDirectory(extractDirectory);
            container.Resolve<IDotNetZipService>("Directory").Extract(filePath, extractDirectory, true);

            // 出力した時のフォルダごと (HanbaiExportFile) 入っている
            this._importDirectory = ExchangeLayoutPathHelper.GetHanbaiImportDirectoryExportDirectory();
            // The info file supplies the image list and the layout file name. The layout XML is
            // then read from the export folder under that name.
            this._layoutInfo = container.Resolve<IHanbaiExportLayoutService>().Deserialize(
                ExchangeLayoutPathHelper.GetHanbaiImportDirectoryExportDirectoryExportFormsInfoFile());
            this.Layout = container.Resolve<IXmlSerializerService<LayoutBase>>().Deserialize(
                Path.Combine(this._importDirectory, this._layoutInfo.FileName.ToString()));
        }

        /// <summary>
        /// 取込先の一覧: 新規と、同じ種類の変更できるレイアウト
        /// </summary>
        private IList<ImportDestination> CreateDestinations(FormType formType)
        {
            // The new-layout entry always comes first. The remaining entries are non-deleted
            // layouts of the same form type, sorted by OrderNo in memory after AsEnumerable.
            var destinations = new List<ImportDestination> { new ImportDestination() };
            var infos = DaoManager.GetDao<ILayoutTemplateInfoDao>().GetQuery()
                .Where(x => x.FormType == formType && !x.Deleted)
                .AsEnumerable()
                .OrderBy(x => x.OrderNo);
            var layoutDao = DaoManager.GetDao<ILayoutTemplateDao>();
            foreach (var info in infos)
            {
                var id = info.ID;
                var layout = layoutDao.GetQuery().Where(x => x.ID == id).AsEnumerable().FirstOrDefault();
                // An info with no matching layout is skipped, and layouts with CanChange false are
                // never offered for overwrite.
                if (layout != null && layout.CanChange)
                {
                    destinations.Add(new ImportDestination(info));
                }
            }
            return destinations;
        }

        /// <summary>
        /// 開いている帳票編集のレイアウト一覧 (帳票編集か印刷プレビューのレイアウトタブ) を読み込み直す
        /// </summary>
        private void RefreshOwnerLayoutList()
        {
            // Only a FormEditViewModel owner has layout tabs to refresh. Any other owner, or a
            // null owner, is left alone.
            var formEdit = this._owner as FormEditViewModel;
            if (formEdit == null)
            {
                return;
            }
            var optionPanel = formEdit.TopOptionAreaViewModel;
            if (optionPanel == null)
            {
                return;
            }
            foreach (var tab in optionPanel.LayoutOptionTabs.OfType<LayoutTabViewModel>())
            {
                // Each layout tab reloads, so the imported or overwritten layout appears in it.
                tab.RefreshDisplayProperty();
                // 非表示のレイアウトを出さない設定なら、読み込み直しで戻ったものをまた除く
                if (!tab.ShowAllItem)
                {
                    tab.RemoveNonDisplayLayout();
                }
            }
        }

        /// <summary>
        /// Removes the extraction folder. Errors here are only logged, so the cleanup in Execute's
        /// finally block cannot replace the outcome of the import.
        /// </summary>
        private void DeleteImportDirectory()
        {
            try
            {
                var directory = ExchangeLayoutPathHelper.GetHanbaiImportDirectory();
                if (FileSystemService.DirectoryExists(directory))
                {
                    FileSystemService.DirectoryDelete(directory, true);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "フォルダを削除できませんでした。");
            }
        }
    }
}
