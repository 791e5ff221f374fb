/*
 * Lists enterprise data files from one of two sources and makes the chosen file the current data
 * source. The sources are the folder stored in the registry and the version-filtered file history.
 * On load, the last used source kind is read from the registry. The selection-changed command then
 * rebuilds the list newest first and saves the kind back. OK runs Execute, which checks the file,
 * confirms its password, records history, and switches the data source inside the registry's
 * secure read/write. It then tells the workspace to reinitialise, and the window closes only when
 * Execute returns true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Dialog;

namespace Obtato.Seikyu.Presentation.DataManagement
{
    /// <summary>
    /// 事業所データの選択(切り替え)画面のビューモデル。
    /// データの種類 (0: データフォルダーのデータ、1: 最近使ったデータ) ごとに事業所データを一覧し、
    /// 選ばれたデータを現在のデータにする。
    /// </summary>
    public class SelectDataViewModel : ViewModelBaseEX
    {
        /// <summary>データの種類: データフォルダーのデータ</summary>
        public const int DATA_KIND_FOLDER = 0;
        /// <summary>データの種類: 最近使ったデータ</summary>
        public const int DATA_KIND_HISTORY = 1;

        /// <summary>
        /// These cached args are shared by all instances, so raising change notices allocates
        /// nothing.
        /// </summary>
        private static readonly PropertyChangedEventArgs _enterpriseNameListChangeArgs = ObservableHelper.CreateArgs<SelectDataViewModel>(x => x.EnterpriseNameList);
        private static readonly PropertyChangedEventArgs _dataKindChangeArgs = ObservableHelper.CreateArgs<SelectDataViewModel>(x => x.DataKind);

        /// <summary>
        /// The list starts empty, not null, so OkCommand's Any check works before the first
        /// rebuild.
        /// </summary>
        private List<EnterpriseDataModel> _enterpriseNameList = new List<EnterpriseDataModel>();
        private int _dataKind;

        public SelectDataViewModel()
        {
            DisplayName = "事業所データの選択";
            // The load command only calls OnWindowLoaded, which sets DataKind from the registry.
            LoadedCommand = new SimpleCommand<object, object>(x => OnWindowLoaded());
            // 読み込み前の選択変更 (バインドでの初期化) では前回の種類を上書きしない
            DataKindSelectionChangedCommand = new SimpleCommand<object, object>(x => IsLoaded, x => DataKindSelectionChanged());
            // OK is enabled only while some item in the current list is marked selected.
            OkCommand = new SimpleCommand<object, object>(x => EnterpriseNameList.Any(y => y.IsSelected), x =>
            {
                // On a false result the window stays open, so the user can pick another file after
                // the error message.
                if (Execute())
                {
                    RaiseCloseRequest(true);
                }
            });
            CancelCommand = new SimpleCommand<object, object>(x => RaiseCloseRequest(false));
        }

        /// <summary>
        /// Unity fills [Dependency] properties after construction, so the constructor itself must
        /// not use them. The commands created there only call them later.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IRegistoryService RegistryService { get; set; }

        [Dependency]
        public IDialogService DialogService { get; set; }

        [Dependency]
        public IFileHistoryService FileHistoryService { get; set; }

        [Dependency]
        public IFileSystemService FileSystemService { get; set; }

        /// <summary>画面表示時</summary>
        public ICommand LoadedCommand { get; private set; }

        /// <summary>データの種類の変更時</summary>
        public ICommand DataKindSelectionChangedCommand { get; private set; }

        /// <summary>OK: 選んだデータに切り替える</summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>キャンセル</summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>データの種類 (0: データフォルダーのデータ、1: 最近使ったデータ)</summary>
        public int DataKind
        {
            get { return _dataKind; }
            set
            {
                // Setting the same kind raises no notice.
                if (_dataKind != value)
                {
                    _dataKind = value;
                    NotifyPropertyChanged(_dataKindChangeArgs);
                }
            }
        }

        /// <summary>事業所データの一覧</summary>
        public List<EnterpriseDataModel> EnterpriseNameList
        {
            get { return _enterpriseNameList; }
            // The whole list is replaced and the notice raised every time. A List gives the view
            // no change events of its own, so replacing it is how the screen refreshes.
            private set
            {
                _enterpriseNameList = value;
                NotifyPropertyChanged(_enterpriseNameListChangeArgs);
            }
        }

        protected override void OnWindowLoaded()
        {
            int kind;
            // 前回選んだデータの種類を表示する
            RegistryService.TryReadInt(RegistoryKey.DataKind, out kind);
            // Any stored value other than 1 falls back to the folder kind; for example, a stored 5
            // shows the folder list.
            DataKind = kind == DATA_KIND_HISTORY ? DATA_KIND_HISTORY : DATA_KIND_FOLDER;
            base.OnWindowLoaded();
        }

        /// <summary>
        /// データの種類に合わせて事業所データの一覧を作り直す。
        /// </summary>
        public void DataKindSelectionChanged()
        {
            // The current data source is read once, so every row compares against the same path.
            var current = DataBaseEngine.CurrentDataSource;
            var list = new List<EnterpriseDataModel>();
            if (DataKind == DATA_KIND_HISTORY)
            {
                // History entries are limited to the display version, parsed to a number from its
                // constant.
                var version = int.Parse(DataFileHelper.DISPLAY_CURRENT_VERSION);
                foreach (var item in FileHistoryService.GetFileHistoryListWithVersion(version))
                {
                    var path = FileSystemService.GetFileFullPath(item.Folder, item.FileName);
                    // History entries whose files no longer exist are left out without notice.
                    if (!FileSystemService.FileExists(path))
                    {
                        continue;
                    }
                    list.Add(CreateModel(path, item.Timestamp, current));
                }
            }
            else
            {
                string folder;
                // If the folder key can't be read or the folder is gone, the list ends up empty.
                if (RegistryService.TryReadString(RegistoryKey.DataFolder, out folder) && FileSystemService.DirectoryExists(folder))
                {
                    foreach (var path in Directory.GetFiles(folder, "*" + DataFileHelper.DATA_EXTENSION))
                    {
                        // Folder rows use the file's last write time, while history rows use the
                        // recorded timestamp.
                        list.Add(CreateModel(path, File.GetLastWriteTime(path), current));
                    }
                }
            }

            // Newest first; for example, rows stamped 10:00 and 09:00 show 10:00 on top.
            EnterpriseNameList = list.OrderByDescending(x => x.EnterpriseTimestamp).ToList();
            try
            {
                // The kind is saved after each rebuild, so it is the one shown on the next load. A
                // failed write is only logged, and the new list stays.
                RegistryService.WriteInt(RegistoryKey.DataKind, DataKind);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Resources.Log_RegReadError + "<key:{0}>", RegistoryKey.DataKind.Name);
            }
        }

        private EnterpriseDataModel CreateModel(string path, DateTime timestamp, string current)
        {
            // With no current source, no row shows the icon.
            var isCurrent = !string.IsNullOrEmpty(current) && DataFile.IsSameDataSource(current, path);
            // The path is split into a name without its extension and a folder. Execute later
            // joins them and adds the data extension back.
            return new EnterpriseDataModel
            {
                EnterpriseName = FileSystemService.GetFileNameWithoutExtension(path),
                EnterpriseDataPath = FileSystemService.GetDirectoryName(path),
                EnterpriseTimestamp = timestamp,
                IconVisibility = isCurrent ? Visibility.Visible : Visibility.Hidden,
            };
        }

        /// <summary>
        /// 選ばれた事業所データを現在のデータにする。
        /// </summary>
        /// <returns>切り替えたら true。選ばれていない、開けない、パスワードが合わない場合は false</returns>
        public bool Execute()
        {
            // If more than one row is selected, only the first is used.
            var selected = EnterpriseNameList.FirstOrDefault(x => x.IsSelected);
            if (selected == null)
            {
                return false;
            }

            var fileName = selected.EnterpriseName + DataFileHelper.DATA_EXTENSION;
            var fullPath = FileSystemService.GetFileFullPath(selected.EnterpriseDataPath, fileName);
            // NoError falls through the switch; every other result shows its message and keeps the
            // current data.
            switch (EnterpriseDataFile.GetErrorType(fullPath))
            {
                case EnterpriseDataFile.ErrorType.NotFound:
                    DialogService.Show(string.Format(Resources.Message001_M924, fullPath), MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                case EnterpriseDataFile.ErrorType.ReadOnly:
                    DialogService.ShowReadOnlyWarning(this);
                    return false;
                case EnterpriseDataFile.ErrorType.Shared:
                    DialogService.ShowSharedFileWarning(fullPath);
                    return false;
                case EnterpriseDataFile.ErrorType.MergeUnspported:
                    DialogService.Show(Resources.Message001_M920, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
            }

            // A fresh DataFile is resolved on each call and bound to the chosen path.
            var dataFile = Container.Resolve<DataFile>();
            dataFile.Initialize(fullPath);
            // A failed password check returns before any history or data source change.
            if (!dataFile.ComfirmPassword(this))
            {
                return false;
            }

            // 直前に開いていた事業所ファイルの閉じる履歴を作成する
            if (File.Exists(DataBaseEngine.CurrentDataSource))
            {
                // The close history for the old file is written before the switch, and only if
                // that file still exists.
                FileHistoryService.UpdateCloseCurrentFileHistory();
            }

            // The data source is switched inside SecureReadWriteData, and the lambda hands the
            // file name back to it.
            RegistryService.SecureReadWriteData(selected.EnterpriseDataPath, (workDir, dataSource) =>
            {
                DataBaseEngine.ChangeCurrentDataSource(fullPath);
                return fileName;
            });

            // Both ensure steps and the history update run only after the switch has succeeded.
            dataFile.EnsureLayoutTemplateLatest();
            dataFile.EnsureTaxRateTypeTbl();
            FileHistoryService.UpdateFileHistory(selected.EnterpriseDataPath, fileName, true);

            var opeLogService = Container.Resolve<IOpeLogService>();
            // The operation log entry uses the enterprise name, which is the file name without its
            // extension.
            opeLogService.WriteOpeLogByEnterpriseNameId(selected.EnterpriseName);

            // 事業所を開いた直後と同じようにワークスペースを初期化する
            Mediator.Instance.NotifyColleagues<object>("InitializeWorkspaceMessage", null);
            return true;
        }
    }
}
