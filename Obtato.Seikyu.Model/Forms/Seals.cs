using System;
using System.Collections.Generic;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 担当者印欄の印影。画像か文字列のどちらか。
    /// </summary>
    [Serializable]
    public class SalesPersonSeal
    {
        public bool IsImage { get; set; }
        public Guid? ImageID { get; set; }
        public string SealString { get; set; }
    }

    /// <summary>
    /// 入力候補として覚えておく印影。
    /// </summary>
    [Serializable]
    public class SalesPersonSealWithFrecency : SalesPersonSeal, IFrecency
    {
        public SalesPersonSealWithFrecency()
        {
            UsedDates = new List<DateTime>();
        }

        public int UsedCount { get; set; }
        public List<DateTime> UsedDates { get; set; }
        public int FrecencyScore { get; set; }
    }

    /// <summary>
    /// 表示文字列を作り直せる部品。
    /// </summary>
    public interface IDisplayString
    {
        void UpdateDisplayString();
    }
}
