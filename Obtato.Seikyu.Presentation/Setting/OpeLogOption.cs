namespace Obtato.Seikyu.Presentation.Setting
{
    /// <summary>
    /// 操作ログに書く、設定のオプション
    /// </summary>
    public static class OpeLogOption
    {
        /// <summary>
        /// 設定の保存時に書く、登録番号のオプション
        /// </summary>
        public enum OpeLogOptionLevel
        {
            /// <summary>登録番号なし</summary>
            OptionSetting0 = 0,
            /// <summary>登録番号あり</summary>
            OptionSetting1 = 1,
        }
    }
}
