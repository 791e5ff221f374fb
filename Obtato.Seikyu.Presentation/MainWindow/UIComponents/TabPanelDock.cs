namespace Obtato.Seikyu.Presentation.MainWindow.UIComponents
{
    /// <summary>
    /// 拡張タブパネル(TabPanelEx)の中の置き場所。
    /// </summary>
    public enum TabPanelDock
    {
        /// <summary>タブ。</summary>
        Tab,
        /// <summary>新しいタブのボタン。</summary>
        NewTab,
        /// <summary>残りの場所。</summary>
        Remnant,
        /// <summary>ヘルプ。</summary>
        Help,
    }
}
