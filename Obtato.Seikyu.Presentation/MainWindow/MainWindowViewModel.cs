/*
 * Runs the main window of a tabbed desktop application. It holds the open workspaces (tabs), the
 * window title, the saved window geometry and the IsSafeMode flag. On load it queues the
 * authentication work on the dispatcher, opens a data file named on the command line or in the
 * registry, and then shows a menu tab. Other view models reach it only through Mediator messages
 * registered in the constructor, which route into the private add, insert, move, change, remove
 * and cleanup methods. Many steps call WaiteForAuthentication, which pumps messages until
 * ExecuteAuth moves authInqueryStatus out of Inquiring, so ExecuteAuth must already be queued when
 * they run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Unity;
using Slf;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Help;
using Obtato.Seikyu.BizLogic.ElvevioEnvironment;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Arguments;
using Obtato.Seikyu.Presentation.DataConvert;
using Obtato.Seikyu.Presentation.DataManagement;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList;
using Obtato.Seikyu.Presentation.List.CustomerList;
using Obtato.Seikyu.Presentation.List.ProductList;
using Obtato.Seikyu.Presentation.MainWindow.Arguments;
using Obtato.Seikyu.Presentation.Menu;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.SplashScreen;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.Seikyu.PresentationCore.ViewModels;
using Obtato.Seikyu.PresentationCore.ViewModels.FormEdit;

namespace Obtato.Seikyu.Presentation.MainWindow
{
    //@VgpcvBeg
    /// <summary>
    /// MainWindow用のViewModel
    /// </summary>
    //@VgpcvEnd
    public class MainWindowViewModel : ViewModelBaseEX
    {
        #region 認証ステータス

        /// <summary>
        /// Progress of ExecuteAuth as seen by WaiteForAuthentication. Inquiring is 0, so a new
        /// instance starts in Inquiring and stays there until ExecuteAuth sets Finish or Error.
        /// Once Error is set, every later wait throws.
        /// </summary>
        private enum AuthInqueryStatus
        {
            Inquiring = 0,
            Finish = 1,
            Error = 2
        }

        #endregion 認証ステータス

        /// <summary>
        /// Set true when Convert finishes and by each PasswordCheck result. OnLoad2ndPhase reads it
        /// so that a conversion earlier in the same start-up is not followed by a second password
        /// prompt.
        /// </summary>
        private bool _passwordComfirmed;
        /// <summary>
        /// Set by both YD conversion paths before InitializeWithYDConvert runs. It makes Convert
        /// write the converted file beside the source file and reset the registry with
        /// RegistryInitializeUtility instead of Converter.RegistryConvert. Nothing in this class
        /// sets it back to false, so later conversions in the same instance take the same branch.
        /// </summary>
        private bool _isYDConvert;
        /// <summary>
        /// File name without extension of the data file that InitializeInstance made current. The
        /// block queued in OnWindowLoaded writes it to the operation log when it has been stored by
        /// the time that block runs.
        /// </summary>
        private string _enterpriseNameOfActionHistoryLog;
        /// <summary>
        /// ExecuteAuth combines both file names with the folder of the executable path it reads
        /// from the HKLM registration. Each file must pass DigitalSign.Verify, and the proxy file
        /// must also pass FileCheck.Verify before InitializeStartupProxy is called.
        /// </summary>
        private static readonly string proxyFileName = "YmStartupProxy.dll";
        private static readonly string bizLogicDataFileName = "Obtato.Seikyu.BizLogic.Data.dll";
        /// <summary>
        /// Shared between ExecuteAuth, which writes it, and WaiteForAuthentication, which polls it.
        /// Its default value is Inquiring.
        /// </summary>
        private AuthInqueryStatus authInqueryStatus;

        /// <summary>
        /// 意図的にアプリケーションを終了する場合
        /// OnWindowClosedイベントの処理を抜けるように
        /// フラグ化
        /// </summary>
        public bool IsErrExit
        {
            // OnWindowClose, ExecuteBackup and OnWindowClosing all read this flag. When it is
            // true, closing skips the operation-log end, the auto-update start and the
            // window-state write, and the backup is skipped. A running backup also no longer
            // blocks the window from closing.
            get;
            set;
        }

        public bool ExecutingCriticalTask { get; set; }

        #region 依存プロパティ

        //@VgpcvBeg
        /// <summary>
        /// ユニティコンテナ
        /// </summary>
        //@VgpcvEnd

        [Dependency]
        public IUnityContainer Container
        {
            // Unity injects this through the Dependency attribute after the constructor has run,
            // so it is still null during construction. ReadWindowState and the command lambdas
            // resolve through UnitySingleton instead.
            get;
            set;
        }

        //@VgpcvBeg

        /// <summary>
        /// レジストリサービス
        /// </summary>
        //@VgpcvEnd
        public IRegistoryService RegistryService
        {
            // Set only from the constructor argument, not by property injection. It supplies the
            // root-key checks and the DataFolder and DataDataSource keys that most data-file steps
            // read. Convert and OnLoad2ndPhase write those keys through it.
            get;
            private set;
        }

        //@VgpcvBeg

        /// <summary>
        /// ダイアログサービス
        /// </summary>
        //@VgpcvEnd
        [Dependency]
        public IDialogService DialogService
        {
            get;
            set;
        }

        //@VgpcvBeg

        /// <summary>
        /// ＨＫＬＭレジストリサービス
        /// </summary>
        //@VgpcvEnd
        [Dependency("HKLM")]
        public IRegistoryService HKLMRegistoryService
        {
            // Named registration "HKLM". InitializeData reads the template path from it.
            // ExecuteAuth resolves the same name again on its own to read the executable path.
            get;
            set;
        }

        //@VgpcvBeg

        /// <summary>
        /// 暗号サービス
        /// </summary>
        //@VgpcvEnd
        [Dependency]
        public IEncryptionManager EncryptionManager
        {
            get;
            set;
        }

        //@VgpcvBeg

        /// <summary>
        /// コンバーター
        /// </summary>
        //@VgpcvEnd
        [Dependency]
        public ISeikyuConvert Converter
        {
            // Convert calls DataConvert on it to turn an older data file into a new file and get
            // back that file's path. For conversions that are not YD conversions, Convert then
            // calls RegistryConvert on it.
            get;
            set;
        }

        //@VgpcvBeg
        /// <summary>
        /// レイアウトテンプレートチェックサービス
        /// </summary>
        //@VgpcvEnd
        [Dependency]
        public ILayoutTemplateCacheCheckService LayoutTemplateCacheCheckService
        {
            // Its status is set to Cached in CacheLayoutTemplate's finally block. It is also set
            // on several InitializeInstance and OnLoad2ndPhase paths that stop before any caching
            // starts, so the status is reached on those paths as well.
            get;
            set;
        }

        [Dependency]
        public IFileHistoryService FileHistoryService
        {
            // InitializeWithYDConvert records the old and the converted data file here.
            // OnWindowClose updates it first, before the IsErrExit check.
            get;
            set;
        }

        [Dependency]
        public IFileSystemService FileSystemService
        {
            get;
            set;
        }

        #endregion 依存プロパティ

        #region コマンド

        /// <summary>
        /// ユーザーインターフェースのロード時に実行するコマンド
        /// </summary>
        public ICommand LoadedWindowCommand { get; private set; }

        /// <summary>
        /// ユーザーインターフェースのアンロード時に実行するコマンド
        /// </summary>
        public ICommand CloseWindowCommand { get; private set; }

        /// <summary>
        /// 初期表示コマンド
        /// </summary>
        public ICommand InitializeWorkspaceCommand { get; private set; }

        /// <summary>
        /// ワークスペースに新規メニュー登録を行うコマンド
        /// </summary>
        public ICommand AddWorkspaceCommand { get; private set; }

        /// <summary>
        /// ワークスペースを削除するコマンド
        /// </summary>
        public ICommand RemoveWorkspaceCommand { get; private set; }

        /// <summary>
        /// 選択したワークスペースと一致するワークスペース以外は削除するコマンド
        /// </summary>
        public ICommand RemoveOtherWorkspaceCommand { get; private set; }

        /// <summary>
        /// ヘルプ表示を行うコマンド
        /// </summary>
        public ICommand ShowHelpCommand { get; private set; }

        /// <summary>
        /// ウィンドウがクローズする前に処理を行うコマンド
        /// </summary>
        public ICommand WindowClosingCommand { get; private set; }

        /// <summary>
        /// 案内ページを表示するコマンド
        /// </summary>
        public ICommand ShowGuideCommand { get; private set; }

        /// <summary>
        /// CreateMenuViewModel copies this command, like ShowGuideCommand, into every menu it
        /// builds.
        /// </summary>
        public ICommand ShowKeigenCommand { get; private set; }

        #endregion コマンド

        #region プロパティ

        //@VgpcvBeg

        /// <summary>
        /// アクティベートフラグ
        /// </summary>
        //@VgpcvEnd
        private bool _isActivated = false;

        /// <summary>
        /// Each PropertyChangedEventArgs is built once per type and reused for every notification
        /// of its property. The other notifying properties below use the same pattern.
        /// </summary>
        private static readonly PropertyChangedEventArgs _isActivatedChangeArgs = ObservableHelper.CreateArgs<MainWindowViewModel>(x => x.IsActivated);

        /// <summary>
        /// Set true by the ActivateMainWindowMessage handler. No code in this class sets it back to
        /// false.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                return _isActivated;
            }
            set
            {
                if (this._isActivated != value)
                {
                    this._isActivated = value;
                    NotifyPropertyChanged(_isActivatedChangeArgs);
                }
            }
        }

        //@VgpcvBeg

        /// <summary>
        /// オンラインサービス
        /// </summary>
        //@VgpcvEnd
        [Dependency]
        public IOnlineService OnlineService { get; set; }

        /// <summary>
        /// すべてのワークスペース
        /// </summary>
        private readonly ObservableCollection<IWorkspace> _views = new ObservableCollection<IWorkspace>();

        /// <summary>
        /// ワークスペース
        /// </summary>
        public ObservableCollection<IWorkspace> Workspaces => _views;

        /// <summary>
        /// ウィンドウのタイトル
        /// </summary>
        private string _windowTitle;

        private static readonly PropertyChangedEventArgs _windowTitleChangeArgs = ObservableHelper.CreateArgs<MainWindowViewModel>(x => x.WindowTitle);

        /// <summary>
        /// OnWindowLoaded sets the bare application name. ChangeTitle later appends the data name
        /// when one can be read.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            private set
            {
                if (_windowTitle != value)
                {
                    _windowTitle = value;
                    NotifyPropertyChanged(_windowTitleChangeArgs);
                }
            }
        }

        /// <summary>
        /// Backing field for IsSafeMode. While it is true, TryCurrentDataName fails without
        /// touching the database and AddWorkspaceCommand is disabled. CacheLayoutTemplate skips its
        /// query, closing skips the backup, and each new menu is given the flag.
        /// </summary>
        private bool _isSafeMode;

        private static readonly PropertyChangedEventArgs _isSafeModeChangeArgs = ObservableHelper.CreateArgs<MainWindowViewModel>(x => x.IsSafeMode);

        /// <summary>
        /// Notifies only on a real change. OnLoad2ndPhase writes the field directly once, and that
        /// write raises no notification.
        /// </summary>
        public bool IsSafeMode { get { return _isSafeMode; } private set { if (_isSafeMode != value) { _isSafeMode = value; NotifyPropertyChanged(_isSafeModeChangeArgs); } } }

        /// <summary>
        /// Has no change notification. It is read and written only through GetModalStateMessage and
        /// SetModalStateMessage. ExecuteAuth sets it true before its checks and clears it only
        /// after all of them pass.
        /// </summary>
        public bool IsModal { get; private set; }

        //@VgpcvBeg

        /// <summary>
        /// 現在表示しているワークスペース
        /// </summary>
        //@VgpcvEnd
        private IWorkspace _currentWorkspace;

        private static readonly PropertyChangedEventArgs _currentWorkspaceChangeArgs = ObservableHelper.CreateArgs<MainWindowViewModel>(x => x.CurrentWorkspace);

        public IWorkspace CurrentWorkspace
        {
            get
            {
                return _currentWorkspace;
            }
            set
            {
                // Assigning null or the workspace that is already current does nothing, so the old
                // selection stays. The check for "already current" compares references.
                if (!ReferenceEquals(_currentWorkspace, value) && !ReferenceEquals(value, null))
                {
                    // IndexOf uses the collection's default equality. A tab must be in Workspaces
                    // before it can be selected, which is why AddWorkspace, InsertWorkspace and
                    // ChangeWorkspace add or insert first and select afterwards.
                    if (Workspaces.IndexOf(value) == -1)
                    {
                        throw new ArgumentException("指定したワークスペースを表示できません。");
                    }

                    Logger.Info("タブを表示します。<{0}>", value.DisplayName);
                    _currentWorkspace = value;
                    NotifyPropertyChanged(_currentWorkspaceChangeArgs);
                }
            }
        }

        #region WindowTopPosition

        /// <summary>
        /// ウィンドウの上からの位置
        /// </summary>
        private double _windowTopPosition;

        private static readonly PropertyChangedEventArgs _windowTopPositionChangeArgs = ObservableHelper.CreateArgs<MainWindowViewModel>(x => x.WindowTopPosition);

        /// <summary>
        /// Any value below 1, including 0 and negative values, is stored as NaN. WriteWindowState
        /// later saves NaN as -1, so a saved 0 reads back as NaN.
        /// </summary>
        public double WindowTopPosition
        {
            get
            {
                return _windowTopPosition;
            }
            set
            {
                if (_windowTopPosition != value)
                {
                    // A NaN input fails this test and reaches the else branch, which stores NaN
                    // anyway. Because NaN never equals itself, the outer inequality is true again
                    // on every later assignment while the field holds NaN, so each such assignment
                    // raises a notification.
                    if (value < 1)
                    {
                        _windowTopPosition = double.NaN;
                    }
                    else
                    {
                        _windowTopPosition = value;
                    }
                    NotifyPropertyChanged(_windowTopPositionChangeArgs);
                }
            }
        }

        #endregion WindowTopPosition

        #region WindowLeftPosition

        /// <summary>
        /// ウィンドウの左からの位置
        /// </summary>
        private double _windowLeftPosition;

        private static readonly PropertyChangedEventArgs _windowLeftPositionChangeArgs = ObservableHelper.CreateArgs<MainWindowViewModel>(x => x.WindowLeftPosition);

        /// <summary>
        /// Uses the same rule as WindowTopPosition: values below 1 become NaN, and NaN is saved
        /// later as -1.
        /// </summary>
        public double WindowLeftPosition
        {
            get
            {
                return _windowLeftPosition;
            }
            set
            {
                if (_windowLeftPosition != value)
                {
                    if (value < 1)
                    {
                        _windowLeftPosition = double.NaN;
                    }
                    else
                    {
                        _windowLeftPosition = value;
                    }
                    NotifyPropertyChanged(_windowLeftPositionChangeArgs);
                }
            }
        }

        #endregion WindowLeftPosition

        #region WindowHeight

        /// <summary>
        /// ウィンドウの高さ
        /// </summary>
        private double _windowHeight;

        private static readonly PropertyChangedEventArgs _windowHeightChangeArgs = ObservableHelper.CreateArgs<MainWindowViewModel>(x => x.WindowHeight);

        /// <summary>
        /// Uses the same rule for the height: a stored 0 or a negative value becomes NaN rather
        /// than being kept.
        /// </summary>
        public double WindowHeight
        {
            get
            {
                return _windowHeight;
            }
            set
            {
                if (_windowHeight != value)
                {
                    if (value < 1)
                    {
                        _windowHeight = double.NaN;
                    }
                    else
                    {
                        _windowHeight = value;
                    }
                    NotifyPropertyChanged(_windowHeightChangeArgs);
                }
            }
        }

        #endregion WindowHeight

        #region WindowWidth

        /// <summary>
        /// ウィンドウの幅
        /// </summary>
        private double _windowWidth;

        private static readonly PropertyChangedEventArgs _windowWidthChangeArgs = ObservableHelper.CreateArgs<MainWindowViewModel>(x => x.WindowWidth);

        /// <summary>
        /// Uses the same rule for the width. NaN here also makes WriteWindowState save -1.
        /// </summary>
        public double WindowWidth
        {
            get
            {
                return _windowWidth;
            }
            set
            {
                if (_windowWidth != value)
                {
                    if (value < 1)
                    {
                        _windowWidth = double.NaN;
                    }
                    else
                    {
                        _windowWidth = value;
                    }
                    NotifyPropertyChanged(_windowWidthChangeArgs);
                }
            }
        }

        #endregion WindowWidth

        #region WindowState

        /// <summary>
        /// 画面の状態
        /// </summary>
        private WindowState _windowState;

        private static readonly PropertyChangedEventArgs _windowStateChangeArgs = ObservableHelper.CreateArgs<MainWindowViewModel>(x => x.WindowState);

        /// <summary>
        /// ReadWindowState changes a stored Minimized to Normal before assigning it. RestoreScreen
        /// re-reads from the registry only while this property is Minimized.
        /// </summary>
        public WindowState WindowState
        {
            get
            {
                return _windowState;
            }
            set
            {
                if (_windowState != value)
                {
                    _windowState = value;
                    NotifyPropertyChanged(_windowStateChangeArgs);
                }
            }
        }

        #endregion WindowState

        #endregion プロパティ

        #region コンストラクタ

        //@VgpcvBeg

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regSvc">レジストリサービス</param>
        //@VgpcvEnd
        public MainWindowViewModel(IRegistoryService regSvc)
        {
            // The commands are created before anything else. Their lambdas resolve services only
            // when they execute or are queried, so no service is touched during construction.
            InitializeCommandFunction();
            // RegistryService must be set before ReadWindowState, which calls IsRootKeyFound on
            // it. If that call throws, the error is caught and the default geometry is used.
            RegistryService = regSvc;

            ReadWindowState();

            // The handlers are registered on the shared Mediator.Instance under string keys. A
            // sender's key and payload type must match these exactly. No code in this class
            // unregisters them.
            var messengerInstance = Mediator.Instance;
            messengerInstance.RegisterHandler<object>("ActivateMainWindowMessage", Activate);
            messengerInstance.RegisterHandler<Action<bool>>("GetModalStateMessage", GetModalState);
            messengerInstance.RegisterHandler<bool>("SetModalStateMessage", SetModalState);
            messengerInstance.RegisterHandler<IWorkspace>("ActivateWorkspaceMessage", ActivateWorkspace);
            messengerInstance.RegisterHandler<IWorkspace>("AddWorkspaceMessage", AddWorkspace);
            messengerInstance.RegisterHandler<InsertWorkspaceArgs>("InsertWorkspaceMessage", InsertWorkspace);
            messengerInstance.RegisterHandler<MoveWorkspaceArgs>("MoveWorkspaceMessage", MoveWorkspace);
            messengerInstance.RegisterHandler<ChangeWorkspaceArgs>("ChangeWorkspaceMessage", ChangeWorkspace);
            messengerInstance.RegisterHandler<WorkspaceViewModelBase>("RemoveWorkspaceMessage", RemoveWorkspace);
            messengerInstance.RegisterHandler<object>("InitializeMenuMessage", InitializeMenu);
            messengerInstance.RegisterHandler<WorkspaceViewModelBase>("RemoveOtherWorkspaceMessage", RemoveOtherWorkspace);
            messengerInstance.RegisterHandler<object>("InitializeWorkspaceMessage", InitializeWorkspace);
            messengerInstance.RegisterHandler<object>("ChangeTitle", ChangeTitle);
            messengerInstance.RegisterHandler<AddFormEditWorkspaceArgs>("AddFormEditWorkspaceMessage", AddFormEditWorkspace);
            messengerInstance.RegisterHandler<InitializeWithDataArgs>("InitializeWithDataMessage", InitializeWithData);
            messengerInstance.RegisterHandler<Action<bool>>("GetSafeMode", GetSafeMode);
            messengerInstance.RegisterHandler<bool>("SetSafeMode", SetSafeMode);
            // This key maps to the one-argument CleanupTabs. The payload is the cancel action, and
            // the closing action is the built-in removal of the first tab.
            messengerInstance.RegisterHandler<Action>("CleanupTabsMessage", CleanupTabs);
            messengerInstance.RegisterHandler<object>("RecoverScreenMessage", RestoreScreen);
            messengerInstance.RegisterHandler<Action<bool>>("RequireOnWindowClosingStatusMessage", RequireOnWindowClosingStatus);
            messengerInstance.RegisterHandler<string>("ShowImportLayoutdialog", ShowImportLayoutDialog);
            messengerInstance.RegisterHandler<IPrintPreviewArgs>("CheckPrintPreviewPageCountMessage", CheckPrintPreviewPage);
        }

        /// <summary>
        /// Each command either routes through a Mediator message or resolves its service from
        /// UnitySingleton when it runs, not when it is created.
        /// </summary>
        private void InitializeCommandFunction()
        {
            LoadedWindowCommand = new SimpleCommand<object, object>(x => OnWindowLoaded());
            CloseWindowCommand = new SimpleCommand<object, object>(x => OnWindowClose());
            InitializeWorkspaceCommand = new SimpleCommand<object, object>(x => Mediator.Instance.NotifyColleagues<object>("InitializeWorkspaceMessage", null));
            // Enabled only when IsSafeMode is off and no backup is running. BackupDataModel is
            // resolved again on every CanExecute query.
            AddWorkspaceCommand = new SimpleCommand<object, object>(
                                  x => !IsSafeMode && !UnitySingleton.Instance.Container.Resolve<BackupDataModel>().IsRunning,
                                  x => Mediator.Instance.NotifyColleagues("AddWorkspaceMessage", CreateMenuViewModel()));
            // Disabled only when the single remaining tab is a menu, which matches ManageClosable
            // locking a lone menu. For example, a single customer-list tab leaves the command
            // enabled, while a single menu tab disables it.
            RemoveWorkspaceCommand = new SimpleCommand<object, object>(
                                      x => Workspaces.Count > 1 || !(CurrentWorkspace is MenuViewModel),
                                      x =>
                                      {
                                          // Each of the three list types closes through a cast to
                                          // its own type. These list branches ignore the command
                                          // parameter and always close the current tab. Other tabs
                                          // close the parameter when it is a
                                          // WorkspaceViewModelBase, and otherwise close the
                                          // current tab.
                                          if (CurrentWorkspace is CustomerListViewModel)
                                          {
                                              ((CustomerListViewModel)CurrentWorkspace).CloseWorkSpaceCommand.Execute(null);
                                          }
                                          else if (CurrentWorkspace is ProductListViewModel)
                                          {
                                              ((ProductListViewModel)CurrentWorkspace).CloseWorkSpaceCommand.Execute(null);
                                          }
                                          else if (CurrentWorkspace is FormListViewModel)
                                          {
                                              ((FormListViewModel)CurrentWorkspace).CloseWorkSpaceCommand.Execute(null);
                                          }
                                          else
                                          {
                                              var ws = x as WorkspaceViewModelBase;
                                              if (ws == null)
                                              {
                                                  CurrentWorkspace.CloseWorkSpaceCommand.Execute(null);
                                              }
                                              else
                                              {
                                                  ws.CloseWorkSpaceCommand.Execute(null);
                                              }
                                          }
                                      });
            // Needs at least two tabs. The parameter chooses the tab to keep and falls back to the
            // current tab. The removal itself runs through the RemoveOtherWorkspaceMessage
            // handler.
            RemoveOtherWorkspaceCommand = new SimpleCommand<object, object>(
                                           x => Workspaces.Count > 1,
                                           x =>
                                           {
                                               var workspace = x as WorkspaceViewModelBase;
                                               if (workspace == null)
                                               {
                                                   Mediator.Instance.NotifyColleagues("RemoveOtherWorkspaceMessage", CurrentWorkspace);
                                               }
                                               else
                                               {
                                                   Mediator.Instance.NotifyColleagues("RemoveOtherWorkspaceMessage", workspace);
                                               }
                                           });

            // The guide, help and Keigen commands resolve their service when executed.
            // ShowHelpCommand reads CurrentWorkspace.Topic, so it needs a current tab.
            ShowGuideCommand = new SimpleCommand<object, object>(x => UnitySingleton.Instance.Container.Resolve<IGuidePageUtility>().ShowGuide());
            ShowHelpCommand = new SimpleCommand<object, object>(x => UnitySingleton.Instance.Container.Resolve<IHelpService>().ShowHelp(CurrentWorkspace.Topic));
            ShowKeigenCommand = new SimpleCommand<object, object>(x => UnitySingleton.Instance.Container.Resolve<IGuidePageUtility>().ShowKeigenGuide());
            // The closing event arrives wrapped in EventToCommandArgs, so OnWindowClosing can set
            // Cancel on the original CancelEventArgs.
            WindowClosingCommand = new SimpleCommand<object, EventToCommandArgs>(OnWindowClosing);
        }

        #endregion コンストラクタ

        #region メソッド

        /// <summary>
        /// アプリケーションのアクティブ化が完了した場合
        /// アクティブ化が完了したことを通知する
        /// </summary>
        //@VgpcvBeg
        /// <param name="args">使用しない</param>
        //@VgpcvEnd
        private void Activate(object args)
        {
            // Handles ActivateMainWindowMessage. Its payload is not read.
            IsActivated = true;
        }

        /// <summary>
        /// アプリケーションのモーダルをアクセス
        /// </summary>
        /// <param name="callback">モーダル状態を受け取るコールバック</param>
        private void GetModalState(Action<bool> callback)
        {
            // Handlers return nothing, so the value goes back through the callback. A null
            // callback throws here.
            callback.Invoke(IsModal);
        }

        /// <summary>
        /// アプリケーションのモーダルをセットする
        /// </summary>
        /// <param name="isModal"></param>
        private void SetModalState(bool isModal)
        {
            // Written by ExecuteAuth through the mediator, and by any other sender of
            // SetModalStateMessage.
            IsModal = isModal;
        }

        //@VgpcvBeg
        /// <summary>
        /// 指定したワークスペースを表示します。
        /// </summary>
        /// <param name="workspace">ワークスペース</param>
        /// <exception cref="ArgumentException">ワークスペースが表示されていなかった場合</exception>
        //@VgpcvEnd
        private void ActivateWorkspace(IWorkspace workspace)
        {
            // Follows the CurrentWorkspace rules: null is ignored and a tab that is not in
            // Workspaces throws ArgumentException.
            CurrentWorkspace = workspace;
        }

        //@VgpcvBeg
        /// <summary>
        /// 指定したワークスペースを新規に表示します。
        /// </summary>
        /// <param name="workspace">ワークスペース</param>
        /// <exception cref="ArgumentNullException">ワークスペースがnullの場合</exception>
        //@VgpcvEnd
        private void AddWorkspace(IWorkspace workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException("追加するワークスペースが指定されていません。");
            }
            // IsDuplicate may already have selected an existing equivalent tab. In that case the
            // passed workspace is dropped: it is not added, logged or disposed.
            if (IsDuplicate(workspace))
            {
                return;
            }
            Logger.Info("タブを作成します。<{0}>", workspace.DisplayName);
            // The operation log gets an entry only for tabs that are actually added. The entry is
            // keyed by display name.
            UnitySingleton.Instance.Container.Resolve<IOpeLogService>().WriteOpeLogByName(workspace.DisplayName);

            // ActionWithDispatcher performs the Add through the application dispatcher when one
            // exists. The CurrentWorkspace assignment that follows needs the Add to have taken
            // effect, because the setter throws for tabs not in the list.
            Action action = () => Workspaces.Add(workspace);
            ActionWithDispatcher(action);

            CurrentWorkspace = workspace;
            // Close buttons are recomputed after every add. For example, adding a second tab to a
            // lone menu makes the menu closable as well.
            ManageClosable();
        }

        //@VgpcvBeg
        /// <summary>
        /// 指定したワークスペースを基準に新しいワークスペースを挿入して表示します。
        /// </summary>
        /// <param name="args">引数</param>
        /// <exception cref="ArgumentNullException">
        /// 引数がnullの場合
        /// - 基準のワークスペースがnullの場合
        /// - 挿入するワークスペースがnullの場合
        /// </exception>
        //@VgpcvEnd
        private void InsertWorkspace(InsertWorkspaceArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("引数が指定されていません。");
            }
            if (args.TargetWorkspace == null)
            {
                throw new ArgumentNullException("基準となるワークスペースが指定されていません。");
            }
            if (args.InsertWorkspace == null)
            {
                throw new ArgumentNullException("挿入するワークスペースが指定されていません。");
            }

            // The new tab goes right after the target. If the target is at index 2, the new tab
            // lands at index 3 and later tabs shift right. Unlike AddWorkspace, the Insert below
            // does not go through ActionWithDispatcher.
            int targetIndex = Workspaces.IndexOf(args.TargetWorkspace);
            if (targetIndex == -1)
            {
                throw new ArgumentException("基準となるワークスペースが表示されていません。");
            }

            // On a duplicate nothing is inserted. IsNotSetWorkspace is set on the passed workspace
            // so that the sender can see it was not placed, and IsDuplicate has already selected
            // the existing tab.
            if (IsDuplicate(args.InsertWorkspace))
            {
                args.InsertWorkspace.IsNotSetWorkspace = true;
                return;
            }

            Logger.Info("タブを作成します。<{0}>", args.InsertWorkspace.DisplayName);
            UnitySingleton.Instance.Container.Resolve<IOpeLogService>().WriteOpeLogByName(args.InsertWorkspace.DisplayName);

            Workspaces.Insert(targetIndex + 1, args.InsertWorkspace);

            CurrentWorkspace = args.InsertWorkspace;
            ManageClosable();
        }

        //@VgpcvBeg
        /// <summary>
        /// 指定した位置にワークスペースを移動します。
        /// </summary>
        /// <param name="args">引数</param>
        /// <exception cref="ArgumentNullException">
        /// 引数がnullの場合
        /// - 移動するワークスペースがnullの場合
        /// </exception>
        //@VgpcvEnd
        private void MoveWorkspace(MoveWorkspaceArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("引数が指定されていません。");
            }
            if (args.SourceWorkspace == null)
            {
                throw new ArgumentNullException("移動するワークスペースが指定されていません。");
            }

            int sourceIndex = Workspaces.IndexOf(args.SourceWorkspace);
            if (sourceIndex == -1)
            {
                throw new ArgumentException("移動するワークスペースが表示されていません。");
            }

            Logger.Info("タブを移動します。<{0}>", args.SourceWorkspace.DisplayName);
            // MoveIndex is an insertion point counted before the source is removed, so a move to
            // the right needs one subtracted. With A,B,C,D, moving A with MoveIndex 3 gives 2 and
            // the order B,C,A,D. Moving D with MoveIndex 1 gives 1 and the order A,D,B,C. A
            // MoveIndex equal to source+1 moves nothing.
            var moveIndex = sourceIndex >= args.MoveIndex ? args.MoveIndex : args.MoveIndex - 1;
            if (sourceIndex != moveIndex)
            {
                Workspaces.Move(sourceIndex, moveIndex);
            }
            // The source tab is always selected afterwards, even when its position did not change.
            CurrentWorkspace = args.SourceWorkspace;
        }

        //@VgpcvBeg
        /// <summary>
        /// 指定したワークスペースを別のワークスペースに交換して表示します。
        /// </summary>
        /// <param name="args">引数</param>
        /// <exception cref="ArgumentNullException">
        /// 引数がnullの場合
        /// - 変更元のワークスペースがnullの場合
        /// - 変更先のワークスペースがnullの場合
        /// </exception>
        //@VgpcvEnd
        private void ChangeWorkspace(ChangeWorkspaceArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("引数が指定されていません。");
            }
            if (args.SourceWorkspace == null)
            {
                throw new ArgumentNullException("変更元のワークスペースが指定されていません。");
            }
            if (args.ChangeWorkspace == null)
            {
                throw new ArgumentNullException("変更先のワークスペースが指定されていません。");
            }

            Logger.Info("タブを作成します。<{0}>", args.ChangeWorkspace.DisplayName);

            // The log line above is written before this lookup, so a failed lookup still leaves a
            // "create tab" entry in the log.
            int sourceIndex = Workspaces.IndexOf(args.SourceWorkspace);
            if (sourceIndex == -1)
            {
                throw new ArgumentException("変更元のワークスペースが表示されていません。");
            }

            //指定したワークスペースが既に存在する場合は、指定ワークスペースをCloseして処理を抜けます。
            if (IsDuplicate(args.ChangeWorkspace))
            {
                // By this point IsDuplicate has already selected the existing tab, so the source
                // tab is closed and nothing takes its place.
                args.SourceWorkspace.CloseWorkSpaceCommand.Execute(null);
                return;
            }

            UnitySingleton.Instance.Container.Resolve<IOpeLogService>().WriteOpeLogByName(args.ChangeWorkspace.DisplayName);
            // Inserting at sourceIndex pushes the source one place right, so once the source is
            // closed and leaves the list, the new tab sits in its old place. For example, A,S,B
            // with S at 1 becomes A,N,S,B and then A,N,B.
            Workspaces.Insert(sourceIndex, args.ChangeWorkspace);
            args.SourceWorkspace.CloseWorkSpaceCommand.Execute(null);

            CurrentWorkspace = args.ChangeWorkspace;
            // Close buttons are recomputed after the new tab is selected.
            ManageClosable();
        }

        //@VgpcvBeg
        /// <summary>
        /// 指定したワークスペースを削除する。
        /// </summary>
        /// <param name="workspace">ワークスペース</param>
        //@VgpcvEnd
        private void RemoveWorkspace(WorkspaceViewModelBase workspace)
        {
            // A null argument is ignored. A workspace that is not in Workspaces is not searched
            // for further but is still disposed at the end.
            if (workspace == null)
            {
                return;
            }

            Logger.Info("タブを終了します。<{0}>", workspace.DisplayName);

            var index = Workspaces.IndexOf(workspace);
            if (index >= 0)
            {
                Action action = () => Workspaces.Remove(workspace);

                ActionWithDispatcher(action);

                // When the last tab goes, a new menu is added, and AddWorkspace selects it. When
                // exactly one tab remains, ManageClosable updates its close button. Counts of two
                // or more need no change, because every tab is already closable.
                switch (Workspaces.Count)
                {
                    case 0:
                        AddWorkspace(CreateMenuViewModel());
                        break;

                    case 1:
                        ManageClosable();
                        break;
                }

                // The selection moves only if the removed tab was current. It goes to the left
                // neighbour, or to the new first tab when index 0 was removed. With A,B,C,
                // removing a selected B (index 1) selects A, and removing a selected A selects B.
                // In the empty case the new menu is already current, so this branch is skipped and
                // the empty list is never indexed.
                if (ReferenceEquals(CurrentWorkspace, workspace))
                {
                    CurrentWorkspace = Workspaces[index == 0 ? 0 : index - 1];
                }
            }

            // Dispose runs last, after the tab has left the list and the selection has moved away
            // from it.
            workspace.Dispose();
        }

        //@VgpcvBeg
        /// <summary>
        /// 初期メニューを表示する
        /// </summary>
        /// <param name="notUse">使用しない</param>
        //@VgpcvEnd
        private void InitializeMenu(object notUse)
        {
            // The title is refreshed first because that refresh can turn IsSafeMode on. The menu
            // created next then copies the up-to-date flag.
            ChangeTitle(null);
            AddWorkspace(CreateMenuViewModel());
        }

        /// <summary>
        /// When there is no WPF Application object, the action runs inline on the calling thread.
        /// Otherwise it goes through the dispatcher's InvokeIfRequired, and runs inline only when
        /// the dispatcher is null.
        /// </summary>
        private void ActionWithDispatcher(Action action)
        {
            var app = Application.Current;
            if (app == null)
            {
                // プラグインから呼ばれた場合はここに入る
                action();
            }
            else
            {
                var dispatcher = app.Dispatcher;
                if (dispatcher != null)
                {
                    dispatcher.InvokeIfRequired(action);
                }
                else
                {
                    action();
                }
            }
        }

        //@VgpcvBeg
        /// <summary>
        /// 指定したワークスペース以外を削除する
        /// </summary>
        /// <param name="workspace">指定したワークスペース</param>
        /// <exception cref="ArgumentException">ワークスペースが表示されていなかった場合</exception>
        //@VgpcvEnd
        private void RemoveOtherWorkspace(WorkspaceViewModelBase workspace)
        {
            // The tab to keep must be non-null and present in Workspaces; otherwise the method
            // throws before any tab is closed.
            if (workspace == null)
            {
                throw new ArgumentNullException("表示するワークスペースが指定されていません。");
            }
            if (Workspaces.IndexOf(workspace) == -1)
            {
                throw new ArgumentException("指定したワークスペースが表示されていません。");
            }

            // The loop runs from the end so that a close removing its tab does not shift indexes
            // that are still to be visited. Each index is read from the live collection at the
            // moment it is visited.
            for (int i = Workspaces.Count - 1; i >= 0; i--)
            {
                if (!ReferenceEquals(Workspaces[i], workspace))
                {
                    if (Workspaces[i] is CustomerListViewModel)
                    {
                        ((CustomerListViewModel)Workspaces[i]).CloseWorkSpaceCommand.Execute(null);
                    }
                    else if (Workspaces[i] is ProductListViewModel)
                    {
                        ((ProductListViewModel)Workspaces[i]).CloseWorkSpaceCommand.Execute(null);
                    }
                    else if (Workspaces[i] is FormListViewModel)
                    {
                        ((FormListViewModel)Workspaces[i]).CloseWorkSpaceCommand.Execute(null);
                    }
                    else
                    {
                        Workspaces[i].CloseWorkSpaceCommand.Execute(null);
                    }
                }
            }

            // The kept tab is reselected and close buttons are recomputed. If every other tab
            // closed, the kept tab is locked only when it is a menu.
            CurrentWorkspace = workspace;
            ManageClosable();
        }

        //@VgpcvBeg
        /// <summary>
        /// 全てのワークスペースを削除する
        /// </summary>
        /// <param name="args">使用しない</param>
        //@VgpcvEnd
        private void InitializeWorkspace(object args)
        {
            // Other colleagues are asked to refresh favorites and form templates, then the title
            // is recomputed, then every tab's close command runs from back to front. No menu is
            // added here directly. One appears only if the closes reach RemoveWorkspace, which
            // adds one when the list becomes empty.
            Mediator.Instance.NotifyColleagues("RefreshFavoriteMessage");
            Mediator.Instance.NotifyColleagues("RefreshFormTemplateMessage");

            ChangeTitle();
            for (int i = Workspaces.Count - 1; i >= 0; i--)
            {
                Workspaces[i].CloseWorkSpaceCommand.Execute(null);
            }
        }

        //@VgpcvBeg
        /// <summary>
        /// タイトルを変更する
        /// </summary>
        //@VgpcvEnd
        private void ChangeTitle()
        {
            ChangeTitle(null);
        }

        //@VgpcvBeg
        /// <summary>
        /// タイトルを取得する
        /// </summary>
        /// <param name="args">使用しない</param>
        //@VgpcvEnd
        private void ChangeTitle(object args)
        {
            // A failed read of the data name turns IsSafeMode on, while a successful read never
            // turns it off. For example, a registered source "C:\d\Shop.dat" with a recorded data
            // name gives the title "<ApplicationName> - Shop".
            string currentData = string.Empty;

            if (!TryCurrentDataName(out currentData))
            {
                IsSafeMode = true;
            }

            string title = Obtato.Seikyu.Presentation.Properties.Resources.ApplicationName;
            if (!string.IsNullOrEmpty(currentData))
            {
                title += " - " + currentData;
            }
            WindowTitle = title;

            // Logging runs after the title is set and uses the same name, which may be empty.
            SetCurrentDataNameToLog(currentData);
        }

        /// <summary>
        /// 事業所データ名の取得
        /// </summary>
        /// <param name="currentData">表示用の保存事業所データ名。安全モードまたは何らかの原因で取得できなかった場合にはString.Empty。</param>
        /// <returns>事業所データ名が取得できた場合はtrue、取得できなかった場合はfalse</returns>
        private bool TryCurrentDataName(out string currentData)
        {
            currentData = string.Empty;

            // While IsSafeMode is on, the method reports failure without opening the database, so
            // ChangeTitle keeps IsSafeMode on.
            if (IsSafeMode)
            {
                return false;
            }

            try
            {
                IDaoManager dao = Container.Resolve<IDaoManager>();
                // Only the first settings row is read. An empty table makes First throw, and the
                // general catch below logs that and returns false.
                var settings = dao.GetDao<ISettingDao>().GetQuery().AsEnumerable().Take(1).First();
                // When the data has no name recorded, the method still succeeds but leaves the
                // name empty, so the title shows only the application name.
                if (settings.DataManagement.HasDataName)
                {
                    currentData = RegistryService.ReadString(RegistoryKey.DataDataSource);
                    currentData = Path.GetFileNameWithoutExtension(currentData);
                }
                return true;
            }
            catch (DataAccessException)
            {
                // Data access failures return false without logging. Any other exception is logged
                // first.
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// The last data name and folder that were logged. SetCurrentDataNameToLog writes a line
        /// only when either of them changes, so repeated title refreshes do not repeat the log
        /// entry.
        /// </summary>
        private string prevDataFolder = null;
        private string prevData = null;

        private void SetCurrentDataNameToLog(string currentData)
        {
            // While IsSafeMode is on, an empty entry is logged on every call and both caches are
            // emptied. The next call outside IsSafeMode therefore always logs, even for the same
            // data.
            if (IsSafeMode)
            {
                Logger.Info("事業所データ：");
                prevDataFolder = string.Empty;
                prevData = string.Empty;
                return;
            }
            string dataFolder = RegistryService.ReadString(RegistoryKey.DataFolder);
            if (string.IsNullOrEmpty(currentData))
            {
                // An empty name is logged under the default folder name from the resources, and
                // that name is also what gets cached.
                currentData = Resources.Folder_DefaultName;
            }

            if (prevData != currentData || prevDataFolder != dataFolder)
            {
                Logger.Info("事業所データ：" + currentData);
                prevDataFolder = dataFolder;
                prevData = currentData;
            }
        }

        //@VgpcvBeg
        /// <summary>
        /// 帳票作成画面を追加表示する
        /// </summary>
        /// <param name="args">帳票作成画面の引数</param>
        //@VgpcvEnd
        private void AddFormEditWorkspace(AddFormEditWorkspaceArgs args)
        {
            var localFormBaseAccessor = UnitySingleton
                                        .Instance
                                        .Container
                                        .Resolve<IFormBaseUtility>();
            // The form is looked up by ID first. The optional date and number in args only narrow
            // that one result.
            var form = localFormBaseAccessor.GetForm(args.FormId);
            // When the request carries a date, a form with a different creation date counts as
            // missing. Both dates are compared as short date strings inside
            // ThreadCultureContext("en-US"), so only the day matters. For example, 10:00 and 23:59
            // on the same day match.
            if (args.DateCreated != null && form != null)
            {
                using (new ThreadCultureContext("en-US"))
                {
                    form = form.DateCreated.ToShortDateString() == args.DateCreated.Value.ToShortDateString() ? form : null;
                }
            }

            // When the request carries a form number, it must equal the form's FormNo; otherwise
            // the form is treated as not found.
            if (args.FormNo != null && form != null)
            {
                form = form.FormNo == args.FormNo ? form : null;
            }

            try
            {
                if (form == null)
                {
                    // A missing form is sent into the catch block by throwing, so it shares the
                    // log entry and error dialog with failures from IFormEdit.
                    throw new Exception();
                }

                IFormEdit formEdit = UnitySingleton.Instance.Container.Resolve<IFormEdit>();
                formEdit.InitializeEditForm(form, DataSourceType.帳票);
                AddWorkspace(formEdit);
            }
            catch (Exception ex)
            {
                Logger.Error("選択された帳票が見つかりませんでした。<Guid:{0},Exception:{1}>", args.FormId, ex);
                var messageService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                messageService.Show(string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M001, "選択された帳票"),
                                            MessageBoxButton.OK, MessageBoxImage.Error);
                // After the error dialog, a menu tab is added only when the request set OpenMenu.
                if (args.OpenMenu)
                {
                    AddWorkspace(CreateMenuViewModel());
                }
            }
        }

        //@VgpcvBeg
        /// <summary>
        /// 企業データをリストアする
        /// </summary>
        /// <param name="backupFile">バックアップファイル</param>
        /// <param name="suppressInitialize">初期化を抑制するかどうか</param>
        /// <returns>リストア結果</returns>
        //@VgpcvEnd
        private RestoreResult RestoreEnterpriseData(string backupFile, bool suppressInitialize = false)
        {
            var dataManager = UnitySingleton.Instance.Container.Resolve<DataManagementController>();
            // suppressInitialize is passed straight to DataManagementController.Restore.
            // InitializeWithDataCore calls this with true.
            return dataManager.Restore(backupFile, suppressInitialize);
        }

        private void InitializeWithData(InitializeWithDataArgs args)
        {
            // The whole request is ignored while a backup is running.
            var logic = this.Container.Resolve<BackupDataModel>();
            if (logic.IsRunning)
            {
                return;
            }

            if (!string.IsNullOrEmpty(args.SeikyuFileName))
            {
                // Reopening the data source that is already current does nothing, unless
                // IsSafeMode is on.
                if (!IsSafeMode && DataFile.IsSameDataSource(DataBaseEngine.CurrentDataSource, args.SeikyuFileName))
                {
                    return;
                }

                // InitializeWithDataCore changes IsSafeMode itself. If it ends in IsSafeMode only
                // because the chosen file failed validation, the previous value is put back. For
                // example, running normally and picking a read-only file leaves IsSafeMode off
                // afterwards.
                var oldIsSafeMode = IsSafeMode;
                var tmp = false;
                bool failValidateOpenDataFile = false;
                this.InitializeWithDataCore(args.SeikyuFileName, false, out tmp, out failValidateOpenDataFile);
                if (IsSafeMode && failValidateOpenDataFile)
                {
                    IsSafeMode = oldIsSafeMode;
                }
            }
            else if (!string.IsNullOrEmpty(args.YDConvertFileName))
            {
                // For a YD file, IsNoConvert shows an error and stops. IsConvert first closes
                // every tab and stops if any tab remains. When neither flag is set, nothing
                // happens.
                if (args.IsNoConvert)
                {
                    DialogService.Show(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M006, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (args.IsConvert)
                {
                    this._isYDConvert = true;
                    bool isCancel = false;
                    // The cancel callback only sets a local flag. CleanupTabs invokes it when tabs
                    // other than a single menu remain after their close commands.
                    this.CleanupTabs(() => isCancel = true);
                    if (isCancel) return;
                    // A failed conversion adds a menu here. A successful one has already added its
                    // own menu inside InitializeWithYDConvert.
                    if (!this.InitializeWithYDConvert(args.YDConvertFileName, false))
                    {
                        this.AddWorkspace(this.CreateMenuViewModel());
                    }
                }
            }
        }

        /// <summary>
        /// Called by OnLoad2ndPhase with isInitializing true. The validation-failure flag is
        /// discarded.
        /// </summary>
        private bool InitializeWithDataCore(string seikyuFileName, out bool dataSelectResult)
        {
            bool dummy;
            return this.InitializeWithDataCore(seikyuFileName, true, out dataSelectResult, out dummy);
        }

        private bool InitializeWithDataCore(string seikyuFileName, bool isInitializing, out bool dataSelectResult, out bool failValidateOpenDataFile)
        {
            // The caller's IsSafeMode is saved and then cleared, so InitializeInstance runs as a
            // normal start. With false, InitializeInstance does not validate the registered file,
            // but its own failures can still set IsSafeMode again.
            var isSafeMode = IsSafeMode;
            IsSafeMode = false;
            this.InitializeInstance(false);

            // Both out values start in their success state, and each branch below changes only
            // what it needs.
            dataSelectResult = true;
            failValidateOpenDataFile = false;

            string registoryDataFolder = null;
            string registoryDataDataSource = null;

            // Both registry strings must be present and non-empty. Because && short-circuits, a
            // missing folder means the data source key is never read.
            var canLoadDefaultDataFile =
                this.RegistryService.TryReadString(RegistoryKey.DataFolder, out registoryDataFolder) &&
                this.RegistryService.TryReadString(RegistoryKey.DataDataSource, out registoryDataDataSource) &&
                !string.IsNullOrEmpty(registoryDataFolder) &&
                !string.IsNullOrEmpty(registoryDataDataSource);
            var fileSystemService = this.Container.Resolve<IFileSystemService>();
            var currentFileFullPath =
                canLoadDefaultDataFile
                ? fileSystemService.GetFileFullPath(registoryDataFolder, registoryDataDataSource)
                : null;
            // With no registered data file, IsSafeMode is set, all tabs are closed, and a fresh
            // menu is requested by message unless some tab stayed open. The cancel callback also
            // clears IsSafeMode. The method returns false while dataSelectResult is still true.
            if (!canLoadDefaultDataFile)
            {
                IsSafeMode = true;

                bool isCancel = false;
                this.CleanupTabs(() => {isCancel = true; IsSafeMode = false;});
                if (!isCancel)
                {
                    Mediator.Instance.NotifyColleagues<object>("InitializeMenuMessage", null);
                }

                return false;
            }

            // The file extension decides the action, compared without regard to case. The data
            // extension goes to SelectCurrentVersionEnterpriseDataFile and any backup extension
            // triggers a restore. Any other extension returns true after doing nothing beyond
            // InitializeInstance.
            string extension = Path.GetExtension(seikyuFileName);
            if (DataFileHelper.DATA_EXTENSION.Equals(extension, StringComparison.InvariantCultureIgnoreCase))
            {
                return this.SelectCurrentVersionEnterpriseDataFile(seikyuFileName, currentFileFullPath, isSafeMode, isInitializing, out dataSelectResult, out failValidateOpenDataFile);
            }
            if (DataFileHelper.BACKUP_EXTENSIONS.Any(ext => ext.Equals(extension, StringComparison.InvariantCultureIgnoreCase)))
            {
                // On Success, IsSafeMode is cleared. On Fail, the caller's saved value is put
                // back. Both rebuild the menu by message. Any other result returns true without a
                // menu message.
                RestoreResult result = this.RestoreEnterpriseData(seikyuFileName, true);
                switch (result)
                {
                    case RestoreResult.Success:
                        IsSafeMode = false;
                        Mediator.Instance.NotifyColleagues<object>("InitializeMenuMessage", null);
                        break;
                    case RestoreResult.Fail:
                        IsSafeMode = isSafeMode;
                        Mediator.Instance.NotifyColleagues<object>("InitializeMenuMessage", null);
                        break;
                    default:
                        return true;
                }

                return true;
            }
            return true;
        }

        private bool InitializeWithYDConvert(string seikyuFileName, bool isInitializing = true)
        {
            // A missing, read-only or shared source file is rejected with its own dialog before
            // any registry or data-source change.
            switch (EnterpriseDataFile.GetErrorType(seikyuFileName))
            {
                case EnterpriseDataFile.ErrorType.NotFound:
                    this.DialogService.Show(string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M924, seikyuFileName),
                                                  MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                case EnterpriseDataFile.ErrorType.ReadOnly:
                    this.DialogService.ShowReadOnlyWarning();
                    return false;
                case EnterpriseDataFile.ErrorType.Shared:
                    this.DialogService.ShowSharedFileWarning(seikyuFileName);
                    return false;
                default:
                    // 既存事業所から切り替える場合を見据えて、現行データソースを変更する前にデータ名取得して確認する
                    string registoryDataFolder = null;
                    string registoryDataDataSource = null;
                    try
                    {
                        // The old folder and data source are read before the conversion rewrites
                        // them, so they can be recorded in the history at the end. A
                        // DataServiceException while reading them is ignored and leaves either or
                        // both null.
                        registoryDataFolder = this.RegistryService.ReadString(RegistoryKey.DataFolder);
                        registoryDataDataSource = this.RegistryService.ReadString(RegistoryKey.DataDataSource);

                        // This step runs only when switching away from an open session outside
                        // IsSafeMode. The old data source is made current, and if it has no data
                        // name the user must register one; declining cancels the conversion. Data
                        // access errors here are ignored and the conversion goes on.
                        if (!isInitializing && !IsSafeMode)
                        {
                            try
                            {
                                DataBaseEngine.ChangeCurrentDataSource(this.FileSystemService.GetFileFullPath(registoryDataFolder, registoryDataDataSource));
                                bool hasDataName = false;
                                hasDataName = this.HasDataName(true);
                                if (!hasDataName)
                                {
                                    var dataManager = this.Container.Resolve<DataManagementController>();
                                    if (!dataManager.EnsureDataNameRegistered(false, Obtato.Seikyu.Presentation.Properties.Resources.Message001_M007))
                                    {
                                        return false;
                                    }
                                }
                            }
                            catch (DataAccessException)
                            {
                            }
                        }
                    }
                    catch (DataServiceException)
                    {
                    }

                    try
                    {
                        // The target name comes from the source name without its extension, passed
                        // through DataFileHelper.GetDataFileName. Any failure, including a
                        // declined overwrite or a cancelled password, ends the method with false.
                        this.Convert(seikyuFileName,
                                    DataFileHelper.GetDataFileName(this.FileSystemService.GetFileNameWithoutExtension(seikyuFileName)),
                                    isInitializing);
                    }
                    catch
                    {
                        return false;
                    }

                    // A successful Convert has already written the new folder and name into the
                    // registry, so reading them back gives the converted file's location.
                    string convertedDataFolder = null;
                    string convertedDataDataSource = null;
                    this.RegistryService.TryReadString(RegistoryKey.DataFolder, out convertedDataFolder);
                    this.RegistryService.TryReadString(RegistoryKey.DataDataSource, out convertedDataDataSource);

                    DataBaseEngine.ChangeCurrentDataSource(this.FileSystemService.GetFileFullPath(convertedDataFolder, convertedDataDataSource));
                    IsSafeMode = false;
                    // If any tab refused to close, the remaining tabs are cleared from the
                    // collection directly. Then the title and a new menu are built.
                    this.CleanupTabs(() => this.Workspaces.Clear());
                    this.ChangeTitle();
                    this.AddWorkspace(this.CreateMenuViewModel());

                    // The old pair is recorded with false and the converted pair with true, in
                    // that order.
                    this.FileHistoryService.UpdateFileHistory(registoryDataFolder, registoryDataDataSource, false);
                    this.FileHistoryService.UpdateFileHistory(convertedDataFolder, convertedDataDataSource, true);

                    // Template caching is queued through ViewModelBase.BeginInvoke, so the method
                    // returns before it runs.
                    ViewModelBase.BeginInvoke(() => this.CacheLayoutTemplate(this.FileSystemService.GetFileFullPath(convertedDataFolder, convertedDataDataSource)));
                    return true;
            }
        }

        //@VgpcvBeg
        /// <summary>
        /// 現行バージョンの企業データファイルを選択する
        /// </summary>
        /// <param name="seikyuFileNameFullPath">企業データファイルのファイル名</param>
        /// <returns>OKもしくはキャンセルの戻り値</returns>
        //@VgpcvEnd
        private bool SelectCurrentVersionEnterpriseDataFile(string seikyuFileNameFullPath, string currentEnterpriseDataFullPath, bool isSafeMode, out bool dataSelectResult)
        {
            // Called with isInitializing true; the validation-failure flag is discarded.
            bool failValidateOpenDataFile;
            return this.SelectCurrentVersionEnterpriseDataFile(seikyuFileNameFullPath, currentEnterpriseDataFullPath, isSafeMode, true, out dataSelectResult, out failValidateOpenDataFile);
        }

        //@VgpcvBeg
        /// <summary>
        /// 現行バージョンの企業データファイルを選択する
        /// </summary>
        /// <param name="seikyuFileNameFullPath">企業データファイルのファイル名</param>
        /// <returns>OKもしくはキャンセルの戻り値</returns>
        //@VgpcvEnd
        private bool SelectCurrentVersionEnterpriseDataFile(string seikyuFileNameFullPath, string currentEnterpriseDataFullPath, bool isSafeMode, bool isInitializing, out bool dataSelectResult, out bool failValidateOpenDataFile)
        {
            // A file that fails validation stops here. Both out flags mark the failure, and the
            // validator has already turned IsSafeMode on.
            failValidateOpenDataFile = false;
            if (!this.ValidationOpenEnterpriseDataFile(seikyuFileNameFullPath))
            {
                dataSelectResult = false;
                failValidateOpenDataFile = true;
                return false;
            }

            // The current data source is cleared before the registered file is checked. If the
            // registered file is missing, the selection goes ahead at once with no data-name
            // check.
            DataBaseEngine.ChangeCurrentDataSource(null);
            if (EnterpriseDataFile.GetErrorType(currentEnterpriseDataFullPath) == EnterpriseDataFile.ErrorType.NotFound)
            {
                dataSelectResult = this.SelectEnterpriseDataFile(seikyuFileNameFullPath);
                return true;
            }

            try
            {
                DataBaseEngine.ChangeCurrentDataSource(currentEnterpriseDataFullPath);

                bool hasDataName = false;

                // The data-name check runs against the registered file, not the file being opened.
                hasDataName = this.HasDataName(true);

                // A missing data name must be registered when initializing or when the caller was
                // not in IsSafeMode. Declining returns false with dataSelectResult true, and
                // OnLoad2ndPhase answers that with a password check and a menu.
                if (isInitializing || !isSafeMode)
                {
                    if (!hasDataName)
                    {
                        var dataManager = this.Container.Resolve<DataManagementController>();
                        if (!dataManager.EnsureDataNameRegistered(false, null))
                        {
                            dataSelectResult = true;
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any database error in the check above is logged, and the selection still goes
                // ahead.
                Logger.Error(ex, "DB エラー: ");
            }

            // SelectEnterpriseDataFile turns IsSafeMode on before calling ExecuteSelect. Its
            // result becomes dataSelectResult, while this method itself returns true.
            dataSelectResult = this.SelectEnterpriseDataFile(seikyuFileNameFullPath);
            return true;
        }

        //@VgpcvBeg
        /// <summary>
        /// 終了処理を行う
        /// </summary>
        //@VgpcvEnd
        protected override void OnWindowClose()
        {
            // File history is updated even on a forced exit. Everything after the IsErrExit check
            // is skipped in that case.
            this.FileHistoryService.UpdateCloseCurrentFileHistory();

            if (IsErrExit)
            {
                Logger.Info("強制終了します。");
                return;
            }

            Logger.Info("アプリケーションを終了します。");

            UnitySingleton.Instance.Container.Resolve<IOpeLogService>().EndApplication();

            try
            {
                // Any failure starting the auto-update process is ignored, and the finally block
                // still saves the window geometry.
                OnlineService.StartAutoUpdateProcess();
            }
            catch
            {
            }
            finally
            {
                WriteWindowState();
            }
        }

        //@VgpcvBeg
        /// <summary>
        /// バックアップを実行する
        /// </summary>
        //@VgpcvEnd
        public void ExecuteBackup()
        {
            if (IsErrExit)
            {
                return;
            }
            var isAutoBackup = false;
            // The backup runs only when the SettingBackup value reads as true. A missing value
            // leaves isAutoBackup false.
            var registryService = (IRegistoryService)UnitySingleton.Instance.Container.Resolve(typeof(IRegistoryService));
            registryService.TryReadBool(RegistoryKey.SettingBackup, out isAutoBackup);

            if (isAutoBackup)
            {
                var dataManager = UnitySingleton.Instance.Container.Resolve<DataManagementController>();
                dataManager.BackupCore(true);
            }
        }

        //@VgpcvBeg
        /// <summary>
        /// アプリケーション全体(モデル)を初期化する
        /// </summary>
        //@VgpcvEnd
        private void InitializeInstance(bool chkCurrentDataFile)
        {
            try
            {
                ISeikyuOldVersionRegistryService registolyService = this.Container.Resolve<ISeikyuOldVersionRegistryService>();

                IFileSystemService fileSystemService = this.Container.Resolve<IFileSystemService>();

                string path = string.Empty;
                string eDataDataSource = string.Empty;
                string convertPath = string.Empty;
                string version = string.Empty;
                bool isError = false;

                // Older installs are looked for only when this application's own registry root is
                // missing. The keys are checked from 21 down to 15, and the first one found
                // supplies the version label, data folder, data source and base name for
                // conversion. When none is found, InitializeData sets up fresh data.
                if (!RegistryService.IsRootKeyFound())
                {
                    if (RegistryService.Is21RootKeyFound())
                    {
                        version = DataFileHelper.SEIKYU_21_MAJOR_VERSION;
                        path = registolyService.Get21DataFolder();
                        eDataDataSource = registolyService.Get21DataDataSource();
                        convertPath = fileSystemService.GetFileNameWithoutExtension(eDataDataSource);
                    }
                    else if (RegistryService.Is20RootKeyFound())
                    {
                        version = DataFileHelper.SEIKYU_20_MAJOR_VERSION;
                        path = registolyService.Get20DataFolder();
                        eDataDataSource = registolyService.Get20DataDataSource();
                        convertPath = fileSystemService.GetFileNameWithoutExtension(eDataDataSource);
                    }
                    else if (RegistryService.Is19RootKeyFound())
                    {
                        version = DataFileHelper.SEIKYU_19_MAJOR_VERSION;
                        path = registolyService.Get19DataFolder();
                        eDataDataSource = registolyService.Get19DataDataSource();
                        convertPath = fileSystemService.GetFileNameWithoutExtension(eDataDataSource);
                    }
                    else if (RegistryService.Is18RootKeyFound())
                    {
                        version = DataFileHelper.SEIKYU_18_MAJOR_VERSION;
                        path = registolyService.Get18DataFolder();
                        eDataDataSource = registolyService.Get18DataDataSource();
                        convertPath = fileSystemService.GetFileNameWithoutExtension(eDataDataSource);
                    }
                    else if (RegistryService.Is17RootKeyFound())
                    {
                        version = DataFileHelper.SEIKYU_17_MAJOR_VERSION;
                        path = registolyService.Get17DataFolder();
                        eDataDataSource = registolyService.Get17DataDataSource();
                        convertPath = fileSystemService.GetFileNameWithoutExtension(eDataDataSource);
                    }
                    else if (RegistryService.Is16RootKeyFound())
                    {
                        version = DataFileHelper.SEIKYU_16_MAJOR_VERSION;
                        path = registolyService.Get16DataFolder();
                        eDataDataSource = registolyService.Get16DataDataSource();
                        convertPath = fileSystemService.GetFileNameWithoutExtension(eDataDataSource);
                    }
                    else if (RegistryService.Is15RootKeyFound())
                    {
                        version = DataFileHelper.SEIKYU_15_MAJOR_VERSION;
                        path = registolyService.Get15DataFolder();
                        eDataDataSource = registolyService.Get15DataDataSource();
                        convertPath = fileSystemService.GetFileNameWithoutExtension(eDataDataSource);
                    }
                    else
                    {
                        InitializeData();
                    }
                }

                // Any non-empty value from an older install leads to the conversion prompt. The
                // authentication wait comes first, and an authentication error thrown there
                // reaches the outer catch, which turns IsSafeMode on.
                if (!string.IsNullOrEmpty(path)
                    || !string.IsNullOrEmpty(eDataDataSource)
                    || !string.IsNullOrEmpty(convertPath)
                    || !string.IsNullOrEmpty(version))
                {

                    WaiteForAuthentication();

                    string message = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M923, version.ToString(), Obtato.Seikyu.Model.Properties.Resources.Product_MajorVersion);
                    // Yes converts the old data. No ignores it and creates fresh data with
                    // InitializeData. A conversion failure turns IsSafeMode on, marks the template
                    // cache Cached, and stops before any data file is opened.
                    MessageBoxResult messageBoxResult = DialogService.Show(message, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        try
                        {
                            string filePath = fileSystemService.GetFileFullPath(path,eDataDataSource);
                            string fileName = DataFileHelper.GetDataFileName(convertPath);

                            Convert(filePath, fileName);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                            IsSafeMode = true;
                            isError = true;
                            LayoutTemplateCacheCheckService.LayoutTemplateCacheStatus = LayoutTemplateCacheStatus.Cached;
                        }
                    }
                    else
                    {
                        InitializeData();
                    }
                }
                
                if (isError)
                {
                    return;
                }

                string registoryDataFolder = null;
                string registoryDataDataSource = null;

                // After any migration or setup, the registry must name both a folder and a file.
                // Otherwise IsSafeMode is set and the cache is marked Cached without opening
                // anything.
                bool canLoadDefaultDataFile =
                    this.RegistryService.TryReadString(RegistoryKey.DataFolder, out registoryDataFolder) &&
                    this.RegistryService.TryReadString(RegistoryKey.DataDataSource, out registoryDataDataSource) &&
                    !string.IsNullOrEmpty(registoryDataFolder) &&
                    !string.IsNullOrEmpty(registoryDataDataSource);

                string currentFileFullPath =
                    canLoadDefaultDataFile
                    ? fileSystemService.GetFileFullPath(registoryDataFolder, registoryDataDataSource)
                    : null;

                if (!canLoadDefaultDataFile)
                {
                    IsSafeMode = true;
                    LayoutTemplateCacheCheckService.LayoutTemplateCacheStatus = LayoutTemplateCacheStatus.Cached;
                    return;
                }

                // Validation runs only when the caller asks for it: OnLoad2ndPhase passes true and
                // InitializeWithDataCore passes false. When validation fails, the validator has
                // already set IsSafeMode, and it is set again here.
                if (chkCurrentDataFile && !this.ValidationOpenEnterpriseDataFile(currentFileFullPath))
                {
                    LayoutTemplateCacheCheckService.LayoutTemplateCacheStatus = LayoutTemplateCacheStatus.Cached;
                    IsSafeMode = true;
                    return;
                }

                // The operation-log name is stored first. The DataBaseEngine switch that follows
                // makes this file the current data source for later data access.
                this._enterpriseNameOfActionHistoryLog = fileSystemService.GetFileNameWithoutExtension(currentFileFullPath);
                DataBaseEngine.ChangeCurrentDataSource(currentFileFullPath);

                // UI表示を待つため非同期に
                ViewModelBase.BeginInvoke(() => this.CacheLayoutTemplate(currentFileFullPath));
            }

            catch (DataServiceException dex)
            {
                // Any failure above ends with IsSafeMode on. A DataServiceException is logged with
                // an extra initialization message.
                Logger.Error(dex, "アプリケーションの初期化に失敗しました。");
                IsSafeMode = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                IsSafeMode = true;
            }
        }

        //@VgpcvBeg
        /// <summary>
        /// レイアウトテンプレートのキャッシュを行う
        /// </summary>
        /// <param name="currentFileFullPath">企業データファイルの経路</param>
        //@VgpcvEnd
        private void CacheLayoutTemplate(string currentFileFullPath)
        {
            // A new DataFile is pointed at the path. The layout templates are brought up to date,
            // with a false result only logged, and the tax rate type table is ensured before the
            // query below.
            DataFile dataFile = this.Container.Resolve<DataFile>();
            dataFile.Initialize(currentFileFullPath);

            if (!dataFile.EnsureLayoutTemplateLatest())
            {
                Logger.Error("アプリケーションの初期化に失敗しました。");
            }

            dataFile.EnsureTaxRateTypeTbl();

            try
            {
                // Outside IsSafeMode, all layout templates are queried once and the resulting list
                // is discarded. Any error is ignored, and the finally block marks the status
                // Cached whether or not the query ran.
                if (!IsSafeMode)
                {
                    var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    var LayoutTemplateDao = daoManager.GetDao<ILayoutTemplateDao>(true);
                    LayoutTemplateDao.GetQuery().ToList();
                }

            }
            catch
            {
            }
            finally
            {
                LayoutTemplateCacheCheckService.LayoutTemplateCacheStatus = LayoutTemplateCacheStatus.Cached;
            }
        }

        //@VgpcvBeg
        /// <summary>
        /// データを初期化する
        /// </summary>
        //@VgpcvEnd
        private void InitializeData()
        {
            try
            {
                // The installed template, whose path comes from HKLM, is copied into the work
                // directory under the default data source name. The copy is skipped when a file of
                // that name already exists. The registry is then reset through
                // RegistryInitializeUtility.
                string fileName1 = DataFileHelper.GetTemplateFilePath(this.HKLMRegistoryService.ReadString(RegistoryKey.TemplatePath));
                string directoryName = Obtato.Seikyu.Model.ElvevioEnvironment.SeikyuWorkDirectory;

                Directory.CreateDirectory(directoryName);

                string fileName2 = RegistoryKey.DataDataSource.Default;
                string filePath = Path.Combine(directoryName, fileName2);

                if (!File.Exists(filePath))
                {
                    File.Copy(fileName1, filePath);
                }
                RegistryInitializeUtility.Initialize();

                // The backup and exchange folders are created on a best-effort basis, and failures
                // there are ignored.
                try
                {
                    string dirPath = RegistoryKey.SettingBackupDirectory.Default;
                    Directory.CreateDirectory(dirPath);
                }
                catch { }
                try
                {
                    string dirPath = RegistoryKey.StateExchangePath.Default;
                    Directory.CreateDirectory(dirPath);
                }
                catch { }
            }
            catch (Exception ex)
            {
                // Any other failure shows an error, is logged and is rethrown. When called from
                // InitializeInstance, the outer catch there turns IsSafeMode on.
                this.DialogService.Show(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M920,
                    MessageBoxButton.OK, MessageBoxImage.Error);

                Logger.Error(ex, Obtato.Seikyu.Presentation.Properties.Resources.Log_AppInitError);

                throw;
            }
        }

        //@VgpcvBeg
        /// <summary>
        /// コンバートを行う
        /// </summary>
        /// <param name="targetPath">コンバート対象のファイルパス</param>
        //@VgpcvEnd
        private void Convert(string targetPath, string dataSource, bool isInitializing = true)
        {
            // The timer is stopped in ShowCompletedMessage, which is reached only when the whole
            // conversion succeeds.
            PerformanceLogger.StartTime("コンバート");

            string createdFilePath = string.Empty;
            try
            {
                // DataConvert creates a new file and returns its path. A cancelled password is
                // rethrown without a dialog, while any other error shows a dialog on the
                // dispatcher and is then rethrown.
                createdFilePath = this.Converter.DataConvert(targetPath);
            }
            catch (ConverterPasswordException)
            {
                Logger.Error("パスワード入力がキャンセルされました。");
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "データコンバートエラー");

                var dis = Application.Current.Dispatcher;
                dis.Invoke(
                    () => DialogService.Show(Application.Current.MainWindow, Obtato.Seikyu.Presentation.Properties.Resources.Message001_M920,
                                          MessageBoxButton.OK, MessageBoxImage.Error));
                throw;
            }

            bool isExecuteDataConvert = false;

            try
            {
                // The destination folder is next to the source file for YD conversion and the work
                // directory otherwise. The registry is later pointed at this folder and
                // dataSource.
                string directoryPath = this._isYDConvert ? Directory.GetParent(targetPath).FullName : Obtato.Seikyu.Model.ElvevioEnvironment.SeikyuWorkDirectory;
                string filePath = Path.Combine(directoryPath, dataSource);

                // An existing target needs a Yes before it is overwritten: read-only is cleared,
                // the created file is copied over it and then deleted. No throws
                // NoConvertException built with isInitializing, and the catch below shows its
                // dialog only when NotifyError is set. A new target simply receives the created
                // file by a move.
                if (FileSystemService.FileExists(filePath))
                {
                    MessageBoxResult messageBoxResult;

                    if (Application.Current != null)
                    {
                        messageBoxResult = DialogService.Show(Application.Current.MainWindow,
                            Obtato.Seikyu.Presentation.Properties.Resources.Message008_M920,
                                                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                    }
                    else
                    {
                        messageBoxResult = DialogService.Show(Obtato.Seikyu.Presentation.Properties.Resources.Message008_M920,
                                                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                    }
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        if (this.FileSystemService.FileIsReadOnly(filePath))
                        {
                            this.FileSystemService.SetReadOnly(filePath, false);
                        }

                        FileSystemService.Copy(createdFilePath, filePath, true);
                        FileSystemService.FileDelete(createdFilePath);
                        isExecuteDataConvert = true;
                    }
                    else
                    {
                        throw new NoConvertException("上書きがキャンセルされました。", isInitializing);
                    }
                }
                else
                {
                    FileSystemService.Move(createdFilePath, filePath);
                    isExecuteDataConvert = true;
                }

                // The registry is migrated differently: YD conversion resets it to defaults, and
                // other conversions call Converter.RegistryConvert. In both cases DataFolder and
                // DataDataSource are then overwritten with the new location.
                if (this._isYDConvert)
                {
                    RegistryInitializeUtility.Initialize();
                }
                else
                {
                    this.Converter.RegistryConvert();
                }

                RegistryService.WriteString(RegistoryKey.DataFolder, directoryPath);
                RegistryService.WriteString(RegistoryKey.DataDataSource, dataSource);

                // Reaching this line marks the password as confirmed, so OnLoad2ndPhase does not
                // ask again later in the same start-up.
                _passwordComfirmed = true;
            }
            catch (NoConvertException ncex)
            {
                Logger.Error(ncex, "アプリケーションの初期化に失敗しました。");

                // Every failure in the copy and registry steps is logged and rethrown. A dialog
                // appears only when a WPF Application exists, and for a declined overwrite only
                // when NotifyError is also set.
                if (Application.Current != null && ncex.NotifyError)
                {
                    var dis = Application.Current.Dispatcher;
                    dis.Invoke(
                        () => DialogService.Show(Application.Current.MainWindow, Obtato.Seikyu.Presentation.Properties.Resources.Message001_M920,
                                          MessageBoxButton.OK, MessageBoxImage.Error));
                }
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "アプリケーションの初期化に失敗しました。");
                if (Application.Current != null)
                {
                    var dis = Application.Current.Dispatcher;
                    dis.Invoke(
                        () => DialogService.Show(Application.Current.MainWindow, Obtato.Seikyu.Presentation.Properties.Resources.Message001_M920,
                                          MessageBoxButton.OK, MessageBoxImage.Error));
                }
                throw;
            }

            try
            {
                string dirPath = RegistoryKey.StateExchangePath.Default;
                // The exchange folder is created only after success, and any failure creating it
                // is ignored.
                FileSystemService.DirectoryCreateDirectory(dirPath);
            }
            catch { }

            // コンバート完了メッセージはコンバート終了後に表示する
            this.ShowCompletedMessage(targetPath, isExecuteDataConvert);
        }

        /// <summary>
        /// コンバート終了後のメッセージ表示
        /// </summary>
        /// <param name="targetPath"></param>
        /// <param name="isExecuteDataConvert"></param>
        private void ShowCompletedMessage(string targetPath, bool isExecuteDataConvert)
        {
            string currentVersion = Obtato.Seikyu.Model.Properties.Resources.Product_MajorVersion;

            string oldVersion = string.Empty;
            // The old version label is the source file's extension with the dot, "SD" and "sd"
            // removed, so ".20SD" gives "20". When the source file no longer exists, the label is
            // the fixed "11".
            if (FileSystemService.FileExists(targetPath) == false)
            {
                oldVersion = "11";
            }
            else
            {
                FileInfo fi = new FileInfo(targetPath);
                string ext = fi.Extension;
                oldVersion = ext.Replace(".", string.Empty).Replace("SD", string.Empty).Replace("sd", string.Empty);
            }

            PerformanceLogger.EndTime("コンバート");

            // Coming from Convert, this flag is true on every path that reaches here.
            if (isExecuteDataConvert)
            {
                try
                {
                    string tmpDirectryPath = Path.Combine(System.IO.Path.GetTempPath(), Obtato.Seikyu.Presentation.Properties.Resources.TemporaryFolderObtatoRoot);
                    string parentPath = Path.Combine(tmpDirectryPath, Obtato.Seikyu.Presentation.Properties.Resources.TemporaryFolderSeikyuRoot);
                    string filePath = Path.Combine(parentPath, Obtato.Seikyu.Presentation.Properties.Resources.MinusProductFile);

                    // If the conversion left the MinusProductFile resource file in the temp
                    // folder, it is moved to the desktop and the dialog names it. Otherwise a
                    // plain completion dialog with the old and new version labels is shown.
                    if (FileSystemService.FileExists(filePath))
                    {
                        //デスクトップに移動
                        Action action = null;

                        // The desktop name embeds the old version label and a 14-digit local
                        // timestamp formatted with en-US, so each run gets a separate file.
                        string desktopMinusProductFileName = string.Format("サンプルアプリ {0} マイナス単価の商品-{1}.csv", oldVersion, DateTime.Now.ToString("yyyyMMddHHmmss", new CultureInfo("en-US")));
                        string desktopMinusProductFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), desktopMinusProductFileName);
                        FileSystemService.Move(filePath, desktopMinusProductFilePath, true);

                        if (Application.Current != null)
                        {
                            var dis = Application.Current.Dispatcher;
                            var value = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M005, oldVersion, currentVersion, desktopMinusProductFileName);
                            var title = Obtato.Seikyu.Presentation.Properties.Resources.Message001_M002;
                            if (action == null)
                            {
                                action = () => DialogService.Show(Application.Current.MainWindow, value, title, MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            dis.Invoke(action);
                        }
                    }
                    else
                    {
                        if (Application.Current != null)
                        {
                            var dis = Application.Current.Dispatcher;
                            var value = string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M003, oldVersion, currentVersion);
                            var title = Obtato.Seikyu.Presentation.Properties.Resources.Message001_M002;
                            Action action = () => DialogService.Show(Application.Current.MainWindow, value, title, MessageBoxButton.OK, MessageBoxImage.Information);
                            dis.Invoke(action);
                        }
                    }

                }
                catch (System.Exception ex)
                {
                    // Errors while moving the file or showing a dialog are only logged, so the
                    // conversion still counts as finished.
                    Logger.Error(ex, "ファイルが書き込めませんでした。");
                }
            }
        }

        #region ウィンドウの位置大きさ状態

        //@VgpcvBeg
        /// <summary>
        /// アプリケーションのサイズを読み込む
        /// </summary>
        //@VgpcvEnd
        private void ReadWindowState()
        {
            try
            {
                // Saved geometry is used only when this application's registry root exists. Values
                // below 1 become NaN through the property setters, and a saved Minimized state
                // opens as Normal.
                if (this.RegistryService.IsRootKeyFound())
                {
                    var registoryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
                    WindowHeight = registoryService.ReadWindowPos(RegistoryKey.WindowGeneralWindowHeight);
                    WindowWidth = registoryService.ReadWindowPos(RegistoryKey.WindowGeneralWindowWidth);
                    WindowLeftPosition = registoryService.ReadWindowPos(RegistoryKey.WindowGeneralWindowPosX);
                    WindowTopPosition = registoryService.ReadWindowPos(RegistoryKey.WindowGeneralWindowPosY);
                    WindowState = registoryService.ReadEnum<System.Windows.WindowState>(RegistoryKey.WindowGeneralWindowState);
                    if (System.Windows.WindowState.Minimized == WindowState)
                    {
                        WindowState = System.Windows.WindowState.Normal;
                    }
                }
                else
                {
                    SetDefaultWindowState();
                }
            }
            catch (Exception ex)
            {
                // Any read error falls back to the defaults after logging through a
                // container-resolved ILogger.
                UnitySingleton.Instance.Container.Resolve<ILogger>().Error(ex, Obtato.Seikyu.Presentation.Properties.Resources.Log_RegReadError);
                SetDefaultWindowState();
            }
        }

        private void SetDefaultWindowState()
        {
            // The defaults also go through the property setters, so any default below 1 is stored
            // as NaN.
            WindowHeight = RegistoryKey.WindowGeneralWindowHeight.Default;
            WindowWidth = RegistoryKey.WindowGeneralWindowWidth.Default;
            WindowLeftPosition = RegistoryKey.WindowGeneralWindowPosX.Default;
            WindowTopPosition = RegistoryKey.WindowGeneralWindowPosY.Default;
            WindowState = (System.Windows.WindowState)RegistoryKey.WindowGeneralWindowState.Default;
        }

        //@VgpcvBeg
        /// <summary>
        /// アプリケーションのサイズを書き込む
        /// </summary>
        //@VgpcvEnd
        private void WriteWindowState()
        {
            // Each value is converted by parsing its ToString text in the current culture, so only
            // whole numbers survive. For example, 800 is saved as 800, while 800.5 or NaN fail to
            // parse and are saved as -1.
            int tmpHeight;
            if (!int.TryParse(WindowHeight.ToString(), out tmpHeight))
            {
                tmpHeight = -1;
            }

            int tmpWidth;
            if (!int.TryParse(WindowWidth.ToString(), out tmpWidth))
            {
                tmpWidth = -1;
            }

            int tmpTop;
            if (!int.TryParse(WindowTopPosition.ToString(), out tmpTop))
            {
                tmpTop = -1;
            }

            int tmpLeft;
            if (!int.TryParse(WindowLeftPosition.ToString(), out tmpLeft))
            {
                tmpLeft = -1;
            }

            try
            {
                var registoryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
                registoryService.WriteInt(RegistoryKey.WindowGeneralWindowHeight, tmpHeight);
                registoryService.WriteInt(RegistoryKey.WindowGeneralWindowWidth, tmpWidth);
                registoryService.WriteInt(RegistoryKey.WindowGeneralWindowPosX, tmpLeft);
                registoryService.WriteInt(RegistoryKey.WindowGeneralWindowPosY, tmpTop);
                registoryService.WriteEnum<System.Windows.WindowState>(RegistoryKey.WindowGeneralWindowState, WindowState);
            }
            catch (Exception ex)
            {
                // Write errors are only logged; closing continues.
                Logger.Error(ex, Obtato.Seikyu.Presentation.Properties.Resources.Log_RegWriteError);
            }
        }

        #endregion ウィンドウの位置大きさ状態

        #region タブの表示、削除チェック

        /// <summary>
        /// ワークスペースの閉じるボタンを管理する
        /// </summary>
        private void ManageClosable()
        {
            // With one tab, only a menu is locked open. With several tabs, every tab is closable.
            // For example, [Menu] leaves the menu not closable, while [Menu, Form] makes both
            // closable. With zero tabs nothing changes.
            if (Workspaces.Count == 1)
            {
                Workspaces[0].IsCloseable = !(Workspaces[0] is MenuViewModel);
            }
            else
            {
                foreach (var workspace in Workspaces)
                {
                    workspace.IsCloseable = true;
                }
            }
        }

        /// <summary>
        /// タブが存在していたらそれに切り替える
        /// </summary>
        /// <param name="viewModel">ViewModel</param>
        /// <returns></returns>
        private bool IsDuplicate(IWorkspace viewModel)
        {
            // The candidate is asked for an existing equivalent tab. When one is found it becomes
            // current and true is returned, so callers only need to stop; the candidate itself is
            // never added.
            var hasDuplicatedViewModel = viewModel.GetDuplicateViewModel();
            if (hasDuplicatedViewModel != null)
            {
                CurrentWorkspace = hasDuplicatedViewModel;
                return true;
            }
            return false;
        }

        #endregion タブの表示、削除チェック

        #region メニュー画面作成

        //@VgpcvBeg
        /// <summary>
        /// メニュー画面を作成する
        /// </summary>
        /// <returns>メニュー画面</returns>
        //@VgpcvEnd
        private MenuViewModel CreateMenuViewModel()
        {
            // Each call resolves a new menu and copies the current IsSafeMode and both guide
            // commands into it. Later changes to IsSafeMode are not passed on to menus that
            // already exist.
            var menu = UnitySingleton.Instance.Container.Resolve<MenuViewModel>();
            menu.IsSafeMode = IsSafeMode;
            menu.ShowGuideCommand = ShowGuideCommand;
            menu.ShowKeigenCommand = ShowKeigenCommand;

            return menu;
        }

        #endregion メニュー画面作成

        #region ウィンドウのクローズ

        //@VgpcvBeg
        /// <summary>
        /// Windowが閉じるときに起ころうとしている場合の挙動
        /// </summary>
        /// <param name="args">WindowClosingイベントのイベントデータ</param>
        //@VgpcvEnd
        private void OnWindowClosing(EventToCommandArgs args)
        {
            // Only events that carry CancelEventArgs are handled; anything else returns without
            // effect.
            if (args == null ||
                args.EventArgs == null ||
                args.EventArgs is CancelEventArgs == false)
            {
                return;
            }

            var logic = this.Container.Resolve<BackupDataModel>();
            // While a backup is running, closing is refused unless IsErrExit is set.
            if (!IsErrExit && logic.IsRunning)
            {
                (args.EventArgs as CancelEventArgs).Cancel = true;
                return;
            }

            // Closing goes ahead only if every non-menu tab closes, and the menu tab is left in
            // place. When all of them close and IsSafeMode is off, the status read by
            // RequireOnWindowClosingStatus is raised and the backup runs before the window shuts.
            Action cancelAction = () => { (args.EventArgs as CancelEventArgs).Cancel = true; };
            Action closingAction = () =>
            {
                if (!IsSafeMode)
                {
                    _isOnWindowClosingCalled = true;
                    ExecuteBackup();
                }
            };
            this.CleanupTabs(cancelAction, closingAction, true);
        }

        #endregion ウィンドウのクローズ

        #region ユーティリティメソッド

        //@VgpcvBeg
        /// <summary>
        /// 事業所名が設定されているか確認する
        /// </summary>
        /// <param name="supressError">エラーメッセージを抑制するかどうか</param>
        /// <returns>事業所名が設定されていればtrue</returns>
        //@VgpcvEnd
        private bool HasDataName(bool supressError = false)
        {
            // Throws when the settings table is empty, because of First. supressError is passed on
            // to GetDao.
            IDaoManager DaoManager = this.Container.Resolve<IDaoManager>();
            var settings = DaoManager.GetDao<ISettingDao>(supressError).GetQuery().AsEnumerable().Take(1).First();
            return settings.DataManagement.HasDataName;
        }

        //@VgpcvBeg
        /// <summary>
        /// 企業データを開けるかチェックを行う
        /// </summary>
        /// <param name="seikyuFileNameFullPath">企業データファイル(フルパス)</param>
        /// <returns>開けるかどうかの判定結果</returns>
        //@VgpcvEnd
        private bool ValidationOpenEnterpriseDataFile(string seikyuFileNameFullPath)
        {
            // Each error type shows its own dialog and turns IsSafeMode on. Read-only and shared
            // files wait for authentication first, so an authentication error throws instead of
            // showing the warning. NoError and any type not listed return true.
            switch (EnterpriseDataFile.GetErrorType(seikyuFileNameFullPath))
            {
                case EnterpriseDataFile.ErrorType.NoError:
                    return true;
                case EnterpriseDataFile.ErrorType.NotFound:
                    this.DialogService.Show(string.Format(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M924, seikyuFileNameFullPath),
                                                 MessageBoxButton.OK, MessageBoxImage.Error);
                    IsSafeMode = true;
                    return false;
                case EnterpriseDataFile.ErrorType.ReadOnly:
                    this.WaiteForAuthentication();
                    this.DialogService.ShowReadOnlyWarning();
                    IsSafeMode = true;
                    return false;
                case EnterpriseDataFile.ErrorType.MergeUnspported:
                    this.DialogService.Show(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M920,
                                                  MessageBoxButton.OK, MessageBoxImage.Error);
                    IsSafeMode = true;
                    return false;
                case EnterpriseDataFile.ErrorType.Shared:
                    this.WaiteForAuthentication();
                    this.DialogService.ShowSharedFileWarning(seikyuFileNameFullPath);
                    IsSafeMode = true;
                    return false;
            }
            return true;
        }

        //@VgpcvBeg
        /// <summary>
        /// 企業データを選択する
        /// </summary>
        /// <param name="seikyuFullFilePath">企業データファイルのフルパス</param>
        /// <returns>OKもしくはキャンセルの戻り値</returns>
        //@VgpcvEnd
        private bool SelectEnterpriseDataFile(string seikyuFullFilePath)
        {
            // IsSafeMode is turned on before the handover to ExecuteSelect. The caller decides
            // later whether to lift it.
            IsSafeMode = true;
            var dataManager = this.Container.Resolve<DataManagementController>();
            return dataManager.ExecuteSelect(seikyuFullFilePath);
        }

        //@VgpcvBeg
        /// <summary>
        /// システムレジストリから企業データのパスを取得する
        /// </summary>
        /// <returns>システムレジストリに設定されている企業データのパス</returns>
        //@VgpcvEnd
        private string GetDataSourceRegistoryValue()
        {
            // Returns null unless both keys read successfully and are non-empty. OnLoad2ndPhase
            // compares the result with the file named on the command line.
            string registoryDataFolder = null;
            string registoryDataDataSource = null;

            if (!this.RegistryService.TryReadString(RegistoryKey.DataFolder, out registoryDataFolder) ||
                !this.RegistryService.TryReadString(RegistoryKey.DataDataSource, out registoryDataDataSource) ||
                string.IsNullOrEmpty(registoryDataFolder) ||
                string.IsNullOrEmpty(registoryDataDataSource))
            {
                return null;
            }
            return this.Container.Resolve<IFileSystemService>().GetFileFullPath(registoryDataFolder, registoryDataDataSource);
        }

        #endregion ユーティリティメソッド

        #region スプラッシュスクリーン終了

        //@VgpcvBeg

        /// <summary>
        /// スプラッシュスクリーンを終了する
        /// </summary>
        //@VgpcvEnd
        private void CloseSplash()
        {
            // If the named wait handle "SeikyuSplash" can be opened, it is signalled and closed,
            // and any error opening or signalling it is ignored. Without it, the first
            // SplashWindow among this application's windows is closed instead.
            EventWaitHandle splashShowingEvent = null;
            try
            {
                splashShowingEvent = EventWaitHandle.OpenExisting("SeikyuSplash");
            }
            catch
            { }

            if (splashShowingEvent != null)
            {
                try
                {
                    splashShowingEvent.Set();
                    splashShowingEvent.Close();
                }
                catch
                { }
            }
            else
            {
                SplashWindow splashWindow = Application.Current.Windows
                                            .OfType<SplashWindow>()
                                            .AsEnumerable()
                                            .FirstOrDefault();
                if (splashWindow != null)
                {
                    splashWindow.Close();
                }
            }
        }

        #endregion スプラッシュスクリーン終了

        #region ユーザーインターフェースのロードと認証

        //@VgpcvBeg

        /// <summary>
        /// ユーザーインターフェースのロード時に起動する処理
        /// </summary>
        //@VgpcvEnd
        protected override void OnWindowLoaded()
        {
            Logger.Info("アプリケーションを起動します。");

            WindowTitle = Obtato.Seikyu.Presentation.Properties.Resources.ApplicationName;

            CommandLineManager commandLine = UnitySingleton.Instance.Container.Resolve<CommandLineManager>();

            // The splash closes before authentication is queued.
            this.CloseSplash();

            // Authentication is only queued here, so it runs when the dispatcher processes it,
            // such as while WaiteForAuthentication pumps messages. OnLoad2ndPhase runs
            // synchronously in the meantime. Afterwards the operation log records the start and,
            // if InitializeInstance stored one by then, the data file name.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.ExecuteAuth(commandLine);

                var ope = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
                ope.BeginApplication();

                if (!string.IsNullOrEmpty(_enterpriseNameOfActionHistoryLog))
                {
                    var iOpeLogService = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
                    iOpeLogService.WriteOpeLogByEnterpriseNameId(_enterpriseNameOfActionHistoryLog);
                }
            }));

            // When the command line contains the Deauth parameter, loading stops after
            // authentication is queued. The rest of start-up and the base handler are both
            // skipped.
            if (commandLine.CommandLine.Contains(Obtato.Seikyu.Presentation.Properties.Resources.CommandParam_Deauth))
            {
                // 認証版に切り替えるために終了させる
                return;
            }

            this.OnLoad2ndPhase(commandLine);

            PerformanceLogger.StartTime("認証待機");
            // Start-up blocks here until authentication ends. An error throws
            // PresentationException out of OnWindowLoaded before the base handler runs.
            this.WaiteForAuthentication();
            PerformanceLogger.EndTime("認証待機");

            base.OnWindowLoaded();
        }

        private void ExecuteAuth(CommandLineManager commandLine)
        {
            // The application is marked modal for the duration of the checks. On success the modal
            // flag is cleared and the status becomes Finish. On any exception the status becomes
            // Error and the exception is rethrown, so the modal flag stays set.
            Mediator.Instance.NotifyColleagues<bool>("SetModalStateMessage", true);
            try
            {
                // The executable path comes from the HKLM registration, and both files must sit in
                // its folder. The three checks run in order, and the first one that fails stops
                // with InvalidLicenseAuthException.
                var registryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>("HKLM");

                string exeName = registryService.ReadString(RegistoryKey.ExeName);
                string proxyFile = Path.Combine(Path.GetDirectoryName(exeName), proxyFileName);
                if (!DigitalSign.Verify(proxyFile))
                {
                    authInqueryStatus = AuthInqueryStatus.Error;
                    Logger.Error("エラーが見つかりました。");
                    throw new InvalidLicenseAuthException("エラーが見つかりました。");
                }

                string bizLogicDataFile = Path.Combine(Path.GetDirectoryName(exeName), bizLogicDataFileName);
                if (!DigitalSign.Verify(bizLogicDataFile))
                {
                    authInqueryStatus = AuthInqueryStatus.Error;
                    Logger.Error("エラーが見つかりました。");
                    throw new InvalidLicenseAuthException("エラーが見つかりました。");
                }
                if (!FileCheck.Verify(proxyFile))
                {
                    authInqueryStatus = AuthInqueryStatus.Error;
                    Logger.Error("エラーが見つかりました。");
                    throw new InvalidLicenseAuthException("エラーが見つかりました。");
                }

                // The startup proxy is initialized with the executable path before
                // StartAuthProcess receives the raw command line.
                OnlineService.InitializeStartupProxy(exeName);
                try
                {
                    OnlineService.StartAuthProcess(commandLine.CommandLine);
                }
                catch
                {
                    authInqueryStatus = AuthInqueryStatus.Error;
                    throw;
                }
            }
            catch
            {
                authInqueryStatus = AuthInqueryStatus.Error;
                throw;
            }
            Mediator.Instance.NotifyColleagues<bool>("SetModalStateMessage", false);
            authInqueryStatus = AuthInqueryStatus.Finish;
        }

        private void OnLoad2ndPhase(CommandLineManager commandLine)
        {
            // A YD file with IsConvert is converted and the method returns early. On failure,
            // IsSafeMode is set through the field, the cache is marked Cached and a menu is added.
            // With IsNoConvert, an error is shown and normal start-up continues.
            if (!string.IsNullOrEmpty(commandLine.YDConvertFileName))
            {
                if (commandLine.IsConvert)
                {
                    //YDデータを変換する
                    this._isYDConvert = true;
                    if (!this.InitializeWithYDConvert(commandLine.YDConvertFileName))
                    {
                        this._isSafeMode = true;
                        LayoutTemplateCacheCheckService.LayoutTemplateCacheStatus = LayoutTemplateCacheStatus.Cached;
                        AddWorkspace(CreateMenuViewModel());
                    }
                    return;
                }
                if (commandLine.IsNoConvert)
                {
                    DialogService.Show(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M006, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else if (!string.IsNullOrEmpty(commandLine.SeikyuFileName) && !(RegistryService.IsRootKeyFound()))
            {
                // When a data file is named on the command line but this application's registry
                // root is missing, the registry is reset to defaults and that file becomes the
                // registered data file.
                var directoryName = Path.GetDirectoryName(commandLine.SeikyuFileName);
                var fileName = Path.GetFileName(commandLine.SeikyuFileName);

                RegistryInitializeUtility.Initialize();

                RegistryService.WriteString(RegistoryKey.DataFolder, directoryName);
                RegistryService.WriteString(RegistoryKey.DataDataSource, fileName);
            }

            // The command-line file counts as a new file only when it differs from the registered
            // one. On a first run the block above has just registered it, so it is opened through
            // the plain path instead.
            bool isOpenSeikyuFile = !string.IsNullOrEmpty(commandLine.SeikyuFileName) &&
                                    !DataFile.IsSameDataSource(this.GetDataSourceRegistoryValue(), commandLine.SeikyuFileName);

            // InitializeInstance(true) runs here only for a plain start. A form ID makes it run
            // further down instead, and a new data file is opened through InitializeWithDataCore.
            if (!isOpenSeikyuFile && commandLine.FormID == null)
            {
                this.InitializeInstance(true);
            }

            if (IsSafeMode)
            {
                this.AddWorkspace(CreateMenuViewModel());
            }
            else
            {
                // A form ID opens the form editor directly, but only after the registered file
                // loads and its password, if any, is confirmed. Any failure leaves IsSafeMode on
                // and shows a menu instead.
                if (commandLine.FormID != null)
                {
                    // 帳票IDがある場合は帳票編集画面を開くようにする
                    this.InitializeInstance(true);

                    if (this.IsSafeMode)
                    {
                        this.AddWorkspace(CreateMenuViewModel());
                    }
                    else
                    {
                        this._passwordComfirmed = this.PasswordCheck();
                        this.IsSafeMode = !this._passwordComfirmed;
                        if (this.IsSafeMode)
                        {
                            this.AddWorkspace(CreateMenuViewModel());
                        }
                        else
                        {
                            this.ChangeTitle();
                            this.AddFormEditWorkspace(new AddFormEditWorkspaceArgs(commandLine.FormID.Value, commandLine.DateCreated, commandLine.FormNo, true));
                        }
                    }
                }
                else if (isOpenSeikyuFile)
                {
                    // 2014/12/29 コマンドラインのデータ指定を1回の認証に
                    WaiteForAuthentication();

                    try
                    {
                        bool dataSelectResult;

                        // IsSafeMode is set before InitializeWithDataCore, which saves and clears
                        // it. The four combinations of the two results below then decide the
                        // password check and the menu.
                        this.IsSafeMode = true;
                        var initializeResult = this.InitializeWithDataCore(commandLine.SeikyuFileName, out dataSelectResult);

                        // Result false/true means no file was registered or the data-name step was
                        // declined. A password check on the current data then decides IsSafeMode.
                        if (initializeResult == false && dataSelectResult == true)
                        {
                            this.CleanupTabs(null);
                            this._passwordComfirmed = this.PasswordCheck();
                            this.IsSafeMode = !this._passwordComfirmed;
                            this.ChangeTitle();
                            this.AddWorkspace(CreateMenuViewModel());
                        }
                        else if (initializeResult == false && dataSelectResult == false)
                        {
                            // Result false/false means the file failed validation. IsSafeMode
                            // stays as the validator left it.
                            this.CleanupTabs(null);
                            this.ChangeTitle();
                            this.AddWorkspace(CreateMenuViewModel());
                        }
                        else if (initializeResult == true && dataSelectResult == false)
                        {
                            // Result true/false means the selection was declined. Remaining tabs
                            // are cleared and IsSafeMode is forced on.
                            this.IsSafeMode = true;
                            this.CleanupTabs(() => this.Workspaces.Clear());
                            this.ChangeTitle();
                            this.AddWorkspace(CreateMenuViewModel());
                        }
                        else
                        {
                            // 結果が正常な場合は画面を初期化
                            if (this.IsSafeMode == true)
                            {
                                // In the true/true case, a menu is built here only when IsSafeMode
                                // is on and no conversion has confirmed a password. The password
                                // and the now-current data source then decide whether IsSafeMode
                                // is lifted.
                                if (this._passwordComfirmed == false)
                                {
                                    this.CleanupTabs(null);
                                    this._passwordComfirmed = this.PasswordCheck();
                                    //パスワードが正しくないか、認証エラーがあったか、企業データが存在しない場合
                                    if (!this.ValidationOpenEnterpriseDataFile(DataBaseEngine.CurrentDataSource) || !this._passwordComfirmed)
                                    {
                                        this.IsSafeMode = true;
                                    }
                                    else
                                    {
                                        this.IsSafeMode = false;
                                        this.ChangeTitle();
                                    }

                                    this.AddWorkspace(CreateMenuViewModel());
                                }
                            }
                        }
                    }
                    catch (System.IO.IOException ex)
                    {
                        // File system errors during the open show an error, are logged, and fall
                        // back to IsSafeMode with a menu. Other exception types are not caught
                        // here.
                        DialogService.Show(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M920,
                                 MessageBoxButton.OK, MessageBoxImage.Error);
                        Logger.Error(ex, Obtato.Seikyu.Presentation.Properties.Resources.Log_AppInitError);

                        this.IsSafeMode = true;
                        this.AddWorkspace(this.CreateMenuViewModel());
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        DialogService.Show(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M920,
                                 MessageBoxButton.OK, MessageBoxImage.Error);
                        Logger.Error(ex, Obtato.Seikyu.Presentation.Properties.Resources.Log_AppInitError);
                        this.IsSafeMode = true;
                        this.AddWorkspace(this.CreateMenuViewModel());
                    }
                }
                else
                {
                    // On a plain start, the password is asked once unless a conversion already
                    // confirmed it or IsSafeMode is on. A false result turns IsSafeMode on before
                    // the title and menu are built.
                    if (!this._passwordComfirmed && !this.IsSafeMode)
                    {
                        this._passwordComfirmed = this.PasswordCheck();
                        if (!this._passwordComfirmed)
                        {
                            this.IsSafeMode = true;
                        }
                    }

                    this.ChangeTitle();
                    this.AddWorkspace(this.CreateMenuViewModel());

                    // Only this plain-start path hands the container to DevelopmentCode.PostLoad.
                    DevelopmentCode.PostLoad(this.Container);
                }
            }
        }

        /// <summary>
        /// Set only by OnWindowClosing's closing action when IsSafeMode is off, just before the
        /// backup runs. RequireOnWindowClosingStatusMessage reports it.
        /// </summary>
        private bool _isOnWindowClosingCalled;

        private void WaiteForAuthentication()
        {
            // Polls every 100 ms and pumps pending messages with Windows Forms DoEvents, so queued
            // work can run on this thread meanwhile. Finish returns. Error throws
            // PresentationException, on this call and on every later one.
            while (authInqueryStatus == AuthInqueryStatus.Inquiring)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            if (authInqueryStatus == AuthInqueryStatus.Error)
            {
                throw new PresentationException("認証エラーが発生しました。");
            }
        }

        //@VgpcvBeg
        /// <summary>
        /// パスワード検査を行う
        /// </summary>
        /// <returns>パスワードが正しければtrue</returns>
        //@VgpcvEnd
        private bool PasswordCheck()
        {
            // Works on whatever DataBaseEngine.CurrentDataSource is at the time of the call. The
            // password is asked only after authentication has ended, and data that needs no
            // password counts as confirmed.
            var dataFile = this.Container.Resolve<DataFile>();
            dataFile.Initialize(DataBaseEngine.CurrentDataSource);

            if (dataFile.IsRequirePassword())
            {
                this.WaiteForAuthentication();
                return dataFile.ComfirmPassword();
            }
            return true;
        }

        //@VgpcvBeg
        /// <summary>
        /// 企業データを初期化したか
        /// </summary>
        /// <returns>企業データを初期化したかどうか</returns>
        //@VgpcvEnd
        public bool IsDataInitialized()
        {
            // True once any data source path is current, whatever mode the application is in.
            return !string.IsNullOrEmpty(DataBaseEngine.CurrentDataSource);
        }

        #endregion ユーザーインターフェースのロードと認証

        #region Mediatorメソッド

        private void GetSafeMode(Action<bool> callback)
        {
            // The result goes back through the callback, and a null callback throws here.
            callback.Invoke(IsSafeMode);
        }

        private void SetSafeMode(bool mode)
        {
            IsSafeMode = mode;
        }

        private void CleanupTabs(Action cancelAction)
        {
            // The closing action runs only when a single menu tab is left, and it removes that tab
            // the way RemoveWorkspace does but without adding a new menu. Callers such as
            // InitializeWithDataCore and InitializeWithYDConvert add the replacement themselves.
            Action closingAction = () =>
                {
                    // 先頭のTabを削除する
                    var workspace = Workspaces[0];
                    // The closing action is invoked only when exactly one tab remains, so index 0
                    // always exists here.
                    if (workspace == null)
                    {
                        return;
                    }

                    Logger.Info("タブを終了します。<{0}>", workspace.DisplayName);

                    var index = Workspaces.IndexOf(workspace);
                    if (index >= 0)
                    {
                        Action action = () => Workspaces.Remove(workspace);

                        ActionWithDispatcher(action);

                        var count = Workspaces.Count;
                        if (count == 1)
                        {
                            ManageClosable();
                        }

                        // Guarding on Count keeps an emptied list from being indexed.
                        if (ReferenceEquals(CurrentWorkspace, workspace) && Workspaces.Count > 0)
                        {
                            CurrentWorkspace = Workspaces[index == 0 ? 0 : index - 1];
                        }
                    }

                    workspace.Dispose();
                };

            this.CleanupTabs(cancelAction, closingAction, false);
        }

        private void CleanupTabs(Action cancelAction, Action closingAction, bool appClosing = false)
        {
            // The loop iterates a copy, so it stays valid if a close command removes its tab from
            // Workspaces.
            List<WorkspaceViewModelBase> wss = new List<WorkspaceViewModelBase>();
            foreach (WorkspaceViewModelBase ws in Workspaces)
            {
                wss.Add(ws);
            }

            foreach (var ws in wss)
            {
                // List views and form editors close through their own types. Other tabs close too,
                // except a menu while the application is closing, which is kept in place.
                if (ws is CustomerListViewModel)
                {
                    ((CustomerListViewModel)ws).CloseWorkSpaceCommand.Execute(null);
                }
                else if (ws is ProductListViewModel)
                {
                    ((ProductListViewModel)ws).CloseWorkSpaceCommand.Execute(null);
                }
                else if (ws is FormListViewModel)
                {
                    ((FormListViewModel)ws).CloseWorkSpaceCommand.Execute(null);
                }
                else if (ws is IFormEdit)
                {
                    (ws as IFormEdit).CloseWorkSpaceCommand.Execute(null);
                }
                else if (!(ws is MenuViewModel) || !appClosing)
                {
                    ws.CloseWorkSpaceCommand.Execute(null);
                }
            }

            // When the application is closing, any surviving non-menu tab cancels the close, and
            // otherwise the closing action runs. When it is not closing, exactly one menu left
            // runs the closing action, any other non-empty list cancels, and an empty list runs
            // neither.
            if (appClosing)
            {
                for (int i = 0; i < Workspaces.Count; i++)
                {
                    if (!(Workspaces[i] is MenuViewModel))
                    {
                        cancelAction();
                        return;
                    }
                }
                closingAction();
            }
            else
            {
                if (Workspaces.Count == 1 && Workspaces[0] is MenuViewModel)
                {
                    closingAction();
                }
                else if (Workspaces.Count != 0)
                {
                    cancelAction();
                }
            }
        }

        private void RestoreScreen(object notUse)
        {
            // Saved geometry is re-read only while the window is minimized. When the registry root
            // exists, the stored state is applied with Minimized replaced by Normal.
            if (WindowState == WindowState.Minimized)
            {
                ReadWindowState();
            }
        }

        /// <summary>
        /// MainWindowClosingが呼ばれているかどうかを認識する必要がある場合にブロックを渡してコールしてもらう
        /// </summary>
        /// <param name="callback">呼び出し状態を受け取るコールバック</param>
        private void RequireOnWindowClosingStatus(Action<bool> callback)
        {
            // Unlike GetModalState and GetSafeMode, this handler ignores a null callback.
            if (callback != null)
            {
                callback(this._isOnWindowClosingCalled);
            }
        }

        /// <summary>
        /// Obtato.Seikyu.Forward.Presentation.Menu.MenuViewModelから明細書インポートウィンドウを表示する為のメソッド
        /// </summary>
        /// <param name="filePath"></param>
        private void ShowImportLayoutDialog(string filePath)
        {
            // The dialog receives the file path and the current tab.
            var importLayoutDialog = Container.Resolve<IImportLayoutDialog>();
            importLayoutDialog.ShowDialog(filePath, CurrentWorkspace);
        }

        /// <summary>
        /// 印刷プレビューのページ数を帳票作成画面で指定されているページ数を合算する メニュー経由で行う、印刷プレビューのページ数の事前チェック処理に使用する
        /// </summary>
        /// <param name="args"></param>
        private void CheckPrintPreviewPage(IPrintPreviewArgs args)
        {
            // Adds the preview page counts of every open form editor except the sender, iterating
            // a copy of the list. With editors of 2, 5 and 3 pages and the 5-page editor asking,
            // OtherTabOpenPreviewPage grows by 5. The value is added to, not replaced.
            var tmp = (from x in this.Workspaces select x).ToList();
            foreach (var workspace in tmp)
            {
                if ((workspace as IFormEdit) != null && args.Source != workspace as IFormEdit)
                {
                    args.OtherTabOpenPreviewPage += (workspace as IFormEdit).GetPreviewPages();
                }
            }
        }
        #endregion Mediatorメソッド

        #endregion メソッド
    }
}
