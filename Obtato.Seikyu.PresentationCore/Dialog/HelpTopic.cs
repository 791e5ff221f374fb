namespace Obtato.Seikyu.PresentationCore.Dialog
{
    /// <summary>
    /// ヘルプの表示先（画面ごとのヘルプトピック）。
    /// </summary>
    public enum HelpTopic
    {
        /// <summary>メインメニュー（セーフモード）。</summary>
        MainMenuSafeMode,
        /// <summary>メインメニュー（マスタ・設定）。</summary>
        MainMenuMasterSetting,
        /// <summary>メインメニュー（ヘルプ）。</summary>
        MainMenuHelp,
        /// <summary>メインメニュー（サポート＆サービス）。</summary>
        MainMenuSupportAndService,
        /// <summary>メインメニュー（入力支援）。</summary>
        MainMenuInputHelper,
        /// <summary>帳票の入力。</summary>
        Form,
        /// <summary>帳票のレイアウト編集。</summary>
        FormLayoutEdit,
        /// <summary>帳票の印刷プレビュー。</summary>
        FormPreview,
        /// <summary>帳票一覧。</summary>
        SCR_00_024_000,
        /// <summary>帳票の履歴。</summary>
        P24100,
        /// <summary>お気に入り検索。</summary>
        HD050010,
        /// <summary>テンプレート一覧。</summary>
        Template,
        /// <summary>得意先台帳。</summary>
        CustomerList,
        /// <summary>商品台帳。</summary>
        ProductLedger_ProductLedger,
        /// <summary>設定。</summary>
        SettingDialog,
        /// <summary>ファイルの指定。</summary>
        FW_010_StartUp,
        /// <summary>CSV 取り込み。</summary>
        PARTNER_INFORMATION_ADDONCSV,
        /// <summary>データの作成。</summary>
        T61000_Tab_帳票作成_メニュー,
        /// <summary>データの復元。</summary>
        基本_データの復元,
    }
}
