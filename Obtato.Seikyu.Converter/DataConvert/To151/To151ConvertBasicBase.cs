namespace Obtato.Seikyu.Converter.DataConvert.To151
{
    /// <summary>
    /// 15.1形式へのコンバータの基底クラス
    /// </summary>
    internal abstract class To151ConvertBasicBase : To151ConvertBase
    {
        #region メソッド

        /// <summary>
        /// コンバートする
        /// </summary>
        internal abstract void Convert();

        #endregion
    }
}
