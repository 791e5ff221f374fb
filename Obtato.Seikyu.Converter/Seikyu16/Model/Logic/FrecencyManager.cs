/*
 * Turns an IFrecency's use history into an integer score. The ten newest UsedDates are each
 * weighted by age, the weights are averaged, and the average is multiplied by UsedCount.
 */
using System;
using System.Linq;

namespace Obtato.Seikyu.Converter.Seikyu16.Model.Logic
{
    /// <summary>
    /// 入力履歴から頻度スコア(使用回数と最近使った度合い)を求めます。
    /// </summary>
    public static class FrecencyManager
    {
        /// <summary>スコアに数える使用日時の数(新しいものから)</summary>
        private const int SampleCount = 10;

        /// <summary>
        /// 頻度スコアを求めます。最近の使用日時ごとの重み(4日以内 100、14日以内 70、31日以内 50、
        /// 90日以内 30、それより前 10)の平均に使用回数を掛けたもの。使用日時がなければ 0。
        /// </summary>
        public static int GetFrecencyScore(IFrecency frecency)
        {
            if (frecency.UsedDates == null || frecency.UsedDates.Count == 0)
            {
                return 0;
            }

            var now = DateTime.Now;
            // Example: UsedCount 5 with dates 2 and 20 days old gives points 100 + 50 = 150, and 5
            // * 150 / 2 = 375. Integer division drops any fraction.
            var samples = frecency.UsedDates.OrderByDescending(x => x).Take(SampleCount).ToList();
            var points = samples.Sum(x => Weight(now - x));

            // UsedCount is capped at 1,000,000 and multiplied as a long, so the product cannot
            // overflow.
            return (int)Math.Min(int.MaxValue, (long)Math.Min(frecency.UsedCount, 1000000) * points / samples.Count);
        }

        /// <summary>
        /// A date later than now has a negative age and so weighs 100.
        /// </summary>
        private static int Weight(TimeSpan age)
        {
            if (age.TotalDays <= 4) return 100;
            if (age.TotalDays <= 14) return 70;
            if (age.TotalDays <= 31) return 50;
            if (age.TotalDays <= 90) return 30;
            return 10;
        }
    }
}
