/*
 * Turns an item's usage history into an integer score: it takes the ten newest use dates, weights
 * each by its age in days, averages the weights, and multiplies by the use count.
 */
using System;
using System.Linq;

namespace Obtato.Seikyu.Converter.Seikyu20.Model.Logic
{
    /// <summary>
    /// 入力履歴の頻度スコアを計算します。
    /// 
    /// 最近の使用日時 (最大 10 件) を経過日数で重み付けし、使用回数を掛けて平均します。
    /// よく使うものほど、また最近使ったものほど大きくなります。
    /// </summary>
    public static class FrecencyManager
    {
        /// <summary>
        /// 計算に使う使用日時の件数
        /// </summary>
        private const int SampleCount = 10;

        /// <summary>
        /// 頻度スコアを計算します。
        /// </summary>
        /// <param name="frecency">入力履歴</param>
        /// <returns>頻度スコア。使用日時がない場合は 0</returns>
        public static int GetFrecencyScore(IFrecency frecency)
        {
            if (frecency.UsedDates == null || frecency.UsedDates.Count == 0)
            {
                return 0;
            }
            var now = DateTime.Now;
            // Sorting newest first before Take keeps the most recent ten dates whatever order the
            // collection is in.
            var samples = frecency.UsedDates.OrderByDescending(x => x).Take(SampleCount).ToList();
            var total = samples.Sum(x => GetWeight((now - x).TotalDays));
            // UsedCount is capped at 1,000,000, so the result is at most 100,000,000 and fits in
            // int. Example: UsedCount 5, uses 2 and 20 days ago give weights 100 and 50, so 5 ×
            // 150 / 2 = 375. Math.Round rounds .5 to even.
            return (int)Math.Round(Math.Min(frecency.UsedCount, 1000000) * total / samples.Count);
        }

        /// <summary>
        /// 経過日数ごとの重み
        /// </summary>
        private static double GetWeight(double days)
        {
            // A future date gives negative days and so also gets 100.
            if (days <= 4) return 100;
            if (days <= 14) return 70;
            if (days <= 31) return 50;
            if (days <= 90) return 30;
            return 10;
        }
    }
}
