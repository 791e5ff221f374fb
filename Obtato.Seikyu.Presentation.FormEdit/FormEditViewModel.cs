/*
 * A WPF tab view model for editing forms, with three screens: data entry, layout editing and print
 * preview. It switches screens by filling six slot properties (top option, bottom option, top
 * main, main, top sub, bottom sub) with child view models. It resolves these from the Unity
 * singleton container and wires each one through InitializeChild. The ViewScreen flags record
 * which screens are active: entering a screen ORs its flag in, and the After… handlers subtract it
 * and pick the next screen. Each Initialize… method loads settings and seal candidates, fills
 * Forms, sets FormType, FormNo and Layout, and applies display options while IsLoading is raised.
 * It then builds FormViewModels on a worker thread and marshals back to the dispatcher to show
 * them and run OnReadyForDelayLoading. Mediator messages find the same form open in another tab
 * and total preview pages across tabs, and disposal waits for print initialization before tearing
 * children down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Unity;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
using Obtato.Seikyu.Presentation.FormEdit.LayoutEditor;
using Obtato.Seikyu.Presentation.FormEdit.PrintViewer;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.PresentationCore.ViewModels;
using Obtato.Seikyu.PresentationCore.ViewModels.FormEdit;
using System.Threading;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using System.Collections.ObjectModel;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.ViewModels;
using System.Windows.Threading;
using Obtato.Seikyu.BizLogic;
using PresentationResources = Obtato.Seikyu.Presentation.Properties.Resources;

namespace Obtato.Seikyu.Presentation.FormEdit
{
    // 帳票編集の ViewModel
    public class FormEditViewModel : WorkspaceViewModelBase, IFormEdit
    {
        /// <summary>データのロード中フラグ</summary>
        private bool _isLoading = false;

        /// <summary >IsLoadingChangeArgs</summary>
        static private PropertyChangedEventArgs _isLoadingChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsLoading);

        /// <summary>起動時のDatasource</summary>
        /// <remarks>QuickEdit対応でSet可とする。</remarks>
        private DataSourceType? _originalDataSourceType = null;

        /// <summary >OriginalDataSourceTypeChangeArgs</summary>
        static private PropertyChangedEventArgs _originalDataSourceTypeChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.OriginalDataSourceType);

        /// <summary>Datasource</summary>
        private DataSourceType _dataSourceType;

        /// <summary >DataSourceTypeChangeArgs</summary>
        static private PropertyChangedEventArgs _dataSourceTypeChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.DataSourceType);

        /// <summary>新規作成フラグ</summary>
        private bool _isNewForm = false;

        /// <summary >IsNewFormChangeArgs</summary>
        static private PropertyChangedEventArgs _isNewFormChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsNewForm);

        /// <summary>履歴フラグ</summary>
        private bool _isHistory = false;

        /// <summary >IsHistoryChangeArgs</summary>
        static private PropertyChangedEventArgs _isHistoryChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsHistory);

        /// <summary>表示画面</summary>
        private ViewScreen _viewScreen = ViewScreen.None;

        /// <summary >ViewScreenChangeArgs</summary>
        static private PropertyChangedEventArgs _viewScreenChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.ViewScreen);

        /// <summary >FormTypeChangeArgs</summary>
        static private PropertyChangedEventArgs _formTypeChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.FormType);

        /// <summary>帳票の管理ナンバー</summary>
        private int? _formNo;

        /// <summary >FormNoChangeArgs</summary>
        static private PropertyChangedEventArgs _formNoChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.FormNo);

        /// <summary>レイアウト</summary>
        private LayoutBase _layout;

        /// <summary >LayoutChangeArgs</summary>
        static private PropertyChangedEventArgs _layoutChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.Layout);

        /// <summary>担当者印の入力候補</summary>
        private List<SalesPersonSealViewModel> _inputSeals;

        /// <summary >InputSealsChangeArgs</summary>
        static private PropertyChangedEventArgs _inputSealsChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.InputSeals);

        /// <summary>入力編集中かどうかのフラグ</summary>
        private bool _isCheckChanged = false;

        /// <summary>IsCheckChanged変更通知引数</summary>
        static private PropertyChangedEventArgs _isCheckChangedChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsCheckChanged);

        /// <summary>IsOptionPanelExpanded変更通知引数</summary>
        static private PropertyChangedEventArgs _isOptionPanelExpandedChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsOptionPanelExpanded);

        /// <summary>IsOptionPanelExpandedButtonFocused変更通知引数</summary>
        static private PropertyChangedEventArgs _isOptionPanelExpandedButtonFocusedChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsOptionPanelExpandedButtonFocused);

        /// <summary>
        /// Backing field for the upper option slot. Depending on the screen it holds a
        /// DataEditorOptionPanelViewModel, LayoutEditorOptionPanelViewModel or
        /// PrintOptionViewModel. Several methods cast it with "as PrintOptionViewModel" to reach
        /// the preview service, and that cast yields null while another screen is shown.
        /// </summary>
        private OptionPanelViewModel _topOptionAreaViewModel;

        /// <summary >TopOptionAreaViewModelChangeArgs</summary>
        static private PropertyChangedEventArgs _topOptionAreaViewModelChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.TopOptionAreaViewModel);

        /// <summary>
        /// Lower option slot: the data-editor or layout-editor sub-command panel.
        /// ShowPrintViewerInternal sets it to null, so the print preview shows no lower option
        /// panel.
        /// </summary>
        private FormEditChildViewModel _bottomOptionAreaViewModel;

        /// <summary >BottomOptionAreaViewModelChangeArgs</summary>
        static private PropertyChangedEventArgs _bottomOptionAreaViewModelChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.BottomOptionAreaViewModel);

        /// <summary>
        /// Upper main slot. The layout editor and print preview both set it to null, and no method
        /// here assigns it a non-null value.
        /// </summary>
        private FormEditChildViewModel _topMainAreaViewModel;

        /// <summary >TopMainAreaViewModelChangeArgs</summary>
        static private PropertyChangedEventArgs _topMainAreaViewModelChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.TopMainAreaViewModel);

        /// <summary>
        /// Main content slot. It holds the first form view model in data entry, a LayoutViewModel
        /// in layout editing, or a WaitCircleViewModel while loading or before the preview content
        /// exists. Save and OnDispose treat whatever is here as the current main content.
        /// </summary>
        private FormEditChildViewModel _mainAreaViewModel;

        /// <summary >MainAreaViewModelChangeArgs</summary>
        static private PropertyChangedEventArgs _mainAreaViewModelChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.MainAreaViewModel);

        /// <summary>
        /// Upper sub slot: the command area of the current screen (data-editor command area,
        /// layout-editor command area or print command buttons).
        /// </summary>
        private FormEditChildViewModel _topSubAreaViewModel;

        /// <summary >TopSubAreaViewModelChangeArgs</summary>
        static private PropertyChangedEventArgs _topSubAreaViewModelChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.TopSubAreaViewModel);

        /// <summary>
        /// Lower sub slot: the page-change area of data entry or layout editing. The print preview
        /// sets it to null.
        /// </summary>
        private FormEditChildViewModel _bottomSubAreaViewModel;

        /// <summary >BottomSubAreaViewModelChangeArgs</summary>
        static private PropertyChangedEventArgs _bottomSubAreaViewModelChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.BottomSubAreaViewModel);

        /// <summary>
        /// Whether same-item (merge) printing is on. LoadLayoutFormat reads it from the form's
        /// PrintSameItem, and address-label loading forces it to true.
        /// </summary>
        private bool _isSerialPrint;

        /// <summary >IsSerialPrintChangeArgs</summary>
        static private PropertyChangedEventArgs _isSerialPrintChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsSerialPrint);

        /// <summary>
        /// The nullable visibility flags below are three-state. true or false means every loaded
        /// form agrees on the option, and null means the forms differ, as computed by the
        /// commonValue helper in LoadLayoutFormat.
        /// </summary>
        private bool? _isCustomerCodeVisible;

        /// <summary >IsCustomerCodeVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isCustomerCodeVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsCustomerCodeVisible);

        private bool? _isCustomerDepartmentVisible;

        /// <summary >IsCustomerDepartmentVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isCustomerDepartmentVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsCustomerDepartmentVisible);

        private bool? _isCustomerPositionVisible;

        /// <summary >IsCustomerPositionVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isCustomerPositionVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsCustomerPositionVisible);

        private bool? _isCustomerTitleVisible;

        /// <summary >IsCustomerTitleVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isCustomerTitleVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsCustomerTitleVisible);

        private bool? _isCustomerTelVisible;

        /// <summary >IsCustomerTelVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isCustomerTelVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsCustomerTelVisible);

        private bool? _isCustomerFaxVisible;

        /// <summary >IsCustomerFaxVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isCustomerFaxVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsCustomerFaxVisible);

        private bool? _isProductCodeVisible;

        /// <summary >IsProductCodeVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isProductCodeVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsProductCodeVisible);

        /// <summary>
        /// Visibility of the tax-type string. SetFormatItemEnabled_FormLoading forces it to true
        /// when tax-rate printing is configured for the current form type.
        /// </summary>
        private bool? _isTaxTypeStringVisible;

        /// <summary >IsTaxTypeStringVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isTaxTypeStringVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsTaxTypeStringVisible);

        /// <summary >IsTaxTypeStringEnabledChangeArgs</summary>
        static private PropertyChangedEventArgs _isTaxTypeStringEnabledChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsTaxTypeStringEnabled);

        private bool? _isPageIndexVisible;

        /// <summary >IsPageIndexVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isPageIndexVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsPageIndexVisible);

        private bool? _isMailingHouseVisible;

        /// <summary >IsMailingHouseVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isMailingHouseVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsMailingHouseVisible);

        /// <summary>
        /// Consumption-tax visibility. Unlike most flags, its setter runs a Changing handler before
        /// the field is written, so that handler can still read the old value.
        /// </summary>
        private bool? _isConsumptionTaxVisible;

        /// <summary >IsConsumptionTaxVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isConsumptionTaxVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsConsumptionTaxVisible);

        /// <summary>
        /// Tax-excluded total visibility. Like consumption tax, it is handled by a Changing handler
        /// before the field is assigned.
        /// </summary>
        private bool? _isTotalWithoutTaxVisible;

        /// <summary >IsTotalWithoutTaxVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isTotalWithoutTaxVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsTotalWithoutTaxVisible);

        /// <summary>
        /// Whether the consumption-tax toggle can be used. It is written only by
        /// SetFormatItemEnabled from the tax counting of the loaded forms.
        /// </summary>
        private bool _isConsumptionTaxEnabled;

        /// <summary >IsConsumptionTaxEnabledChangeArgs</summary>
        static private PropertyChangedEventArgs _isConsumptionTaxEnabledChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsConsumptionTaxEnabled);

        /// <summary>
        /// Whether the tax-excluded-total toggle can be used. It is set together with
        /// IsConsumptionTaxEnabled and always to the same value.
        /// </summary>
        private bool _isTotalWithoutTaxEnabled;

        /// <summary >IsTotalWithoutTaxEnabledChangeArgs</summary>
        static private PropertyChangedEventArgs _isTotalWithoutTaxEnabledChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsTotalWithoutTaxEnabled);

        private bool? _isRecieptIncludedTaxVisible;

        /// <summary >IsRecieptIncludedTaxVisibleChangeArgs</summary>
        static private PropertyChangedEventArgs _isRecieptIncludedTaxVisibleChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsRecieptIncludedTaxVisible);

        /// <summary>
        /// Default date for new forms. LoadFormSettings sets it to today, or to the last form date
        /// from the statics table when the setting asks for that.
        /// </summary>
        private DateTime? _defaultFormDate;

        /// <summary >DefaultFormDateChangeArgs</summary>
        static private PropertyChangedEventArgs _defaultFormDateChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.DefaultFormDate);

        private FractionHandling _basicFractionHandling;

        /// <summary >BasicFractionHandlingChangeArgs</summary>
        static private PropertyChangedEventArgs _basicFractionHandlingChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.BasicFractionHandling);

        private FractionHandling _consumptionTaxFractionHandling;

        /// <summary >ConsumptionTaxFractionHandlingChangeArgs</summary>
        static private PropertyChangedEventArgs _consumptionTaxFractionHandlingChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.ConsumptionTaxFractionHandling);

        private Era _era;

        /// <summary >EraChangeArgs</summary>
        static private PropertyChangedEventArgs _eraChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.Era);

        private TaxCounting _defaultTaxCounting;

        /// <summary >DefaultTaxCountingChangeArgs</summary>
        static private PropertyChangedEventArgs _defaultTaxCountingChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.DefaultTaxCounting);

        /// <summary>
        /// Starting management number from settings. The create-form initializers use it as FormNo
        /// when the incoming form has none.
        /// </summary>
        private int _formSerialNo;

        /// <summary >FormSerialNoChangeArgs</summary>
        static private PropertyChangedEventArgs _formSerialNoChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.FormSerialNo);

        private bool _customerAutoSave;

        /// <summary >CustomerAutoSaveChangeArgs</summary>
        static private PropertyChangedEventArgs _customerAutoSaveChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.CustomerAutoSave);

        private bool _productAutoSave;

        /// <summary >ProductAutoSaveChangeArgs</summary>
        static private PropertyChangedEventArgs _productAutoSaveChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.ProductAutoSave);

        /// <summary>
        /// When false, each FormViewModel created by LoadFormViewModels gets DisableTaxWaring set
        /// to true.
        /// </summary>
        private bool _showTaxWarning;

        /// <summary >ShowTaxWarningChangeArgs</summary>
        static private PropertyChangedEventArgs _showTaxWarningChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.ShowTaxWarning);

        private bool _calcUnitPriceByTaxClass;

        /// <summary >CalcUnitPriceByTaxClassChangeArgs</summary>
        static private PropertyChangedEventArgs _calcUnitPriceByTaxClassChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.CalcUnitPriceByTaxClass);

        /// <summary>
        /// Read by SetFormatItemEnabled_FormLoading for delivery invoices. When true, the tax-type
        /// string is forced visible and its toggle is disabled.
        /// </summary>
        private bool _printByTaxRate_DeliveryInvoice;

        /// <summary >PrintByTaxRate_DeliveryInvoiceChangeArgs</summary>
        static private PropertyChangedEventArgs _printByTaxRate_DeliveryInvoiceChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.PrintByTaxRate_DeliveryInvoice);

        /// <summary>
        /// The Detailed-form counterpart of PrintByTaxRate_DeliveryInvoice, used the same way by
        /// SetFormatItemEnabled_FormLoading.
        /// </summary>
        private bool _printByTaxRate_Detailed;

        /// <summary >PrintByTaxRate_DetailedChangeArgs</summary>
        static private PropertyChangedEventArgs _printByTaxRate_DetailedChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.PrintByTaxRate_Detailed);

        private TaxCounting _printByTaxRate_DetailedTaxCounting;

        /// <summary >PrintByTaxRate_DetailedTaxCountingChangeArgs</summary>
        static private PropertyChangedEventArgs _printByTaxRate_DetailedTaxCountingChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.PrintByTaxRate_DetailedTaxCounting);

        /// <summary>
        /// Brush name bound by the view. The constructor sets "White" and ToDisabled sets
        /// "WhiteSmoke" to show a tab that failed to load data.
        /// </summary>
        private string _background;

        /// <summary >BackgroundChangeArgs</summary>
        static PropertyChangedEventArgs _backgroundChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.Background);

        /// <summary>
        /// False after ToDisabled, when reading settings, statics, seals or images raised
        /// DataAccessException, or when ShowDataEditView failed.
        /// </summary>
        private bool _isEnabled;

        /// <summary >IsEnabledChangeArgs</summary>
        static PropertyChangedEventArgs _isEnabledChangeArgs
            = ObservableHelper.CreateArgs<FormEditViewModel>(x => x.IsEnabled);

        /// <summary>FormEdit間のキャンセル処理をシンプルにするため。</summary>
        public bool CancelSave { get; set; }

        /// <summary>
        /// Resolved and waited on in the constructor, before any screen is built.
        /// </summary>
        public ILayoutTemplateCacheCheckService LayoutTemplateCacheCheckService { get; set; }


        //------------------------------------------------------------
        #region プロパティに設定しない、直接参照するメンバー
        private FormType _formType = FormType.None;
        /// <summary>
        /// The preview service of the latest print preview. ShowPrintViewer and
        /// InitializePrintForms replace it each time, and GetPreviewPages and
        /// IsExceedLimitPrintPreviewPage read its PageCount.
        /// </summary>
        public PreviewService PreviewService { get; set; }
        /// <summary>
        /// Form data shown in this tab. The instance is fixed for the view model's lifetime and is
        /// cleared and refilled by the initializers.
        /// </summary>
        private readonly ObservableCollection<FormBase> _forms = new ObservableCollection<FormBase>();
        /// <summary>
        /// View models built from Forms, or one multi-form or multi-customer view model in
        /// print-only mode. Option changes are pushed to every entry.
        /// </summary>
        private readonly ObservableCollection<MainContentViewModel> _formViewModels = new ObservableCollection<MainContentViewModel>();
        /// <summary>
        /// Starts true; LoadFormSettings overwrites it from the registry, and
        /// OnChangeOptionPanelExpanded writes it back.
        /// </summary>
        private bool _isOptionPanelExpanded = true;
        /// <summary>
        /// Set to true after each toggle so the toggle button keeps focus.
        /// </summary>
        private bool _isOptionPanelExpandedButtonFocused = true;
        private bool? _isTaxTypeStringEnabled = false;    // 初期値はfail-safeのためfalseとする
        /// <summary>
        /// Callbacks waiting for the next OnReadyForDelayLoading. They are pushed by
        /// RegisterReadyForDelayLoadingCallback and drained under a lock, because pushes and drains
        /// can come from different call sites.
        /// </summary>
        private readonly Stack<Action> _delayLoadingCallbacks = new Stack<Action>();
        #endregion

         /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormEditViewModel()
        {
            // The commands are created first because the later steps and the initializers execute
            // them, for example ShowDataEditCommand and SelectLayoutCommand.
            InitializeCommandFunction();

            // Starts enabled with a white background; ToDisabled reverses both when data access
            // fails.
            IsEnabled = true;
            Background = "White";

            // The layout template cache check runs synchronously inside the constructor, so it
            // happens before any initializer can build a layout.
            LayoutTemplateCacheCheckService = UnitySingleton.Instance.Container.Resolve<ILayoutTemplateCacheCheckService>();
            LayoutTemplateCacheCheckService.WaiteLayoutTemolateCached();

            // Every instance registers for the duplicate-check broadcast, so a broadcast reaches
            // all open form tabs including the sender. CheckDuplicate therefore excludes
            // args.Source itself.
            Mediator.Instance.RegisterHandler<FormEditAddArgs>("AddFormEditCheckWorkspaceMessage", CheckDuplicate);
            // While this is true, OnCloseWorkspace asks Save before closing. Close and ToDisabled
            // set it to false so that prompt is skipped.
            IsCheckChanged = true;
        }

        /// <summary>
        ///  Commandと実行関数の初期化
        /// </summary>
        void InitializeCommandFunction()
        {
            // Screen switches go through these commands rather than direct calls. For example,
            // AfterTheLayoutIsSaved executes SelectLayoutCommand and then either
            // ShowPrintViewerCommand or ShowDataEditCommand.
            ShowDataEditCommand = new SimpleCommand<object, EventToCommandArgs>(x => ShowDataEditView());
            AfterDisplayingPrintViewerCommand = new SimpleCommand<object, object>(AfterDisplayingPrintViewer);
            AfterTheFormIsSavedCommand = new SimpleCommand<object, object>(AfterTheFormIsSaved);
            ShowLayoutEditCommand = new SimpleCommand<object, LayoutBase>(ShowLayoutEditView);
            AfterTheLayoutIsSavedCommand = new SimpleCommand<object, LayoutBase>(AfterTheLayoutIsSaved);
            AfterTheLayoutIsCanceledCommand = new SimpleCommand<object, object>(AfterTheLayoutIsCanceled);
            ShowPrintViewerCommand = new SimpleCommand<object, EventToCommandArgs>(x => ShowPrintViewer());
            AfterThePrintViewerIsClosedCommand = new SimpleCommand<object, object>(AfterThePrintViewerIsClosed);
            // タブレイアウト
            ChangeOptionPanelExpandCommand = new SimpleCommand<object, EventToCommandArgs>(x => OnChangeOptionPanelExpanded());
            // レイアウト選択
            SelectLayoutCommand = new SimpleCommand<object, LayoutBase>(SelectLayoutExecute);
        }

        public ICommand ShowDataEditCommand { get; private set; }
        public ICommand AfterDisplayingPrintViewerCommand { get; private set; }
        public ICommand AfterTheFormIsSavedCommand { get; private set; }
        public ICommand ShowLayoutEditCommand { get; private set; }
        public ICommand AfterTheLayoutIsSavedCommand { get; private set; }
        public ICommand AfterTheLayoutIsCanceledCommand { get; private set; }
        public ICommand ShowPrintViewerCommand { get; private set; }
        public ICommand AfterThePrintViewerIsClosedCommand { get; private set; }
        // タブレイアウト
        public ICommand ChangeOptionPanelExpandCommand { get; private set; }
        // レイアウト選択
        public ICommand SelectLayoutCommand { get; private set; }

        /// <summary>
        /// レイアウトオプションの表示オプションを切り替えます
        /// </summary>
        public void OnChangeOptionPanelExpanded()
        {
            // Flips the option panel and gives focus back to the toggle button.
            Logger.Info("レイアウトオプションの表示切替");
            IsOptionPanelExpanded = !IsOptionPanelExpanded;
            IsOptionPanelExpandedButtonFocused = true;

            // Saves the new state under the same registry key that LoadFormSettings reads, so the
            // next form tab opens with the panel as the user last left it.
            var service = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
            service.TryWriteBool(RegistoryKey.StateShowFrameOption, IsOptionPanelExpanded);
        }
        
        #region 表示切替
        /// <summary>
        /// 書式編集の Option View Model と Content View Model をセットする。
        /// </summary>
        void ShowDataEditView()
        {
            // A DataAccessException while building the data-editor panels falls back to showing
            // the first form alone and disables the tab.
            try
            {
                // 書式編集中に設定する
                ViewScreen |= ViewScreen.DataEditor;

                // 上部オプション部分のセット。
                var tabV = UnitySingleton.Instance.Container.Resolve<DataEditorOptionPanelViewModel>();
                // InitializeChild runs before InitializeTab so the tab can already reach this view
                // model through Parent and Founder.
                InitializeChild(tabV);
                tabV.InitializeTab();
                TopOptionAreaViewModel = tabV;

                // 下部オプション部分のセット
                var subCommandP = UnitySingleton.Instance.Container.Resolve<DataEditorSubCommandPanelViewModel>();
                InitializeChild(subCommandP);
                BottomOptionAreaViewModel = subCommandP;

                // 直近更新の書式をアクティヴに。
                if (FormViewModels.Count > 0)
                {
                    // The first form view model becomes the main content at scale 1. When the
                    // initializers call this on a fresh tab, FormViewModels is still empty, so
                    // nothing is shown here; the worker thread sets the main area later.
                    FormViewModels[0].Scale = 1;
                    MainAreaViewModel = FormViewModels[0];
                }

                {
                    // コマンド部分のセット
                    var vm = UnitySingleton.Instance.Container.Resolve<DataEditorMainCommandAreaViewModel>();
                    // Each child is wired before being placed in its slot, so bindings never see
                    // an unparented child.
                    InitializeChild(vm);
                    TopSubAreaViewModel = vm;

                    var anotherVm = UnitySingleton.Instance.Container.Resolve<DataEditorChangePageAreaViewModel>();
                    InitializeChild(anotherVm);
                    BottomSubAreaViewModel = anotherVm;
                }

                // Help topic for data entry; each screen sets its own topic.
                Topic = HelpTopic.Form;
            }
            catch (DataAccessException)
            {
                // Same fallback as the normal path: show the first form if it exists, then lock
                // the tab with ToDisabled.
                if (FormViewModels.Count > 0)
                {
                    FormViewModels[0].Scale = 1;
                    MainAreaViewModel = FormViewModels[0];
                }
                ToDisabled();
            }
        }

        /// <summary>
        /// Mirrors IsUpdatePreviewContent of the stored preview service, so it needs
        /// ShowPrintViewer or InitializePrintForms to have set PreviewService.
        /// </summary>
        public bool CanClosedPrintView { get { return PreviewService.IsUpdatePreviewContent; } }

        /// <summary>
        /// Bug#18710
        /// </summary>
        /// <param name="args"></param>
        void AfterDisplayingPrintViewer(object args)
        {
            // Runs the full preview switch again, which builds a new PreviewService and new print
            // panels.
            ShowPrintViewerCommand.Execute(null);
        }

        /// <summary>
        /// 書式が保存された後の処理を行う。
        /// </summary>
        /// <param name="args"></param>
        void AfterTheFormIsSaved(object args)
        {
            // After a successful form save the tab is closed through the RemoveWorkspaceMessage
            // broadcast.
            Close();
        }

        /// <summary>
        /// レイアウト編集の Option View Model と Content View Model をセットする。
        /// </summary>
        void ShowLayoutEditView(LayoutBase editLayout)
        {
            // When the preview is active, switching waits while it is still updating its data. It
            // polls up to 60 times at 250 ms (60 × 250 ms = 15 s) and gives up without switching
            // after that.
            if ((ViewScreen & ViewScreen.PrintViewer) == ViewScreen.PrintViewer)
            {
                var optionPanel = this.TopOptionAreaViewModel as PrintOptionViewModel;
                if (optionPanel != null)
                {
                    int count = 0;
                    // 印刷プレビュー更新中は待機する
                    while (optionPanel.Service.IsUpdatingPreviewData)
                    {
                        if (count == 60)
                        {
                            // 15秒でタイムアウト
                            return;
                        }
                        // DoEvents pumps pending messages so the preview update can progress on
                        // the UI thread while this loop blocks it.
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(250);
                        count++;
                    }
                }
            }

            // レイアウト編集に切り替える
            ViewScreen |= ViewScreen.LayoutEditor;

            {
                // 上部オプション部分のセット。
                var tabV = UnitySingleton.Instance.Container.Resolve<LayoutEditorOptionPanelViewModel>();
                InitializeChild(tabV);
                // The option tab is initialized after InitializeChild, in the same order as the
                // data editor.
                tabV.InitializeTab();
                TopOptionAreaViewModel = tabV;

                // 下部オプション部分のセット
                var subCommandP = UnitySingleton.Instance.Container.Resolve<LayoutEditorSubCommandPanelViewModel>();
                InitializeChild(subCommandP);

                BottomOptionAreaViewModel = subCommandP;

                // コマンド部分のセット
                {
                    var command = UnitySingleton.Instance.Container.Resolve<LayoutEditorMainCommandAreaViewModel>();
                    InitializeChild(command);
                    TopSubAreaViewModel = command;
                    // Layout editing shows no upper main area.
                    TopMainAreaViewModel = null;

                    // コンテンツ部分のセット。
                    var layoutViewModel = UnitySingleton.Instance.Container.Resolve<LayoutViewModel>();
                    // The layout view model is initialized before the edited layout is assigned to
                    // its Model.
                    InitializeChild(layoutViewModel);
                    // Initialize comes before Model is assigned, so the model is applied to an
                    // initialized view model.
                    layoutViewModel.Initialize();
                    layoutViewModel.Model = editLayout;
                    MainAreaViewModel = layoutViewModel;

                    // レイアウトテーマを明示的に再セットする
                    LayoutViewModel lvm = MainAreaViewModel as LayoutViewModel;
                    // Supply forms skip the theme refresh. For other layouts, each brush is set to
                    // null and then back to its saved value, so anything that reacts to a brush
                    // change runs again with the same brush.
                    if (!lvm.IsSupplyForm)
                    {
                        Brush backupLineBrush = lvm.LineTheme;
                        lvm.LineTheme = null;
                        lvm.LineTheme = backupLineBrush;

                        Brush backupBackgroundBrush = lvm.BackgroundTheme;
                        lvm.BackgroundTheme = null;
                        lvm.BackgroundTheme = backupBackgroundBrush;

                        Brush backupFontBrush = lvm.FontTheme;
                        lvm.FontTheme = null;
                        lvm.FontTheme = backupFontBrush;
                    }

                    // 最下部、補助ボタンを追加
                    var layoutEditorAnotherTemplate = UnitySingleton.Instance.Container.Resolve<LayoutEditorChangePageAreaViewModel>();
                    InitializeChild(layoutEditorAnotherTemplate);
                    BottomSubAreaViewModel = layoutEditorAnotherTemplate;
                }

                // Help topic for layout editing.
                Topic = HelpTopic.FormLayoutEdit;
            }
        }
        
        /// <summary>
        /// レイアウトが保存された後の処理を行う。
        /// </summary>
        /// <param name="layout"></param>
        void AfterTheLayoutIsSaved(LayoutBase layout)
        {
            // The saved layout is selected first so forms and any open preview use it. ViewScreen
            // still includes LayoutEditor here, and SelectLayout refreshes the preview only when
            // the PrintViewer flag is present.
            SelectLayoutCommand.Execute(layout);
            // Subtracting clears the bit only because ShowLayoutEditView added it. For example,
            // DataEditor|LayoutEditor minus LayoutEditor leaves DataEditor.
            ViewScreen -= ViewScreen.LayoutEditor;
            // 印刷プレビューはあるか
            if ((ViewScreen & ViewScreen.PrintViewer) == ViewScreen.PrintViewer)
            {
                // The preview flag takes priority: if a preview was open under the layout editor,
                // the tab returns to the preview, otherwise to data entry.
                ShowPrintViewerCommand.Execute(null);
            }
            else
            {
                ShowDataEditCommand.Execute(null);
            }
        }
        
        /// <summary>
        /// レイアウトの編集キャンセルした後の処理を行う。
        /// </summary>
        /// <param name="args"></param>
        void AfterTheLayoutIsCanceled(object args)
        {
            // On cancel the layout is not reselected; only the flag is removed before returning to
            // the previous screen.
            ViewScreen -= ViewScreen.LayoutEditor;
            // 印刷プレビューはあるか
            if ((ViewScreen & ViewScreen.PrintViewer) == ViewScreen.PrintViewer)
            {
                ShowPrintViewerCommand.Execute(null);
            }
            else
            {
                ShowDataEditCommand.Execute(null);
            }
        }


        /// <summary>
        /// 印刷プレビューの Option View Model と Content View Model をセットする。
        /// </summary>
        PreviewService ShowPrintViewerInternal()
        {
            // Print mode is switched on for each FormViewModel before the preview panels are
            // built.
            StartPrintMode();

            // 印刷プレビューに切り替える
            ViewScreen |= ViewScreen.PrintViewer;

            // 印刷プレビューサービスの作成
            PreviewService previewService = new PreviewService(this, this);

            // 上部オプション部分のセット。
            {
                var optionPanel = UnitySingleton.Instance.Container.Resolve<PrintOptionViewModel>();
                InitializeChild(optionPanel);
                optionPanel.InitializeTab();
                // The same service instance is shared by the option panel, preview model and
                // command buttons, which is how the cast "TopOptionAreaViewModel as
                // PrintOptionViewModel" later reaches it.
                optionPanel.Service = previewService;
                TopOptionAreaViewModel = optionPanel;
                TopMainAreaViewModel = null;

                // コンテンツ部分のセット。
                var previewViewModel = UnitySingleton.Instance.Container.Resolve<PrintPreviewModel>();
                InitializeChild(previewViewModel);
                previewViewModel.Service = previewService;
                // The preview view model is kept on the service instead of being placed in a slot.
                // The main area shows the wait view until the service fills the preview.
                previewService.PreviewViewModel = previewViewModel;
                // プレビュー呼び出し前は、待機画面を表示
                previewService.WaitViewModel = new WaitCircleViewModel();

                // The wait circle occupies the main area while the preview content is not yet
                // generated.
                MainAreaViewModel = previewService.WaitViewModel;

                // 下部オプション部分のセット
                {
                    var commandPanel = UnitySingleton.Instance.Container.Resolve<PrintCommandButtonViewModel>();
                    InitializeChild(commandPanel);
                    commandPanel.Service = previewService;
                    TopSubAreaViewModel = commandPanel;
                    // The command panel is also stored on the service so the service can reach the
                    // print buttons.
                    previewService.PrintCommandButtonViewModel = commandPanel;
                }
            }
            // The preview has no lower panels, so both are cleared.
            BottomOptionAreaViewModel = null;
            BottomSubAreaViewModel = null;

            // Help topic for the print preview.
            Topic = HelpTopic.FormPreview;

            // Returned so ShowPrintViewer and InitializePrintForms can store it in PreviewService.
            return previewService;
        }

        /// <summary>
        /// 印刷プレビューを表示し、内容の生成をGUIスレッドへ投げます。
        /// </summary>
        void ShowPrintViewer()
        {
            {
                // ShowPrintViewerInternal switches the panels, and the service is stored so other
                // methods can reach it through PreviewService.
                var previewService = ShowPrintViewerInternal();
                PreviewService = previewService;
                // Tables are marked ready. OnReadyForDelayLoading may later set this to false and
                // back to true through a queued callback.
                previewService.IsTablesOK = true;

                // 印刷プレビュー表示後、アイドル時に内容を更新する
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                    {
                        // Queued at ContextIdle so the wait view and new panels render before the
                        // slow content generation starts, using every current form view model.
                        previewService.InitiPreviewContent(FormViewModels);
                    }));
            }
        }

        void UpdatePrintViewer(bool resetPrintRange = false)
        {
            // No-op unless the preview flag is set and the upper option panel really is a
            // PrintOptionViewModel. resetPrintRange is passed through to the preview service.
            if ((ViewScreen & ViewScreen.PrintViewer) == ViewScreen.PrintViewer)
            {
                var optionPanel = this.TopOptionAreaViewModel as PrintOptionViewModel;
                if (optionPanel != null)
                {
                    optionPanel.Service.UpdatePreviewData(resetPrintRange);
                }
            }
        }

        public void StartPrintMode()
        {
            // Called on entering the preview; AfterThePrintViewerIsClosed calls EndPrintMode.
            this.ChangeIsPrintMode(true);
        }

        public void EndPrintMode()
        {
            this.ChangeIsPrintMode(false);
        }

        private void ChangeIsPrintMode(bool newValue)
        {
            // Only FormViewModel entries get the flag. Multi-form and multi-customer entries are
            // skipped by the OfType filter.
            foreach (var form in this.FormViewModels.OfType<FormViewModel>())
            {
                form.IsPrintMode = newValue;
            }
        }

        /// <summary>
        /// 印刷プレビューが閉じたあとで実行される
        /// </summary>
        /// <param name="args"></param>
        void AfterThePrintViewerIsClosed(object args)
        {
            // Print mode is turned off before any screen change.
            EndPrintMode();
            // 印刷プレビューモードを解除
            ViewScreen -= ViewScreen.PrintViewer;
            // Tabs opened straight into the preview (InitializePrintForms,
            // InitializePrintCustomerLabels) never get DataEditor, so closing the preview closes
            // the whole tab.
            if ((ViewScreen & ViewScreen.DataEditor) != ViewScreen.DataEditor)
            {
                // 帳票編集から開いていない場合はタブを閉じる。
                Close();
            }
            else
            {
                // For the 集計表 type, the layout is reset from the first form's own layout and
                // reapplied to every form view model before returning to data entry.
                if(FormType == FormType.集計表)
                {
                    Layout = Forms[0].Layout;

                    // レイアウトも再設定する必要がある
                    foreach (var form in FormViewModels)
                    {
                        form.Layout = Layout;
                    }
                }

                // FormType is realigned with the current layout, which may have changed during the
                // preview.
                FormType = this.Layout.FormType;
                // 印刷プレビューから帳票編集モードへ戻るときは、通常どおりレイアウトを再描画する
                ShowDataEditCommand.Execute(null);
            }
        }

        #endregion

        #region UnityContainerインスタンス(DI対応)
        /// <summary>
        /// Unityコンテナからコンストラクタインジェクション以外で入力を受け付けます。
        /// 
        /// インジェクションは、InitializeChild(child)で明示的に行います。
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }
        #endregion

        /// <summary>
        /// 差込印刷のインポート画面を表示する。
        /// </summary>
        public void ShowImportLayoutDialog()
        {
            // Opens the import dialog with no preselected path.
            ShowImportLayoutDialog(string.Empty);
        }

        /// <summary>
        /// 差込印刷のインポート画面を表示する。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        public void ShowImportLayoutDialog(string filePath)
        {
            // Uses the property-injected Container rather than the singleton container, so this
            // needs Unity to have filled Container first.
            var vm = Container.Resolve<ImportLayoutViewModel>();
            vm.ShowDialog(filePath, this);
        }

        /// <summary>
        /// レイアウト選択コマンド
        /// </summary>
        /// <param name="layout"></param>
        private void SelectLayoutExecute(LayoutBase layout)
        {
            // The command discards SelectLayout's result; a rejected switch is already rolled back
            // inside SelectLayout.
            SelectLayout(layout);
        }

        public bool SelectLayout(LayoutBase layout)
        {
            // The current layout is kept so the switch can be rolled back if the preview page
            // limit would be exceeded.
            LayoutBase backupLayout = Layout;

            // The new layout is applied to the tab and every form first, because the page-limit
            // check measures the preview with the new layout.
            FormType = layout.FormType;
            Layout = layout;

            foreach (var form in FormViewModels)
            {
                form.Layout = layout;
            }

            // 切り替え処理前にプレビュー範囲を超えているかのチェック処理
            if ((IsLoading == false) && (IsExceedLimitPrintPreviewPage() == true))
            {
                // Rollback restores the type, layout and each form's layout to the backup.
                FormType = backupLayout.FormType;
                Layout = backupLayout;

                foreach (var form in FormViewModels)
                {
                    form.Layout = backupLayout;
                }

                // Without a print option panel there is no layout tab to reset, so the method
                // returns after rolling back the model.
                var optionPanel = TopOptionAreaViewModel as PrintOptionViewModel;
                if (optionPanel == null) return false;

                {
                    // タブのレイアウト選択を元のレイアウトに戻す。
                    var tab = optionPanel.LayoutOptionTabs.OfType<LayoutTabViewModel>().AsEnumerable().FirstOrDefault();
                    // The tab's selection is restored through a queued dispatcher call instead of
                    // inline, so it runs after the current selection handling.
                    if (tab != null)
                    {
                        var current = System.Windows.Application.Current.Dispatcher;
                        current.BeginInvoke(new Action(() => tab.SelectLayoutItem(backupLayout)));
                    }
                }

                // false tells callers the layout was not switched.
                return false;
            }

            // Recomputes totals and toggle enablement for the new layout and runs any waiting
            // callbacks at idle time.
            OnReadyForDelayLoading();

            { // 切り替えを反映

                var optionPanel = this.TopOptionAreaViewModel;
                if (optionPanel != null)
                {
                    // Lets the current option panel rebuild its tabs for the new form type.
                    optionPanel.UpdateTab();
                }

                // Logs the switch with both the old and the new form type.
                UnitySingleton.Instance.Container.Resolve<IOpeLogService>().WriteOpeLogByChangeFormType(backupLayout.FormType, layout.FormType);
            }

            // The print range is reset because the page count can change with the layout.
            UpdatePrintViewer(true);

            return true;
        }
        
        //------------------------------------------------------------
        #region プロパティ
        /// <summary>
        /// データロード中フラグ
        /// </summary>
        public bool IsLoading
        {
            // Raised while display options are being loaded; the option change handlers return
            // early while it is true.
            get { return _isLoading; }
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    NotifyPropertyChanged(_isLoadingChangeArgs);
                }
            }
        }

        /// <summary>
        /// 起動時のDataSourceType
        /// </summary>
        /// <remarks>QuickEdit対応でSet可とする。</remarks>
        public DataSourceType? OriginalDataSourceType
        {
            // The data source the tab was started from. The initializers take it from their
            // argument, while DataSourceType records the actual kind edited here.
            get { return _originalDataSourceType; }
            set
            {
                if (_originalDataSourceType != value)
                {
                    _originalDataSourceType = value;
                    NotifyPropertyChanged(_originalDataSourceTypeChangeArgs);
                }
            }
        }

        public DataSourceType DataSourceType
        {
            // Set by the initializers to 帳票 or Template. OnReadyForDelayLoading recalculates
            // totals for Template even when the form is not new.
            get { return _dataSourceType; }
            set
            {
                if (_dataSourceType != value)
                {
                    _dataSourceType = value;
                    NotifyPropertyChanged(_dataSourceTypeChangeArgs);
                }
            }
        }

        public bool IsNewForm
        {
            // True only for the create initializers; it makes OnReadyForDelayLoading recalculate
            // totals.
            get { return _isNewForm; }
            set
            {
                if (_isNewForm != value)
                {
                    _isNewForm = value;
                    NotifyPropertyChanged(_isNewFormChangeArgs);
                }
            }
        }

        public bool IsHistory
        {
            // Set to true only by InitializeEditFormHistory.
            get { return _isHistory; }
            set
            {
                if (_isHistory != value)
                {
                    _isHistory = value;
                    NotifyPropertyChanged(_isHistoryChangeArgs);
                }
            }
        }

        public ViewScreen ViewScreen
        {
            // Bit flags of the active screens, for example DataEditor|PrintViewer while a preview
            // is open over data entry. Callers test membership with "&".
            get { return _viewScreen; }
            set
            {
                if (_viewScreen != value)
                {
                    _viewScreen = value;
                    NotifyPropertyChanged(_viewScreenChangeArgs);
                }
            }
        }

        /// <summary>
        /// 帳票の帳票区分
        /// </summary>
        public FormType FormType
        {
            // OnFormTypeChanged runs after the field is written, so SetDisplayName sees the new
            // type. For a type it does not handle it throws NotSupportedException, and the field
            // keeps the new value.
            get { return _formType; }
            set
            {
                if (_formType != value)
                {
                    _formType = value;
                    OnFormTypeChanged();
                    NotifyPropertyChanged(_formTypeChangeArgs);
                }
            }
        }

        /// <summary>
        /// 帳票の管理ナンバー
        /// </summary>
        public int? FormNo
        {
            // Each change updates the tab title through SetDisplayName.
            get { return _formNo; }
            set
            {
                if (_formNo != value)
                {
                    _formNo = value;
                    OnFormNoChanged();
                    NotifyPropertyChanged(_formNoChangeArgs);
                }
            }
        }

        /// <summary>
        /// この画面で表示する書式データリスト
        /// </summary>
        public ObservableCollection<FormBase> Forms
        {
            // Read-only access; the initializers clear and refill this same instance.
            get { return _forms; }
        }

        /// <summary>
        /// この画面で表示する書式ビューモデルリスト
        /// </summary>
        public ObservableCollection<MainContentViewModel> FormViewModels
        {
            // Read-only access to the shared instance. Items are added on the dispatcher thread in
            // LoadFormViewModels and InitializePrintForms.
            get { return _formViewModels; }
        }

        /// <summary>
        /// この画面のレイアウト
        /// </summary>
        public LayoutBase Layout
        {
            // The current layout. SelectLayout and AfterThePrintViewerIsClosed copy it to each
            // form view model, and the initializer threads compare against it to detect a switch
            // during loading.
            get { return _layout; }
            set
            {
                if (_layout != value)
                {
                    _layout = value;
                    NotifyPropertyChanged(_layoutChangeArgs);
                }
            }
        }

        /// <summary>
        /// 担当者印入力候補プロパティ
        /// </summary>
        public List<SalesPersonSealViewModel> InputSeals
        {
            // Replaced as a whole list by LoadInputSeals; the comparison is by reference.
            get { return _inputSeals; }
            set
            {
                if (_inputSeals != value)
                {
                    _inputSeals = value;
                    NotifyPropertyChanged(_inputSealsChangeArgs);
                }
            }
        }

        /// <summary>
        /// 入力編集中のみ、チェックを行うプロパティ
        /// </summary>
        public bool IsCheckChanged
        {
            // Gates the save prompt in OnCloseWorkspace.
            get { return _isCheckChanged; }
            set
            {
                if (_isCheckChanged != value)
                {
                    _isCheckChanged = value;
                    NotifyPropertyChanged(_isCheckChangedChangeArgs);
                }
            }
        }

        public bool IsOptionPanelExpanded
        {
            // Bound to the option panel's expanded state and persisted to the registry.
            get { return _isOptionPanelExpanded; }
            set
            {
                if (_isOptionPanelExpanded != value)
                {
                    _isOptionPanelExpanded = value;
                    NotifyPropertyChanged(_isOptionPanelExpandedChangeArgs);
                }
            }
        }

        /// <summary>
        /// IsOptionPanelExpanded反映ボタンに設定されるフォーカスプロパティ
        /// </summary>
        public bool IsOptionPanelExpandedButtonFocused
        {
            // Set to true after each toggle so focus returns to the toggle button.
            get { return _isOptionPanelExpandedButtonFocused; }
            set
            {
                if (_isOptionPanelExpandedButtonFocused != value)
                {
                    _isOptionPanelExpandedButtonFocused = value;
                    NotifyPropertyChanged(_isOptionPanelExpandedButtonFocusedChangeArgs);
                }
            }
        }

        /// <summary>
        /// 上部オプションのビューモデル。
        /// </summary>
        public OptionPanelViewModel TopOptionAreaViewModel
        {
            // Slot setters compare by reference and notify only on a real change, so assigning the
            // same child again does nothing.
            get { return _topOptionAreaViewModel; }
            set
            {
                if (_topOptionAreaViewModel != value)
                {
                    _topOptionAreaViewModel = value;
                    NotifyPropertyChanged(_topOptionAreaViewModelChangeArgs);
                }
            }
        }

        /// <summary>
        /// 下部オプションのビューモデル。
        /// </summary>
        public FormEditChildViewModel BottomOptionAreaViewModel
        {
            get { return _bottomOptionAreaViewModel; }
            set
            {
                if (_bottomOptionAreaViewModel != value)
                {
                    _bottomOptionAreaViewModel = value;
                    NotifyPropertyChanged(_bottomOptionAreaViewModelChangeArgs);
                }
            }
        }

        /// <summary>
        /// 主コンテンツ上部エリアのビューモデル。
        /// </summary>
        public FormEditChildViewModel TopMainAreaViewModel
        {
            get { return _topMainAreaViewModel; }
            set
            {
                if (_topMainAreaViewModel != value)
                {
                    _topMainAreaViewModel = value;
                    NotifyPropertyChanged(_topMainAreaViewModelChangeArgs);
                }
            }
        }

        /// <summary>
        /// 主コンテンツエリアのビューモデル。
        /// </summary>
        public FormEditChildViewModel MainAreaViewModel
        {
            get { return _mainAreaViewModel; }
            set
            {
                if (_mainAreaViewModel != value)
                {
                    _mainAreaViewModel = value;
                    NotifyPropertyChanged(_mainAreaViewModelChangeArgs);
                }
            }
        }

        public FormEditChildViewModel TopSubAreaViewModel
        {
            get { return _topSubAreaViewModel; }
            set
            {
                if (_topSubAreaViewModel != value)
                {
                    _topSubAreaViewModel = value;
                    NotifyPropertyChanged(_topSubAreaViewModelChangeArgs);
                }
            }
        }


        /// <summary>
        /// 補助エリアのビューモデル。
        /// </summary>
        public FormEditChildViewModel BottomSubAreaViewModel
        {
            get { return _bottomSubAreaViewModel; }
            set
            {
                if (_bottomSubAreaViewModel != value)
                {
                    _bottomSubAreaViewModel = value;
                    NotifyPropertyChanged(_bottomSubAreaViewModelChangeArgs);
                }
            }
        }

        // オプション・プロパティ

        /// <summary>
        /// 差込印刷プロパティ
        /// </summary>
        public bool IsSerialPrint
        {
            // Applies the new value first, then asks OnIsSerialPrintChanged. If that returns
            // false, a restore of the old value is queued on the dispatcher. The notification is
            // still raised for the rejected value. For example, true→false rejected leaves false
            // visible briefly, and the queued set back to true runs the handler again.
            get { return _isSerialPrint; }
            set
            {
                if (_isSerialPrint != value)
                {
                    bool backupIsSerialPrint = _isSerialPrint;
                    _isSerialPrint = value;
                    if (!this.OnIsSerialPrintChanged())
                    {
                        // もし、実行エラーになったら戻します。
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.IsSerialPrint = backupIsSerialPrint;
                        }));
                    }
                    NotifyPropertyChanged(_isSerialPrintChangeArgs);
                }
            }
        }

        // 以下オプション切替プロパティ

        public bool? IsCustomerCodeVisible
        {
            // Each visibility setter stores the value and then forwards it to every form view
            // model. While IsLoading is true, forwarding is skipped.
            get { return _isCustomerCodeVisible; }
            set
            {
                if (_isCustomerCodeVisible != value)
                {
                    _isCustomerCodeVisible = value;
                    OnIsCustomerCodeVisibleChanged();
                    NotifyPropertyChanged(_isCustomerCodeVisibleChangeArgs);
                }
            }
        }

        public bool? IsCustomerDepartmentVisible
        {
            // Same pattern: store, forward to all forms unless loading, then notify.
            get { return _isCustomerDepartmentVisible; }
            set
            {
                if (_isCustomerDepartmentVisible != value)
                {
                    _isCustomerDepartmentVisible = value;
                    OnIsCustomerDepartmentVisibleChanged();
                    NotifyPropertyChanged(_isCustomerDepartmentVisibleChangeArgs);
                }
            }
        }

        public bool? IsCustomerPositionVisible
        {
            // Same pattern as the other customer visibility flags.
            get { return _isCustomerPositionVisible; }
            set
            {
                if (_isCustomerPositionVisible != value)
                {
                    _isCustomerPositionVisible = value;
                    OnIsCustomerPositionVisibleChanged();
                    NotifyPropertyChanged(_isCustomerPositionVisibleChangeArgs);
                }
            }
        }

        public bool? IsCustomerTitleVisible
        {
            // Same pattern as the other customer visibility flags.
            get { return _isCustomerTitleVisible; }
            set
            {
                if (_isCustomerTitleVisible != value)
                {
                    _isCustomerTitleVisible = value;
                    OnIsCustomerTitleVisibleChanged();
                    NotifyPropertyChanged(_isCustomerTitleVisibleChangeArgs);
                }
            }
        }

        public bool? IsCustomerTelVisible
        {
            // Same pattern as the other customer visibility flags.
            get { return _isCustomerTelVisible; }
            set
            {
                if (_isCustomerTelVisible != value)
                {
                    _isCustomerTelVisible = value;
                    OnIsCustomerTelVisibleChanged();
                    NotifyPropertyChanged(_isCustomerTelVisibleChangeArgs);
                }
            }
        }

        public bool? IsCustomerFaxVisible
        {
            // Same pattern as the other customer visibility flags.
            get { return _isCustomerFaxVisible; }
            set
            {
                if (_isCustomerFaxVisible != value)
                {
                    _isCustomerFaxVisible = value;
                    OnIsCustomerFaxVisibleChanged();
                    NotifyPropertyChanged(_isCustomerFaxVisibleChangeArgs);
                }
            }
        }

        public bool? IsProductCodeVisible
        {
            // Same pattern, applied to the product code.
            get { return _isProductCodeVisible; }
            set
            {
                if (_isProductCodeVisible != value)
                {
                    _isProductCodeVisible = value;
                    OnIsProductCodeVisibleChanged();
                    NotifyPropertyChanged(_isProductCodeVisibleChangeArgs);
                }
            }
        }

        /// <summary>
        /// 税区分名を表示するかプロパティ
        /// </summary>
        public bool? IsTaxTypeStringVisible
        {
            // SetFormatItemEnabled_FormLoading can force this to true when tax-rate printing
            // applies.
            get { return _isTaxTypeStringVisible; }
            set
            {
                if (_isTaxTypeStringVisible != value)
                {
                    _isTaxTypeStringVisible = value;
                    OnIsTaxTypeStringVisibleChanged();
                    NotifyPropertyChanged(_isTaxTypeStringVisibleChangeArgs);
                }
            }
        }

        /// <summary>
        /// 税区分名の表示切替のチェックボックスのEnabledにバインドするプロパティ
        /// 税率ごとの表示を行う場合は
        /// falseとして表示切替のチェックボックスを変更不可とする。
        /// </summary>
        public bool? IsTaxTypeStringEnabled
        {
            // Starts false; SetFormatItemEnabled_FormLoading sets it, and each change is forwarded
            // to the forms unless loading.
            get { return _isTaxTypeStringEnabled; }
            set
            {
                if (_isTaxTypeStringEnabled != value)
                {
                    _isTaxTypeStringEnabled = value;
                    OnIsTaxTypeStringEnabledChanged();
                    NotifyPropertyChanged(_isTaxTypeStringEnabledChangeArgs);
                }
            }
        }

        /// <summary>
        /// ページ番号の表示切替のプロパティ
        /// </summary>
        public bool? IsPageIndexVisible
        {
            // Same store-and-forward pattern, for the page number.
            get { return _isPageIndexVisible; }
            set
            {
                if (_isPageIndexVisible != value)
                {
                    _isPageIndexVisible = value;
                    OnIsPageIndexVisibleChanged();
                    NotifyPropertyChanged(_isPageIndexVisibleChangeArgs);
                }
            }
        }

        /// <summary>
        /// 自社敬称の表示切替プロパティ
        /// </summary>
        public bool? IsMailingHouseVisible
        {
            // Same store-and-forward pattern, for the own-address item.
            get { return _isMailingHouseVisible; }
            set
            {
                if (_isMailingHouseVisible != value)
                {
                    _isMailingHouseVisible = value;
                    OnIsMailingHouseVisibleChanged();
                    NotifyPropertyChanged(_isMailingHouseVisibleChangeArgs);
                }
            }
        }

        /// <summary>
        /// 消費税の表示切替プロパティ
        /// </summary>
        public bool? IsConsumptionTaxVisible
        {
            // The Changing handler runs before the field is assigned and may open a dialog. If the
            // user declines, the field still takes the new value and is notified here, and the
            // handler's queued action then restores the old one.
            get { return _isConsumptionTaxVisible; }
            set
            {
                if (_isConsumptionTaxVisible != value)
                {
                    // Both values are passed explicitly, because the property still returns the
                    // old value during the call.
                    this.OnIsConsumptionTaxVisibleChanging(_isConsumptionTaxVisible, value);

                    _isConsumptionTaxVisible = value;
                    NotifyPropertyChanged(_isConsumptionTaxVisibleChangeArgs);
                }
            }
        }

        /// <summary>
        /// 消費税抜の表示切替プロパティ
        /// </summary>
        public bool? IsTotalWithoutTaxVisible
        {
            // Mirror of IsConsumptionTaxVisible: the handler runs first, then the field is written
            // and notified.
            get { return _isTotalWithoutTaxVisible; }
            set
            {
                if (_isTotalWithoutTaxVisible != value)
                {
                    // The handler checks IsConsumptionTaxVisible, the opposite flag, to decide
                    // whether a withholding dialog is needed.
                    this.OnIsTotalWithoutTaxVisibleChanging(_isTotalWithoutTaxVisible, value);

                    _isTotalWithoutTaxVisible = value;
                    NotifyPropertyChanged(_isTotalWithoutTaxVisibleChangeArgs);
                }
            }
        }

        /// <summary>
        /// 消費税有効フラグプロパティ
        /// </summary>
        public bool IsConsumptionTaxEnabled
        {
            // Set by SetFormatItemEnabled; the setter does not push anything to the forms.
            get { return _isConsumptionTaxEnabled; }
            set
            {
                if (_isConsumptionTaxEnabled != value)
                {
                    _isConsumptionTaxEnabled = value;
                    NotifyPropertyChanged(_isConsumptionTaxEnabledChangeArgs);
                }
            }
        }


        /// <summary>
        /// 消費税抜き有効フラグプロパティ
        /// </summary>
        public bool IsTotalWithoutTaxEnabled
        {
            // Set by SetFormatItemEnabled together with IsConsumptionTaxEnabled.
            get { return _isTotalWithoutTaxEnabled; }
            set
            {
                if (_isTotalWithoutTaxEnabled != value)
                {
                    _isTotalWithoutTaxEnabled = value;
                    NotifyPropertyChanged(_isTotalWithoutTaxEnabledChangeArgs);
                }
            }
        }

        /// <summary>
        /// 総額の表示切替プロパティ
        /// </summary>
        public bool? IsRecieptIncludedTaxVisible
        {
            // Store-and-forward like the other visibility flags, for the tax-included receipt
            // total.
            get { return _isRecieptIncludedTaxVisible; }
            set
            {
                if (_isRecieptIncludedTaxVisible != value)
                {
                    _isRecieptIncludedTaxVisible = value;
                    OnIsRecieptIncludedTaxVisibleChanged();
                    NotifyPropertyChanged(_isRecieptIncludedTaxVisibleChangeArgs);
                }
            }
        }

        /// <summary>
        /// デフォルトの帳票日付
        /// </summary>
        public DateTime? DefaultFormDate
        {
            // Filled by LoadFormSettings; null when the setting asks for the last date but no
            // statics row was read.
            get { return _defaultFormDate; }
            set
            {
                if (_defaultFormDate != value)
                {
                    _defaultFormDate = value;
                    NotifyPropertyChanged(_defaultFormDateChangeArgs);
                }
            }
        }


        /// <summary>
        /// デフォルトの一般端数処理
        /// </summary>
        public FractionHandling BasicFractionHandling
        {
            // Copied from the settings row by LoadFormSettings, like the other defaults below.
            get { return _basicFractionHandling; }
            set
            {
                if (_basicFractionHandling != value)
                {
                    _basicFractionHandling = value;
                    NotifyPropertyChanged(_basicFractionHandlingChangeArgs);
                }
            }
        }

        /// <summary>
        /// デフォルトの消費税端数処理
        /// </summary>
        public FractionHandling ConsumptionTaxFractionHandling
        {
            get { return _consumptionTaxFractionHandling; }
            set
            {
                if (_consumptionTaxFractionHandling != value)
                {
                    _consumptionTaxFractionHandling = value;
                    NotifyPropertyChanged(_consumptionTaxFractionHandlingChangeArgs);
                }
            }
        }

        /// <summary>
        /// 和暦年号
        /// </summary>
        public Era Era
        {
            get { return _era; }
            set
            {
                if (_era != value)
                {
                    _era = value;
                    NotifyPropertyChanged(_eraChangeArgs);
                }
            }
        }

        /// <summary>
        /// デフォルトの課税税抜区分
        /// </summary>
        public TaxCounting DefaultTaxCounting
        {
            get { return _defaultTaxCounting; }
            set
            {
                if (_defaultTaxCounting != value)
                {
                    _defaultTaxCounting = value;
                    NotifyPropertyChanged(_defaultTaxCountingChangeArgs);
                }
            }
        }

        /// <summary>
        /// 管理ナンバー開始値
        /// </summary>
        public int FormSerialNo
        {
            get { return _formSerialNo; }
            set
            {
                // Used as the FormNo fallback by the create initializers; 0 when settings could
                // not be read.
                if (_formSerialNo != value)
                {
                    _formSerialNo = value;
                    NotifyPropertyChanged(_formSerialNoChangeArgs);
                }
            }
        }
        /// <summary>
        /// Copied from settings; this class does not otherwise use it.
        /// </summary>
        public bool CustomerAutoSave
        {
            get { return _customerAutoSave; }
            set
            {
                if (_customerAutoSave != value)
                {
                    _customerAutoSave = value;
                    NotifyPropertyChanged(_customerAutoSaveChangeArgs);
                }
            }
        }

        public bool ProductAutoSave
        {
            get { return _productAutoSave; }
            set
            {
                if (_productAutoSave != value)
                {
                    _productAutoSave = value;
                    NotifyPropertyChanged(_productAutoSaveChangeArgs);
                }
            }
        }

        /// <summary>
        /// 税警告を表示するか
        /// </summary>
        public bool ShowTaxWarning
        {
            // Inverted into each FormViewModel's DisableTaxWaring as the view models are created.
            get { return _showTaxWarning; }
            set
            {
                if (_showTaxWarning != value)
                {
                    _showTaxWarning = value;
                    NotifyPropertyChanged(_showTaxWarningChangeArgs);
                }
            }
        }

        /// <summary>
        /// 明細形式の税込/税抜商品の計算方式を区分で展開するか
        /// </summary>
        public bool CalcUnitPriceByTaxClass
        {
            // Copied from settings for the form view models to read.
            get { return _calcUnitPriceByTaxClass; }
            set
            {
                if (_calcUnitPriceByTaxClass != value)
                {
                    _calcUnitPriceByTaxClass = value;
                    NotifyPropertyChanged(_calcUnitPriceByTaxClassChangeArgs);
                }
            }
        }

        /// <summary>
        /// 納品書で税額ごと表示するか
        /// </summary>
        public bool PrintByTaxRate_DeliveryInvoice
        {
            get { return _printByTaxRate_DeliveryInvoice; }
            set
            {
                if (_printByTaxRate_DeliveryInvoice != value)
                {
                    _printByTaxRate_DeliveryInvoice = value;
                    NotifyPropertyChanged(_printByTaxRate_DeliveryInvoiceChangeArgs);
                }
            }
        }

        /// <summary>
        /// 明細書で税額ごと表示するか 
        /// </summary>
        public bool PrintByTaxRate_Detailed
        {
            get { return _printByTaxRate_Detailed; }
            set
            {
                if (_printByTaxRate_Detailed != value)
                {
                    _printByTaxRate_Detailed = value;
                    NotifyPropertyChanged(_printByTaxRate_DetailedChangeArgs);
                }
            }
        }

        /// <summary>
        /// 明細書での税額ごと表示の課税税抜区分
        /// </summary>
        public TaxCounting PrintByTaxRate_DetailedTaxCounting
        {
            get { return _printByTaxRate_DetailedTaxCounting; }
            set
            {
                if (_printByTaxRate_DetailedTaxCounting != value)
                {
                    _printByTaxRate_DetailedTaxCounting = value;
                    NotifyPropertyChanged(_printByTaxRate_DetailedTaxCountingChangeArgs);
                }
            }
        }

        /// <summary>
        /// The page limit setting for the preview. PrintPreviewPageCountHelper turns it into a
        /// number in IsExceedLimitPrintPreviewPage.
        /// </summary>
        public PrintPreviewPageCount PrintPreviewPageCount { get; private set; }

        public string Background
        {
            get { return _background; }
            set
            {
                // Bound brush name for the tab background.
                if (this._background != value)
                {
                    this._background = value;
                    NotifyPropertyChanged(_backgroundChangeArgs);
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Bound enablement of the whole tab.
                if (this._isEnabled != value)
                {
                    this._isEnabled = value;
                    NotifyPropertyChanged(_isEnabledChangeArgs);
                }
            }
        }
        #endregion

        #region 初期化:印刷による
        /// <summary>
        /// 顧客ラベル印刷
        /// </summary>
        /// <param name="customers"></param>
        public void InitializePrintCustomerLabels(IEnumerable<Customer> customers)
        {
            // Without a registered printer driver the tab is left without forms or panels.
            if (!IsRegisterPrinterDriver())
            {
                return;
            }

            // Settings and seal candidates are loaded before FormType is set, so the label setup
            // can use them.
            LoadFormSettings();
            LoadInputSeals();

            Logger.Info("得意先の設定");

            // The address-label type makes SetDisplayName use its fixed label title instead of a
            // form number.
            this.FormType = FormType.AddressList6;
            // Labels always start from the standard AddressList6 layout.
            Layout = Presentation.Dialog.FormTypeHelper.GetStandardLayout(FormType.AddressList6, null);
            // With no form and an AddressList6 layout, this takes the address-label branch and
            // fills the fixed default options.
            LoadLayoutFormat(null, Layout);

            // A single MultiCustomerViewModel holds every customer, so FormViewModels gets exactly
            // one entry.
            var vm = UnitySingleton.Instance.Container.Resolve<MultiCustomerViewModel>();
            InitializeChild(vm);

            vm.Model = customers;

            // Added before the preview opens, so ShowPrintViewer's deferred content generation
            // sees it.
            FormViewModels.Add(vm);

            // 開いた直後にプレビューを表示
            ShowPrintViewerCommand.Execute(null);
        }
        #endregion

        #region 初期化:画面遷移による
        /// <summary>
        /// 新規作成処理を行います
        /// </summary>
        /// <param name="form"></param>
        public void InitializeCreateForm(FormBase form, DataSourceType? originalDataSourceType)
        {
            // Settings load first because FormSerialNo and ShowTaxWarning are needed later in this
            // method and by the worker thread.
            LoadFormSettings();
            LoadInputSeals();

            Logger.Info("帳票:新規作成の設定");

            // The caller's original source is kept, while DataSourceType marks this as an ordinary
            // form.
            OriginalDataSourceType = originalDataSourceType;
            DataSourceType = DataSourceType.帳票;
            IsNewForm = true;

            // Assignment, not OR, resets the screen flags to data entry only.
            ViewScreen = ViewScreen.DataEditor;

            // This tab edits exactly one form.
            Forms.Clear();
            Forms.Add(form);

            FormType = form.FormType;
            // A form without its own number takes the settings' starting number. For example,
            // FormNo null and FormSerialNo 120 give FormNo 120.
            FormNo = form.FormNo ?? FormSerialNo;
            Layout = form.Layout;
            // Options are read from this one form before any view model exists.
            LoadLayoutFormat(form, Layout);

            // Runs while FormViewModels is still empty on a new tab, so this call builds the
            // panels but leaves the main area unset.
            ShowDataEditCommand.Execute(null);

            // 時間がかかるため、外部スレッドに移動。
            MainAreaViewModel = new WaitCircleViewModel();
            // View model construction runs on a new thread; each add to FormViewModels is
            // marshalled back with Dispatcher.Invoke inside LoadFormViewModels.
            new Thread(() =>
            {
                // Captures the layout before loading. If the user picks another layout meanwhile,
                // SelectLayout runs against an empty FormViewModels, so the new form view models
                // never receive it.
                var threadBackup = Layout;

                // 時間がかかるため、外部スレッドに移動。
                LoadFormViewModels();

                // Application.Current is null during shutdown, and then the final UI step is
                // skipped.
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Reapplies a layout chosen during loading so the newly created form view
                        // models get it.
                        if (Layout != threadBackup)
                        {
                            SelectLayoutCommand.Execute(Layout);
                        }
                        // The single form's view model replaces the wait circle.
                        MainAreaViewModel = FormViewModels[0];
                        // Totals, toggle enablement and the command managers start only after the
                        // view models exist.
                        OnReadyForDelayLoading();
                    }
                    ));
                }            
            }).Start();
        }

        /// <summary>
        /// 帳票作成完了時の処理
        /// </summary>
        internal void OnReadyForDelayLoading()
        {
            // The final step, run once the chained callbacks have run. It recalculates totals for
            // new or template forms in data entry, updates toggle enablement, then starts each
            // FormViewModel's command manager.
            Action action = () =>
                {
                    // The total recalculation applies only in data entry; in a preview-only tab it
                    // is skipped.
                    if ((ViewScreen & ViewScreen.DataEditor) == ViewScreen.DataEditor)
                    {
                        if (IsNewForm ||
                            DataSourceType == DataSourceType.Template)
                        {
                            this.CalculateTotalPrice();
                        }
                    }

                    // Enablement is computed from the loaded forms' tax counting, so it must run
                    // after the view models exist.
                    SetFormatItemEnabled();
                    SetFormatItemEnabled_FormLoading();     // 帳票起動時も考慮したチェック

                    // 比較処理を行うには初期化が終わっている必要があるため、ここで処理を登録する。
                    foreach (var form in FormViewModels)
                    {
                        // Only FormViewModel entries have a command manager to start.
                        if (form is FormViewModel)
                            ((FormViewModel)form).BeginCommandManager();
                    }
                };

            // With an open preview, tables are marked not ready, and a callback sets them ready
            // again once the callback chain reaches it.
            if ((ViewScreen & ViewScreen.PrintViewer) == ViewScreen.PrintViewer)
            {
                var printOption = TopOptionAreaViewModel as PrintOptionViewModel;
                if (printOption != null)
                {
                    printOption.Service.IsTablesOK = false;
                    RegisterReadyForDelayLoadingCallback(() =>
                    {
                        printOption.Service.IsTablesOK = true;
                    });
                }
            }

            {
                // The same lock guards RegisterReadyForDelayLoadingCallback, so callbacks pushed
                // from another thread are either drained here or left for the next call.
                lock (_delayLoadingCallbacks)
                {

                    // 性能計測の終了を登録する。
                    _delayLoadingCallbacks.Push(() =>
                    {
                        PerformanceLogger.EndTime("新規帳票起票");
                        PerformanceLogger.EndTime("印刷プレビュー");
                        PerformanceLogger.EndMemory("印刷プレビュー");
                    });

                    // Callbacks are wrapped so that each runs on its own ApplicationIdle pass
                    // before the next. For example, with pushes A, then B: popping B gives X = B
                    // then queue main, and popping A gives Y = A then queue X. Running Y executes
                    // A, B, then the main action, so callbacks run in push order and the stack
                    // ends empty.
                    while (_delayLoadingCallbacks.Count() > 0)
                    {
                        var act = _delayLoadingCallbacks.Pop();
                        var backAction = action;
                        // backAction is copied before reassignment so each lambda captures the
                        // previous chain link, not the final one.
                        action = () =>
                            {
                                act();

                                // Each later link is queued at ApplicationIdle instead of run
                                // inline, giving the UI a chance to render between steps.
                                Application.Current.Dispatcher.BeginInvoke(backAction, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                            };
                    }
                }
            }

            // The head of the chain is queued at ApplicationIdle, so this method returns before
            // any of the work runs.
            Application.Current.Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        internal void RegisterReadyForDelayLoadingCallback(Action action)
        {
            // Pushed under the shared lock; the callback runs on the next OnReadyForDelayLoading,
            // not immediately.
            lock(_delayLoadingCallbacks)
            {
                _delayLoadingCallbacks.Push(action);
            }
        }

        /// <summary>
        /// テンプレートの新規作成処理を行います
        /// </summary>
        public void InitializeCreateFormTemplate(FormBase form, DataSourceType? originalDataSourceType)
        {
            // Same sequence as InitializeCreateForm, except that DataSourceType is Template.
            LoadFormSettings();
            LoadInputSeals();

            Logger.Info("帳票:新規作成の設定");

            OriginalDataSourceType = originalDataSourceType;
            // Template forms also get the total recalculation in OnReadyForDelayLoading, because
            // of their DataSourceType.
            DataSourceType = DataSourceType.Template;
            IsNewForm = true;

            ViewScreen = ViewScreen.DataEditor;

            Forms.Clear();
            Forms.Add(form);

            FormType = form.FormType;
            // The same number fallback as for new forms applies to templates.
            FormNo = form.FormNo ?? FormSerialNo;
            Layout = form.Layout;
            LoadLayoutFormat(form, Layout);

            // The panels are built while FormViewModels is still empty, as in the other
            // initializers.
            ShowDataEditCommand.Execute(null);

            // 時間がかかるため、外部スレッドに移動。
            MainAreaViewModel = new WaitCircleViewModel();
            // Same worker-thread loading and layout recheck as InitializeCreateForm.
            new Thread(() =>
            {
                var threadBackup = Layout;

                // 時間がかかるため、外部スレッドに移動。
                LoadFormViewModels();

                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Reapplies a layout chosen while the form view models were being built.
                        if (Layout != threadBackup)
                        {
                            SelectLayoutCommand.Execute(Layout);
                        }
                        MainAreaViewModel = FormViewModels[0];
                        OnReadyForDelayLoading();
                    }
                    ));
                }
            }).Start();
        }
        
        /// <summary>
        /// 帳票編集の初期化処理を行います
        /// </summary>
        /// <param name="form"></param>
        public void InitializeEditForm(FormBase form, DataSourceType? originalDataSourceType)
        {
            // Editing an existing form: IsNewForm is false and FormNo is taken as stored, without
            // the serial-number fallback.
            LoadFormSettings();
            LoadInputSeals();

            Logger.Info("帳票:編集の設定");

            OriginalDataSourceType = originalDataSourceType;
            DataSourceType = DataSourceType.帳票;
            IsNewForm = false;

            ViewScreen = ViewScreen.DataEditor;

            Forms.Clear();
            Forms.Add(form);

            FormType = form.FormType;
            // May be null; SetDisplayName then shows only the form type name.
            FormNo = form.FormNo;
            Layout = form.Layout;
            LoadLayoutFormat(form, Layout);

            // Runs after Forms and ViewScreen are set, because other tabs compare their own first
            // form against this tab's Forms during the broadcast. If the user agrees, the other
            // tab is closed; otherwise both stay open.
            WorkspaceViewModelBase duplicateVM;
            if (IsDuplicateClose(out duplicateVM))
            {
                ((FormEditViewModel)duplicateVM).Close();
            }

            // Panels are built only after the duplicate question has been answered.
            ShowDataEditCommand.Execute(null);

            // 時間がかかるため、外部スレッドに移動。
            MainAreaViewModel = new WaitCircleViewModel();
            // Same worker-thread loading as the create initializers.
            new Thread(() =>
            {
                var threadBackup = Layout;

                // 時間がかかるため、外部スレッドに移動。
                LoadFormViewModels();
                
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Reapplies a layout chosen while loading.
                        if (Layout != threadBackup)
                        {
                            SelectLayoutCommand.Execute(Layout);
                        }
                        MainAreaViewModel = FormViewModels[0];
                       OnReadyForDelayLoading();
                    }
                    ));
                }            
            }).Start();
        }

        /// <summary>
        /// テンプレートの編集初期化処理を行います
        /// </summary>
        /// <param name="form"></param>
        public void InitializeEditFormTemplate(FormBase form, DataSourceType? originalDataSourceType)
        {
            // Same as InitializeEditForm, except that DataSourceType is Template, so totals are
            // recalculated once loading completes.
            LoadFormSettings();
            LoadInputSeals();

            Logger.Info("帳票:編集の設定");

            OriginalDataSourceType = originalDataSourceType;
            DataSourceType = DataSourceType.Template;
            IsNewForm = false;

            ViewScreen = ViewScreen.DataEditor;

            Forms.Clear();
            Forms.Add(form);

            FormType = form.FormType;
            FormNo = form.FormNo;
            Layout = form.Layout;
            LoadLayoutFormat(form, Layout);

            WorkspaceViewModelBase duplicateVM;
            // The duplicate check compares form IDs, so a template already open in another tab is
            // offered for closing too.
            if (IsDuplicateClose(out duplicateVM))
            {
                ((FormEditViewModel)duplicateVM).Close();
            }

            ShowDataEditCommand.Execute(null);

            // 時間がかかるため、外部スレッドに移動。
            MainAreaViewModel = new WaitCircleViewModel();
            // Same worker-thread loading as the other initializers.
            new Thread(() =>
            {
                var threadBackup = Layout;

                // 時間がかかるため、外部スレッドに移動。
                LoadFormViewModels();

                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Reapplies a layout chosen while loading.
                        if (Layout != threadBackup)
                        {
                            SelectLayoutCommand.Execute(Layout);
                        }
                        MainAreaViewModel = FormViewModels[0];
                        OnReadyForDelayLoading();
                    }
                    ));
                }
            }).Start();
        }

        /// <summary>
        /// 履歴へ編集にて起動されたか
        /// </summary>
        /// <param name="form"></param>
        public void InitializeEditFormHistory(FormBase form, DataSourceType? originalDataSourceType)
        {
            // Same as InitializeEditForm, and additionally marks the tab as history.
            LoadFormSettings();
            LoadInputSeals();

            Logger.Info("帳票:履歴の設定");

            OriginalDataSourceType = originalDataSourceType;
            DataSourceType = DataSourceType.帳票;
            IsNewForm = false;
            // The only place IsHistory becomes true.
            IsHistory = true;

            ViewScreen = ViewScreen.DataEditor;

            Forms.Clear();
            Forms.Add(form);

            FormType = form.FormType;
            FormNo = form.FormNo;
            Layout = form.Layout;
            LoadLayoutFormat(form, Layout);

            WorkspaceViewModelBase duplicateVM;
            // The duplicate check works as for ordinary edits.
            if (IsDuplicateClose(out duplicateVM))
            {
                ((FormEditViewModel)duplicateVM).Close();
            }

            ShowDataEditCommand.Execute(null);

            // 時間がかかるため、外部スレッドに移動。
            MainAreaViewModel = new WaitCircleViewModel();
            // Same worker-thread loading as the other initializers.
            new Thread(() =>
            {
                var threadBackup = Layout;

                // 時間がかかるため、外部スレッドに移動。
                LoadFormViewModels();

                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Reapplies a layout chosen while loading.
                        if (Layout != threadBackup)
                        {
                            SelectLayoutCommand.Execute(Layout);
                        }
                        MainAreaViewModel = FormViewModels[0];
                        OnReadyForDelayLoading();
                    }
                    ));
                }
            }).Start();
        }

        /// <summary>
        /// 印刷プレビューの初期化処理を行います
        /// </summary>
        /// <param name="forms"></param>
        public void InitializePrintForms(IEnumerable<FormBase> forms)
        {
            // Disposal waits on this flag, so it is cleared first and set again when the worker
            // has finished or when initialization returns early.
            isFinishedInitForm = false;
            
            // When no printer driver is registered, the method returns right after restoring the
            // flag, so a pending OnDispose can proceed.
            if (!IsRegisterPrinterDriver())
            {
                isFinishedInitForm = true;
                return;
            }

            LoadFormSettings();
            LoadInputSeals();

            Logger.Info("帳票:印刷の設定");

            // Every form to print goes into Forms and later into one MultiFormViewModel.
            Forms.Clear();
            foreach (var form in forms)
            {
                Forms.Add(form);
            }

            // With an empty sequence, FormType, Layout and FormNo keep their previous values.
            if (forms.Any())
            {
                var form = forms.First();
                this.FormType = form.FormType;

                Layout = form.Layout;

                // A number appears in the tab title only for a single form; with several forms
                // FormNo stays unset and the title shows the type name only.
                if (forms.Count() == 1)
                {
                    this.FormNo = form.FormNo;
                }
            }


            // The preview panels and wait view appear before the slow loading starts. ViewScreen
            // becomes PrintViewer without DataEditor, so closing the preview closes the tab.
            var service = this.ShowPrintViewerInternal();
            this.PreviewService = service;


            // 時間がかかるため、外部スレッドに移動。
            new Thread(() =>
            {
                // Captures the layout to detect a layout switch made while loading runs.
                var threadBackup = Layout;

                // 時間がかかるため、外部スレッドに移動。
                LoadLayoutFormat(forms.FirstOrDefault(), Layout);
                var vm = UnitySingleton.Instance.Container.Resolve<MultiFormViewModel>();
                InitializeChild(vm);

                // One MultiFormViewModel wraps all forms; only it is added to FormViewModels.
                vm.Model = forms;

                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Added on the dispatcher thread because FormViewModels is bound to the
                        // UI.
                        FormViewModels.Add(vm);
                        if (Layout != threadBackup)
                        {
                            SelectLayoutCommand.Execute(Layout);
                        }
                        // Content is generated directly here, not through ShowPrintViewer's
                        // ContextIdle queue, once the view model is in place.
                        service.InitiPreviewContent(FormViewModels);
                        OnReadyForDelayLoading();
                    }
                    ));
                }            
                // Set after Invoke returns, or right away when Application.Current is null,
                // releasing the polling thread in OnDispose.
                isFinishedInitForm = true;
            }).Start();
        }

        /// <summary>
        /// 帳票の初期化完了フラグ
        /// </summary>
        bool isFinishedInitForm = true;
        #endregion

        #region IFormEditインターフェースの実装

        /// <summary>
        /// レイアウトが一致している帳票を保存します。
        /// </summary>
        public bool Save()
        {
            // In layout editing, the layout content must close first (saving or not, as the user
            // chooses). If that close is cancelled, nothing else happens and false is returned.
            if ((ViewScreen & ViewScreen.LayoutEditor) == ViewScreen.LayoutEditor &&
                !((MainContentViewModel)MainAreaViewModel).Close())  // レイアウト情報は保存確定後に閉じる
            {
                // レイアウトの保存がキャンセルされたら起動しない。(Bug#18024)
                return false;
            }
            // 印刷プレビューを閉じる
            if ((ViewScreen & ViewScreen.PrintViewer) == ViewScreen.PrintViewer)
            {
                ((PrintOptionViewModel)TopOptionAreaViewModel).Service.ClosePrevicew();
            }
            // Exact equality: the form content is closed only when data entry is the only active
            // screen. For example, with DataEditor|PrintViewer the preview is closed and true is
            // returned without closing the form content.
            if (ViewScreen == ViewScreen.DataEditor && !((MainContentViewModel)MainAreaViewModel).Close())
            {
                return false;
            }


            // true lets the caller go on closing the tab.
            return true;
        }

        /// <summary>
        /// 帳票のレイアウトの編集を開始する
        /// </summary>
        public void EditLayout(LayoutBase layout)
        {
            // Runs the same command the view uses, so the layout screen is built the same way.
            ShowLayoutEditCommand.Execute(layout);
        }

        /// <summary>
        /// 同じViewModelを取得する。
        /// </summary>
        /// <returns>同じ帳票を編集しているViewModel。無い場合は、nullを返します。</returns>
        public override IWorkspace GetDuplicateViewModel()
        {
            // Only a tab in data entry takes part in duplicate detection; preview-only tabs return
            // null.
            if ((ViewScreen & ViewScreen.DataEditor) != ViewScreen.DataEditor)
            {
                return null;
            }

            var args = new FormEditAddArgs(this);
            // Every open form tab receives this through CheckDuplicate, and the first matching tab
            // is stored in args.
            Mediator.Instance.NotifyColleagues("AddFormEditCheckWorkspaceMessage", args);
            return args.DuplicateViewModel;
        }

        /// <summary>
        /// 閉じるコマンド実行時にも帳票編集を閉じる
        /// </summary>
        public void Close()
        {
            // Clearing IsCheckChanged first means OnCloseWorkspace, if it runs for this tab, does
            // not ask to save again.
            IsCheckChanged = false;
            // Removal is requested by broadcast; the workspace host handles the actual close.
            Mediator.Instance.NotifyColleagues("RemoveWorkspaceMessage", this);
        }

        /// <summary>
        /// テーブルの表示更新
        /// </summary>
        public void RefreshTableDisplay()
        {
            // Refreshes the layout of every table view model across all form view models.
            foreach (var formViewModel in FormViewModels)
            {
                var arr = formViewModel.GetChildControls().OfType<TableViewModel>();

                foreach (var table in arr)
                {
                    table.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// プリンタドライバが設定されているか
        /// </summary>
        /// <returns></returns>
        public bool IsRegisterPrinterDriver()
        {
            // Delegates the printer-driver check to the PreviewService member.
            return PreviewService.IsRegisterPrinterDriver();
        }

        public int GetPreviewPages()
        {
            // 0 unless a preview is open and a service exists; otherwise the current preview's
            // page count.
            if ((ViewScreen & ViewScreen.PrintViewer) == ViewScreen.PrintViewer &&
                PreviewService != null)
            {
                return PreviewService.PageCount;
            }
            else
            {
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// 子ビューモデルの初期化
        /// 
        /// 依存関係プロパティを引き渡す。
        /// </summary>
        /// <param name="child"></param>
        protected virtual void InitializeChild(FormEditChildViewModel child)
        {
            // Every child gets this view model as both Parent and Founder, which is how children
            // reach shared options and services.
            child.Parent = this;
            child.Founder = this;
        }

        /// <summary>
        /// The tab closes only if saving is not needed or Save returns true.
        /// </summary>
        protected override void OnCloseWorkspace(object sender, EventArgs e)
        {
            // タブを閉じる前に、Saveする選択肢を表示する。
            if (this.IsCheckChanged && !this.Save())
            {
                // キャンセルされた終わる。
                return;
            }

            // The popup check is skipped while the form view models are still being loaded.
            if ((ViewScreen & ViewScreen.DataEditor) == ViewScreen.DataEditor && FormViewModels.Count > 0 && FormViewModels[0].IsDisplayErrorPopup)
            {
                // An open error popup on the first form is closed before the tab goes away. The
                // popup type is TaxError when the form shows a tax warning, otherwise
                // ChangeLayoutError.
                FormViewModels[0].CloseErrorPopup(FormViewModels[0].IsTaxWarning ? PopupErrorType.TaxError : PopupErrorType.ChangeLayoutError);
            }

            // タブを閉じる。
            base.OnCloseWorkspace(sender, e);
        }

        #region 変更時の処理
        /// <summary>
        /// 帳票区分の変更時にタブの表示名とアイコンを更新する
        /// </summary>
        protected virtual void OnFormTypeChanged()
        {
            // The name is set before the icon switch, so it is updated even when the switch
            // throws.
            SetDisplayName();

            switch (FormType)
            {
                case FormType.Quote:
                    DisplayIconUri = new Uri("/Resources/Images/TabIcon/DetailViewQuote.ico", UriKind.RelativeOrAbsolute);
                    return;
                case FormType.DeliveryInvoice:
                    DisplayIconUri = new Uri("/Resources/Images/TabIcon/DetailViewInvoice.ico", UriKind.RelativeOrAbsolute);
                    return;
                case FormType.Detailed:
                    DisplayIconUri = new Uri("/Resources/Images/TabIcon/DetailViewDetailed.ico", UriKind.RelativeOrAbsolute);
                    return;
                // 集計表 shares the Detailed icon.
                case FormType.集計表:
                    DisplayIconUri = new Uri("/Resources/Images/TabIcon/DetailViewDetailed.ico", UriKind.RelativeOrAbsolute);
                    return;
                case FormType.Receipt:
                    DisplayIconUri = new Uri("/Resources/Images/TabIcon/DetailViewReceipt.ico", UriKind.RelativeOrAbsolute);
                    return;
                case FormType.AddressList6:
                    DisplayIconUri = new Uri("/Resources/Images/TabIcon/DetailViewAddressLabel.ico", UriKind.RelativeOrAbsolute);
                    return;
                default:
                    // Any type not listed, such as None, throws; the setter has already stored
                    // that value.
                    throw new NotSupportedException();
            }
        }

        protected virtual void OnFormNoChanged()
        {
            // A new number changes the tab title, for example from the bare type name to one with
            // an eight-digit number.
            SetDisplayName();
        }

        /// <summary>
        /// 差込印刷の切替を反映する
        /// </summary>
        /// <returns>切替できなかった場合はfalse</returns>
        protected virtual bool OnIsSerialPrintChanged()
        {
            // Child view models are switched before the limit check, so a rejected change has
            // already reached them. The setter's queued revert switches them back.
            foreach (var customerViewModel in FormViewModels.OfType<MultiCustomerViewModel>())
            {
                customerViewModel.OnIsSerialPrintChanged();
            }

            foreach (var multiFormViewModel in FormViewModels.OfType<MultiFormViewModel>())
            {
                multiFormViewModel.OnIsSerialPrintChanged();
            }

            // While loading, the page-limit check is skipped and the change is always accepted.
            if (!IsLoading && IsExceedLimitPrintPreviewPage())
            {
                return false;
            }

            // The print range is reset because merge printing changes the page count.
            UpdatePrintViewer(true);
            return true;
        }

        protected virtual void OnIsCustomerCodeVisibleChanged()
        {
            // During LoadLayoutFormat the values come from the forms themselves, so forwarding
            // them back is skipped.
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                // Reads Value, so this relies on the flag being non-null whenever it changes
                // outside loading.
                formViewModel.IsCustomerCodeVisible = IsCustomerCodeVisible.Value;
            }
        }

        protected virtual void OnIsCustomerDepartmentVisibleChanged()
        {
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsCustomerDepartmentVisible = IsCustomerDepartmentVisible.Value;
            }
        }

        protected virtual void OnIsCustomerPositionVisibleChanged()
        {
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsCustomerPositionVisible = IsCustomerPositionVisible.Value;
            }
        }

        protected virtual void OnIsCustomerTitleVisibleChanged()
        {
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsCustomerTitleVisible = IsCustomerTitleVisible.Value;
            }
        }

        protected virtual void OnIsCustomerTelVisibleChanged()
        {
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsCustomerTelVisible = IsCustomerTelVisible.Value;
            }
        }

        protected virtual void OnIsCustomerFaxVisibleChanged()
        {
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsCustomerFaxVisible = IsCustomerFaxVisible.Value;
            }
        }

        protected virtual void OnIsProductCodeVisibleChanged()
        {
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsProductCodeVisible = IsProductCodeVisible.Value;
            }
        }

        /// <summary>
        /// Also reached from SetFormatItemEnabled_FormLoading, which forces the tax-type string
        /// visible.
        /// </summary>
        protected virtual void OnIsTaxTypeStringVisibleChanged()
        {
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsTaxTypeStringVisible = IsTaxTypeStringVisible.Value;
            }
        }

        /// <summary>
        /// Forwards the enabled state to each form so their own tax-type toggles follow it.
        /// </summary>
        protected virtual void OnIsTaxTypeStringEnabledChanged()
        {
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsTaxTypeStringEnabled = IsTaxTypeStringEnabled.Value;
            }
        }

        protected virtual void OnIsPageIndexVisibleChanged()
        {
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsPageIndexVisible = IsPageIndexVisible.Value;
            }
        }

        protected virtual void OnIsMailingHouseVisibleChanged()
        {
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsMailingHouseVisible = IsMailingHouseVisible.Value;
            }
        }

        /// <summary>
        /// 消費税の表示切替前の処理
        /// </summary>
        protected virtual void OnIsConsumptionTaxVisibleChanging(bool? oldValue, bool? newValue)
        {
            // Loading writes values without any dialog or forwarding.
            if (IsLoading)
            {
                return;
            }

            bool needsRecalculation = false;
            // The withholding dialog applies only to quotes and delivery invoices.
            if (FormType == FormType.Quote || FormType == FormType.DeliveryInvoice)
            {
                // The check runs only when the tax-excluded total is also visible, since the
                // warning concerns the two shown together.
                if (IsTotalWithoutTaxVisible.HasValue && IsTotalWithoutTaxVisible.Value)
                {
                    // True when any single or multi-form entry has GensenZeigakuType Calc on a
                    // tax-excluded form.
                    bool hasWithholdingForm =
                        FormViewModels.OfType<FormViewModel>().Any(f => f.GensenZeigakuType.Value == GensenZeigakuType.Calc && f.TaxCounting.Value == TaxCounting.TaxExcluded) ||
                        FormViewModels.OfType<MultiFormViewModel>().Any(f => f.Forms.Any(f2 => f2.GensenZeigakuType.Value == GensenZeigakuType.Calc && f2.TaxCounting.Value == TaxCounting.TaxExcluded));

                    if (hasWithholdingForm)
                    {
                        var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                        var result = dialogService.Show(PresentationResources.Message004_M031, MessageBoxButton.YesNo, MessageBoxImage.Question);
                        // On any answer other than Yes, the old value is restored through a queued
                        // action with IsLoading raised, so this handler returns at once and the
                        // forms, which never got the new value, stay unchanged.
                        if (result != MessageBoxResult.Yes)
                        {
                            // 変更を取り消す
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                IsLoading = true;
                                IsConsumptionTaxVisible = oldValue;
                                IsLoading = false;
                            }));
                            return;
                        }
                        // Accepting means totals must be recalculated after the new visibility is
                        // applied.
                        needsRecalculation = true;
                    }
                }
            }

            // The page total is taken before the change so a layout that gains or loses pages can
            // be detected.
            int pageCount = FormViewModels.Sum(f => f.PageCount);

            foreach (var formViewModel in FormViewModels)
            {
                // Applies the new value to each form view model.
                formViewModel.IsConsumptionTaxVisible = newValue.Value;
            }

            if (needsRecalculation)
            {
                // Recalculates totals for single and multi-form entries.
                CalculateTotalPrice();
            }

            // ページ数が変わった場合は印刷プレビューを更新する
            if (pageCount != FormViewModels.Sum(f => f.PageCount))
            {
                // For example, 3 pages before and 4 after triggers a preview update with the print
                // range reset; equal totals leave the preview as it is.
                UpdatePrintViewer(true);
            }
        }

        /// <summary>
        /// 消費税抜の表示切替前の処理
        /// </summary>
        protected virtual void OnIsTotalWithoutTaxVisibleChanging(bool? oldValue, bool? newValue)
        {
            // Mirror of OnIsConsumptionTaxVisibleChanging, with the two visibility flags swapped.
            if (IsLoading)
            {
                return;
            }

            bool needsRecalculation = false;
            if (FormType == FormType.Quote || FormType == FormType.DeliveryInvoice)
            {
                // The check runs only when consumption tax is also shown.
                if (IsConsumptionTaxVisible.HasValue && IsConsumptionTaxVisible.Value)
                {
                    bool hasWithholdingForm =
                        FormViewModels.OfType<FormViewModel>().Any(f => f.GensenZeigakuType.Value == GensenZeigakuType.Calc && f.TaxCounting.Value == TaxCounting.TaxExcluded) ||
                        FormViewModels.OfType<MultiFormViewModel>().Any(f => f.Forms.Any(f2 => f2.GensenZeigakuType.Value == GensenZeigakuType.Calc && f2.TaxCounting.Value == TaxCounting.TaxExcluded));

                    if (hasWithholdingForm)
                    {
                        var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                        var result = dialogService.Show(PresentationResources.Message004_M031, MessageBoxButton.YesNo, MessageBoxImage.Question);
                        // Declining restores the old value through the queued action, with
                        // IsLoading set so this handler is skipped.
                        if (result != MessageBoxResult.Yes)
                        {
                            // 変更を取り消す
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                IsLoading = true;
                                IsTotalWithoutTaxVisible = oldValue;
                                IsLoading = false;
                            }));
                            return;
                        }
                        needsRecalculation = true;
                    }
                }
            }

            // Page total before the change, compared after the new value is applied.
            int pageCount = FormViewModels.Sum(f => f.PageCount);

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsTotalWithoutTaxVisible = newValue.Value;
            }

            if (needsRecalculation)
            {
                CalculateTotalPrice();
            }

            // ページ数が変わった場合は印刷プレビューを更新する
            if (pageCount != FormViewModels.Sum(f => f.PageCount))
            {
                // Updates the preview only when the total page count changed.
                UpdatePrintViewer(true);
            }
        }

        protected virtual void OnIsRecieptIncludedTaxVisibleChanged()
        {
            // Store-and-forward handler for the tax-included receipt total.
            if (IsLoading)
            {
                return;
            }

            foreach (var formViewModel in FormViewModels)
            {
                formViewModel.IsRecieptIncludedTaxVisible = IsRecieptIncludedTaxVisible.Value;
            }
        }
        #endregion

        #region 読み込み
        /// <summary>
        /// データ読み込みに失敗した場合に画面を操作不可にする
        /// </summary>
        private void ToDisabled()
        {
            // Cleared so closing the tab does not prompt to save data that failed to load, and the
            // tab is shown greyed out.
            IsCheckChanged = false;
            IsEnabled = false;
            Background = "WhiteSmoke";
        }

        /// <summary>
        /// タブの表示名を設定する
        /// </summary>
        private void SetDisplayName()
        {
            // Address-label tabs use a fixed title without a number.
            if (FormType == FormType.AddressList6)
            {
                DisplayName = "宛名ラベル";
                return;
            }

            var formTypeName = Obtato.Seikyu.Model.Helpers.FormTypeHelper.ToDisplayString(FormType);
            // The number is zero-padded to eight digits. For example, FormNo 1234 gives the type
            // name followed by " - 00001234", and a missing number leaves only the type name.
            DisplayName = FormNo.HasValue
                ? string.Format("{0} - {1:00000000}", formTypeName, FormNo)
                : formTypeName;
        }

        /// <summary>
        /// 書式データから書式ビューモデルを作成する
        /// </summary>
        private void LoadFormViewModels()
        {
            // Runs on the initializer's worker thread. Each view model is built there, and only
            // the add is marshalled to the UI thread.
            foreach (var form in Forms)
            {
                var formViewModel = UnitySingleton.Instance.Container.Resolve<FormViewModel>();
                InitializeChild(formViewModel);
                formViewModel.Model = form;
                // The tax warning setting is applied before the view model is shown.
                formViewModel.DisableTaxWaring = !ShowTaxWarning;
                // Invoke is synchronous, so the thread does not move on until the add has happened
                // on the dispatcher.
                Application.Current.Dispatcher.Invoke(new Action(() => FormViewModels.Add(formViewModel)));
            }
        }

        /// <summary>
        /// 帳票の設定を読み込む
        /// </summary>
        private void LoadFormSettings()
        {
            // Either read can disable the tab and return null, in which case the matching defaults
            // below are skipped.
            var setting = ReadSettingFile();
            var statics = ReadStaticsFile();

            if (setting != null)
            {
                // With the last-date option, the date comes from statics, or is null if statics
                // could not be read; otherwise today is used.
                if (setting.FormOption.DefaultFormDate == Obtato.Seikyu.Model.DefaultFormDate.LastFormDate)
                {
                    DefaultFormDate = (statics != null) ? statics.LastFormDate : (DateTime?)null;
                }
                else
                {
                    DefaultFormDate = DateTime.Today;
                }

                BasicFractionHandling = setting.FormOption.BasicFractionHandling;
                ConsumptionTaxFractionHandling = setting.FormOption.TaxFractionHandling;
                Era = setting.FormOption.Era;
                DefaultTaxCounting = setting.FormOption.DefaultTaxCounting;
                FormSerialNo = setting.FormOption.FormSerialNo;
                CustomerAutoSave = setting.FormOption.CustomerAutoSave;
                ProductAutoSave = setting.FormOption.ProductAutoSave;
                ShowTaxWarning = setting.FormOption.ShowTaxWarning;
                // The preview page limit used by IsExceedLimitPrintPreviewPage comes only from
                // this settings row.
                PrintPreviewPageCount = setting.FormOption.PrintPreviewPageCount;
                CalcUnitPriceByTaxClass = setting.FormOption.CalcUnitPriceByTaxClass;
                PrintByTaxRate_DeliveryInvoice = setting.FormOption.PrintByTaxRate_DeliveryInvoice;
                PrintByTaxRate_Detailed = setting.FormOption.PrintByTaxRate_Detailed;
                PrintByTaxRate_DetailedTaxCounting = setting.FormOption.PrintByTaxRate_DetailedTaxCounting;
            }

            var registoryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
            bool isExpanded;
            // The boolean result is ignored, so isExpanded is used whatever the read outcome.
            registoryService.TryReadBool(RegistoryKey.StateShowFrameOption, out isExpanded);
            IsOptionPanelExpanded = isExpanded;
        }

        private Model.Setting ReadSettingFile()
        {
            try
            {
                var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                var dao = daoManager.GetDao<ISettingDao>();
                // Uses the first row of the settings table. An empty table makes First throw
                // InvalidOperationException, which this catch does not handle.
                return dao.GetQuery().AsEnumerable().Take(1).First();
            }
            catch (DataAccessException)
            {
                // Database errors lock the tab and give null to the caller.
                ToDisabled();
                return null;
            }
        }

        private Statics ReadStaticsFile()
        {
            try
            {
                var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                var dao = daoManager.GetDao<IStaticsDao>();
                // Same single-row read for the statics table.
                return dao.GetQuery().AsEnumerable().Take(1).First();
            }
            catch (DataAccessException)
            {
                ToDisabled();
                return null;
            }
        }

        private void LoadInputSeals()
        {
            // Rebuilds the seal candidate list from the database.
            InputSeals = CreateSealList();
        }

        /// <summary>
        /// 宛名ラベルの表示オプションを読み込む
        /// </summary>
        private void LoadLayoutFormatWithAddressLabel()
        {
            // IsLoading is raised so the setters below skip forwarding and page checks.
            IsLoading = true;

            var format = new Format();
            // Address labels always use merge printing.
            IsSerialPrint = true;
            // Every visibility comes from a default Format instance rather than from stored forms.
            IsCustomerCodeVisible = format.ShowCustomerCode;
            IsCustomerDepartmentVisible = format.ShowCustomerDepartment;
            IsCustomerPositionVisible = format.ShowCustomerPosition;
            IsCustomerTitleVisible = format.ShowCustomerTitle;
            IsCustomerTelVisible = format.ShowCustomerTel;
            IsCustomerFaxVisible = format.ShowCustomerFax;
            IsProductCodeVisible = format.ShowProductCode;
            IsTaxTypeStringVisible = format.ShowTaxTypeString;
            IsPageIndexVisible = format.ShowPageNo;
            IsMailingHouseVisible = format.ShowOwnAddress;
            IsConsumptionTaxVisible = format.ShowConsumptionTax;
            IsTotalWithoutTaxVisible = format.ShowTotalWithoutTax;
            IsRecieptIncludedTaxVisible = format.ShowRecieptIncludedTax;

            // Lowered again only after all flags are set.
            IsLoading = false;
        }

        /// <summary>
        /// 書式の表示オプションを読み込む
        /// </summary>
        private void LoadLayoutFormat(FormBase formBase, LayoutBase layout)
        {
            // Address labels take their own branch and ignore formBase.
            if (layout.FormType == FormType.AddressList6)
            {
                LoadLayoutFormatWithAddressLabel();
                return;
            }

            // Only PrintSameItem is read from this format; the visibility flags below are computed
            // across all of Forms.
            var format = formBase != null ? formBase.Format : new Format();

            IsLoading = true;
            IsSerialPrint = format.PrintSameItem;

            // 全書式で同じ値ならその値、異なる場合は未確定(null)とする
            Func<Func<Format, bool>, bool?> commonValue = selector =>
            {
                // Needs Forms to hold at least one item. For example, ShowCustomerCode true, true,
                // false across three forms gives null, while true on all three gives true.
                bool firstValue = selector(Forms[0].Format);
                return Forms.All(f => selector(f.Format) == firstValue) ? firstValue : (bool?)null;
            };

            IsCustomerCodeVisible = commonValue(f => f.ShowCustomerCode);
            IsCustomerDepartmentVisible = commonValue(f => f.ShowCustomerDepartment);
            IsCustomerPositionVisible = commonValue(f => f.ShowCustomerPosition);
            IsCustomerTitleVisible = commonValue(f => f.ShowCustomerTitle);
            IsCustomerTelVisible = commonValue(f => f.ShowCustomerTel);
            IsCustomerFaxVisible = commonValue(f => f.ShowCustomerFax);
            IsProductCodeVisible = commonValue(f => f.ShowProductCode);
            IsTaxTypeStringVisible = commonValue(f => f.ShowTaxTypeString);
            IsPageIndexVisible = commonValue(f => f.ShowPageNo);
            IsMailingHouseVisible = commonValue(f => f.ShowOwnAddress);
            IsConsumptionTaxVisible = commonValue(f => f.ShowConsumptionTax);
            IsTotalWithoutTaxVisible = commonValue(f => f.ShowTotalWithoutTax);
            IsRecieptIncludedTaxVisible = commonValue(f => f.ShowRecieptIncludedTax);

            // Handlers see normal changes again once loading is done.
            IsLoading = false;
        }
        #endregion

        #region 重複チェック
        /// <summary>
        /// 同じ帳票を編集中のタブがあれば、閉じるかを確認する
        /// </summary>
        private bool IsDuplicateClose(out WorkspaceViewModelBase duplicateViewModel)
        {
            // Cleared so callers get null whenever no tab is to be closed.
            duplicateViewModel = null;

            var args = new FormEditAddArgs(this);
            // Other tabs answer through CheckDuplicate by storing themselves in args.
            Mediator.Instance.NotifyColleagues("AddFormEditCheckWorkspaceMessage", args);

            if (args.DuplicateViewModel != null)
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                // If the user answers No, the duplicate stays open and false is returned.
                if (dialogService.Show(PresentationResources.Message004_M011, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    duplicateViewModel = args.DuplicateViewModel;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 他のタブから通知された帳票と同じ帳票を編集中か判定する
        /// </summary>
        private void CheckDuplicate(FormEditAddArgs args)
        {
            // Label tabs and tabs not yet set up as workspaces never report a duplicate.
            if (FormType == FormType.AddressList6 || IsNotSetWorkspace)
            {
                return;
            }

            // An earlier responder already claimed the duplicate, so later tabs leave it.
            if (args.DuplicateViewModel != null)
            {
                return;
            }

            // A tab matches if any of the sender's forms has the ID of this tab's first form.
            bool isDuplicate = args.Source.Forms.ToArray().Where(x => x.ID == Forms[0].ID).Any();
            // Only tabs in data entry count as duplicates.
            isDuplicate = isDuplicate && (ViewScreen & ViewScreen.DataEditor) == ViewScreen.DataEditor;

            // The sender never reports itself.
            args.SetDulicateViewModel(args.Source == this ? null : (isDuplicate ? this : null));
        }
        #endregion

        /// <summary>
        /// 印刷プレビューのページ数が上限を超えるか
        /// </summary>
        public bool IsExceedLimitPrintPreviewPage()
        {
            // Without an open preview there is nothing to count, so no limit applies.
            if (PreviewService == null || (ViewScreen & ViewScreen.PrintViewer) != ViewScreen.PrintViewer)
            {
                return false;
            }

            // Other tabs add their open preview pages into args.
            var args = new PrintPreviewArgs(this);
            Mediator.Instance.NotifyColleagues("CheckPrintPreviewPageCountMessage", args);

            // If no other tab shows preview pages, this tab's count is not checked.
            if (args.OtherTabOpenPreviewPage == 0)
            {
                return false;
            }

            // Exceeded only when other pages plus this tab's pages are over the limit. For
            // example, a limit of 100 with 60 + 40 is not exceeded, but 70 + 40 is.
            bool isExceeded = PrintPreviewPageCountHelper.ToPageCount(PrintPreviewPageCount) < args.OtherTabOpenPreviewPage + PreviewService.PageCount;
            if (isExceeded)
            {
                var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                // The user is warned before the caller rolls the change back.
                dialogService.Show(PresentationResources.Message004_M048, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            return isExceeded;
        }

        #region 担当者印
        /// <summary>
        /// 担当者印の入力候補を作成する(最大10件)
        /// </summary>
        private List<SalesPersonSealViewModel> CreateSealList()
        {
            UnitySingleton.Instance.Container.Resolve<Slf.ILogger>().Info("担当者印入力候補呼出");

            var sealList = new List<SalesPersonSealViewModel>();
            // Seals come sorted by frecency, highest first; null after a database error yields an
            // empty list.
            var seals = ReadSalePersonSealsFile();
            if (seals == null)
            {
                return sealList;
            }

            // After the first image that cannot be read, this becomes false for later reads.
            bool isShowErrorDialog = true;
            int count = 0;
            foreach (var seal in seals)
            {
                var sealViewModel = UnitySingleton.Instance.Container.Resolve<SalesPersonSealViewModel>();
                sealViewModel.SealString = seal.SealString;
                sealViewModel.IsImage = seal.IsImage;
                // The image ID is kept on the view model for both text and image seals.
                sealViewModel.Id = seal.ImageID;

                if (seal.IsImage)
                {
                    // Image seals whose image cannot be read are still added, just without an
                    // icon.
                    var image = ReadImageFile(seal.ImageID, isShowErrorDialog);
                    if (image == null)
                    {
                        isShowErrorDialog = false;
                    }
                    else
                    {
                        sealViewModel.SealIconSource = ImageHelper.ToBitmapImage(image.ImageData);
                    }
                }

                sealList.Add(sealViewModel);
                count++;
                // The cap keeps the ten seals with the highest frecency scores.
                if (count == 10)
                {
                    break;
                }
            }

            return sealList;
        }

        private List<SalesPersonSealWithFrecency> ReadSalePersonSealsFile()
        {
            try
            {
                var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                var dao = daoManager.GetDao<ISalesPersonSealDao>();
                // Sorting is by FrecencyScore descending, which gives CreateSealList its order.
                return dao.GetQuery().OrderByDescending(x => x.FrecencyScore).ToList();
            }
            catch (DataAccessException)
            {
                ToDisabled();
                return null;
            }
        }

        private Image ReadImageFile(Guid? imageId, bool isShowErrorDialog)
        {
            // A missing ID returns null without touching the database.
            if (!imageId.HasValue)
            {
                return null;
            }

            try
            {
                var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                var dao = daoManager.GetDao<IImageDao>();
                // Takes the first image with a matching ID; when none matches, First throws
                // InvalidOperationException, which this catch does not handle.
                return dao.GetQuery().Where(i => i.ID == imageId).AsEnumerable().Take(1).First();
            }
            catch (DataAccessException)
            {
                // A database error locks the tab and returns null, so the seal gets no icon.
                ToDisabled();
                return null;
            }
        }
        #endregion

        #region 書式項目
        /// <summary>
        /// 全書式の合計金額を再計算する
        /// </summary>
        private void CalculateTotalPrice()
        {
            // Covers both single forms and the forms inside each multi-form view model.
            foreach (var formViewModel in FormViewModels.OfType<FormViewModel>())
            {
                formViewModel.CalculateTotalPrice();
            }

            foreach (var multiFormViewModel in FormViewModels.OfType<MultiFormViewModel>())
            {
                // Each element of a multi-form's Forms is cast to FormViewModel, so every element
                // there must be one.
                foreach (FormViewModel formViewModel in multiFormViewModel.Forms)
                {
                    formViewModel.CalculateTotalPrice();
                }
            }
        }

        /// <summary>
        /// 消費税・税抜合計の表示切替の有効・無効を設定する
        /// </summary>
        public void SetFormatItemEnabled()
        {
            // For quotes and delivery invoices, any form that is not tax-excluded disables both
            // toggles. For example, one tax-included form among three disables them.
            if (FormType == FormType.Quote || FormType == FormType.DeliveryInvoice)
            {
                bool hasTaxIncludedForm =
                    FormViewModels.OfType<FormViewModel>().Any(f => f.TaxCounting.Value != TaxCounting.TaxExcluded) ||
                    FormViewModels.OfType<MultiFormViewModel>().Any(f => f.Forms.Any(f2 => f2.TaxCounting.Value != TaxCounting.TaxExcluded));

                if (hasTaxIncludedForm)
                {
                    IsTotalWithoutTaxEnabled = false;
                    IsConsumptionTaxEnabled = false;
                }
                else
                {
                    IsTotalWithoutTaxEnabled = true;
                    IsConsumptionTaxEnabled = true;
                }
            }

            // For Detailed and 集計表, any product row counted tax-included disables both toggles.
            // Other form types leave the flags as they are.
            if (FormType == FormType.Detailed || FormType == FormType.集計表)
            {
                bool hasTaxIncludedItem =
                    FormViewModels.OfType<FormViewModel>().Any(f => f.FormItems.OfType<FormDetailedItemRowDataViewModel>().Any(r => r.ItemType == ItemType.Product && r.TaxCounting == TaxCounting.TaxIncluded)) ||
                    FormViewModels.OfType<MultiFormViewModel>().Any(f => f.Forms.Any(f2 => f2.FormItems.OfType<FormDetailedItemRowDataViewModel>().Any(r => r.ItemType == ItemType.Product && r.TaxCounting == TaxCounting.TaxIncluded)));

                if (hasTaxIncludedItem)
                {
                    IsTotalWithoutTaxEnabled = false;
                    IsConsumptionTaxEnabled = false;
                    return;
                }

                IsTotalWithoutTaxEnabled = true;
                IsConsumptionTaxEnabled = true;
            }
        }

        /// <summary>
        /// 帳票起動時の税区分名の表示切替の有効・無効を設定する
        /// </summary>
        public void SetFormatItemEnabled_FormLoading()
        {
            // For quotes, printByTaxRate stays false, so the toggle is only enabled. Delivery
            // invoices and Detailed forms read their own tax-rate setting.
            if (FormType == FormType.Quote || FormType == FormType.DeliveryInvoice || FormType == FormType.Detailed)
            {
                bool printByTaxRate = false;
                if (FormType == FormType.DeliveryInvoice)
                {
                    printByTaxRate = PrintByTaxRate_DeliveryInvoice;
                }
                else if (FormType == FormType.Detailed)
                {
                    printByTaxRate = PrintByTaxRate_Detailed;
                }

                // With tax-rate printing, the tax-type string is forced visible and its toggle is
                // locked.
                if (printByTaxRate)
                {
                    IsTaxTypeStringEnabled = false;
                    IsTaxTypeStringVisible = true;
                    return;
                }

                IsTaxTypeStringEnabled = true;
            }
        }
        #endregion

        /// <summary>
        /// 帳票編集を破棄する処理
        /// </summary>
        protected override void OnDispose()
        {
            // The base cleanup runs first; the child teardown is deferred to a helper thread.
            base.OnDispose();

            // The helper thread polls every 100 ms until InitializePrintForms has finished, so no
            // child is disposed while its worker thread still uses it.
            var thread = new Thread(() =>
                  {
                      while (!isFinishedInitForm)
                      {
                          Thread.Sleep(100);
                      }

                      if (Application.Current != null)
                      {
                          // Teardown runs on the dispatcher at Background priority, because the
                          // collections and slots are bound to the UI.
                          Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                          {
                              if (Forms != null)
                              {
                                  Forms.Clear();
                              }

                              if (FormViewModels != null)
                              {
                                  foreach (var vm in FormViewModels)
                                  {
                                      // Each form view model is disposed before the collection is
                                      // cleared.
                                      vm.Dispose();
                                  }
                                  FormViewModels.Clear();
                              }

                              if (InputSeals != null)
                              {
                                foreach (var inputSeal in InputSeals)
                                {
                                    inputSeal.Dispose();
                                }
                                InputSeals.Clear();
                              }

                              // Each slot's child is disposed and the slot set to null, which
                              // raises change notifications for the bindings.
                              if (TopOptionAreaViewModel != null)
                              {
                                  TopOptionAreaViewModel.Dispose();
                                  TopOptionAreaViewModel = null;
                              }

                              if (BottomOptionAreaViewModel != null)
                              {
                                  BottomOptionAreaViewModel.Dispose();
                                  BottomOptionAreaViewModel = null;
                              }

                              if (TopMainAreaViewModel != null)
                              {
                                  TopMainAreaViewModel.Dispose();
                                  TopMainAreaViewModel = null;
                              }

                              if (MainAreaViewModel != null)
                              {
                                  MainAreaViewModel.Dispose();
                                  MainAreaViewModel = null;
                              }

                              if (TopSubAreaViewModel != null)
                              {
                                  TopSubAreaViewModel.Dispose();
                                  TopSubAreaViewModel = null;
                              }

                              if (BottomSubAreaViewModel != null)
                              {
                                  BottomSubAreaViewModel.Dispose();
                                  BottomSubAreaViewModel = null;
                              }

                              // The layout reference is dropped last.
                              Layout = null;
                          }
                          ), System.Windows.Threading.DispatcherPriority.Background);
                      }
                  });
            // The helper thread is started and OnDispose returns without waiting for it.
            thread.Start();
        }
    }
}
