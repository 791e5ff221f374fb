namespace Obtato.Seikyu.Converter.Seikyu16.Data
{
    using Obtato.Common.Core;
    using Common=Obtato.Seikyu.BizLogic.Data;
    using Converter.Seikyu16.Data.DataSource; 

    /// <summary>
    /// DataAccessErrorMessage のサマリの説明
    /// </summary>
    [CoverageExclusive("請求16のテスト済みクラスをコンバート用に配置したもののため")]
    public class DataAccessErrorMessage : Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Core.IDataAccessErrorMessage
    {
        /// <summary>
        /// メッセージを表示します。
        /// </summary>
        public void Show()
        {
        }
    }
}
