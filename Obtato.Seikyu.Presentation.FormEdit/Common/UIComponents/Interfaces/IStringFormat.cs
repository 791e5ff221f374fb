namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using Obtato.Seikyu.Presentation.FormEdit.Arguments;

    /// <summary>
    /// 文字列の書式を持つ部品
    /// </summary>
    public interface IStringFormat
    {
        /// <summary>
        /// データ
        /// </summary>
        ValueWrapper<string> Data { get; set; }

        /// <summary>
        /// 前に付ける文字列
        /// </summary>
        string StringPrefix { get; set; }

        /// <summary>
        /// 後に付ける文字列
        /// </summary>
        string StringSuffix { get; set; }
    }
}
