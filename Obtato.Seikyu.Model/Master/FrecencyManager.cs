/*
 * Ranks items by frecency: GetBaseScore multiplies a clamped use count by the rounded-up average
 * recency weight of the recorded use dates, and the private GetFrecencyScore adds a rating bonus
 * on top. SetFrecencyWithRating scores a whole list against one captured time, first deriving
 * automatic star ratings from the base scores only, then storing each item's final score. Results
 * are written back into the items' own properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obtato.Seikyu.Model.Logic
{
    /// <summary>
    /// 頻度スコア(frecency = frequency + recency)の計算。
    /// スコアは使用回数と、直近の使用日時の新しさ(経過日数ごとの重み)の平均との積で、
    /// 評価付きのモデルでは評価の分だけ加点する。
    /// </summary>
    public static class FrecencyManager
    {
        /// <summary>使用回数の上限(重み付けが際限なく大きくならないように)</summary>
        private const int MaxUsedCount = 1000000;

        /// <summary>評価の最大値</summary>
        private const int MaxRating = 5;

        /// <summary>評価 1 あたりの加点(直近 4 日以内の使用 1 回分)</summary>
        private const int RatingPoint = 100;

        /// <summary>使用日時の記録がないときの 1 回あたりの重み</summary>
        private const int NoDateWeight = 10;

        /// <summary>
        /// 頻度スコアを計算します。
        /// </summary>
        /// <param name="frecency">対象</param>
        /// <returns>頻度スコア</returns>
        public static int GetFrecencyScore(IFrecency frecency)
        {
            // Uses the current local time, so scores drift as days pass even when nothing is used.
            return GetFrecencyScore(frecency, DateTime.Now);
        }

        /// <summary>
        /// 一覧の頻度スコアを計算し直し、手動で評価されていないものには頻度スコアから評価(星)を付けます。
        /// 自動評価は一覧で最もよく使われたものを 5 として、使用頻度の割合で 1～5、未使用は 0。
        /// </summary>
        /// <param name="list">対象の一覧</param>
        public static void SetFrecencyWithRating<T>(IEnumerable<T> list) where T : IFrecencyWithRating
        {
            if (list == null)
            {
                return;
            }

            var now = DateTime.Now;
            // The list is enumerated once here; null entries are dropped and are neither rated nor
            // scored.
            var items = list.Where(x => x != null).ToList();
            // 自動評価は評価を含まない使用頻度だけから決める(評価がスコアに戻って膨らまないように)
            var baseScores = items.Select(x => GetBaseScore(x, now)).ToList();
            // Max over an empty sequence would throw, hence the guard.
            var maxBaseScore = baseScores.Count == 0 ? 0 : baseScores.Max();

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (!item.UserDefined)
                {
                    var rating = 0;
                    if (baseScores[i] > 0 && maxBaseScore > 0)
                    {
                        // Example: base scores 400, 100 and 0 with maximum 400 give ratings 5,
                        // ceiling of 1.25 = 2, and 0 for the unused item.
                        rating = (int)Math.Ceiling((double)baseScores[i] * MaxRating / maxBaseScore);
                        rating = Math.Max(1, Math.Min(MaxRating, rating));
                    }
                    if (item.Rating != rating)
                    {
                        item.Rating = rating;
                    }
                }

                // Computed after the rating is assigned, so the score already includes the new
                // automatic rating.
                var score = GetFrecencyScore(item, now);
                if (item.FrecencyScore != score)
                {
                    item.FrecencyScore = score;
                }
            }
        }

        private static int GetFrecencyScore(IFrecency frecency, DateTime now)
        {
            if (frecency == null)
            {
                throw new ArgumentNullException("frecency");
            }

            long score = GetBaseScore(frecency, now);

            var withRating = frecency as IFrecencyWithRating;
            // Example with rating 3: base 200 becomes 200 × 8 / 5 + 300 = 620, and an unused item
            // rated 3 scores 300; ratings outside 1 to 5, including 0, add nothing.
            if (withRating != null && withRating.Rating >= 1 && withRating.Rating <= MaxRating)
            {
                // 評価 5 で使用頻度分が 2 倍になり、未使用でも評価の高い方が上に来る
                score = score * (MaxRating + withRating.Rating) / MaxRating + (long)withRating.Rating * RatingPoint;
            }

            // The arithmetic above is done in long so the bonus cannot overflow; the result is
            // capped at int.MaxValue.
            return (int)Math.Min(score, int.MaxValue);
        }

        /// <summary>
        /// 使用回数 × 直近の使用日時の重みの平均(切り上げ)。
        /// </summary>
        private static int GetBaseScore(IFrecency frecency, DateTime now)
        {
            // Negative counts become 0 and counts above 1,000,000 are capped.
            var count = Math.Min(Math.Max(frecency.UsedCount, 0), MaxUsedCount);
            if (count == 0)
            {
                return 0;
            }

            var dates = frecency.UsedDates;
            if (dates == null || dates.Count == 0)
            {
                // Example: 3 uses with no recorded dates score 30.
                return count * NoDateWeight;
            }

            long totalWeight = 0;
            foreach (var date in dates)
            {
                totalWeight += GetRecencyWeight(now - date);
            }

            // Adding Count − 1 before integer division rounds up. Example: 1 use with weights 100,
            // 70 and 50 gives (220 + 2) / 3 = 74.
            return (int)((count * totalWeight + dates.Count - 1) / dates.Count);
        }

        /// <summary>
        /// 経過日数ごとの重み。
        /// </summary>
        private static int GetRecencyWeight(TimeSpan age)
        {
            var days = age.TotalDays;
            // Dates in the future give negative days and so get the top weight of 100.
            if (days <= 4)
            {
                return 100;
            }
            if (days <= 14)
            {
                return 70;
            }
            if (days <= 31)
            {
                return 50;
            }
            if (days <= 90)
            {
                return 30;
            }
            return 10;
        }
    }
}
