using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 使用頻度(回数と日時)を持つモデル。FrecencyManager が FrecencyScore を計算する。
    /// </summary>
    public interface IFrecency
    {
        /// <summary>使用回数</summary>
        int UsedCount { get; set; }

        /// <summary>直近の使用日時(古い順、最大10件)</summary>
        List<DateTime> UsedDates { get; set; }

        /// <summary>頻度スコア</summary>
        int FrecencyScore { get; set; }
    }

    /// <summary>
    /// 使用頻度と評価(星 1～5、0 は未評価)を持つモデル。
    /// UserDefined が false の評価は自動評価で、FrecencyManager.SetFrecencyWithRating が付け直す。
    /// </summary>
    public interface IFrecencyWithRating : IFrecency, INotifyPropertyChanged
    {
        /// <summary>評価</summary>
        int Rating { get; set; }

        /// <summary>評価を利用者が手動で付けたかどうか</summary>
        bool UserDefined { get; set; }
    }
}
