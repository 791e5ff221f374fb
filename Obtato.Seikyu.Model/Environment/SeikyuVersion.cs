using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// データのバージョン(データ 1 件に 1 行、ID は SystemID.SeikyuVersionID)
    /// </summary>
    [Serializable]
    public class SeikyuVersion
    {
        /// <summary>ID</summary>
        public Guid ID { get; set; }

        /// <summary>データのバージョン(例 "21.0.1")</summary>
        public string DataVersion { get; set; }
    }
}
