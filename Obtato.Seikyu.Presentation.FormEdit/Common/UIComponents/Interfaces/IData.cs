namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using System;

    /// <summary>
    /// 表示するデータを持つ部品
    /// </summary>
    public interface IData
    {

        /// <summary>
        /// 表示文字列
        /// </summary>
        string DisplayString { get; set; }

        /// <summary>
        /// データの種類
        /// </summary>
        string DataType { get; }

        /// <summary>
        /// 源泉徴収税額が空のとき隠すか
        /// </summary>
        bool HideIfGensenEmpty { get; set; }

        /// <summary>
        /// 源泉徴収税額が空のとき隠す設定を使用するか
        /// </summary>
        bool IsUseHideIfGensenEmpty { get; }
    }
}
