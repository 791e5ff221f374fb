/*
 * Resets stored application settings in groups by passing each key to InitializeRegistry on an
 * IRegistoryService taken from the Unity container. Initialize resets every group, while
 * InitializeExceptData resets the same groups but leaves the data source key untouched. Each group
 * helper resolves its own service instance, and all use the default registration except the
 * data-relation group, which uses the "DBS" one. InitalizeState looks at its caller's name through
 * a stack frame to decide whether the CSV import folder is reset, so which public entry point runs
 * it changes the outcome.
 */
using Unity;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;

namespace Obtato.Seikyu.BizLogic.ElvevioEnvironment {
    /// <summary>
    /// Holds no state of its own; every call works through the shared container, which must already
    /// have IRegistoryService registered both unnamed and under "DBS".
    /// </summary>
    public static class RegistryInitializeUtility {

        /// <summary>
        /// Resets the setting, state, window, data and data-relation groups in that order.
        /// </summary>
        public static void Initialize() {
            // The container comes from the process-wide singleton, so a failed resolve here or in
            // any helper throws out of Initialize partway, leaving earlier groups reset and later
            // ones untouched.
            IUnityContainer container = UnitySingleton.Instance.Container;
            // The resolved service is discarded here; each step below resolves its own.
            container.Resolve<IRegistoryService>();
            // Setting and state go first; InitalizeState is called directly from Initialize, which
            // is what its caller-name check relies on.
            InitalizeSetting(container);
            InitalizeState(container);
            InitializeWindow(container);
            InitializeData(container);
            // Data relation is reset last and is the only step here that works on the "DBS"
            // registry area.
            InitializeDataRelation(container);
        }

        /// <summary>
        /// Unlike Initialize, the data source key is kept, while data kind and folder are still
        /// reset.
        /// </summary>
        public static void InitializeExceptData() {
            // The same shared container is passed to each group step, as in Initialize.
            IUnityContainer container = UnitySingleton.Instance.Container;
            // The first three steps match Initialize, but because InitalizeState is called from
            // here its caller check sees a name other than "Initialize" and also resets the CSV
            // import folder.
            InitalizeSetting(container);
            InitalizeState(container);
            InitializeWindow(container);
            // Data kind and data folder are reset here directly instead of through InitializeData
            // so that the data source key is not touched.
            var registoryService = container.Resolve<IRegistoryService>();
            registoryService.InitializeRegistry(RegistoryKey.DataKind);
            registoryService.InitializeRegistry(RegistoryKey.DataFolder);
            // The data relation keys are reset in both public paths, so keeping the data source
            // does not protect the server and proxy values.
            InitializeDataRelation(container);
        }

        /// <summary>
        /// Resets the IME and backup keys, including the backup directory and the backup-to-DBS
        /// key, through the default registry service.
        /// </summary>
        private static void InitalizeSetting(IUnityContainer container) {
            IRegistoryService registoryService = container.Resolve<IRegistoryService>();

            // The two IME keys are reset together so their values stay consistent with each other
            // after a reset.
            registoryService.InitializeRegistry(RegistoryKey.SettingIME);
            registoryService.InitializeRegistry(RegistoryKey.SettingIMERoman);
            registoryService.InitializeRegistry(RegistoryKey.SettingBackup);
            registoryService.InitializeRegistry(RegistoryKey.SettingBackupDirectory);
            registoryService.InitializeRegistry(RegistoryKey.SettingBackupToDBS);
        }

        /// <summary>
        /// Resets display, ordering, path and panel-height state, then hands the same service
        /// instance to the list-column helpers so they all write through one resolved service.
        /// </summary>
        private static void InitalizeState(IUnityContainer container) {
            IRegistoryService registoryService = container.Resolve<IRegistoryService>();

            // The show, order and grid keys below are reset the same way on both public paths.
            registoryService.InitializeRegistry(RegistoryKey.StateShowProductDetail);
            registoryService.InitializeRegistry(RegistoryKey.StateShowProductSearch);
            registoryService.InitializeRegistry(RegistoryKey.StateShowCustomerSearch);
            registoryService.InitializeRegistry(RegistoryKey.StateShowCustomerDetail);
            registoryService.InitializeRegistry(RegistoryKey.StateShowFormListDisplayType);
            registoryService.InitializeRegistry(RegistoryKey.StateShowFormDetail);
            registoryService.InitializeRegistry(RegistoryKey.StateFormOrder);
            registoryService.InitializeRegistry(RegistoryKey.StateCustomerOrder);
            registoryService.InitializeRegistry(RegistoryKey.StateProductOrder);
            registoryService.InitializeRegistry(RegistoryKey.StateShowFrameOption);
            registoryService.InitializeRegistry(RegistoryKey.StateShowGridLine);
            registoryService.InitializeRegistry(RegistoryKey.StateSnapGridLine);

            // Frame 1 is the calling method, so the CSV import folder is reset when called from
            // InitializeExceptData but kept when called from Initialize.
            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(1);
            // The method read here is the one that called InitalizeState, one frame above it.
            var methodInfo = frame.GetMethod();
            // This check depends on the caller's method name and on the call not being inlined;
            // renaming Initialize changes which keys are reset.
            if (methodInfo.Name != "Initialize") {
                registoryService.InitializeRegistry(RegistoryKey.StateCsvImportDirectory);
            }

            // Keys from here on are reset whatever the caller, unlike the CSV import folder key
            // above.
            registoryService.InitializeRegistry(RegistoryKey.StateExchangePath);
            registoryService.InitializeRegistry(RegistoryKey.StateShowAllLayout);

            // The three detail panel heights are reset as a set, one each for customer, product
            // and form.
            registoryService.InitializeRegistry(RegistoryKey.StateDetailPanelHeightCustomer);
            registoryService.InitializeRegistry(RegistoryKey.StateDetailPanelHeightProduct);
            registoryService.InitializeRegistry(RegistoryKey.StateDetailPanelHeightForm);
            //// 帳票テンプレート一覧
            InitializeFormTemplateColumn(registoryService);
            //// お気に入り検索一覧FavoriteSearchColumn
            InitializeFavoriteSearchColumn(registoryService);
            //// 商品マスタ一覧Product
            InitalizeProductColumn(registoryService);
            //// 得意先マスタ一覧Customer
            InitializeCustomerColumn(registoryService);
            //// 履歴情報
            InitializeFormHistory(registoryService);
            //// 帳票一覧
            InitializeFormListColumn(registoryService);
            //// 帳票一覧グループの開閉状態
            InitializeFormListGroupExpanded(registoryService);
        }
        /// <summary>
        /// 帳票テンプレート一覧を初期化する
        /// </summary>
        /// <param name="regMgr"></param>
        private static void InitializeFormTemplateColumn(IRegistoryService regMgr) {
            // Every key in this helper belongs to the form template list and is passed to the same
            // service received from InitalizeState.
            regMgr.InitializeRegistry(RegistoryKey.StateFormTemplateColumnShowCustomerName);
            regMgr.InitializeRegistry(RegistoryKey.StateFormTemplateColumnShowContactPerson);
            regMgr.InitializeRegistry(RegistoryKey.StateFormTemplateColumnShowFormType);
            regMgr.InitializeRegistry(RegistoryKey.StateFormTemplateColumnShowTotal);
            regMgr.InitializeRegistry(RegistoryKey.StateFormTemplateColumnShowDateUpdated);
            regMgr.InitializeRegistry(RegistoryKey.StateFormTemplateColumnShowDateCreated);
        }

        //// お気に入り検索一覧
        private static void InitializeFavoriteSearchColumn(IRegistoryService regMgr) {
            // Only three keys belong to the favourite search list: criteria and the two date keys.
            regMgr.InitializeRegistry(RegistoryKey.StateFavoriteSearchColumnShowSearchCriteria);
            regMgr.InitializeRegistry(RegistoryKey.StateFavoriteSearchColumnShowDateUpdated);
            regMgr.InitializeRegistry(RegistoryKey.StateFavoriteSearchColumnShowDateCreated);
        }

        /// <summary>
        /// 商品マスタを初期化する
        /// </summary>
        /// <param name="regMgr"></param>
        private static void InitalizeProductColumn(IRegistoryService regMgr) {
            // The product list keys include both with-tax and without-tax price keys, and both are
            // reset here.
            regMgr.InitializeRegistry(RegistoryKey.StateProductColumnShowProductNameKana);
            regMgr.InitializeRegistry(RegistoryKey.StateProductColumnShowUnit);
            regMgr.InitializeRegistry(RegistoryKey.StateProductColumnShowEachWithTax);
            regMgr.InitializeRegistry(RegistoryKey.StateProductColumnShowEachWithoutTax);
            regMgr.InitializeRegistry(RegistoryKey.StateProductColumnShowRating);
            regMgr.InitializeRegistry(RegistoryKey.StateProductColumnShowTaxClass);
            regMgr.InitializeRegistry(RegistoryKey.StateProductColumnShowMemo);
            regMgr.InitializeRegistry(RegistoryKey.StateProductColumnShowDateUpdated);
            regMgr.InitializeRegistry(RegistoryKey.StateProductColumnShowDateCreated);
        }

        /// <summary>
        /// 得意先マスタを初期化する
        /// </summary>
        /// <param name="regMgr"></param>
        private static void InitializeCustomerColumn(IRegistoryService regMgr) {
            // The customer list has the most keys of any column helper, fourteen in all.
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowCustomerNameKana);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowZip);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowAddress1);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowAddress2);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowTel);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowFax);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowPosition);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowDepartment);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowContactPerson);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowTitle);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowRating);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowMemo);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowDateUpdated);
            regMgr.InitializeRegistry(RegistoryKey.StateCustomerColumnShowDateCreated);
        }

        /// <summary>
        /// 履歴情報を初期化する
        /// </summary>
        /// <param name="regMgr"></param>
        private static void InitializeFormHistory(IRegistoryService regMgr) {
            // The history keys cover customer, form date, type, number and total.
            regMgr.InitializeRegistry(RegistoryKey.StateFormHistoryShowCustomer);
            regMgr.InitializeRegistry(RegistoryKey.StateFormHistoryShowFormDate);
            regMgr.InitializeRegistry(RegistoryKey.StateFormHistoryShowFormType);
            regMgr.InitializeRegistry(RegistoryKey.StateFormHistoryShowFormNo);
            regMgr.InitializeRegistry(RegistoryKey.StateFormHistoryShowTotal);
        }

        /// <summary>
        /// 帳票一覧画面を初期化する
        /// </summary>
        /// <param name="regMgr"></param>
        private static void InitializeFormListColumn(IRegistoryService regMgr) {
            // The form list keys include printed, paid, layout name and memo as well as the common
            // date keys.
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowCustomerName);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowContactPerson);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowFormDate);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowFormNo);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowTotal);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowFormType);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowDateUpdated);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowDateCreated);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowPrinted);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowPaid);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowLayoutName);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListColumnShowMemo);
        }

        /// <summary>
        /// 帳票一覧グループの開閉状態を初期化する
        /// </summary>
        /// <param name="regMgr"></param>
        private static void InitializeFormListGroupExpanded(IRegistoryService regMgr) {
            // These four keys hold the open or closed state of the form list groups, reset
            // separately from the column keys.
            regMgr.InitializeRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedChohyo);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedPrice);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedNote);
            regMgr.InitializeRegistry(RegistoryKey.StateFormListGroupExpandedGroupExpandedMeisai);
        }

        /// <summary>
        /// Resets the main window position, size and state.
        /// </summary>
        private static void InitializeWindow(IUnityContainer container) {
            IRegistoryService registoryService = container.Resolve<IRegistoryService>();
            // Position, size and window state are reset together so a restored window does not
            // pair an old size with a new position.
            registoryService.InitializeRegistry(RegistoryKey.WindowGeneralWindowPosX);
            registoryService.InitializeRegistry(RegistoryKey.WindowGeneralWindowPosY);
            registoryService.InitializeRegistry(RegistoryKey.WindowGeneralWindowHeight);
            registoryService.InitializeRegistry(RegistoryKey.WindowGeneralWindowWidth);
            registoryService.InitializeRegistry(RegistoryKey.WindowGeneralWindowState);
        }

        /// <summary>
        /// Resets the data kind, folder and data source; only the full Initialize calls this.
        /// </summary>
        private static void InitializeData(IUnityContainer container) {
            IRegistoryService registoryService = container.Resolve<IRegistoryService>();
            // InitializeExceptData repeats the first two of these calls inline, so a key added
            // here that should also be reset without the data source must be added there as well.
            registoryService.InitializeRegistry(RegistoryKey.DataKind);
            registoryService.InitializeRegistry(RegistoryKey.DataFolder);
            // The data source key is the only one that distinguishes this helper from the inline
            // reset in InitializeExceptData.
            registoryService.InitializeRegistry(RegistoryKey.DataDataSource);
        }

        /// <summary>
        /// These keys live in the registry area served by the "DBS" service, not the default one
        /// used by the other groups.
        /// </summary>
        private static void InitializeDataRelation(IUnityContainer container) {
            // The name "DBS" must match the named registration in the container, the same name
            // DBSRegistryUtility uses for its reads; if it is not registered, the resolve throws.
            IRegistoryService registoryService = container.Resolve<IRegistoryService>("DBS");
            // Both the server and proxy keys are reset on every call, with no caller-dependent
            // exception.
            registoryService.InitializeRegistry(RegistoryKey.DataRelationObtatoServer);
            registoryService.InitializeRegistry(RegistoryKey.DataRelationObtatoProxy);
        }
    }
}
