using System;

namespace Obtato.Seikyu.BizLogic.Data.DataSource
{
    /// <summary>
    /// データの値の補助
    /// </summary>
    public static class DataUtility
    {
        /// <summary>
        /// 日付のその日の最後の時刻 (検索の範囲の終わり) を返します。
        /// </summary>
        public static DateTime ToTheDaysLastTime(DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59, 997);
        }
    }
}
