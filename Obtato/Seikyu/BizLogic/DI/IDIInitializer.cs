namespace Obtato.Seikyu.BizLogic.DI
{
    /// <summary>
    ///     DI初期化のインターフェースです。
    /// </summary>
    public interface IDIInitializer
    {
        #region interface

        /// <summary>
        ///     DI初期化処理を行います。
        /// </summary>
        void Initialize();

        #endregion
    }
}
