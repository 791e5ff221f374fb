namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// メニューの分類の種類。値は保存される(宣言順の番号)ので、途中に追加・並べ替えをしないこと。
    /// </summary>
    public enum MenuCategoryType
    {
        /// <summary>日常業務</summary>
        NormalMenu,
        /// <summary>得意先・商品・設定</summary>
        ControlMenu,
        /// <summary>帳票テンプレート</summary>
        FormTemplate,
        /// <summary>お気に入り検索</summary>
        FavoriteMenu,
        /// <summary>事業所データ(セーフモードではこの分類だけを表示する)</summary>
        DataManagementMenu,
        /// <summary>サポート・サービス</summary>
        SupportAndService,
        /// <summary>利用者が追加した分類</summary>
        Free,
    }

    /// <summary>
    /// メニュー項目の種類。値は保存される(宣言順の番号)ので、途中に追加・並べ替えをしないこと。
    /// </summary>
    public enum MenuItemType
    {
        /// <summary>見積書の作成</summary>
        Print,
        /// <summary>納品書・請求書の作成</summary>
        ExportPdf,
        /// <summary>領収証の作成</summary>
        SetSeikyuPeriod,
        /// <summary>見積書の一覧</summary>
        Settlement,
        /// <summary>納品書・請求書の一覧</summary>
        DissolutionSettlement,
        /// <summary>領収証の一覧</summary>
        TemporarySaved,
        /// <summary>得意先台帳</summary>
        BusinessPrint,
        /// <summary>商品台帳</summary>
        GotoBusinessMenu,
        /// <summary>設定</summary>
        FormTemplateRegister,
        /// <summary>CSVインポート</summary>
        Page9,
        /// <summary>事業所データの新規作成</summary>
        EnterpriseDataCreate,
        /// <summary>事業所データのバックアップ</summary>
        Backup,
        /// <summary>事業所データの選択</summary>
        EnterpriseDataSelect,
        /// <summary>事業所データの復元</summary>
        EnterpriseDataRestore,
        /// <summary>帳票テンプレートの一覧</summary>
        AddFavorit,
        /// <summary>お気に入り検索の一覧</summary>
        ReleaseTemporarySaved,
        /// <summary>利用者が追加した項目(帳票テンプレート、お気に入り検索へのリンク)</summary>
        FormatTemplate,
        /// <summary>バージョン情報</summary>
        CompanyLaterAttachedSetting,
        /// <summary>ミドリドライブを開く</summary>
        EndDataEntry,
    }

    /// <summary>
    /// メニュー項目のアイコン。値は保存される(宣言順の番号)ので、途中に追加・並べ替えをしないこと。
    /// MenuItemType とは番号が一致しない。
    /// </summary>
    public enum MenuIconType
    {
        /// <summary>見積書の作成</summary>
        CreateQuote,
        /// <summary>納品書・請求書の作成</summary>
        CreateInvoice,
        /// <summary>領収証の作成</summary>
        CreateReceipt,
        /// <summary>見積書の一覧</summary>
        ViewQuote,
        /// <summary>納品書・請求書の一覧</summary>
        ViewInvoice,
        /// <summary>領収証の一覧</summary>
        ViewReceipt,
        /// <summary>得意先台帳</summary>
        CustomerView,
        /// <summary>商品台帳</summary>
        ProductView,
        /// <summary>設定</summary>
        Setting,
        /// <summary>CSVインポート</summary>
        CSVImport,
        /// <summary>帳票テンプレート(利用者が追加したリンク)</summary>
        FormTemplate,
        /// <summary>帳票テンプレートの一覧</summary>
        ShowFormTemplate,
        /// <summary>お気に入り検索(利用者が追加したリンク)</summary>
        SaveFavoriteSearch,
        /// <summary>お気に入り検索の一覧</summary>
        ShowFavoriteSearch,
        /// <summary>事業所データの新規作成</summary>
        DataManagementCreate,
        /// <summary>事業所データのバックアップ</summary>
        DataManagementBackup,
        /// <summary>事業所データの選択</summary>
        DataManagementSelect,
        /// <summary>事業所データの復元</summary>
        DataManagementRestore,
        /// <summary>バージョン情報</summary>
        OnlineUpdate,
        /// <summary>ミドリドライブを開く</summary>
        InvokeObtatoDrive,
    }

    /// <summary>
    /// メニュー項目を選んだときの処理。値は保存される(宣言順の番号)ので、途中に追加・並べ替えをしないこと。
    /// </summary>
    public enum MenuActionType
    {
        /// <summary>帳票の作成(引数 FormEditActionArgument)</summary>
        FormEdit,
        /// <summary>帳票一覧(引数 FormListActionArgument)</summary>
        FormList,
        /// <summary>得意先台帳</summary>
        ShowCustomerList,
        /// <summary>商品台帳</summary>
        ShowProductList,
        /// <summary>設定</summary>
        Setting,
        /// <summary>CSVインポート</summary>
        InvokeCsvImport,
        /// <summary>事業所データの新規作成</summary>
        CreateBackup,
        /// <summary>事業所データのバックアップ</summary>
        BackupData,
        /// <summary>事業所データの選択</summary>
        SelectiveBackupData,
        /// <summary>事業所データの復元</summary>
        RestoreData,
        /// <summary>帳票テンプレートの一覧</summary>
        ShowFormTemplate,
        /// <summary>お気に入り検索の一覧</summary>
        ShowFavoriteSearch,
        /// <summary>バージョン情報</summary>
        ShowVersionInfo,
        /// <summary>ミドリドライブを開く</summary>
        InvokeDBS,
    }
}
