using System.Data.SQLite;

namespace Obtato.Seikyu.Converter.DataConvert.To22
{
    /// <summary>
    /// Version 21.0 → 22.0 のデータベースの更新を行うクラスを提供します。
    /// </summary>
    internal abstract class To22ConvertBasicBase : To22ConvertBase
    {
        /// <summary>
        /// 変換処理を実行
        /// </summary>
        internal abstract void Convert();
    }
}
