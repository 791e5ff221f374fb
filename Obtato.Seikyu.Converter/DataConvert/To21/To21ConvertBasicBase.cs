using System;
using System.Collections.Generic;

namespace Obtato.Seikyu.Converter.DataConvert.To21
{
    /// <summary>
    /// フォーマットバージョン21の表変換クラスのジェネリックバージョンの抽象基底クラスー
    /// </summary>
    internal abstract class To21ConvertBasicBase<_Model> : To21ConvertBase
    {
        /// <summary>
        /// ソーステーブルを取得するメソッドー
        /// (20フォーマット表から)
        /// </summary>
        /// <returns></returns>
        internal abstract IEnumerable<_Model> GetSourceTable();

        /// <summary>
        /// 現行バージョンの表のレコードデータをコンバートー
        /// </summary>
        internal abstract void Convert();
    }
}
