/*
 * Holds the string keys that code in the presentation layer uses to name messages sent through a
 * mediator, grouped by area: main window and modal state, workspaces, title and safe mode, screen
 * restore, menus, templates and favorites, invoices, customers and products, selection and tax
 * warning, password and layout import. Senders and receivers match only when the strings are
 * equal. All the values are distinct, so no two constants address the same message.
 */
namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// Senders and receivers should use the constant rather than retype its value, because several
    /// values differ from their names: the four invoice message values end in "Messge",
    /// RESTORE_SCREEN_MESSAGE is "RecoverScreenMessage", CHANGE_TITLE_MESSAGE is "ChangeTitle", and
    /// ADD_CUSUTOMER_LIST_WORKSPACE_MESSAGE holds "AddCustomerListWorkspaceMessage". Because these
    /// are const, C# copies the values into every assembly that uses them, so changing a value
    /// means rebuilding those assemblies too.
    /// </summary>
    public static class MediatorMessages
    {
        // プレゼンテーション層

        // メインウィンドウ表示状態を変更
        public const string ACTIVATE_MAIN_WINDOW_MESSAGE = "ActivateMainWindowMessage";

        // モーダル状態設定メッセージ
        public const string SET_MODAL_STATE_MESSAGE = "SetModalStateMessage";
        // モーダル状態取得メッセージ
        public const string GET_MODAL_STATE_MESSAGE = "GetModalStateMessage";

        // ワークスペースを開く
        public const string ACTIVATE_WORKSPACE_MESSAGE = "ActivateWorkspaceMessage";
        // ワークスペースを追加するメッセージ
        public const string ADD_WORKSPACE_MESSAGE = "AddWorkspaceMessage";
        // ワークスペースを挿入するメッセージ
        public const string INSERT_WORKSPACE_MESSAGE = "InsertWorkspaceMessage";
        // ワークスペースを移動するメッセージ
        public const string MOVE_WORKSPACE_MESSAGE = "MoveWorkspaceMessage";
        // ワークスペースを変更するメッセージ
        public const string CHANGE_WORKSPACE_MESSAGE = "ChangeWorkspaceMessage";
        // ワークスペースを取り除くメッセージ
        public const string REMOVE_WORKSPACE_MESSAGE = "RemoveWorkspaceMessage";
        // 指定以外のワークスペースを取り除くメッセージ
        public const string REMOVE_OTHER_WORKSPACE_MESSAGE = "RemoveOtherWorkspaceMessage";
        // ワークスペースを初期化するメッセージ
        public const string INITIALIZE_WORKSPACE_MESSAGE = "InitializeWorkspaceMessage";
        // ワークスペースのリポジトリをクリアするメッセージ
        public const string CLEAR_REPOSITORY_MESSAGE = "ClearRepositoryMessage";
        // 請求書編集ワークスペースを追加するメッセージ
        public const string ADD_FORM_EDIT_WORKSPACE_MESSAGE = "AddFormEditWorkspaceMessage";
        // データ指定でワークスペースを初期化するメッセージ
        public const string INITIALIZE_WITH_DATA_MESSAGE = "InitializeWithDataMessage";
        // 得意先一覧ワークスペースを追加するメッセージ
        public const string ADD_CUSUTOMER_LIST_WORKSPACE_MESSAGE = "AddCustomerListWorkspaceMessage";
        // 商品一覧ワークスペースを追加するメッセージ
        public const string ADD_PRODUCT_LIST_WORKSPACE_MESSAGE = "AddProductListWorkspaceMessage";
        // 請求書編集チェックワークスペースを追加するメッセージ
        public const string ADD_FORM_EDIT_CHECK_WORKSPACE_MESSAGE = "AddFormEditCheckWorkspaceMessage";
        // 印刷プレビューページ数確認チェックメッセージ
        public const string CHECK_PRINT_PREVIEW_PAGE_COUNT_MESSAGE = "CheckPrintPreviewPageCountMessage";

        // タイトルを変更するメッセージ
        public const string CHANGE_TITLE_MESSAGE = "ChangeTitle";
        // セーフモードであるかを取得するメッセージ
        public const string GET_SAFE_MODE = "GetSafeMode";
        // セーフモードの状態を設定するメッセージ
        public const string SET_SAFE_MODE = "SetSafeMode";

        // すべてのタブを削除するメッセージ
        public const string CLEAN_UP_TABS_MESSAGE = "CleanupTabsMessage";
        // 画面を復元するメッセージ
        public const string RESTORE_SCREEN_MESSAGE = "RecoverScreenMessage";
        // ウインドウクローズ状態を要求するメッセージ
        public const string REQUIRE_ON_WINDOW_CLOSING_STATUS_MESSAGE = "RequireOnWindowClosingStatusMessage";
        
        // メニュー初期化メッセージ
        public const string INITIALIZE_MENU_MESSAGE = "InitializeMenuMessage";
        // メニュー情報更新メッセージ
        public const string REFRESH_MENU_CONTENTS_MESSAGE = "RefreshMenuContents";

        // テンプレート追加メッセージ
        public const string ADD_FORM_TEMPLATE_MESSAGE = "AddFormTemplateMessage";
        // テンプレート削除メッセージ
        public const string REMOVE_FORM_TEMPLATE_MESSAGE = "RemoveFormTemplateMessage";
        // テンプレート更新メッセージ
        public const string REFRESH_FORM_TEMPLATE_MESSAGE = "RefreshFormTemplateMessage";
        // お気に入り追加メッセージ
        public const string ADD_FAVORITE_MESSAGE = "AddFavoriteMessage";
        // お気に入り削除メッセージ
        public const string REMOVE_FAVORITE_MESSAGE = "RemoveFavoriteMessage";
        // お気に入り更新メッセージ
        public const string REFRESH_FAVORITE_MESSAGE = "RefreshFavoriteMessage";

        // 請求書追加メッセージ
        public const string ADD_FORM_MESSAGE = "AddFormMessge";
        // 請求書削除メッセージ
        public const string REMOVE_FORM_MESSAGE = "RemoveFormMessge";
        // 請求書変更メッセージ
        public const string CHANGE_FORM_MESSAGE = "ChangeFormMessge";
        // 請求書群更新メッセージ
        public const string UPDATE_FORM_LIST_MESSAGE = "UpdateFormListMessge";

        // 得意先追加メッセージ
        public const string ADD_CUSTOMER_MESSAGE = "AddCustomerMessage";
        // 商品追加メッセージ
        public const string ADD_PRODUCT_MESSAGE = "AddProductMessage";
        // 得意先データ情報更新メッセージ
        public const string REFRESH_CUSTOMER_MESSAGE_IN_SYNC = "RefreshCustomerMessageInSync";
        // 商品更新メッセージ
        public const string REFRESH_PRODUCT_MESSAGE = "RefreshProductMessage";
        // 商品情報更新メッセージ
        public const string REFRESH_PRODUCT_MESSAGE_IN_SYNC = "RefreshProductMessageInSync";

        // 選択状態を更新するメッセージ
        public const string REFRESH_SELECTED_STATUS_MESSAGE = "RefreshSelectedStatusMessage";
        // プレビューで税率選択肢数警告表示の有｜無の更新メッセージ
        public const string UPDATE_SHOW_TAX_WARNING = "UpdateShowTaxWarning";

        // パスワード設定メッセージ
        public const string SET_PASSWORD_MESSAGE = "SetPasswordMessage";

        // レイアウト取り込みダイアログを表示するメッセージ
        public const string SHOW_IMPORT_LAYOUT_DIALOG = "ShowImportLayoutdialog";

    }
}
