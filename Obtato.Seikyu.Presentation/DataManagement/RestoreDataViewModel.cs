/*
 * Runs the dialog that restores a backup file into the work directory, either under a new data
 * name or over existing data. The bindable properties keep OK enabled only while directory, file
 * name and data name are all non-empty, and the two radio properties stay opposite and swap which
 * name input is visible. OK runs Execute, which trims and checks the name, disables the controls
 * and calls ExecuteCore. ExecuteCore checks the backup, asks the needed confirmations and picks
 * OverwriteCurrentData or RestoreToAnotherData. Both start RestoreDirectThread on a worker thread,
 * pump messages until it ends, then read its outcome from ThreadResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Unity;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.ElvevioEnvironment;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.DataConvert;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.MainWindow;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.Seikyu.Presentation.Properties;

namespace Obtato.Seikyu.Presentation.DataManagement
{
    /// <summary>
    /// データの復元問う「データの復元」ダイアログのViewModelクラスです。
    /// </summary>
    public class RestoreDataViewModel : ViewModelBaseEX
    {
        /// <summary>
        /// ウィンドウのタイトル
        /// </summary>
        public string WindowTitle { get; private set; }

        /// <summary>
        /// 復元するバックアップファイルが入っているサブディレクトリのパス
        /// </summary>
        public string DirectoryName
        {
            get
            {
                return this._directoryName;
            }
            set
            {
                // This setter notifies on every assignment, even when the value is unchanged,
                // unlike the boolean properties below.
                this._directoryName = value;
                NotifyPropertyChanged(_directoryNameChangeArgs);
                // OK is enabled only while directory, file name and data name are all non-empty.
                // The FileName and EnterpriseName setters hold the same expression, so a change to
                // this rule has to be made in all three.
                this.IsOkBtnEnable = !string.IsNullOrEmpty(this._directoryName) &&
                                     !string.IsNullOrEmpty(this._fileName) &&
                                     !string.IsNullOrEmpty(this._enterpriseName);
            }
        }
        private string _directoryName;
        /// <summary>
        /// Built once in the static constructor and shared by every instance; the setter passes it
        /// to NotifyPropertyChanged.
        /// </summary>
        private static PropertyChangedEventArgs _directoryNameChangeArgs;

        /// <summary>
        /// 復元するバックアップファイル名
        /// </summary>
        public string FileName
        {
            get
            {
                return this._fileName;
            }
            set
            {
                // Like DirectoryName, this assigns and notifies without comparing against the old
                // value.
                this._fileName = value;
                NotifyPropertyChanged(_fileNameChangeArgs);
                // Same three-field rule as in DirectoryName. For example, a directory and a file
                // are set but the name is empty: OK stays disabled.
                this.IsOkBtnEnable = !string.IsNullOrEmpty(this._directoryName) && 
                                     !string.IsNullOrEmpty(this._fileName) && 
                                     !string.IsNullOrEmpty(this._enterpriseName);
            } 
        }
        private string _fileName;
        private static PropertyChangedEventArgs _fileNameChangeArgs;

        /// <summary>
        /// [参照]ボタンの操作可能・不可能
        /// </summary>
        public bool IsRefBtnEnable
        {
            get
            {
                return _isRefBtnEnable;
            }
            set
            {
                // Notifies only on a real change. ChangeControlStatus toggles this with the other
                // controls while a restore runs.
                if (_isRefBtnEnable != value)
                {
                    _isRefBtnEnable = value;
                    NotifyPropertyChanged(_isRefBtnEnableChangeArgs);
                }
            }
        }
        private bool _isRefBtnEnable;
        private static PropertyChangedEventArgs _isRefBtnEnableChangeArgs;

        // ------------------------------------- ここから「新規」と「上書」のラジオボタン
        /// <summary>
        /// 「新規」側が選択されているか？
        /// </summary>
        public bool IsNewMode
        {
            get
            {
                return _isNewMode;
            }
            set
            {
                // The equality guard matters: without it, the constructor's first assignment and
                // every repeat click would rerun ToggleVisibility and overwrite the saved name.
                if (_isNewMode != value)
                {
                    _isNewMode = value;
                    // Writes the other mode's backing field directly rather than its setter, so
                    // the pair stays opposite without the two setters calling each other. Both
                    // notifications follow so the view refreshes both radio buttons.
                    _isOverwrite = !value;
                    NotifyPropertyChanged(_isNewModeChangeArgs);
                    NotifyPropertyChanged(_isOverwriteChangeArgs);
                    // Runs only after both fields are updated, because ToggleVisibility branches
                    // on IsNewMode.
                    this.ToggleVisibility();
                }
            }
        }
        private bool _isNewMode;
        private static PropertyChangedEventArgs _isNewModeChangeArgs;

        /// <summary>
        /// 「上書」側が選択されているか？
        /// </summary>
        public bool IsOverwrite
        {
            get
            {
                return _isOverwrite;
            }
            set
            {
                if (_isOverwrite != value)
                {
                    // Mirror of IsNewMode: setting true here makes _isNewMode false without going
                    // through that setter.
                    _isOverwrite = value;
                    _isNewMode = !value;
                    NotifyPropertyChanged(_isNewModeChangeArgs);
                    NotifyPropertyChanged(_isOverwriteChangeArgs);
                    // In this mode ToggleVisibility reads EnterpriseNameList, which OnWindowLoaded
                    // fills.
                    this.ToggleVisibility();
                }
            }
        }
        private bool _isOverwrite;
        private static PropertyChangedEventArgs _isOverwriteChangeArgs;

        /// <summary>
        /// ラジオボタンが操作可能か？
        /// </summary>
        public bool IsRadioBtnEnable
        {
            get
            {
                return _isRadioBtnEnable;
            }
            set
            {
                // Together with IsRefBtnEnable and the button flags, this is switched as a group
                // by ChangeControlStatus.
                if (_isRadioBtnEnable != value)
                {
                    _isRadioBtnEnable = value;
                    NotifyPropertyChanged(_isRadioBtnEnableChangeArgs);
                }
            }
        }
        private bool _isRadioBtnEnable;
        private static PropertyChangedEventArgs _isRadioBtnEnableChangeArgs;
        // ------------------------------------- ここまで「新規」と「上書」のラジオボタン

        /// <summary>
        /// 復元する名前
        /// </summary>
        public string EnterpriseName
        {
            get
            {
                return _enterpriseName;
            }
            set
            {
                // Written by the text box or combo box binding, by ToggleVisibility, by the file
                // selection, by SetBackupFile and by Execute after trimming.
                _enterpriseName = value;
                NotifyPropertyChanged(_enterpriseNameChangeArgs);
                // Recomputes the OK state from the fields, so the new name counts at once.
                IsOkBtnEnable = !string.IsNullOrEmpty(_directoryName) &&
                                     !string.IsNullOrEmpty(_fileName) &&
                                     !string.IsNullOrEmpty(_enterpriseName);
            }
        }
        private string _enterpriseName;
        private static PropertyChangedEventArgs _enterpriseNameChangeArgs;

        /// <summary>
        /// 会社名フォルダ下のデータフォルダに入っている企業名の配列のリスト
        /// </summary>
        public ObservableCollection<string> EnterpriseNameList
        {
            get
            {
                return _enterpriseNameList;
            }
            set
            {
                // Replaced as a whole collection, not edited in place, so the property
                // notification is what tells the combo box to rebind.
                _enterpriseNameList = value;
                NotifyPropertyChanged(_enterpriseNameListChangeArgs);
            }
        }
        private ObservableCollection<string> _enterpriseNameList;
        private static PropertyChangedEventArgs _enterpriseNameListChangeArgs;
        
        /// <summary>
        /// 名前の有効性を保持します。
        /// </summary>
        public bool IsEnterpriseNameEnable
        {
            get
            {
                return this._isEnterpriseNameEnable;
            }
            set
            {
                // Disabled with the other controls during a restore so the name cannot change
                // mid-run.
                if (this._isEnterpriseNameEnable != value)
                {
                    this._isEnterpriseNameEnable = value;
                    this.NotifyPropertyChanged(_isEnterpriseNameEnableChangeArgs);
                }
            }
        }
        private bool _isEnterpriseNameEnable;
        private static PropertyChangedEventArgs _isEnterpriseNameEnableChangeArgs;

        
        /// <summary>
        /// テキストボックスの表示状態
        /// </summary>
        public Visibility TextBoxVisibility
        {
            get
            {
                return _textBoxVisibility;
            }
            // Only ToggleVisibility sets this. Hidden, unlike Collapsed, keeps the control's
            // layout space, so the dialog does not resize when the mode changes.
            private set
            {
                _textBoxVisibility = value;
                NotifyPropertyChanged(_textBoxVisibilityChangeArgs);
            }
        }
        private Visibility _textBoxVisibility;
        private static PropertyChangedEventArgs _textBoxVisibilityChangeArgs;

        /// <summary>
        /// 会社名選択コンボボックスの表示状態
        /// </summary>
        public Visibility ComboBoxVisibility
        {
            get
            {
                return _comboBoxVisibility;
            }
            // Always the opposite of TextBoxVisibility, as set by ToggleVisibility.
            private set
            {
                _comboBoxVisibility = value;
                NotifyPropertyChanged(_comboBoxVisibilityChangeArgs);
            }
        }
        private Visibility _comboBoxVisibility;
        private static PropertyChangedEventArgs _comboBoxVisibilityChangeArgs;

        #region ダイアログの各ボタン

        /// <summary>
        /// [OK]ボタンの操作可能・不可能
        /// </summary>
        public bool IsOkBtnEnable
        {
            get
            {
                return this._isOkBtnEnable;
            }
            set
            {
                // The guard means the three setters can recompute this often and raise a
                // notification only when the result actually flips.
                if (this._isOkBtnEnable != value)
                {
                    this._isOkBtnEnable = value;
                    this.NotifyPropertyChanged(_isOkBtnEnableChangeArgs);
                }
            }
        }
        private bool _isOkBtnEnable;
        private static PropertyChangedEventArgs _isOkBtnEnableChangeArgs;

        /// <summary>
        /// OKボタンにフォーカスがあるかどうか
        /// </summary>
        public bool IsOKBtnFocus
        {
            get
            {
                return this._isOKBtnFocus;
            }
            set
            {
                // Execute sets this true before checking the name, so a bound view can move focus
                // to OK.
                if (this._isOKBtnFocus != value)
                {
                    this._isOKBtnFocus = value;
                    this.NotifyPropertyChanged(_isOKBtnFocusChangeArgs);
                    this._isOKBtnFocus = value;
                }
            }
        }
        private bool _isOKBtnFocus;
        private static PropertyChangedEventArgs _isOKBtnFocusChangeArgs;

        /// <summary>
        /// [キャンセル]ボタンの操作可能・不可能
        /// </summary>
        public bool IsCancelBtnEnable
        {
            get
            {
                return _isCancelBtnEnable;
            }
            set
            {
                // Cleared during a restore so the dialog cannot be closed while the worker thread
                // is running.
                if (_isCancelBtnEnable != value)
                {
                    _isCancelBtnEnable = value;
                    NotifyPropertyChanged(_isCancelBtnEnableChangeArgs);
                }
            }
        }
        private bool _isCancelBtnEnable;
        private static PropertyChangedEventArgs _isCancelBtnEnableChangeArgs;

        /// <summary>
        /// [ヘルプ]ボタンの操作可能・不可能
        /// </summary>
        public bool IsHelpBtnEnable
        {
            get
            {
                return _isHelpBtnEnable;
            }
            set
            {
                // Follows the same change-only notification as the other button flags.
                if (_isHelpBtnEnable != value)
                {
                    _isHelpBtnEnable = value;
                    NotifyPropertyChanged(_isHelpBtnEnableChangeArgs);
                }
            }
        }
        private bool _isHelpBtnEnable;
        private static PropertyChangedEventArgs _isHelpBtnEnableChangeArgs;

        /// <summary>
        /// ウィンドウが完全にロードされたときに動作するコマンド
        /// </summary>
        public ICommand LoadedWindowCommand { get; private set; }

        /// <summary>
        /// ウィンドウが閉じられた時に動作するコマンド
        /// </summary>
        public ICommand CloseWindowCommand { get; private set; }

        #endregion

        /// <summary>
        /// [参照...]ボタンが押された時の動作
        /// </summary>
        public ICommand SelectBackupFileCommand { get; private set; }

        /// <summary>
        /// [OK]ボタンが押された時の動作
        /// </summary>
        public ICommand ExecuteCommand { get; private set; }

        /// <summary>
        /// [キャンセル]ボタンが押された時の動作
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// [ヘルプ]ボタンが押された時の動作
        /// </summary>
        public ICommand ShowHelpCommand { get; private set; }

        /// <summary>
        /// 「上書」に切り替える前に入力されていた企業名
        /// </summary>
        private string strBGEnterPriseName;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RestoreDataViewModel()
        {
            // The title comes from the application name resource, not a dialog-specific string.
            WindowTitle = Resources.ApplicationName;

            // These go through the property setters, so each one also runs the OK rule, which
            // evaluates to false here.
            this.DirectoryName = string.Empty;
            this.FileName = string.Empty;

            // The saved name starts empty, so the first switch back to new mode shows an empty
            // text box.
            this.EnterpriseName = string.Empty;
            this.strBGEnterPriseName = string.Empty;

            // OKボタンは最初は操作不能設定（復元するバックアップファイル名が空なので）
            IsOkBtnEnable = false;
            // The OK button is excluded here on purpose: its state comes only from the three-field
            // rule.
            IsCancelBtnEnable = true;
            IsHelpBtnEnable = true;
            IsRefBtnEnable = true;
            IsRadioBtnEnable = true;
            IsEnterpriseNameEnable = true;

            // デフォルトのラジオボタン選択を設定
            this.IsNewMode = true;

            // The command parameter x is ignored; each command calls a parameterless method on
            // this instance.
            LoadedWindowCommand = new SimpleCommand<object, object>(x => OnWindowLoaded());

            // OnWindowClose is not overridden in this class, so the base view model handles it.
            CloseWindowCommand = new SimpleCommand<object, object>(x => OnWindowClose());

            // 「バックアップファイルを参照」ボタンが押された時の動作
            SelectBackupFileCommand = new SimpleCommand<object, object>(x => ExecuteSelectBackupFile());

            // [OK]ボタンが押された時の動作
            ExecuteCommand = new SimpleCommand<object, object>(x => Execute());

            // [キャンセル]ボタンが押された時の動作
            CancelCommand = new SimpleCommand<object, object>(x => ExecuteCancel());

            // 「ヘルプ」ボタンが押された時の動作
            ShowHelpCommand = new SimpleCommand<object, object>(x => UnitySingleton.Instance.Container.Resolve<IHelpService>().ShowHelp(HelpTopic.基本_データの復元));
        }
        #region Dependency injection

        /// <summary>
        /// Unity fills the [Dependency] properties only after the constructor returns. The
        /// constructor must therefore not use them. It does not: IsNewMode = true reaches
        /// ToggleVisibility only in its new-mode branch, which uses none of them.
        /// </summary>
        [Dependency]
        /// <summary>
        /// レジストリアクセスのためのサービスを取得または設定します。
        /// </summary>
        public IRegistoryService RegistryService { get; set; }

        /// <summary>
        /// All confirmations and errors in this class are shown through this service, including
        /// those the worker thread marshals to the UI thread.
        /// </summary>
        [Dependency]
        /// <summary>
        /// ダイアログ(メッセージボックス)の表示のためのサービスを取得または設定します。
        /// </summary>
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// Execute uses it for a basic string check; RestoreToAnotherData uses it for the
        /// name-collision check that takes the mode into account.
        /// </summary>
        [Dependency]
        /// <summary>
        /// 会社名の整合性検証のためのオブジェクト。
        /// </summary>
        public IEnterpriseNameValidator EnterpriseNameValidator { get; set; }

        /// <summary>
        /// ExecuteCore sets the flag on entry and clears it in its finally block, so it is cleared
        /// on every return path.
        /// </summary>
        [Dependency]
        /// <summary>
        /// 重大な処理の実行状態を管理するオブジェクト。
        /// </summary>
        public ICriticalTaskManager CriticalTaskManager { get; set; }

        /// <summary>
        /// The restore paths set the wait cursor and put back PrevCursor on every exit they handle.
        /// </summary>
        [Dependency]
        /// <summary>
        /// カーソル管理クラス。
        /// </summary>
        public ICursorManager CursorManager { get; set; }

        /// <summary>
        /// Used by RestorerDirect to convert the backup into a current-format file before it is put
        /// in place.
        /// </summary>
        [Dependency]
        /// <summary>
        /// 更新バージョンのコンバーターを取得または設定します。
        /// </summary>
        public ISeikyuConvert Converter { get; set; }

        /// <summary>
        /// This injected container resolves most services. MainWindowViewModel, IOpeLogService and
        /// the help service instead go through UnitySingleton.Instance.Container.
        /// </summary>
        [Dependency]
        /// <summary>
        /// コンテナを取得または設定します。
        /// </summary>
        public IUnityContainer Container { get; set; }

        #endregion

        /// <summary>
        /// スレッドの復元処理は結果
        /// </summary>
        bool ThreadResult { get; set; }

        /// <summary>
        /// ウィンドウがロードされたときに行う処理
        /// </summary>
        protected override void OnWindowLoaded()
        {
            // Calls the base handler first, then fills the list that the overwrite-mode combo box
            // shows.
            base.OnWindowLoaded();

            IEnumerable<string> allEnterpriseNames;
            try
            {
                // Directory.GetFiles runs here, inside the try. The extension filter and the name
                // projection run lazily, when the collection at the end of this method enumerates
                // them. A file named Shop with a current extension yields the entry Shop.
                allEnterpriseNames = (from f in Directory.GetFiles(ElvevioEnvironment.SeikyuWorkDirectory)
                                      where DataFileHelper.IsCurrentExtension(Path.GetExtension(f))
                                      select Path.GetFileNameWithoutExtension(f));
            }
            catch
            {
                // If the work directory cannot be listed, for example because it is missing or
                // access is denied, the list is empty. Overwrite mode then selects an empty name.
                allEnterpriseNames = new string[0];
            }

            // Enumerates the query once into a new collection and replaces the old one through the
            // setter.
            this.EnterpriseNameList = new ObservableCollection<string>(allEnterpriseNames);
        }

        /// <summary>
        /// バックアップファイル名がコマンドラインから与えられた場合、ダイアログ表示直後にバックアップファイルをセットします。
        /// </summary>
        /// <param name="backupFile">復元に使うバックアップファイル名</param>
        public void SetBackupFile(string backupFile)
        {
            // Unlike the Browse path, this always writes EnterpriseName, whichever radio mode is
            // active.
            try
            {
                // For C:\Backup\Shop.ext the directory becomes C:\Backup, the file Shop.ext and
                // the name Shop, cut to 50 characters.
                this.DirectoryName = Path.GetDirectoryName(backupFile);
                this.FileName = Path.GetFileName(backupFile);
                this.EnterpriseName = this.CheckEnterPriseName(Path.GetFileNameWithoutExtension(backupFile));
            }
            catch (PathTooLongException)
            {
                // A path longer than the system limit shows a warning; any fields assigned before
                // the exception keep their new values.
                DialogService.Show(Resources.Message008_M913, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// 「参照」ボタンが押された時の動作
        /// </summary>
        private void ExecuteSelectBackupFile()
        {
            // A false result means the file dialog was cancelled, and none of the fields change.
            var result = this.ExecuteSelectBackupFileCore();

            if (result)
            {
                // The name is taken from the file name without its extension, then cut to the
                // 50-character limit.
                string strName = this.CheckEnterPriseName(Path.GetFileNameWithoutExtension(this.FileName));
                // In new mode the name goes straight into the text box. In overwrite mode it is
                // only saved for a later switch back, so the combo selection stays as it is.
                if (this.IsNewMode)
                {
                    this.EnterpriseName = strName;
                }
                else
                {
                    this.strBGEnterPriseName = strName;
                }
            }
        }

        /// <summary>
        /// 企業名のバリエーションチェック
        /// </summary>
        /// <param name="strName">企業名</param>
        /// <returns>チェック後</returns>
        private string CheckEnterPriseName(string strName)
        {
            // 企業名が50文字を超える場合は50文字に制限をかける
            // DataFileHelperの方と整合させること
            const int FILE_NAME_LENGTH = 50;
            // Null passes through unchanged. A 60-character name comes back as its first 50
            // characters, and one of 50 or fewer is returned as is.
            if (strName != null && strName.Length > FILE_NAME_LENGTH)
            {
                strName = strName.Substring(0, FILE_NAME_LENGTH);
            }

            return strName;
        }

        /// <summary>
        /// [OK]ボタンが押された時の動作
        /// </summary>
        private void Execute()
        {
            // Starts a timer under the restore label. The matching EndTime at the bottom is
            // reached only after ExecuteCore has run, not on the early returns.
            PerformanceLogger.StartTime("復元");
            //OKボタンが押された場合は、TextBoxの値のチェックを行う
            this.IsOKBtnFocus = true;

            // 会社名の末端にピリオドがつくと「データの削除」ダイアログで表示されないからからNG。
            this.EnterpriseName = FileNameCheckCommon.TrimEndPeriod(this.EnterpriseName);

            // If trimming leaves nothing, the press ends here and nothing else happens in this
            // method.
            if (string.IsNullOrEmpty(this.EnterpriseName))
            {
                return;
            }

            // A name the validator rejects ends the press before any file is touched.
            if (!this.EnterpriseNameValidator.ValidateNameString(this.EnterpriseName))
            {
                return;
            }

            // Both parts of the backup path must be present, because they are combined into one
            // path below.
            if (string.IsNullOrEmpty(FileName)
                || string.IsNullOrEmpty(DirectoryName))
            {
                return;
            }

            // Disables every control before the run. RestoreToAnotherData and OverwriteCurrentData
            // pump messages while waiting, and without this the user could press OK again or
            // switch modes during the restore.
            this.ChangeControlStatus(false);
            bool ret = ExecuteCore(Path.Combine(DirectoryName, FileName), this.EnterpriseName, this.IsOverwrite);
            // All three fields were checked non-empty above, so turning OK back on agrees with the
            // three-field rule.
            this.ChangeControlStatus(true);

            if (ret)
            {
                // Closes the dialog with a positive result only on success. On failure or refusal
                // the dialog stays open for another attempt.
                this.RaiseCloseRequest(true);
            }
            PerformanceLogger.EndTime("復元");
        }

        /// <summary>
        /// [キャンセル]ボタンが押された時の動作
        /// </summary>
        private void ExecuteCancel()
        {
            // Closes with a negative result; nothing has been changed at this point.
            RaiseCloseRequest(false);
        }


        /// <summary>
        /// 実際の復元処理を実行する。
        /// </summary>
        /// <param name="backupPath">バックアップファイルの存在するパス</param>
        /// <param name="dataName">企業名</param>
        /// <param name="isOverwrite">実行中のデータ名を上書きするか。</param>
        /// <returns>復元を実行した場合は true 。実行しなかった場合、または失敗した場合は false 。</returns>
        private bool ExecuteCore(string backupPath, string dataName, bool isOverwrite)
        {
            // ログを出力する
            Logger.Info(Resources.Log_RecoverEnterpriseName);

            // 重大な処理の実行中マークを付ける
            this.CriticalTaskManager.SetExecutingCriticalTask(true);
            // The finally below clears the busy flag on every exit, including the early returns
            // after the user refuses a prompt.
            try
            {
                // Rejects a file that is not recognised as a backup before any registry or history
                // work is done.
                if (!DataFileHelper.IsBackupFile(backupPath))
                {
                    DialogService.Show(Resources.Message008_M909, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                // Resolved from the global singleton container, not the injected one, to check
                // whether the main window is in safe mode.
                MainWindowViewModel MainwindVM = UnitySingleton.Instance.Container.Resolve<MainWindowViewModel>();

                // In safe mode the current file history is not updated. Otherwise the history is
                // closed for the file now open before it is replaced.
                if (MainwindVM.IsSafeMode) { }
                else
                {
                    IFileHistoryService fhisService = Container.Resolve<IFileHistoryService>();
                    fhisService.UpdateCloseCurrentFileHistory();
                }

                string sb = null;
                try
                {
                    // The value read is not used further here. When the setting is missing, the
                    // default folder is created so that later steps find it.
                    if (!RegistryHelper.TryReadStringEx(this.RegistryService, RegistoryKey.SettingBackupDirectory, out sb))
                    {
                        // 取れなかった場合デフォルトを使うので何かとってみること
                        Directory.CreateDirectory(RegistoryKey.SettingBackupDirectory.Default);
                    }
                }
                catch
                {
                    // 処理としては取れなくても支障ないので何もしない
                } // try

                string sc = null;
                try
                {
                    // Same pattern for the exchange path: create the default folder if the setting
                    // is missing, and swallow any failure.
                    if (!RegistryHelper.TryReadStringEx(this.RegistryService, RegistoryKey.StateExchangePath, out sc))
                    {
                        // 取れなかった場合デフォルトを使うので何かとってみること
                        Directory.CreateDirectory(RegistoryKey.StateExchangePath.Default);
                    }
                }
                catch
                {
                    // 処理としては取れなくても支障ないので何もしない
                } // try

                // ファイルアクセス制御
                RegistryInitializeUtility.InitializeExceptData();

                // 作業フォルダーの取得
                string currentDataFileName = null;
                // The name of the open data file is needed below to tell whether overwrite mode
                // targets the data already open.
                if (!this.RegistryService.TryReadString(RegistoryKey.DataDataSource, out currentDataFileName))
                {
                    // Reports the work folder as unreadable and returns false, which keeps the
                    // dialog open.
                    DialogService.ShowG902("作業フォルダー");
                    return false;
                }

                if (isOverwrite)
                {
                    // Only an explicit No aborts here; any other answer goes on to the restore.
                    var result = DialogService.Show(Resources.Message008_M914, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (result == MessageBoxResult.No)
                    {
                        return false;
                    }
                }

                string versionNo = string.Empty;
                // The current major version is formatted into the older-version prompts together
                // with the detected backup version.
                string strProductVersion = Obtato.Seikyu.Model.Properties.Resources.Product_MajorVersion;
                // 15
                if (DataFileHelper.Is15BackupFile(backupPath))
                {
                    versionNo = "15";
                    // A backup that passes one of these version checks gets a Yes/No prompt naming
                    // its version and the current one. Anything other than Yes aborts, and a file
                    // that passes none of the checks goes straight on to the restore.
                    var Message008_M921Result = DialogService.Show(string.Format(Resources.Message008_M921, versionNo, strProductVersion), Resources.Message001_M002, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (Message008_M921Result != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }

                // 16
                if (DataFileHelper.Is16BackupFile(backupPath))
                {
                    // Same prompt, shown for a backup that passes the 16 check.
                    versionNo = "16";
                    var Message008_M921Result = DialogService.Show(string.Format(Resources.Message008_M921, versionNo, strProductVersion), Resources.Message001_M002, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (Message008_M921Result != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }

                // 17
                if (DataFileHelper.Is17BackupFile(backupPath))
                {
                    // Same prompt, shown for a backup that passes the 17 check.
                    versionNo = "17";
                    var Message008_M921Result = DialogService.Show(string.Format(Resources.Message008_M921, versionNo, strProductVersion), Resources.Message001_M002, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (Message008_M921Result != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }

                // 18
                if (DataFileHelper.Is18BackupFile(backupPath))
                {
                    // Same prompt, shown for a backup that passes the 18 check.
                    versionNo = "18";
                    var Message008_M921Result = DialogService.Show(string.Format(Resources.Message008_M921, versionNo, strProductVersion), Resources.Message001_M002, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (Message008_M921Result != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }

                // 19
                if (DataFileHelper.Is19BackupFile(backupPath))
                {
                    // Same prompt, shown for a backup that passes the 19 check.
                    versionNo = "19";
                    var Message008_M921Result = DialogService.Show(string.Format(Resources.Message008_M921, versionNo, strProductVersion), Resources.Message001_M002, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (Message008_M921Result != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }

                // 20
                if (DataFileHelper.Is20BackupFile(backupPath))
                {
                    // Same prompt, shown for a backup that passes the 20 check.
                    versionNo = "20";
                    var Message008_M921Result = DialogService.Show(string.Format(Resources.Message008_M921, versionNo, strProductVersion), Resources.Message001_M002, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (Message008_M921Result != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }

                // 21
                if (DataFileHelper.Is21BackupFile(backupPath))
                {
                    // Same prompt, shown for a backup that passes the 21 check.
                    versionNo = "21";
                    var Message008_M921Result = DialogService.Show(string.Format(Resources.Message008_M921, versionNo, strProductVersion), Resources.Message001_M002, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (Message008_M921Result != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }
                // Overwrite mode compares the chosen name with the open file's name without its
                // extension, using an exact, case-sensitive string equality. If the open file is
                // Shop.ext and the chosen name is Shop, it goes to OverwriteCurrentData. Any other
                // name goes to RestoreToAnotherData with isOverwrite true.
                if (isOverwrite)
                {
                    // 現在のデータに上書きする
                    if (dataName == Path.GetFileNameWithoutExtension(currentDataFileName))
                    {
                        // Overwriting the open data skips the name-collision check, because the
                        // target is the file already in use.
                        return OverwriteCurrentData(backupPath, currentDataFileName);
                    }

                    // An existing name other than the open one is restored over through the same
                    // path as a new name, with the overwrite flag passed on to the validator.
                    return RestoreToAnotherData(backupPath, dataName, currentDataFileName, isOverwrite);
                }
                else
                {
                    // 別のデータに上書きする
                    return RestoreToAnotherData(backupPath, dataName, currentDataFileName, isOverwrite);
                } // if
            }
            catch (UnauthorizedAccessException e)
            {
                // Logs the failure, then shows the generic failure message for the data item.
                // Other exception types are not caught here and pass on to Execute.
                Logger.Error(e, "レジストリが書き込めませんでした。");
                this.DialogService.ShowG903(Resources.Item_EnterpriseData, string.Empty);
                return false;
            }
            catch (DataServiceException)
            {
                // Same message as the access case, but without logging.
                this.DialogService.ShowG903(Resources.Item_EnterpriseData, string.Empty);
                return false;
            }
            finally
            {
                // 重大な処理の実行が完了したことを記録する
                this.CriticalTaskManager.SetExecutingCriticalTask(false);
            }
        }

        /// <summary>
        /// バックアップファイルからのデータを復元し、別のデータに上書き保存します。（スレッドなし）
        /// </summary>
        /// <param name="backupPath">バックアップファイルの存在するパス</param>
        /// <param name="dataName">データ名</param>
        /// <param name="currentDataFileName">上書きするデータ名</param>
        /// <param name="isOverwrite">実行中のデータ名を上書きするか。</param>
        /// <returns>復元を実行した場合は true 。実行しなかった場合、または失敗した場合は false 。</returns>
        private bool RestoreToAnotherData(string backupPath, string dataName, string currentDataFileName, bool isOverwrite)
        {
            // The wait cursor is set before validation, so the early return below has to put back
            // PrevCursor.
            this.CursorManager.Cursor = Cursors.Wait;

            // 現在開いているデータの名前上書きに対しても、名前衝突チェックを行う
            if (!this.EnterpriseNameValidator.Validate(dataName, isOverwrite))
            {
                // Validation failed: the previous cursor comes back and nothing is restored.
                this.CursorManager.Cursor = this.CursorManager.PrevCursor;
                return false;
            }

            // スレッド起動する
            string[] param = new string[]
            {
                backupPath, DataFileHelper.GetDataFileName(dataName)
            };
            // RestoreDirectThread reads element 0 as the backup path and element 1 as the data
            // name, so the order of this array matters.
            Thread threadRestore = new Thread(RestoreDirectThread);
            threadRestore.Start(param);

            // 終了まで待機する
            while (threadRestore.IsAlive)
            {
                // Polling with DoEvents instead of blocking keeps the UI thread handling messages.
                // That includes the error dialogs the worker sends through Dispatcher.Invoke.
                // Sleep(10) stops the loop from spinning at full speed.
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(10);
            }

            // スレッド結果活用
            if (!this.ThreadResult)
            {
                // The worker has already shown its own error, so only the cursor is put back here.
                this.CursorManager.Cursor = this.CursorManager.PrevCursor;
                return false;
            }

            this.CursorManager.Cursor = this.CursorManager.PrevCursor;
            // Runs after the cursor is restored, so its dialog appears with the normal cursor.
            CompletionMessage(backupPath);

            // TexNetのラベル印刷用テーブルが最新になるかを確認する
            var setupDataFile = Container.Resolve<DataFile>();
            // By now DataBaseEngine.CurrentDataSource is the restored file, because RestorerDirect
            // switched to it. Initialising against it brings the restored data's tables up to
            // date.
            setupDataFile.Initialize(DataBaseEngine.CurrentDataSource);
            // テンプレートレイアウトが最新になるかを確認する
            setupDataFile.EnsureLayoutTemplateLatest();
            // Called after the layout template check, on the same data file object.
            setupDataFile.EnsureTaxRateTypeTbl();

            var mediator = Dialog.Mediator.Instance;
            // Notifies registered colleagues under this key with no payload, after the restored
            // data is ready.
            mediator.NotifyColleagues<object>("InitializeWorkspaceMessage", null);
            return true;
        }

        /// <summary>
        /// バックアップファイルからのデータを復元し、現在実行中のデータに上書き保存します。（スレッドなし）
        /// </summary>
        /// <param name="backupPath">バックアップデータが存在するファイルパス</param>
        /// <param name="currentDataFileName">上書きするデータファイルパス</param>
        /// <returns>関数処理が成功したかどうか</returns>
        private bool OverwriteCurrentData(string backupPath, string currentDataFileName)
        {
            // Unlike RestoreToAnotherData, the whole body is inside a try so that a
            // DataServiceException also restores the cursor.
            this.CursorManager.Cursor = Cursors.Wait;
            try
            {
                // スレッド起動する
                string[] param = new string[]
            {
                backupPath, currentDataFileName
            };
                // The second element is the open file's name as read from the registry, so the
                // restore writes over the current data.
                Thread threadRestore = new Thread(RestoreDirectThread);
                threadRestore.Start(param);

                // 終了まで待機する
                while (threadRestore.IsAlive)
                {
                    // Same polling wait as in RestoreToAnotherData.
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(10);
                }

                // The cursor is restored before the result is checked, so both outcomes leave it
                // as it was.
                this.CursorManager.Cursor = this.CursorManager.PrevCursor;

                // スレッド結果活用
                if (!this.ThreadResult)
                {
                    // The worker already reported the error, so nothing more is shown here.
                    return false;
                }

                // Reports completion and, if a leftover CSV exists, moves it to the desktop.
                CompletionMessage(backupPath);

                // TexNetのラベル印刷用テーブルが最新になるかを確認する
                var setupDataFile = Container.Resolve<DataFile>();
                // Same post-restore steps as in RestoreToAnotherData, run against the restored
                // current data source.
                setupDataFile.Initialize(DataBaseEngine.CurrentDataSource);
                // テンプレートレイアウトが最新になるかを確認する
                setupDataFile.EnsureLayoutTemplateLatest();
                // The tax rate table check follows the layout template check, as in the other
                // path.
                setupDataFile.EnsureTaxRateTypeTbl();

                var mediator = Dialog.Mediator.Instance;
                // The same message key and null payload as the other restore path.
                mediator.NotifyColleagues<object>("InitializeWorkspaceMessage", null);
                return true;
            }
            catch (DataServiceException ex)
            {
                // Only exceptions from the steps after the worker land here; the worker catches
                // its own.
                CursorManager.Cursor = CursorManager.PrevCursor;
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs after a successful restore. If the restore left a negative-price product file in
        /// the temp folder, it is moved to the desktop under a versioned, timestamped name and the
        /// user is told. Otherwise the plain completion message is shown.
        /// </summary>
        private void CompletionMessage(string backupPath)
        {
            // Any failure in here is only logged, so the restore still counts as successful.
            try
            {
                // The temp file path is built from three resource names below the user's temp
                // directory.
                string strObtatoDir = Path.Combine(Path.GetTempPath(), Resources.TemporaryFolderObtatoRoot);
                string strSeikyuDir = Path.Combine(strObtatoDir, Resources.TemporaryFolderSeikyuRoot);
                string strTemporaryFolderPath = Path.Combine(strSeikyuDir, Resources.MinusProductFile);
                IFileSystemService fileSystemService = Container.Resolve<IFileSystemService>();

                // 復元処理完了後に行う
                if (fileSystemService.FileExists(strTemporaryFolderPath))
                {
                    // Each later check overwrites the value set by an earlier one. If none of the
                    // checks match, the version part of the CSV name stays empty.
                    string strVersionName = string.Empty;
                    if (DataFileHelper.Is15BackupFile(backupPath))
                    {
                        strVersionName = "15";
                    }

                    if (DataFileHelper.Is16BackupFile(backupPath))
                    {
                        strVersionName = "16";
                    }

                    if (DataFileHelper.Is17BackupFile(backupPath))
                    {
                        strVersionName = "17";
                    }

                    if (DataFileHelper.Is18BackupFile(backupPath))
                    {
                        strVersionName = "18";
                    }

                    if (DataFileHelper.Is19BackupFile(backupPath))
                    {
                        strVersionName = "19";
                    }

                    if (DataFileHelper.Is20BackupFile(backupPath))
                    {
                        strVersionName = "20";
                    }

                    if (DataFileHelper.Is21BackupFile(backupPath))
                    {
                        strVersionName = "21";
                    }

                    // {0} takes the version and {1} the timestamp.
                    const string ConstStrMinusProductCsvFileName = "やよいの見積・納品・請求書 {0} マイナス単価の商品-{1}.csv";
                    string strProductVersion = Obtato.Seikyu.Model.Properties.Resources.Product_MajorVersion;
                    // The timestamp is 14 digits, year through seconds in 24-hour time. The fixed
                    // en-US culture keeps it on the Gregorian calendar with Latin digits, whatever
                    // the user's culture is.
                    string strMinusProductCsvFileName = string.Format(ConstStrMinusProductCsvFileName, strVersionName, DateTime.Now.ToString("yyyyMMddHHmmss", new CultureInfo("en-US")));

                    // The CSV is placed directly in the current user's desktop folder.
                    string strDeskTopPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), strMinusProductCsvFileName);

                    // デスクトップに移動してから、削除
                    fileSystemService.Move(strTemporaryFolderPath, strDeskTopPath, true);

                    // The message gets the backup version, the current version and the CSV file
                    // name, so the user can find the file.
                    DialogService.Show(string.Format(Resources.Message008_M924, strVersionName, strProductVersion, strMinusProductCsvFileName), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // Shown when the restore produced no leftover file.
                    DialogService.Show(Resources.Message008_M902, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Moving the file or showing the message can fail here; the error is logged and
                // nothing is shown to the user.
                Logger.Error(ex, "ファイルが書き込めませんでした。");
            }
        }

        /// <summary>
        /// 上書き・新規登録に応じてTextBoxとComboBoxの可視状態を変える。
        /// </summary>
        private void ToggleVisibility()
        {
            // Switching to overwrite saves the typed name and selects the first existing name;
            // switching back restores the saved name. With Shop typed and the list A, B: overwrite
            // shows A, and going back shows Shop again.
            if (this.IsNewMode)
            {
                this.TextBoxVisibility = Visibility.Visible;
                this.ComboBoxVisibility = Visibility.Hidden;

                // At construction strBGEnterPriseName is empty, and this branch never reads
                // EnterpriseNameList, which is still null then.
                this.EnterpriseName = this.strBGEnterPriseName;
            }
            else
            {
                // The name is saved before the list selection replaces it; swapping these lines
                // would lose what the user typed.
                this.strBGEnterPriseName = this.EnterpriseName;

                this.TextBoxVisibility = Visibility.Hidden;
                this.ComboBoxVisibility = Visibility.Visible;

                // An empty list gives an empty name, which keeps OK disabled through the
                // three-field rule.
                this.EnterpriseName = this.EnterpriseNameList.Count == 0 ? string.Empty : this.EnterpriseNameList[0];
            }
        }

        /// <summary>
        /// 各ボタンとラジオボタンの使用状態を変更します。
        /// </summary>
        /// <param name="bStatus">使用できる状態にするか</param>
        private void ChangeControlStatus(bool bStatus)
        {
            // Setting OK to true here ignores the three-field rule, so callers must pass true only
            // when that rule holds.
            this.IsOkBtnEnable = bStatus;
            this.IsCancelBtnEnable = bStatus;
            this.IsHelpBtnEnable = bStatus;
            this.IsRefBtnEnable = bStatus;
            this.IsRadioBtnEnable = bStatus;
            // The name input is locked together with the buttons and radio buttons.
            this.IsEnterpriseNameEnable = bStatus;
        }

        /// <summary>
        /// バックアップファイルを参照する
        /// </summary>
        /// <returns>選択されたか</returns>
        private bool ExecuteSelectBackupFileCore()
        {
            // ログを出力する
            Logger.Info(Resources.Log_ReferEnterpriseData);

            // The file dialog manager is resolved from the injected container each time Browse is
            // pressed.
            IFileDialogManager fileDialogManager = Container.Resolve<IFileDialogManager>();
            string folderName = null;
            // The result is ignored; whatever the helper leaves in folderName becomes the dialog's
            // starting folder.
            RegistryHelper.TryReadStringEx(this.RegistryService, RegistoryKey.SettingBackupDirectory, out folderName);
            fileDialogManager.InitialDirectory = folderName;

            // ShowDialog returns a nullable bool. Only true counts as a selection; null and false
            // both leave the fields unchanged.
            var result = fileDialogManager.ShowDialog();

            // The folder comes from DataFileHelper, not Path.GetDirectoryName as in SetBackupFile,
            // while the file name uses Path in both.
            if (result.HasValue && result.Value)
            {

                // バックアップファイルが入っているフォルダのパス
                this.DirectoryName = DataFileHelper.GetDirectoryName(fileDialogManager.FileName);

                // バックアップファイル名
                this.FileName = Path.GetFileName(fileDialogManager.FileName);

                // The caller then takes the data name from the FileName just set.
                return true;
            }

            // Returns false without touching any field.
            return false;
        }

        /// <summary>
        /// 復元処理(元UI共)
        /// </summary>
        /// <param name="strObj">検査対象の名前</param>
        private void RestoreDirectThread(object strObj)
        {
            // Runs on the worker thread. Each failure sets ThreadResult to false, and any message
            // goes through the application dispatcher, because dialogs must be shown on the UI
            // thread.
            try
            {
                // 作成する
                string[] param = (string[])strObj;
                // RestoreToAnotherData passes the converted data file name as element 1;
                // OverwriteCurrentData passes the open file's name.
                RestorerDirect(param[0], param[1]);
                // Set true only when RestorerDirect returns without throwing.
                ThreadResult = true;
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access failures show the generic failure message for the work folder and are
                // logged.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => DialogService.ShowG903("作業フォルダー", string.Empty)));
                Logger.Error(ex, "ファイルが読み込めませんでした。");
                ThreadResult = false;
            }
            catch (SecurityRelatedException ex)
            {
                // Shown with the same unreadable-folder message that ExecuteCore uses when the
                // registry read fails.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => DialogService.ShowG902("作業フォルダー")));
                Logger.Error(ex, Resources.Log_FileReadError);
                ThreadResult = false;
            }
            catch (DataServiceException ex)
            {
                // A data service failure shows the generic failure message and logs it with the
                // registry-write log text.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => DialogService.ShowG903("作業フォルダー", string.Empty)));
                Logger.Error(ex, Resources.Log_RegWriteError);
                ThreadResult = false;
            }
            catch (ConverterPasswordException)
            {
                // A converter password failure ends the restore with no message or log from this
                // method.
                ThreadResult = false;
            }
            catch (FileNotFoundException e)
            {
                // The message shown is the one RestorerDirect builds when the backup file does not
                // exist.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => DialogService.Show(e.Message, MessageBoxButton.OK, MessageBoxImage.Error)));
                Logger.Error(e);
                ThreadResult = false;
            }
            catch (ReducedTaxRateUsedException)   // #5669 復元処理のための例外
            {
                // This exception has its own message and is not logged.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => DialogService.Show(Resources.Message008_M927, MessageBoxButton.OK, MessageBoxImage.Error)));
                ThreadResult = false;
            }
            catch (Exception ex)
            {
                // Any other failure, such as an empty settings table, shows the general failure
                // text followed by the exception's own message.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => DialogService.Show(Resources.Message008_M923 + ex.Message, MessageBoxButton.OK, MessageBoxImage.Error)));
                Logger.Error(ex);
                ThreadResult = false;
            }
        }

        /// <summary>
        /// System.Windows.Application.Current.Dispatcherを挟んで、例外を再スローします。
        /// </summary>
        /// <param name="act">呼び出すメソッド</param>
        private static void InvokeInDispatcher(Action act)
        {
            // Runs act on the UI thread and hands back any exception it threw. The Func then
            // rethrows it on the calling thread, so the caller sees the failure as if act had run
            // locally.
            Exception ex = System.Windows.Application.Current.Dispatcher.Invoke(new Func<Exception>(() =>
                                                                           {
                                                                               try
                                                                               {
                                                                                   act();
                                                                                   return null;
                                                                               }
                                                                               catch (Exception e)
                                                                               {
                                                                                   return e;
                                                                               }
                                                                           }));
            // When act completed normally, the result is null and the method simply returns.
            if (ex != null) throw ex;
        }

        /// <summary>
        /// ダイレクトで復元を実行する
        /// </summary>
        /// <param name="backupFilePath">バックアップファイルのパス</param>
        /// <param name="dataName">企業名</param>
        private void RestorerDirect(string backupFilePath, string dataName)
        {
            // Checked before any conversion. The exception's message is what the worker shows to
            // the user.
            if (!File.Exists(backupFilePath))
            {
                throw new FileNotFoundException(string.Format(Resources.Message001_M001, "バックアップファイル"));
            }

            // Inside the callback: convert the backup, set HasDataName in its settings, release
            // the current data source, delete any existing target file, then move the converted
            // file into place. The delete is needed because File.Move fails when the destination
            // exists. Releasing the data source first lets the open file be replaced. Finally the
            // callback logs the operation and switches to the new file.
            this.RegistryService.SecureReadWriteData(
                    ElvevioEnvironment.SeikyuWorkDirectory,
                    (workDir, dataSource) =>
                    {
                        //リストア対象ファイルを最新バージョンのファイルに変換する。
                        string convertedFile = Converter.DataConvert(
                            backupFilePath);

                        // リストア対象ファイルバージョンを取得する
                        var convertedDao = Obtato.Seikyu.BizLogic.Data.DataSource.Core.IUnityContainerExtensions.ResolveDaoManager(Container, new DataBaseEngine(convertedFile));
                        // The setting DAO reads the converted file, not the data currently open.
                        ISettingDao convertedSettingDao = convertedDao.GetDao<ISettingDao>();
                        // Take(1).First() throws if the settings table is empty.
                        // RestoreDirectThread reports that through its general catch.
                        Obtato.Seikyu.Model.Setting convertedSetting = convertedSettingDao.GetQuery().AsEnumerable().Take(1).First();
                        // 復元処理が成功したので「一度でも保存されたことがあるか？」フラグに true をいれる。
                        convertedSetting.DataManagement.HasDataName = true;
                        // データ更新
                        convertedSettingDao.Update(convertedSetting);

                        // バックアップファイルのファイル名と選択した会社名をData **.sqllite　にして返却
                        string ansDataFileName = DataFileHelper.GetDataFileName(dataName);

                        // フォルダがなかったら作成する
                        Directory.CreateDirectory(ElvevioEnvironment.SeikyuWorkDirectory);

                        // 現在、使用しているファイルを解放する
                        DataBaseEngine.ReleaseCurrentDataSource();

                        // パス作成
                        string ansDataFilePath = Path.Combine(
                            ElvevioEnvironment.SeikyuWorkDirectory, ansDataFileName);

                        // それがないなら消さなくてよし
                        // あるなら消す
                        File.Delete(ansDataFilePath);

                        // データ名で上書き
                        File.Move(convertedFile, ansDataFilePath);

                        // 操作ログの記録
                        var opeLogService = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
                        // The operation log gets the new file's name without its extension.
                        IFileSystemService fileSystemService = Container.Resolve<IFileSystemService>();
                        string enterpriseNameId = fileSystemService.GetFileNameWithoutExtension(ansDataFilePath);
                        // Written after the move and before the switch, so the logged name is the
                        // one now in the work directory.
                        opeLogService.WriteOpeLogByEnterpriseNameId(enterpriseNameId);

                        //変更対象ファイルだけをセットして変更する。
                        DataBaseEngine.ChangeCurrentDataSource(ansDataFilePath);
                        // By this point the application's current data source points to the
                        // restored file at this name.
                        return ansDataFileName;
                    });
        }

        /// <summary>
        /// 静的コンストラクタ。プロパティ変更通知の引数を作成します。
        /// </summary>
        static RestoreDataViewModel()
        {
            // The static constructor runs before the first instance is created, so these arguments
            // already exist when the instance constructor's setters notify.
            _directoryNameChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.DirectoryName);
            _fileNameChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.FileName);
            _isRefBtnEnableChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.IsRefBtnEnable);
            _isNewModeChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.IsNewMode);
            _isOverwriteChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.IsOverwrite);
            _isRadioBtnEnableChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.IsRadioBtnEnable);
            _enterpriseNameChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.EnterpriseName);
            _enterpriseNameListChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.EnterpriseNameList);
            _isEnterpriseNameEnableChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.IsEnterpriseNameEnable);
            _textBoxVisibilityChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.TextBoxVisibility);
            _comboBoxVisibilityChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.ComboBoxVisibility);
            _isOkBtnEnableChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.IsOkBtnEnable);
            // Each argument is built from an expression naming its property, one for every
            // notifying property declared above.
            _isOKBtnFocusChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.IsOKBtnFocus);
            _isCancelBtnEnableChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.IsCancelBtnEnable);
            _isHelpBtnEnableChangeArgs = ObservableHelper.CreateArgs<RestoreDataViewModel>(x => x.IsHelpBtnEnable);
        }
    }
}
