/*
 * Backs the settings dialog: it loads one Setting row plus form template and favorite lists from
 * the local database and four environment flags from the registry. It then hands each part to one
 * of six per-tab child view models. On save, it gathers each tab's data back into the Setting and
 * environment DTO, updates the database, logs the operation and rewrites the registry flags. It
 * then notifies other screens through the Mediator and asks the window to close. The constructor's
 * order matters: ReadData resolves the shared data context that the later reads and SaveData
 * reuse, and Initalize needs all loaded data in place.
 */
using Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Logic;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.Setting
{
    /// <summary>
    /// 設定画面を <see cref="SettingView"/> とバインディングしているクラス
    /// </summary>
    public class SettingViewModel : ViewModelBaseEX
    {
        #region field

        /// <summary>設定画面のタイトル</summary>
        private const string DISPLAY_NAME = "設定";

        /// <summary>設定根幹</summary>
        private Model.Setting _setting;
        /// <summary>データアクセス層コンテキスト</summary>
        private IDaoManager _context;
        /// <summary>フォームテンプレートリスト</summary>
        private List<FormTemplateInfo> _formTemplateList;
        /// <summary>お気に入りリスト</summary>
        private List<Model.Favorite> _favorite;
        /// <summary>環境設定</summary>
        private EnviromentPanelDTO _enviromentDTO;

        /// <summary>PropertyChanged情報収納用インスタンス</summary>
        static PropertyChangedEventArgs _isOptionSelectedChangedArgs = ObservableHelper.CreateArgs<SettingViewModel>(x => x.IsOptionSelected);
        /// <summary>
        /// Each cached args object names one selection property, so raising change notifications
        /// does not rebuild the event args every time.
        /// </summary>
        static PropertyChangedEventArgs _isCompanyInfoSelectedChangedArgs = ObservableHelper.CreateArgs<SettingViewModel>(x => x.IsCompanyInfoSelected);
        static PropertyChangedEventArgs _isAccountInfoSelectedChangedArgs = ObservableHelper.CreateArgs<SettingViewModel>(x => x.IsAccountInfoSelected);
        static PropertyChangedEventArgs _isMenuCustomizeSelectedChangedArgs = ObservableHelper.CreateArgs<SettingViewModel>(x => x.IsMenuCustomizeSelected);
        static PropertyChangedEventArgs _isEnvironmentSelectedChangedArgs = ObservableHelper.CreateArgs<SettingViewModel>(x => x.IsEnvironmentSelected);
        static PropertyChangedEventArgs _isPrintSettingSelectedChangedArgs = ObservableHelper.CreateArgs<SettingViewModel>(x => x.IsPrintSettingSelected);
        /// <summary>
        /// Backing field for IsOptionSelected despite its name.
        /// </summary>
        private bool _selectFlag;
        private bool _isCompanyInfoSelected;
        private bool _isAccountInfoSelected;
        private bool _isMenuCustomizeSelected;
        private bool _isEnvironmentSelected;
        private bool _isPrintSettingSelected;
        #endregion

        #region property

        /// <summary>
        /// 帳票オプション情報
        /// </summary>
        public UCSettingViewModelBase<FormOption> OptionViewModel { get; private set; }
        /// <summary>
        /// 自社情報
        /// </summary>
        public UCSettingViewModelBase<UserInfo> CompanyInfoViewModel { get; private set; }
        /// <summary>
        /// 振込受取人情報
        /// </summary>
        public UCSettingViewModelBase<AccountInfo> AccountInfoViewModel { get; private set; }
        /// <summary>
        /// メニューカスタマイズ情報
        /// </summary>
        public UCSettingViewModelBase<UserSetting> MenuCustomizeViewModel { get; private set; }
        /// <summary>
        /// 環境設定情報
        /// </summary>
        public UCSettingViewModelBase<EnviromentPanelDTO> EnvironmentViewModel { get; private set; }
        /// <summary>
        /// 印刷設定情報
        /// </summary>
        public UCSettingViewModelBase<PrintSettingDTO> PrintSettingViewModel { get; private set; }
        /// <summary>
        /// 帳票オプションのタブが選択されたか
        /// </summary>
        public bool IsOptionSelected
        {
            get { return _selectFlag; }
            set
            {
                // Returning on an unchanged value keeps the view from receiving redundant
                // notifications and keeps the log from repeating the display entry.
                if (_selectFlag == value) return;
                _selectFlag = value;
                NotifyPropertyChanged(_isOptionSelectedChangedArgs);

                // ログ記録
                if (value) Logger.Info("帳票オプションの表示");
            }
        }
        /// <summary>
        /// 自社情報のタブが選択されたか
        /// </summary>
        public bool IsCompanyInfoSelected
        {
            get { return _isCompanyInfoSelected; }
            set
            {
                // Same guard as the other tab flags; only a change to true writes a log line.
                if (_isCompanyInfoSelected == value) return;
                _isCompanyInfoSelected = value;
                NotifyPropertyChanged(_isCompanyInfoSelectedChangedArgs);

                // ログ記録
                if (value) Logger.Info("自社情報の表示");
            }
        }
        /// <summary>
        /// 振込先情報のタブが選択されたか
        /// </summary>
        public bool IsAccountInfoSelected
        {
            get { return _isAccountInfoSelected; }
            set
            {
                if (_isAccountInfoSelected == value) return;
                _isAccountInfoSelected = value;
                NotifyPropertyChanged(_isAccountInfoSelectedChangedArgs);

                // ログ記録
                if (value) Logger.Info("振込先情報の表示");
            }
        }
        /// <summary>
        /// メニューのカスタマイズのタブが選択されたか
        /// </summary>
        public bool IsMenuCustomizeSelected
        {
            get { return _isMenuCustomizeSelected; }
            set
            {
                // Same guard pattern; the log text for this tab keeps a trailing semicolon.
                if (_isMenuCustomizeSelected == value) return;
                _isMenuCustomizeSelected = value;
                NotifyPropertyChanged(_isMenuCustomizeSelectedChangedArgs);

                // ログ記録
                if (value) Logger.Info("メニューのカスタマイズの表示;");
            }
        }
        /// <summary>
        /// 環境設定のタブが選択されたか
        /// </summary>
        public bool IsEnvironmentSelected
        {
            get { return _isEnvironmentSelected; }
            set
            {
                if (_isEnvironmentSelected == value) return;
                _isEnvironmentSelected = value;
                NotifyPropertyChanged(_isEnvironmentSelectedChangedArgs);

                // ログ記録
                if (value) Logger.Info("環境設定の表示");
            }
        }
        /// <summary>
        /// 印刷設定のタブが選択されたか
        /// </summary>
        public bool IsPrintSettingSelected
        {
            get { return _isPrintSettingSelected; }
            set
            {
                if (_isPrintSettingSelected == value) return;
                _isPrintSettingSelected = value;
                NotifyPropertyChanged(_isPrintSettingSelectedChangedArgs);

                // ログ記録
                if (value) Logger.Info("印刷オプションの表示");
            }
        }
        /// <summary>
        /// 保存コマンド
        /// </summary>
        public SimpleCommand<Object, Object> SaveCommand { get; private set; }
        /// <summary>
        /// キャンセルコマンド
        /// </summary>
        public SimpleCommand<Object, Object> CancelCommand { get; private set; }
        /// <summary>
        /// 画面初期化コマンド
        /// </summary>
        public SimpleCommand<Object, Object> LoadedWindowCommand { get; private set; }
        /// <summary>
        /// ヘルプ表示コマンド
        /// </summary>
        public SimpleCommand<Object, Object> ShowHelpCommand { get; private set; }
        /// <summary>
        /// キャンセルボタンが押下時のコマンド
        /// </summary>
        public SimpleCommand<Object, Object> CancelClickCommand { get; private set; }
        /// <summary>
        /// 設定画面読込タイプを取得または設定する
        /// </summary>
        public SettingLoadType SettingLoadType { get; set; }
        /// <summary>
        /// 選択している項目を取得または設定する
        /// </summary>
        public Object SelectedItem { get; set; }

        private bool _isSaveButtonFocus;
        /// <summary>
        /// フォーカスが保存ボタンにあるかどうか
        /// </summary>
        public bool IsSaveButtonFocus
        {
            get { return _isSaveButtonFocus; }
            set
            {
                // Compares through the getter, which returns the same backing field, so a repeated
                // true raises no notification.
                if (IsSaveButtonFocus == value) return;
                _isSaveButtonFocus = value;
                NotifyPropertyChanged(_isSaveButtonFocusChangedArgs);
            }
        }
        /// <summary>
        /// Static initializers run before any instance exists, so this field is ready even though
        /// it is declared after the property that uses it.
        /// </summary>
        static PropertyChangedEventArgs _isSaveButtonFocusChangedArgs = ObservableHelper.CreateArgs<SettingViewModel>(x => x.IsSaveButtonFocus);

        /// <summary>キャンセルボタンが押下されたか</summary>
        public bool IsCancel { get; set; }

        #endregion

        #region constructor

        // <summary>
        /// インスタンスを生成する
        /// </summary>
        /// <seealso cref="Initalize"/>
        public SettingViewModel()
        {
            // 設定種別初期状態は帳票オプション
            SettingLoadType = SettingLoadType.OptionView;

            // 読込データ作成
            _setting = ReadData();
            // Must follow ReadData, which is where _context is resolved; swapping the order would
            // call GetDao on a null context.
            _formTemplateList = ReadFormTemplateList();
            _favorite = ReadFavorite();
            // The bool result is discarded; the DTO gets whatever each TryReadBool leaves in its
            // out argument.
            ReadRegistory(out _enviromentDTO);

            // Runs only after all four reads, because it passes _setting, the lists and
            // _enviromentDTO into the child view models.
            Initalize();

            //各コマンド設定
            LoadedWindowCommand = new SimpleCommand<Object, Object>(x => OnWindowLoaded());
            // Both command parameters are ignored; the handlers are always called with null.
            SaveCommand = new SimpleCommand<object, object>((x) => { ExecuteSaveCommand(null); });
            CancelCommand = new SimpleCommand<object, object>((x) => { ExecuteCancelCommand(null); });
            ShowHelpCommand = new SimpleCommand<object, object>(
                (x) =>
                {
                    //Helpを送る
                    var helpService = UnitySingleton.Instance.Container.Resolve<IHelpService>();
                    helpService.ShowHelp(HelpTopic.SettingDialog);
                }
            );
            // Unlike CancelCommand, this only marks IsCancel and leaves closing to the window.
            CancelClickCommand = new SimpleCommand<Object, Object>(x => ExcecuteCancelClickCommand(null));

            // Another part of the program can push a password through the Mediator message
            // "SetPasswordMessage"; it lands in SetPassword below.
            Mediator.Instance.RegisterHandler<string>("SetPasswordMessage", SetPassword);
        }

        /// <summary>
        /// 設定画面のビューを初期化をする
        /// </summary>
        private void Initalize()
        {

            // Logger is assigned here, before any tab-selection setter or SaveData writes to it.
            Logger = UnitySingleton.Instance.Container.Resolve<ElvevioLogger>();
            Logger.Info("設定画面を起動");

            // 設定画面のタイトル作成
            DisplayName = DISPLAY_NAME;

            // 各インスタンスを作成
            OptionViewModel = new OptionViewModel(_setting == null ? null : _setting.FormOption);
            
            // Each child receives the matching sub-object of _setting, or null when no Setting was
            // loaded.
            CompanyInfoViewModel = new CompanyInfoViewModel(_setting == null ? null : _setting.UserInfo);
            AccountInfoViewModel = new AccountInfoViewModel(_setting == null ? null : _setting.AccountInfo);
            // The menu customizer also gets the template and favorite lists, which are loaded
            // independently of _setting.
            MenuCustomizeViewModel = new MenuCustomizeViewModel(_setting == null ? null : _setting.UserSetting, _formTemplateList, _favorite);
            // The environment child keeps a reference back to this view model via ParentViewModel.
            EnvironmentViewModel = new EnvironmentViewModel(_enviromentDTO) { ParentViewModel = this };
            // Print preview pages come from FormOption when a Setting exists; with no Setting the
            // default is OnePage.
            PrintSettingViewModel = new PrintSettingViewModel(new PrintSettingDTO() {PrintPreviewPageCount = _setting == null ? PrintPreviewPageCount.OnePage : _setting.FormOption.PrintPreviewPageCount });

            ((CompanyInfoViewModel)CompanyInfoViewModel).SettingViewModel = this;
        }

        #endregion

        #region method

        /// <summary>
        /// 現在ローカルDBの情報から<see cref="Setting"/>を取得する
        /// </summary>
        /// <returns></returns>
        private Model.Setting ReadData()
        {
            // Stored in a field because ReadFormTemplateList, ReadFavorite and SaveData all use
            // this same context.
            _context = UnitySingleton.Instance.Container.Resolve<IDaoManager>();

            // Only the first row is used; First throws InvalidOperationException when the query
            // returns no rows.
            var setting = _context.GetDao<ISettingDao>().GetQuery()
                .AsEnumerable()
                .Take(1)
                .First();

            return setting;
        }

        /// <summary>
        /// ローカルDBの情報から帳票フォーマット情報のリストを取得する
        /// </summary>
        /// <returns></returns>
        private List<FormTemplateInfo> ReadFormTemplateList()
        {
            // ToList materializes every template row into memory at construction time.
            var formTemplateList = _context.GetDao<IFormTemplateInfoDao>().GetQuery()
                .ToList();

            return formTemplateList;
        }

        /// <summary>
        /// ローカルDBの情報からお気に入り情報のリストを取得する
        /// </summary>
        /// <returns></returns>
        private List<Model.Favorite> ReadFavorite()
        {
            // All favorite rows are loaded; none are filtered.
            var favorite = _context.GetDao<IFavoriteDao>().GetQuery()
                .ToList();

            return favorite;
        }

        /// <summary>
        /// レジストリから環境設定情報を取得します。
        /// </summary>
        /// <param name="enviromentDto">取得した情報を収める<see cref="EnviromentPanelDTO"/></param>
        /// <returns>常にtrue</returns>
        private bool ReadRegistory(out EnviromentPanelDTO enviromentDto)
        {
            // The DTO is created first, so the out parameter is assigned before any registry
            // access.
            enviromentDto = new EnviromentPanelDTO();
            var service = UnitySingleton.Instance.Container
                .Resolve<IRegistoryService>();

            bool isSettingIME;
            bool isSettingIMERoman;
            bool isSettingBackup;
            bool isSettingDBS;

            // Each key is read on its own; one missing key does not stop the others from being
            // read.
            service.TryReadBool(RegistoryKey.SettingIME, out isSettingIME);
            service.TryReadBool(RegistoryKey.SettingIMERoman, out isSettingIMERoman);
            service.TryReadBool(RegistoryKey.SettingBackup, out isSettingBackup);
            service.TryReadBool(RegistoryKey.SettingBackupToDBS, out isSettingDBS);

            enviromentDto.IsSettingIME = isSettingIME;
            enviromentDto.IsSettingIMERoman = isSettingIMERoman;
            enviromentDto.IsSettingBackup = isSettingBackup;
            enviromentDto.IsSettingDBS = isSettingDBS;

            // No read result is checked, so the method returns true in every case.
            return true;
        }

        /// <summary>
        /// 内部で保持しているデータをDBに保存する
        /// </summary>
        /// <returns></returns>
        /// <exception cref="DataAccessException">DBとのデータアクセスエラー</exception>
        private bool SaveData()
        {
            // Update persists the whole Setting, including any password SetPassword placed in
            // DataManagement.
            Logger.Info("保存");
            // Settingを保存
            this._context.GetDao<ISettingDao>().Update(_setting);

            // 操作ログに登録
            var opeLogService = UnitySingleton.Instance.Container.Resolve<IOpeLogService>();
            // The log level depends only on BusinessNumber: null or "" gives OptionSetting0, while
            // any non-empty value such as "A1" gives OptionSetting1.
            opeLogService.WriteOpeLogByBusinessNumber(
                String.IsNullOrEmpty(_setting.UserInfo.BusinessNumber) ? 
                (int)OpeLogOption.OpeLogOptionLevel.OptionSetting0 : 
                (int)OpeLogOption.OpeLogOptionLevel.OptionSetting1);

            // 環境設定を保存
            var service = UnitySingleton.Instance.Container
                .Resolve<IRegistoryService>();

            // Writes the flags from _enviromentDTO, which ExecuteSaveCommand has just replaced
            // with the environment tab's data. These writes run only if the database update above
            // did not throw.
            service.TryWriteBool(RegistoryKey.SettingIME, _enviromentDTO.IsSettingIME);
            service.TryWriteBool(RegistoryKey.SettingIMERoman, _enviromentDTO.IsSettingIMERoman);
            service.TryWriteBool(RegistoryKey.SettingBackup, _enviromentDTO.IsSettingBackup);
            service.TryWriteBool(RegistoryKey.SettingBackupToDBS, _enviromentDTO.IsSettingDBS);

            return true;
        }

        /// <summary>
        /// 実行時設定画面を保存する
        /// </summary>
        /// <param name="sender"></param>
        private void ExecuteSaveCommand(Object sender)
        {
            // Set before the validation check, so focus moves to the save button even when the
            // save is then aborted.
            IsSaveButtonFocus = true;

            // 自社情報/連携マスタのログインIDに変更があり重複した場合
            if (!((CompanyInfoViewModel)CompanyInfoViewModel).IsCheckedBusinessNumber)
            {
                return;
            }

            if (_setting == null)
            {
                // Creates a Setting when none was loaded, so the assignments below have a target.
                _setting = new Model.Setting();
            }
            _setting.FormOption = OptionViewModel.GetData();
            _setting.UserInfo = CompanyInfoViewModel.GetData();
            _setting.AccountInfo = AccountInfoViewModel.GetData();
            _setting.UserSetting = MenuCustomizeViewModel.GetData();
            // Replaces the field itself, so SaveData writes the tab's current flags rather than
            // those read at startup.
            _enviromentDTO = EnvironmentViewModel.GetData();
            // The print tab's page count is merged into FormOption instead of being stored
            // separately.
            _setting.FormOption.PrintPreviewPageCount = this.PrintSettingViewModel.GetData().PrintPreviewPageCount;

            try
            {
                // SaveData's return value is not used; only an exception changes the flow.
                SaveData();
            }
            catch (DataAccessException)
            {
                //DBへのアクセスエラー
                return;
            }

            //メニューを更新する必要があれば更新する
            if ((MenuCustomizeViewModel as MenuCustomizeViewModel).IsMenuChanged)
            {
                // Other screens rebuild their menus only when the customize tab reports a change.
                Mediator.Instance.NotifyColleagues<object>("RefreshMenuContents", null);
            }

            //消費税の自動計算の警告が更新されたら警告する
            if ((OptionViewModel as OptionViewModel).IsChangeShowTaxWarning)
            {
                // Broadcasts the new tax-warning flag only when it changed; after these
                // notifications the dialog closes with a true result.
                Mediator.Instance.NotifyColleagues<bool>("UpdateShowTaxWarning", (OptionViewModel as OptionViewModel).IsShowTaxWarning);
            }

            //OKで閉じる
            RaiseCloseRequest(true);

        }

        /// <summary>
        /// "キャンセル"を実行する
        /// </summary>
        /// <param name="sender"></param>
        private void ExecuteCancelCommand(Object sender)
        {
            // IsCancel is set before the close request, so handlers reacting to the close can
            // already see it.
            IsCancel = true;

            // Closes with false; nothing gathered from the tabs is written anywhere.
            RaiseCloseRequest(false);
        }

        /// <summary>
        /// キャンセルボタンが押下されたときのコマンド
        /// </summary>
        /// <param name="sender"></param>
        private void ExcecuteCancelClickCommand(Object sender)
        {
            // Only records the click; the dialog is not closed here.
            IsCancel = true;
        }

        #endregion

        #region methodOverride

        /// <summary>
        /// <see cref="ViewModelBaseEX.OnWindowLoaded()"/>
        /// </summary>
        protected override void OnWindowLoaded()
        {
            // Runs once the window has loaded, so the tab bindings exist before the flags are set.
            base.OnWindowLoaded();

            // Each line compares against one load type, so at most one tab flag ends true. For
            // example, UserInfo gives IsCompanyInfoSelected true and the rest false. A value
            // matching none of the six leaves every flag false.
            IsOptionSelected = SettingLoadType == SettingLoadType.OptionView;
            IsCompanyInfoSelected = SettingLoadType == SettingLoadType.UserInfo;
            IsAccountInfoSelected = SettingLoadType == SettingLoadType.AccountInfo;
            IsMenuCustomizeSelected = SettingLoadType == SettingLoadType.MenuCustomize;
            IsEnvironmentSelected = SettingLoadType == SettingLoadType.Enviroment;
            IsPrintSettingSelected = SettingLoadType == SettingLoadType.PrintSetting;
        }
        #endregion

        /// <summary>
        /// The password is only kept in memory here; it reaches the database on the next SaveData.
        /// </summary>
        private void SetPassword(string password)
        {
            // Does nothing when no Setting or DataManagement object is present.
            if (_setting != null && _setting.DataManagement != null)
            _setting.DataManagement.Password = password;
        }

    }
}
