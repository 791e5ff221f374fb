/*
 * Drives the window where the user picks a file name and a directory. The directory can be the
 * backup directory that DBSSettingRegManager supplies for the stored setting. Changing IsDBSEnable
 * replaces DirectoryName with the backup directory for the new value and switches the browse
 * button off or on. The browse command fills FileName and DirectoryName from a save dialog. The
 * FileName and DirectoryName setters recompute IsOkBtnEnable, so OK is enabled only while both are
 * non-empty. On OK, the name loses its trailing periods and is checked by BackupFileNameValidator
 * against the directory. If it passes, the IsDBSEnable choice is stored and the window is asked to
 * close with true.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Unity;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Dialog;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// ファイル指定画面のコントロールです。
    /// </summary>
    public class FileSelectViewModel
        : ViewModelBaseEX
    {
        /// <summary>
        /// Created once in InitialiseProperties and reused on every browse click, so its properties
        /// carry over between clicks.
        /// </summary>
        private IFileDialogManager fileDialog
        {
            get;
            set;
        }

        public string WindowTitle
        {
            get;
            private set;
        }

        #region プロパティ

        private string _item;
        /// <summary>
        /// The change-notification arguments are created once per class and shared by all
        /// instances.
        /// </summary>
        private static PropertyChangedEventArgs _itemChangeArgs = ObservableHelper.CreateArgs<FileSelectViewModel>(x => x.Item);
        public string Item
        {
            get
            {
                return _item;
            }
            set
            {
                if (_item != value)
                {
                    _item = value;
                    NotifyPropertyChanged(_itemChangeArgs);
                }
            }
        }

        private string _fileName;
        private static PropertyChangedEventArgs _fileNameChangeArgs = ObservableHelper.CreateArgs<FileSelectViewModel>(x => x.FileName);
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                // Null is stored as an empty string. Unlike Item, every set recomputes the OK
                // button state and notifies the view, even when the value has not changed.
                this._fileName = string.IsNullOrEmpty(value) ? string.Empty : value;
                this.SetOKButtonAblitity();
                NotifyPropertyChanged(_fileNameChangeArgs);
            }
        }

        private string _directoryName;
        private static PropertyChangedEventArgs _directoryNameChangeArgs = ObservableHelper.CreateArgs<FileSelectViewModel>(x => x.DirectoryName);
        public string DirectoryName
        {
            get
            {
                return _directoryName;
            }
            set
            {
                // Same handling as FileName: empty instead of null, and the OK state is recomputed
                // on every set.
                this._directoryName = string.IsNullOrEmpty(value) ? string.Empty : value;
                this.SetOKButtonAblitity();
                NotifyPropertyChanged(_directoryNameChangeArgs);
            }
        }

        private bool _isDBSEnable;
        private static PropertyChangedEventArgs _isDBSEnableChangeArgs = ObservableHelper.CreateArgs<FileSelectViewModel>(x => x.IsDBSEnable);
        public bool IsDBSEnable
        {
            get
            {
                return _isDBSEnable;
            }
            set
            {
                // Only a real change replaces the directory, so setting the same value again keeps
                // a directory the user browsed to.
                if (_isDBSEnable != value)
                {
                    _isDBSEnable = value;
                    // DirectoryNameを変更
                    this.DirectoryName = dbsRegMgr.GetBackupDirectory(value);
                    // Browsing is possible only while the option is off.
                    this.IsRefEnable = !value;
                    NotifyPropertyChanged(_isDBSEnableChangeArgs);
                }
            }
        }

        private bool _isRefEnable;
        private static PropertyChangedEventArgs _isRefEnableChangeArgs = ObservableHelper.CreateArgs<FileSelectViewModel>(x => x.IsRefEnable);
        public bool IsRefEnable
        {
            get
            {
                return _isRefEnable;
            }
            set
            {
                if (_isRefEnable != value)
                {
                    _isRefEnable = value;
                    NotifyPropertyChanged(_isRefEnableChangeArgs);
                }
            }
        }

        private bool _isOkBtnEnable;
        private static PropertyChangedEventArgs _isOkBtnEnableChangeArgs = ObservableHelper.CreateArgs<FileSelectViewModel>(x => x.IsOkBtnEnable);
        public bool IsOkBtnEnable
        {
            get
            {
                return _isOkBtnEnable;
            }
            set
            {
                if (_isOkBtnEnable != value)
                {
                    _isOkBtnEnable = value;
                    NotifyPropertyChanged(_isOkBtnEnableChangeArgs);
                }
            }
        }

        private bool _isOKBtnFocus;
        private static PropertyChangedEventArgs _isOKBtnFocusChangeArgs = ObservableHelper.CreateArgs<FileSelectViewModel>(x => x.IsOKBtnFocus);
        public bool IsOKBtnFocus
        {
            get
            {
                return _isOKBtnFocus;
            }
            set
            {
                if (_isOKBtnFocus != value)
                {
                    _isOKBtnFocus = value;
                    NotifyPropertyChanged(_isOKBtnFocusChangeArgs);
                    _isOKBtnFocus = value;
                }
            }
        }

        /// <summary>
        /// 「OK」ボタンの押下可否を、画面情報を参照して制御する。
        /// </summary>
        private void SetOKButtonAblitity()
        {
            // Both names must be non-empty. For example, FileName "a" with an empty DirectoryName
            // leaves OK disabled.
            this.IsOkBtnEnable = !string.IsNullOrEmpty(FileName) && !string.IsNullOrEmpty(DirectoryName);
        }

        // モデルとして扱う変数
        private IDBSSettingRegManager dbsRegMgr
        {
            get;
            set;
        }

        #endregion

        #region コマンドメソッド

        /// <summary>
        /// Window起動時
        /// </summary>
        public ICommand LoadedWindowCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Window終了時
        /// </summary>
        public ICommand CloseWindowCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 「OK」ボタン押下
        /// </summary>
        public ICommand OKCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 「取消し」ボタン押下
        /// </summary>
        public ICommand CancelCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 「参照」ボタン押下
        /// </summary>
        public ICommand RefCommand
        {
            get;
            private set;
        }

        private IBackupFileNameValidator validator
        {
            get;
            set;
        }

        /// <summary>
        /// FileSelectView内の「ヘルプ」ボタンを押下
        /// </summary>
        public ICommand ShowHelpCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Unity fills this in only when the instance is resolved or built up through the
        /// container. An instance created with new leaves it null.
        /// </summary>
        [Dependency]
        public Seikyu.BizLogic.Data.ServiceAgent.IRegistoryService RegistryService { get; set; }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileSelectViewModel()
        {
            // Commands are created first. InitialiseProperties then sets up the helpers and the
            // starting state.
            InitializeCommandFunction();

            InitialiseProperties();
        }

        #region メソッド系全般

        /// <summary>
        /// Because this method is public, it can be called again later to recreate the helpers and
        /// reread the stored setting.
        /// </summary>
        public void InitialiseProperties()
        {

            this.validator = new BackupFileNameValidator();

            this.WindowTitle = Resources.ApplicationName;

            this.fileDialog = new FileDialogManager();

            // The manager must exist before IsDBSEnable is assigned below, because that setter
            // calls it.
            this.dbsRegMgr = new DBSSettingRegManager();

            // Sets the OK state for the still-empty names. If the stored setting is false, the
            // IsDBSEnable setter below sees no change and leaves DirectoryName unset.
            this.SetOKButtonAblitity();
            this.IsDBSEnable = this.dbsRegMgr.GetValue();
            // Needed because the IsDBSEnable setter updates IsRefEnable only on a change. With a
            // stored false, the browse button would otherwise stay disabled.
            this.IsRefEnable = !this.IsDBSEnable;

            this._IsDBSEnableDefault = this.IsDBSEnable;
        }

        #region コマンド

        private bool _IsDBSEnableDefault;

        /// <summary>
        /// コマンドの初期化を行います
        /// </summary>
        private void InitializeCommandFunction()
        {
            LoadedWindowCommand = new SimpleCommand<object, object>(x => { OnWindowLoaded(); });
            CloseWindowCommand = new SimpleCommand<object, object>(x => { OnWindowClose(); });
            // Command parameters are ignored; each handler receives null or nothing.
            OKCommand = new SimpleCommand<object, object>(x => { ExecuteOKButtonCommand(null); });
            CancelCommand = new SimpleCommand<object, object>(x => { ExecuteCancelCommand(null); });
            RefCommand = new SimpleCommand<object, object>(x => { ExecuteFileDialogCommand(); });

            ShowHelpCommand = new SimpleCommand<object, object>((x) =>
            {
                var service = UnitySingleton.Instance.Container.Resolve<IHelpService>();

                // Every help click opens the same start-up topic.
                service.ShowHelp(HelpTopic.FW_010_StartUp);
            });
            
        }

        /// <summary>
        /// ファイル選択画面で、「OK」ボタンを押下
        /// </summary>
        private void ExecuteOKButtonCommand(object sender)
        {
            // Focus moves to OK even when the method then returns without closing. The setter
            // notifies only on a change and nothing here clears the flag, so only the first press
            // raises a notification.
            this.IsOKBtnFocus = true;
            if (string.IsNullOrEmpty(FileName))
            {
                // 何も選択されていない場合は処理を抜ける
                return;
            }

            // Assigning the trimmed name goes through the setter, which refreshes the OK state and
            // notifies the view before validation.
            this.FileName = FileNameCheckCommon.TrimEndPeriod(this.FileName);

            // If validation fails, nothing is stored and the window stays open.
            if (validator.Validate(FileName, DirectoryName))
            {
                // The setting is stored only on a successful OK, so cancelling keeps the
                // previously stored value.
                this.dbsRegMgr.SetValue(this.IsDBSEnable);
                this.RaiseCloseRequest(true);
            }
        }

        /// <summary>
        /// 「キャンセル」ボタンを押下
        /// </summary>
        private void ExecuteCancelCommand(object sender)
        {
            // A false result tells the view that the selection was cancelled.
            this.RaiseCloseRequest(false);
        }

        /// <summary>
        /// 「参照」ボタン押下時の処理
        /// </summary>
        private void ExecuteFileDialogCommand()
        {
            // The browse dialog starts in the currently shown directory.
            this.fileDialog.InitialDirectory = this.DirectoryName;

            try
            {
                // Path.Combine throws on a null DirectoryName, which happens when the stored
                // setting was false and no directory was set, and it can also throw on characters
                // it rejects. In either case the dialog starts with no file name.
                this.fileDialog.FileName = System.IO.Path.Combine(this.DirectoryName, this.FileName);
            }
            catch
            {
                this.fileDialog.FileName = string.Empty;
            }
            this.fileDialog.Filter = string.Format(Resources.FileDialogFilter_SB15, Resources.ApplicationName);

            try
            {
                // Only a confirmed save dialog updates the fields. FileName gets the bare file
                // name, and DirectoryName gets the folder part through DataFileHelper. Each
                // assignment recomputes the OK state.
                if (this.fileDialog.ShowSaveDialog() == true)
                {
                    this.FileName = System.IO.Path.GetFileName(this.fileDialog.FileName);
                    this.DirectoryName = DataFileHelper.GetDirectoryName(this.fileDialog.FileName);
                }
            }
            catch (Exception)
            {
                // ダイヤログ表示時にPathアクセス権限なし、、その他例外発生時はCancel処理
                ExecuteCancelCommand(null);
            }
        }

        #endregion

        #endregion
    }
}
