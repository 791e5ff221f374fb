using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// ジャンプリスト(最近作成した帳票)の項目
    /// </summary>
    [Serializable]
    public class JumpListParameter
    {
        /// <summary>起動するプログラムのパス</summary>
        public string AppPath { get; set; }

        /// <summary>表示名</summary>
        public string Title { get; set; }

        /// <summary>コマンドライン引数</summary>
        public string Arguments { get; set; }
    }
}
