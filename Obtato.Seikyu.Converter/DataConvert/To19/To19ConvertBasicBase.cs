using System;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    /// <summary>
    ///   変換処理の基底クラス
    /// </summary>
    abstract class To19ConvertBasicBase : To19ConvertBase
    {
        /// <summary>
        /// 変更処理
        /// </summary>
        internal abstract void Convert();
    }
}
