/*
 * Starts the WPF application and keeps it to one instance per domain and user. Startup hooks the
 * unhandled-exception handler, configures log4net and fills the Unity container; InitializeUnity
 * must run before any Resolve call. A command line carrying the error token takes a recovery path:
 * show the message, end the named old process and exit. Otherwise the app takes the named mutex,
 * shows the splash, registers class-wide access-key and context-menu handlers, starts the IPC
 * server and opens the main window. An unhandled exception is logged, reported or used to relaunch
 * the program, then the app shuts down; the mutex is released on exit.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using Unity;
using Unity.Lifetime;
using Slf;
using Obtato.CommonApp.WPF.Control.Misc;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Help;
using Obtato.Seikyu.BizLogic.ElvevioEnvironment;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Logic;
using Obtato.Seikyu.Presentation.CsvImport;
using Obtato.Seikyu.Presentation.DataConvert;
using Obtato.Seikyu.Presentation.DataManagement;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList.History;
using Obtato.Seikyu.Presentation.List.ProductList;
using Obtato.Seikyu.Presentation.MainWindow;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.Setting;
using Obtato.Seikyu.Presentation.SplashScreen;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;

namespace Obtato.Seikyu.Presentation
{
    public partial class App : Application
    {
        /// <summary>
        /// Token that the unhandled-exception handler passes to a new copy of this program after an
        /// out-of-memory failure; startup looks for it with Contains, so it may sit anywhere in the
        /// command line.
        /// </summary>
        private const string COMMANDLINE_ERROR_1916 = @"/Error:Message001_M916";　//  起動時に標準例外をハンドルするためのパターン
        /// <summary>
        /// Group 1 captures the digits after "/Kill:", e.g. "/Kill:1234" yields "1234", the id of
        /// the process the relaunched copy tries to end.
        /// </summary>
        private const string COMMANDLINE_KILL_ID_PATTERN = @"/Kill:([0-9]+)";　//  これから終了するプロセスを取得するためのパターン
        /// <summary>
        /// Null until startup creates it and again after ReleaseMutex closes it.
        /// </summary>
        private Mutex _mutex;
        /// <summary>
        /// Static because the class handlers that read and write it are static; it is shared by
        /// every UIElement in the process.
        /// </summary>
        private static bool isContextMenuOpend; // KeyDownイベントでAltが押された場合、すべてのAccessKeyPressedイベントをキャンセルするためのフラグ変数
        
        /// <summary>
        /// アプリケーション開始時処理
        /// </summary>
        /// <param name="sender">起動元オブジェクト</param>
        /// <param name="e">起動時イベント引数</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //  未処理例外のイベントハンドラを登録.
            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Application_DispatcherUnhandledException);

            //  ログ出力設定ファイル読み込み.
            log4net.Config.XmlConfigurator.Configure();

            // 起動時間の計測
            PerformanceLogger.StartTime("起動");

            //  設定情報を初期化.
            InitializeUnity();

            // 文字入力欄の制御文字を削除する
            LimitTextBox.IsDeleteControlCode = true;

            // コマンドラインを取得する
            var cmdLineManager = UnitySingleton.Instance.Container.Resolve<CommandLineManager>();
            // This check comes before the mutex is taken, so the relaunched copy runs even while
            // the failed instance still holds it.
            if (cmdLineManager.CommandLine.Contains(COMMANDLINE_ERROR_1916))
            {
                // 例外M916に対するコマンドラインの場合

                // エラー表示
                var dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                // Shown before the old process is ended, so the kill waits until this call
                // returns.
                dialog.Show(Obtato.Seikyu.Presentation.Properties.Resources.Message001_M916, MessageBoxButton.OK, MessageBoxImage.Hand);

                // 起動したプロセスIDが記載されているかチェックする
                var match = Regex.Match(cmdLineManager.CommandLine, COMMANDLINE_KILL_ID_PATTERN);
                if (match.Success)
                {
                    // GetProcessById throws when no process has that id, and int.Parse throws on a
                    // digit run beyond Int32 range; both land in the empty catch.
                    try
                    {
                        // プロセスが存在して、プロセス名が同じであれば終了する
                        var proc = System.Diagnostics.Process.GetProcessById(int.Parse(match.Groups[1].Value));
                        // The name comparison keeps a reused id from ending an unrelated program.
                        if (proc != null && proc.HasExited == false && proc.ProcessName == System.Diagnostics.Process.GetCurrentProcess().ProcessName)
                        {
                            proc.Kill();
                        }
                    }
                    catch
                    {
                        ; // 普通は存在しないプロセスを指定されるので例外を読み捨てる
                    }
                }

                // Shutdown does not leave this method, so the return is what stops the normal
                // startup below.
                Shutdown();
                return;
            }

            // Instances under different domain or user names get different mutex names and so do
            // not block each other.
            _mutex = new Mutex(false, GetMutexName());

            // A zero timeout tests ownership without waiting; false means another instance of the
            // same user already holds it.
            if (!_mutex.WaitOne(0, false))
            {
                // 重複インスタンスが存在する場合

                // アプリケーションが二重に起動された旨のメッセージをIPCクライアントから送信
                ReleaseMutex(true);
                // The line above closed the handle with isDuplicated true, skipping
                // Mutex.ReleaseMutex because this thread never acquired it; the IPC client then
                // signals the running instance before this one exits.
                IpcManager.Instance.StartClient();
                Shutdown();
                return;
            }

            // スプラッシュ表示
            ShowSplash();

            // アクセスキー押下時イベントハンドラ登録
            // (このハンドラがないと、アクセスキー押下時にパフォーマンスが劣化してしまいます)
            EventManager.RegisterClassHandler(typeof(UIElement), AccessKeyManager.AccessKeyPressedEvent, new AccessKeyPressedEventHandler(OnAccessKeyPressed));
            // Opened and Closed keep isContextMenuOpend current, so OnAccessKeyPressed leaves
            // events alone while a context menu is open.
            EventManager.RegisterClassHandler(typeof(UIElement), ContextMenu.OpenedEvent, new RoutedEventHandler(OnContextMenuOpend));
            EventManager.RegisterClassHandler(typeof(UIElement), ContextMenu.ClosedEvent, new RoutedEventHandler(OnContextMenuClosed));
            // Started before the main window opens, so a second instance started from here on can
            // reach this one.
            IpcManager.Instance.StartServer();

            var win = new Obtato.Seikyu.Presentation.MainWindow.MainWindow();
            // Assigned explicitly so Application.MainWindow is this window and not the splash that
            // may have been shown first.
            this.MainWindow = win;
            win.Show();
        }
        
        /// <summary>
        /// Shows the splash only if no event named "SeikyuSplash" exists; OpenExisting throws when
        /// none exists, and the empty catch leaves ewh null.
        /// </summary>
        private void ShowSplash()
        {
            EventWaitHandle ewh = null;
            try
            {
                ewh = EventWaitHandle.OpenExisting("SeikyuSplash");
            }
            catch
            {
            }

            if (ewh == null)
            {
                // スプラッシュ表示
                var splash = new SplashWindow() { ShowActivated = true };
                splash.Show();
            }
        }
        
        /// <summary>
        /// 重複起動防止用 ミューテックス名取得処理
        /// </summary>
        /// <returns>string型 重複起動防止用 ミューテックス名</returns>
        private string GetMutexName()
        {
            string productString = Obtato.Seikyu.Presentation.Properties.Resources.AppMutexName;
            string domainName = Environment.UserDomainName;
            string userName = Environment.UserName;

            // For example, resource "X", domain "D" and user "U" give "X_D_U".
            string mutexName = productString + "_" + domainName + "_" + userName;
            return mutexName;
        }

        private static void OnContextMenuOpend(object sender, RoutedEventArgs e)
        {
            // Read by OnAccessKeyPressed to let every access key through unchanged while a menu is
            // open.
            isContextMenuOpend = true;
        }

        private static void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            isContextMenuOpend = false;
        }
        /// <summary>
        /// アクセスキー押下時イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnAccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            //ContextMenuが開いている場合は処理を終了する
            if (isContextMenuOpend)
            {
                // The event is left untouched, so menu mnemonics work normally.
                return;
            }

            // Escape押下の場合は何もしない.
            int KEY_ESC_CHAR_CODE = 27;
            // Character 27 is Escape, compared as a one-character string because
            // AccessKeyPressedEventArgs.Key is a string.
            if (e.Key == Convert.ToChar(KEY_ESC_CHAR_CODE).ToString())
            {
                return;
            }

            // Only events that no earlier handler took and that have no scope set are changed.
            if (!e.Handled && e.Scope == null)
            {
                if (e.Target == null || (e.Target != null))
                {
                    // Altキー押下時はAccessKeyPressedイベントの処理対象にする
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt)
                    {
                        // Without Alt held, clearing Target and setting Handled stops a bare
                        // letter from firing an access key; with Alt the event goes on to its
                        // target.
                        e.Target = null;
                        e.Handled = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// アプリケーション終了時処理
        /// </summary>
        /// <param name="sender">起動元オブジェクト</param>
        /// <param name="e">終了時イベント引数</param>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // In the duplicate-instance path _mutex is already null, so this does nothing there.
            ReleaseMutex();
        }
        
        /// <summary>
        /// 未処理例外発生時
        /// </summary>
        /// <param name="sender">発生元オブジェクト</param>
        /// <param name="e">未処理例外イベント引数</param>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // ※一度未処理例外起きたときは、以降の未処理例外を無視する
            var mainViewMode = UnitySingleton.Instance.Container.Resolve<MainWindowViewModel>();
            // A second unhandled exception, e.g. one raised while the first one's dialog is open,
            // only marks itself handled and shuts down again.
            if (mainViewMode.IsErrExit)
            {
                e.Handled = true;
                Shutdown();
                return;
            }
            mainViewMode.IsErrExit = true;

            // Unwraps one level of TargetInvocationException; if it has no inner exception, the
            // wrapper itself is used.
            var exception = e.Exception is TargetInvocationException ?
                e.Exception.InnerException ?? e.Exception : e.Exception;

            // A deactivated license is logged at Info level as a normal exit, every other
            // exception at Error level with its message.
            if (exception is LicenseDeactivatedException)
            {
                var log = UnitySingleton.Instance.Container.Resolve<Slf.ILogger>();

                log.Info("アプリケーションを終了します。");
            }
            else
            {
                var log = UnitySingleton.Instance.Container.Resolve<Slf.ILogger>();

                log.Error(exception, "強制終了します。<{0}>", exception.Message);
            }

            // These two exception types get no dialog and go straight to shutdown.
            if (!(exception is InvalidLicenseAuthException) &&
                !(exception is System.Runtime.Remoting.RemotingException))
            {
                var dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();

                // Out-of-memory anywhere in the InnerException chain relaunches this assembly with
                // arguments such as "/Error:Message001_M916/Kill:1234"; both the Contains check
                // and the Kill pattern still match without a space between them.
                if (HasOutOfMemoryException(exception))
                {
                    //ミューテックス解放
                    ReleaseMutex();

                    // メモリ不足による例外の場合は通常の処理を行わない
                    System.Diagnostics.Process.Start(GetType().Assembly.CodeBase, COMMANDLINE_ERROR_1916 + @"/Kill:" + System.Diagnostics.Process.GetCurrentProcess().Id);
                }
                else
                {
                    // Every other exception is reported through the dialog service with its
                    // message before shutdown.
                    dialog.ShowG904(exception.Message);
                }
            }
            // Marking it handled stops WPF's default crash, so Shutdown ends the app through the
            // normal Exit path.
            e.Handled = true;
            Shutdown();
        }

        /// <summary>
        /// Walks the InnerException chain recursively: a null link ends it with false. For example,
        /// Exception wrapping TargetInvocationException wrapping OutOfMemoryException returns true
        /// at the third level.
        /// </summary>
        private bool HasOutOfMemoryException(Exception ex)
        {
            if (ex == null)
            {
                return false;
            }

            if (ex is OutOfMemoryException)
            {
                return true;
            }

            return HasOutOfMemoryException(ex.InnerException);
        }
        
        /// <summary>
        /// セッション終了時処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            var mainViewModel = UnitySingleton.Instance.Container.Resolve<MainWindowViewModel>();
            // While a critical task runs, the Windows logoff or shutdown is cancelled and the
            // operation log is not told.
            if (mainViewModel.ExecutingCriticalTask)
            {
                e.Cancel = true;
                return;
            }
            var orderLogSrv = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
            // Called only when the session is allowed to end.
            orderLogSrv.OnSessionEnding();
        }
        
        private void ReleaseMutex()
        {
            // Used by the instance that owns the mutex, so it both releases and closes it.
            ReleaseMutex(false);
        }

        /// <summary>
        /// ミューテックス開放処理
        /// </summary>
        private void ReleaseMutex(bool isDuplicated)
        {
            // The null check and the reset make repeated calls harmless, e.g. the out-of-memory
            // path followed by Application_Exit.
            if (_mutex != null)
            {
                // A duplicate instance never acquired the mutex, and calling Mutex.ReleaseMutex
                // from a non-owning thread throws.
                if (!isDuplicated)
                {
                    _mutex.ReleaseMutex();
                }
                _mutex.Close();
                _mutex = null;
            }
        }

        /// <summary>
        /// 設定情報初期化処理
        /// </summary>
        private void InitializeUnity()
        {
            // Unity
            var u = UnitySingleton.Instance.Container;
            // Registered as an existing instance, so every resolve returns this same object.
            u.RegisterInstance(typeof(IEnvironmentManager), new EnvironmentManager());
            // ContainerControlledLifetimeManager gives one shared instance per container;
            // registrations without it, like IFileDialogManager below, get a new object on each
            // resolve.
            u.RegisterType<ILogger, ElvevioLogger>(new ContainerControlledLifetimeManager());
            u.RegisterType<CommandLineManager>(new ContainerControlledLifetimeManager());
            
            u.RegisterType<BackupDataModel>(new ContainerControlledLifetimeManager());

            u.RegisterType<ILayoutTemplateCacheCheckService, LayoutTemplateCacheCheckService>(new ContainerControlledLifetimeManager());

            u.RegisterType<MainWindowViewModel>(new ContainerControlledLifetimeManager());

            u.RegisterType<NameInputViewModel>(new ContainerControlledLifetimeManager());
            u.RegisterType<FileSelectViewModel>(new ContainerControlledLifetimeManager());
            u.RegisterType<PasswordInputViewModel>(new ContainerControlledLifetimeManager());

            u.RegisterType<FormHistoryViewModel>(new ContainerControlledLifetimeManager());

            u.RegisterType<IUIVisualizerService, WPFUIVisualizerService>(new ContainerControlledLifetimeManager());
            // Maps string keys to view types for the UI visualizer; a key that is not registered
            // here has no view bound to it.
            ViewModelBase.SetupVisualizer = x =>
                                                {
                                                    x.Register("SettingView", typeof(SettingView));
                                                    x.Register("CsvImportPopupView", typeof(CsvImportPopupView));
                                                    x.Register("NameInputDialog", typeof(NameInputDialog));
                                                    x.Register("FileSelectDialog", typeof(FileSelectDialog));
                                                    x.Register("InputDataNameView", typeof(InputDataNameView));
                                                    x.Register("RestoreDataView", typeof(RestoreDataView));
                                                    x.Register("SelectDataView", typeof(SelectDataView));
                                                    x.Register("FormHistoryDialog", typeof(FormHistoryDialog));
                                                    x.Register("ConvertingDialog", typeof(ConvertingDialog));
                                                    x.Register("WaitingDialog", typeof(WaitingDialog));
                                                    x.Register("ProductUnitUpdateReconfirmView", typeof(ProductUnitUpdateReconfirmView));

                                                    x.Register("WarnTaxRateTypeDialog", typeof(WarnTaxRateTypeDialog));
                                                };

            // Singleton, so App's own resolves and the rest of the app share one dialog service.
            u.RegisterType<IDialogService, DialogService>(new ContainerControlledLifetimeManager());
            u.RegisterType<IHelpService, HelpService>(new ContainerControlledLifetimeManager());
            u.RegisterType<IFileDialogManager, FileDialogManager>();
            u.RegisterType<IProcessProxy, ProcessProxy>();
            u.RegisterType<IGuidePageUtility, GuidePageUtility>(new ContainerControlledLifetimeManager());
            u.RegisterType<IEnterpriseNameValidator, EnterpriseNameValidator>();
            u.RegisterType<ICursorManager, CursorManager>();
            u.RegisterType<ICriticalTaskManager, CriticalTaskManager>();
            u.RegisterType<ISeikyuConvert, SeikyuConvert>();
            u.RegisterType<ConvertingViewModel>(new ContainerControlledLifetimeManager());
            u.RegisterType<IOnlineService, Obtato.Seikyu.OnlineServices.OnlineService>(new ContainerControlledLifetimeManager());
            u.RegisterType<IDBSService, Obtato.Seikyu.OnlineServices.DBSService>(new ContainerControlledLifetimeManager());

            // ライブラリに移動したインタフェースの登録
            u.RegisterType<IEnvironmentImpl, EnvironmentImpl>();
            u.RegisterType<IDataAccessErrorMessage, DataAccessErrorMessage>();
            
            // Unity初期化
            var initializer = new DIInitializer();
            // Runs after the presentation registrations above, and the model layer setup that
            // follows receives the already filled container.
            initializer.Initialize();

            // モデル層の設定情報を初期化
            Obtato.Seikyu.Model.ElvevioEnvironment.Initialize(u);
        }
    }
}
