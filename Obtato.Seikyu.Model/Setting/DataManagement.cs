using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 事業所データの管理情報
    /// </summary>
    [Serializable]
    public class DataManagement
    {
        /// <summary>データ名(事業所名)が登録されているかどうか</summary>
        public bool HasDataName { get; set; }

        /// <summary>データのパスワード(未設定は null または空文字)</summary>
        public string Password { get; set; }
    }
}
