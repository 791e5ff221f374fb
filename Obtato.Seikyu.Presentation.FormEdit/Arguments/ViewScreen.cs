namespace Obtato.Seikyu.Presentation.FormEdit.Arguments
{
    using System;

    /// <summary>
    /// 開いている画面。データ編集、レイアウト編集、印刷プレビューを重ねて開けるのでフラグで持つ。
    /// </summary>
    [Flags]
    public enum ViewScreen
    {
        /// <summary>
        /// なし
        /// </summary>
        None = 0,

        /// <summary>
        /// データ編集
        /// </summary>
        DataEditor = 1,

        /// <summary>
        /// レイアウト編集
        /// </summary>
        LayoutEditor = 2,

        /// <summary>
        /// 印刷プレビュー
        /// </summary>
        PrintViewer = 4,
    }
}
