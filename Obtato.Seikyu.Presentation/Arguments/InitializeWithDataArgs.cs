/*
 * Holds two file names and two boolean flags as plain settable properties; the Serializable
 * attribute lets runtime serialization copy an instance as a whole.
 */
using System;

namespace Obtato.Seikyu.Presentation.Arguments
{
    /// <summary>
    /// 起動データ
    /// </summary>
    [Serializable]
    public class InitializeWithDataArgs
    {
        /// <summary>
        /// 請求書入力ファイル名
        /// </summary>
        public string SeikyuFileName { get; set; }
        /// <summary>
        /// やよいの販売データファイル名
        /// </summary>
        public string YDConvertFileName { get; set; }

        public bool IsConvert { get; set; }

        public bool IsNoConvert { get; set; }
    }
}
