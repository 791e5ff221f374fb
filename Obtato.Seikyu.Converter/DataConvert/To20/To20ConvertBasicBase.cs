using System;
using System.Data.SqlServerCe;

using Obtato.Seikyu.Converter.Seikyu20;

namespace Obtato.Seikyu.Converter.DataConvert.To20
{
    /// <summary>
    /// フォーマットバージョン20の表変換クラスの抽象基底流ような基本クラスー
    /// </summary>
    internal abstract class To20ConvertBasicBase : To20ConvertBase
    {
        /// <summary>
        /// 現行バージョンの表のレコードデータをコンバートー
        /// </summary>
        internal abstract void Convert();
    }
}
