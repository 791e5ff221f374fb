using System;
using System.Collections.Generic;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 汎用入力候補(摘要、自社担当者、見積の件名など)。使った回数と日時から FrecencyScore を計算する。
    /// </summary>
    [Serializable]
    public class GeneralInput : IFrecency
    {
        public GeneralInput()
        {
            UsedDates = new List<DateTime>();
        }

        public string Text { get; set; }
        public int UsedCount { get; set; }
        public List<DateTime> UsedDates { get; set; }
        public int FrecencyScore { get; set; }
    }
}
