namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using System;
    using Obtato.Seikyu.Presentation.FormEdit.Arguments;

    /// <summary>
    /// 日付の書式を持つ部品
    /// </summary>
    public interface IDateFormat
    {
        /// <summary>
        /// データ
        /// </summary>
        ValueWrapper<DateTime?> Data { get; set; }

        /// <summary>
        /// 書式文字列
        /// </summary>
        string FormatString { get; set; }
    }
}
