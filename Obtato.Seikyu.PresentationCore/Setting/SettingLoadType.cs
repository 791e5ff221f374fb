namespace Obtato.Seikyu.Presentation.Setting
{
    /// <summary>
    /// 設定画面を開いたときに最初に表示するページ。
    /// </summary>
    public enum SettingLoadType
    {
        /// <summary>オプション。</summary>
        OptionView,
        /// <summary>自社情報。</summary>
        UserInfo,
        /// <summary>アカウント情報。</summary>
        AccountInfo,
        /// <summary>メニューのカスタマイズ。</summary>
        MenuCustomize,
        /// <summary>環境設定。</summary>
        Enviroment,
        /// <summary>印刷設定。</summary>
        PrintSetting,
    }
}
