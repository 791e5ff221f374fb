/*
 * Clamps a date to the range the database accepts. The comparison uses only the date part, but an
 * in-range value is returned unchanged, time included.
 */
using System;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// 検索条件の日付の補助
    /// </summary>
    public static class DateTimeExtensions
    {
        // データベースが扱える日付の範囲 (旧版の SQL Server CE と同じ)
        private static readonly DateTime MinDateTime = new DateTime(1753, 1, 1);
        private static readonly DateTime MaxDateTime = new DateTime(9999, 12, 31);

        /// <summary>
        /// DateTime型を、DBで扱える範囲内に丸める。
        /// </summary>
        /// <param name="dt">丸めたいDateTime</param>
        /// <returns>丸めた結果の値。丸めていない場合は、元の値</returns>
        public static DateTime KeepDateWithinDbLimit(this DateTime dt)
        {
            DateTime dateBound = dt.Date;

            // At or below the minimum, the bound is returned at midnight; for example, 1753-01-01
            // 10:00 becomes 1753-01-01 00:00.
            if (dateBound <= MinDateTime)
            {
                return MinDateTime;
            }

            // Any time on 9999-12-31, such as 15:00, becomes 9999-12-31 00:00.
            if (dateBound >= MaxDateTime)
            {
                return MaxDateTime;
            }
            return dt;
        }
    }
}
