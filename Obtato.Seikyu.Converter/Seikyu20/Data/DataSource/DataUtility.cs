/*
 * Adjusts DateTime values so they fit the range a database column accepts, or cover a whole day in
 * queries.
 */
using System;
namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource
{
    /// <summary>
    ///  データアクセス用Utility
    /// </summary>
    public static class DataUtility
    {
        // SQL Server CE が受け付けられるDateTime引数の最小値
        private static readonly DateTime MinDateTime = new DateTime(1753, 1, 1);
        /// <summary>
        /// The upper bound is midnight of the last day, so any time on that day is replaced by
        /// midnight.
        /// </summary>
        private static readonly DateTime MaxDateTime = new DateTime(9999, 12, 31);

        /// <summary>
        /// DateTime型を、DBで扱える範囲内に丸める。
        /// </summary>
        /// <param name="dt">丸めたいDateTime </param>
        /// <returns>丸めた結果の値。丸めていない場合は、元の値</returns>
        public static DateTime KeepDateWithinDbLimit(DateTime dt)
        {
            DateTime dateBound = dt.Date;

            // The comparison uses only the date part, so a value at 15:00 on the minimum day
            // returns that day at midnight.
            if (dateBound <= MinDateTime)
            {
                return MinDateTime;
            }

            if (dateBound >= MaxDateTime)
            {
                return MaxDateTime;
            }
            // Values strictly between the bounds come back with their time of day unchanged.
            return dt;
        }

        /// <summary>
        /// 引数で受け取った日付日にちの、最後の時刻を返す
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DateTime ToTheDaysLastTime(DateTime dt)
        {
            // 997 is the last step of SQL Server datetime's 1/300-second precision, so the value
            // does not round into the next day.
            return new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59, 997);
        }
    }
}
