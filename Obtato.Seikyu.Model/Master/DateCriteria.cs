using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 日付の検索条件。絶対指定は From～To(どちらか省略可)、相対指定は今日から RelativeValue × RelativeUnit 前から今まで。
    /// </summary>
    [Serializable]
    public class DateCriteria
    {
        /// <summary>指定方法</summary>
        public DateCriteriaType DateCriteriaType { get; set; }

        /// <summary>絶対指定の開始日</summary>
        public DateTime? AbsoluteFromDate { get; set; }

        /// <summary>絶対指定の終了日</summary>
        public DateTime? AbsoluteToDate { get; set; }

        /// <summary>相対指定の値</summary>
        public int? RelativeValue { get; set; }

        /// <summary>相対指定の単位</summary>
        public CalendarUnit RelativeUnit { get; set; }
    }

    /// <summary>
    /// 日付条件の指定方法
    /// </summary>
    public enum DateCriteriaType
    {
        /// <summary>指定しない</summary>
        Undefined,
        /// <summary>絶対指定</summary>
        Absolute,
        /// <summary>相対指定</summary>
        Relative,
    }

    /// <summary>
    /// 相対指定の単位
    /// </summary>
    public enum CalendarUnit
    {
        /// <summary>日</summary>
        D,
        /// <summary>か月</summary>
        M,
        /// <summary>年</summary>
        Y,
    }
}
