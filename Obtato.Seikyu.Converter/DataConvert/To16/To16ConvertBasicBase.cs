namespace Obtato.Seikyu.Converter.DataConvert.To16
{
    /// <summary>
    /// 16形式へのコンバータの基底クラス
    /// </summary>
    internal abstract class To16ConvertBasicBase : To16ConvertBase
    {
            #region メソッド

            /// <summary>
            /// コンバートする
            /// </summary>
            internal abstract void Convert();

        #endregion
        }
}
