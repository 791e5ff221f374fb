using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 各種統計(データ 1 件に 1 行)
    /// </summary>
    [Serializable]
    public class Statics
    {
        /// <summary>最後に新規作成した帳票の日付</summary>
        public DateTime? LastFormDate { get; set; }
    }
}
