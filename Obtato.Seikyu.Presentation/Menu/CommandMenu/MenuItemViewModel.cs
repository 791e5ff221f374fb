/*
 * Defines the view model behind one command-menu entry: it holds a MenuItem model, derives the
 * entry's icon from the model's IconType, and runs the model's ActionType through a single
 * ICommand. Setting Model refreshes IconUri before change notification is raised. Running the
 * command resolves the needed view model, dialog or controller from Unity. New screens are handed
 * to the workspace through the Mediator "InsertWorkspaceMessage" message. Form-edit and form-list
 * entries whose linked template or favorite search no longer exists can remove themselves from the
 * parent CommandMenuViewModel once the user confirms.
 */
using Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.MainWindow.Arguments;
using Obtato.Seikyu.Presentation.Setting;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.ViewModels.FormEdit;
using Obtato.Seikyu.Presentation.FormTemplate;
using Obtato.Seikyu.Presentation.DataManagement;
using Obtato.Seikyu.Model.Helpers;

namespace Obtato.Seikyu.Presentation.Menu.CommandMenu
{
    /// <summary>
    /// コマンドメニューのアイテムのビューモデル
    /// </summary>
    public class MenuItemViewModel : ChildViewModelBase
    {
        #region フィールド

        /// <summary>
        /// Backing field for Model; it drives both IconUri and every action taken by
        /// ExecuteMenuCommand.
        /// </summary>
        private MenuItem _model;
        /// <summary>
        /// The PropertyChangedEventArgs objects are built once per type and reused for every
        /// notification, so raising a change allocates nothing new.
        /// </summary>
        static PropertyChangedEventArgs _modelChangeArgs = ObservableHelper.CreateArgs<MenuItemViewModel>(x => x.Model);

        private Uri _iconUri;
        private static PropertyChangedEventArgs _iconUriChangeArgs = ObservableHelper.CreateArgs<MenuItemViewModel>(x => x.IconUri);

        private string _accsessKey;
        private static PropertyChangedEventArgs _accsessKeyChangeArgs = ObservableHelper.CreateArgs<MenuItemViewModel>(x => x.AccsessKey);

        #endregion フィールド

        #region プロパティ

        /// <summary>
        /// コンテナ
        /// </summary>
        [Dependency]
        public IUnityContainer Container
        {
            // Set by Unity's property injection through [Dependency]. It is only filled when the
            // instance is built by the container, and the action methods resolve their services
            // from it.
            get;
            set;
        }

        /// <summary>
        /// コマンドメニューのアイテム
        /// </summary>
        public ICommand MenuItemCommand { get; private set; }

        /// <summary>
        /// コマンドメニューのモデル
        /// </summary>
        public MenuItem Model
        {
            get { return this._model; }
            set
            {
                // Assigning the same reference again does nothing: no icon recalculation and no
                // notification.
                if (this._model != value)
                {
                    this._model = value;
                    // The icon is recalculated before Model's change is announced, so a binding
                    // that reacts to Model already sees the matching IconUri. If IconType has no
                    // case, SetIconUri throws here after _model has already been assigned, and no
                    // notification is raised.
                    SetIconUri();
                    NotifyPropertyChanged(_modelChangeArgs);
                }
            }
        }

        /// <summary>
        /// アイコンのURI
        /// </summary>
        public Uri IconUri
        {
            get { return this._iconUri; }
            private set
            {
                // Uri overloads != to compare values, so setting an equal path such as the same
                // .ico Uri again raises no PropertyChanged.
                if (this._iconUri != value)
                {
                    this._iconUri = value;
                    NotifyPropertyChanged(_iconUriChangeArgs);
                }
            }
        }

        /// <summary>
        /// アクセスキー
        /// </summary>
        public String AccsessKey
        {
            get { return this._accsessKey; }
            private set
            {
                if (this._accsessKey != value)
                {
                    this._accsessKey = value;
                    NotifyPropertyChanged(_accsessKeyChangeArgs);
                }
            }
        }

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public MenuItemViewModel()
        {
            // The command is created in the constructor so MenuItemCommand is non-null before any
            // view binds to it.
            InitializeCommandFunction();
        }

        #endregion コンストラクタ

        #region Private メソッド

        /// <summary>
        /// アイコンのURI設定処理
        /// </summary>
        private void SetIconUri()
        {
            // A null model clears the icon rather than throwing, so Model can be reset to null
            // safely as far as this method goes.
            if (this.Model == null)
            {
                this.IconUri = null;
                return;
            }

            // 旧式メンバーの警告を抑制する
#pragma warning disable 0612

            switch (this.Model.IconType)
            {
                case MenuIconType.CreateQuote:
                    // Paths start with "/" and use RelativeOrAbsolute, so they stay relative and
                    // are resolved by whatever consumes IconUri.
                    this.IconUri = new Uri(@"/Menu/Resources/Images/CreateQuoteMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.CreateInvoice:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/CreateInvoiceMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.CreateReceipt:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/CreateReceiptMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.ViewQuote:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/ViewQuoteMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.ViewInvoice:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/ViewInvoiceMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.ViewReceipt:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/ViewReceiptMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.CustomerView:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/CustomersMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.ProductView:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/ProductsMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.Setting:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/SettingMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.CSVImport:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/CSVImportMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.FormTemplate:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/FormTemplateMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.SaveFavoriteSearch:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/FavoriteSearchMenuIcon.png", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.ShowFavoriteSearch:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/naviMenu_FavoriteSearchList.png", UriKind.RelativeOrAbsolute);
                    break;

                #region メニュー項目種別

                case MenuIconType.ShowFormTemplate:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/naviMenu_FormTemplateList.png", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.DataManagementCreate:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/DataManagementCreateMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.DataManagementBackup:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/DataManagementBackupMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.DataManagementSelect:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/DataManagementSelectMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.DataManagementRestore:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/DataManagementRestoreMenuIcon.ico", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.OnlineUpdate:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/VersionInfo.png", UriKind.RelativeOrAbsolute);
                    break;

                case MenuIconType.InvokeObtatoDrive:
                    this.IconUri = new Uri(@"/Menu/Resources/Images/InvokeObtatoDrive.png", UriKind.RelativeOrAbsolute);
                    break;

                #endregion メニュー項種別

                // Any IconType value not listed above, including one added to the enum later,
                // makes this throw. A new icon type therefore needs its own case here.
                default:
                    throw new NotSupportedException();
            }

            // 抑制した警告を元に戻す
#pragma warning restore 0612

            return;
        }

        #endregion Private メソッド

        #region command_execute

        /// <summary>
        /// コマンドメニューのアイテムを実行する
        /// </summary>
        void ExecuteMenuCommand()
        {
            // Running the command with no model is a no-op rather than an error.
            if (this.Model == null)
            {
                return;
            }

            // While BackupDataModel reports IsRunning, every menu action is ignored without a
            // message, so no screen or dialog opens during that work.
            var dataManagementModel = this.Container.Resolve<BackupDataModel>();
            if (dataManagementModel.IsRunning)
            {
                return;
            }

            // 旧式メンバーの警告を抑制する
#pragma warning disable 0612

            switch (this.Model.ActionType)
            {
                case MenuActionType.FormEdit:
                    // Args is cast to the argument type that matches ActionType. A model whose
                    // Args holds another type throws InvalidCastException here.
                    ExecuteFormEdit((FormEditActionArgument)this.Model.Args);
                    break;

                case MenuActionType.FormList:
                    ExecuteFormList((FormListActionArgument)this.Model.Args);
                    break;

                case MenuActionType.ShowCustomerList:
                    // Each list screen is resolved fresh from the container and passed, together
                    // with the result of GetWorkspaceViewModel, to whichever colleague handles
                    // "InsertWorkspaceMessage".
                    Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs(GetWorkspaceViewModel(), BizLogic.DI.UnitySingleton.Instance.Container.Resolve<Presentation.List.CustomerList.CustomerListViewModel>()));

                    break;

                case MenuActionType.ShowProductList:
                    Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs(GetWorkspaceViewModel(), BizLogic.DI.UnitySingleton.Instance.Container.Resolve<Presentation.List.ProductList.ProductListViewModel>()));
                    break;

                case MenuActionType.Setting:
                    {
                        // The settings popup opens on the option view page.
                        var dialog = BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IDialogService>();
                        dialog.ShowSettingPopup(SettingLoadType.OptionView);
                        break;
                    }

                case MenuActionType.InvokeCsvImport:
                    {
                        var dialog = BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IDialogService>();
                        dialog.ShowCsvImportPopup();
                        break;
                    }

                case MenuActionType.CreateBackup:
                    {
                        // バックアップCSV作成起動
                        BizLogic.DI.UnitySingleton.Instance.Container.Resolve<DataManagementController>().Create();
                        // The four data-management cases differ only in which
                        // DataManagementController method they call: Create, Backup, Select or
                        // Restore.
                        break;
                    }

                case MenuActionType.BackupData:
                    {
                        // データ バックアップ起動
                        BizLogic.DI.UnitySingleton.Instance.Container.Resolve<DataManagementController>().Backup();
                        break;
                    }

                case MenuActionType.SelectiveBackupData:
                    {
                        // 選択データ バックアップ起動
                        BizLogic.DI.UnitySingleton.Instance.Container.Resolve<DataManagementController>().Select();
                        break;
                    }

                case MenuActionType.RestoreData:
                    {
                        // データ リストア起動
                        BizLogic.DI.UnitySingleton.Instance.Container.Resolve<DataManagementController>().Restore();
                        break;
                    }

                #region メニュー項種別

                case MenuActionType.ShowFormTemplate:
                    {
                        Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs(GetWorkspaceViewModel(), BizLogic.DI.UnitySingleton.Instance.Container.Resolve<FormTemplateListViewModel>()));
                        break;
                    }

                case MenuActionType.ShowFavoriteSearch:
                    {
                        Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs(GetWorkspaceViewModel(), BizLogic.DI.UnitySingleton.Instance.Container.Resolve<Presentation.FavoriteSearch.FavoriteSearchListViewModel>()));
                        break;
                    }

                case MenuActionType.ShowVersionInfo:
                    {
                        ExecuteShowVersionInfo();
                        break;
                    }

                case MenuActionType.InvokeDBS:
                    {
                        ExecuteDBS();
                        break;
                    }

                #endregion メニュー項種別

                default:
                    // As with icons, an ActionType without a case here throws
                    // NotSupportedException when the entry is clicked.
                    throw new NotSupportedException();
            }

            // 抑制した警告を元に戻す
#pragma warning restore 0612
        }

        /// <summary>
        /// 新規帳票起票処理
        /// </summary>
        ///
        /// <param name="args">引数</param>
        void ExecuteFormEdit(FormEditActionArgument args)
        {
            // Starts a timing entry labelled for new-form creation.
            BizLogic.PerformanceLogger.StartTime("新規帳票起票");

            try
            {
                // The form-edit view model is resolved before anything else. It is only
                // initialized and shown if a form is built below.
                IFormEdit viewModel = BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IFormEdit>();
                DataSourceType? dataSourceType = args.DataSourceType;
                FormBase iform = null;
                // A template ID takes precedence over FormType. When it is set, the new form is
                // built from the stored template and args.DataSourceType is kept.
                if (args.FormTemplateID != null)
                {
                    //帳票テンプレートを変化を生じさせないようクローンして引渡します。
                    //これにより、他の帳票編集画面には反映されません。
                    var utility = Container.Resolve<IFormBaseUtility>();

                    var template = utility.GetFormTemplate(args.FormTemplateID.Value);
                    // Example: a menu entry linked to a deleted template ID reaches this branch.
                    // The error is logged, a Yes/No error dialog is shown, and on Yes the entry is
                    // removed. Either way the method returns without opening a form.
                    if (template == null)
                    {
                        Logger.Error("リンク先の帳票テンプレートIDが見つかりません。");

                        var dialog = Container.Resolve<IDialogService>();
                        var result = dialog.Show(Properties.Resources.Message002_M002, MessageBoxButton.YesNo, MessageBoxImage.Error);
                        if (result == MessageBoxResult.Yes)
                        {
                            // menuの切り離しを行う（メニュー→メニューアイテムの順で呼ぶ。逆にすると復活する）
                            var menu = Parent as CommandMenuViewModel;
                            menu.DeleteMenuItem(this.Model);
                        }

                        return;
                    }

                    // The form is a deep copy with a fresh Guid, so saving it never overwrites the
                    // template's own ID and edits stay out of the stored template.
                    iform = template.DeepCopy();
                    iform.ID = Guid.NewGuid();
                }

                // Still null here means no template ID was given, so the form is built from
                // scratch.
                if (iform == null)
                {
                    // A scratch form carries no data source type, whatever args.DataSourceType
                    // held.
                    dataSourceType = null;
                    // FormType must be set on this path. Reading Value on a null Nullable throws
                    // InvalidOperationException, which the DataAccessException handler does not
                    // catch.
                    var formType = args.FormType.Value;
                    iform = Obtato.Seikyu.Model.Helpers.FormTypeHelper.CreateIForm(formType, Guid.NewGuid());
                    // The standard layout for the form type is applied with a null second
                    // argument.
                    iform.Layout = Dialog.FormTypeHelper.GetStandardLayout(args.FormType.Value, null);

                    //ユーザー情報/勘定科目を取得
                    var dao = BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IDaoManager>().GetDao<Obtato.Seikyu.BizLogic.Data.DataSource.ISettingDao>();

                    //ユーザー情報
                    var userInfo = dao.GetQuery().AsEnumerable().Take(1).First().UserInfo;
                    // The settings query must return at least one row. First throws
                    // InvalidOperationException on an empty result, and only the first row's
                    // UserInfo and AccountInfo are copied into the form.
                    iform.SetUserInfo(userInfo);

                    //勘定科目情報
                    var accountInfo = dao.GetQuery().AsEnumerable().Take(1).First().AccountInfo;
                    iform.SetAccountInfo(accountInfo);
                }

                // Both paths meet here: either a template copy with the requested data source
                // type, or a new form with a null type.
                viewModel.InitializeCreateForm(iform, dataSourceType);

                // The form screen is inserted only after initialization, so the workspace never
                // receives an uninitialized editor.
                Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs(GetWorkspaceViewModel(), viewModel));
            }
            catch (DataAccessException)
            {
                // Data access failures abort silently here, and no screen is inserted.
                return;
            }
        }

        /// <summary>
        /// 帳票リスト画面表示処理
        /// </summary>
        ///
        /// <param name="args">引数</param>
        void ExecuteFormList(FormListActionArgument args)
        {
            try
            {
                // A fresh list view model is resolved for each click, so each opened list carries
                // its own Favorite.
                var formListViewModel = BizLogic.DI.UnitySingleton.Instance.Container.Resolve<Presentation.FormList.FormListViewModel>();

                //お気に入り検索を取得
                var daoManager = Container.Resolve<IDaoManager>();
                var dao = daoManager.GetDao<BizLogic.Data.DataSource.IFavoriteDao>();
                // The ID filter is applied before AsEnumerable, and FirstOrDefault yields null
                // when no favorite search has that ID.
                var favorite = dao.GetQuery().Where(f => f.ID == args.FavoriteID).AsEnumerable().Take(1).FirstOrDefault();

                // A missing favorite search follows the same log, confirm and remove flow as a
                // missing template, using its own message resource.
                if (favorite == null)
                {
                    Logger.Error("リンク先のお気に入り検索IDが見つかりません。");

                    var dialog = BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IDialogService>();
                    var result = dialog.Show(Properties.Resources.Message002_M001, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Error);
                    if (result == System.Windows.MessageBoxResult.Yes)
                    {
                        // menuの切り離しを行う（メニュー→メニューアイテムの順で呼ぶ。逆にすると復活する）
                        var menu = Parent as CommandMenuViewModel;
                        menu.DeleteMenuItem(this.Model);
                    }
                    return;
                }

                //表示
                formListViewModel.Favorite = favorite;
                // Favorite is assigned before the screen is inserted, so the list opens already
                // filtered by the saved search.
                Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs(GetWorkspaceViewModel(), formListViewModel));
            }
            catch (DataAccessException)
            {
                // Any DataAccessException from the favorite lookup ends the action without a
                // screen or a message.
                return;
            }
        }

        /// <summary>
        /// バージョン情報を表示
        /// </summary>
        void ExecuteShowVersionInfo()
        {
            try
            {
                // The running executable's path is passed to the online service when its startup
                // proxy is initialized.
                var executablePath = System.Windows.Forms.Application.ExecutablePath;

                var onlineService = Container.Resolve<BizLogic.Data.ServiceAgent.IOnlineService>();
                // InitializeStartupProxy runs before LaunchVersionInfo. Any exception from either
                // call is caught below.
                onlineService.InitializeStartupProxy(executablePath);
                onlineService.LaunchVersionInfo();
            }
            catch
            {
                // バージョン情報Ⅱ起動エラー
                var dialog = Container.Resolve<IDialogService>();
                // Every failure, of any exception type, shows the same error message. The finally
                // block then sends SetModalStateMessage with false on both the success and the
                // failure paths.
                dialog.Show(Properties.Resources.Message010_M902, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // モーダル解除
                Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
            }
        }

        /// <summary>
        /// オンラインドライブを起動する
        /// </summary>
        void ExecuteDBS()
        {
            try
            {
                // The service is resolved inside the try, so a resolution failure is also reported
                // through the dialog and the log.
                var serviceAgent = Container.Resolve<BizLogic.Data.ServiceAgent.IDBSService>();
                serviceAgent.StartObtatoDrive();
            }
            catch (Exception ex)
            {
                var dialog = Container.Resolve<IDialogService>();
                dialog.Show(Properties.Resources.Message001_M914, MessageBoxButton.OK, MessageBoxImage.Error);
                // The exception is logged with the same message resource that the user was shown.
                Logger.Error(ex, Properties.Resources.Message001_M914);
            }
        }

        #endregion command_execute

        void InitializeCommandFunction()
        {
            // The command parameter is ignored, and there is no CanExecute condition here: every
            // invocation goes to ExecuteMenuCommand, which does its own null and IsRunning checks.
            MenuItemCommand = new SimpleCommand<object, object>(_ =>
            {
                ExecuteMenuCommand();
            });
        }
    }
}
