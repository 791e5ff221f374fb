namespace Obtato.Seikyu.BizLogic.ElvevioEnvironment
{
    /// <summary>
    /// 実行環境
    /// </summary>
    public interface IEnvironmentManager
    {
        #region メソッド

        /// <summary>
        /// 実行コマンドライン パラメータ群を取得します。
        /// </summary>        
        /// <returns>コマンドライン パラメータ群</returns>
        string[] GetCommandLineArgs();
        #endregion
    }
}
