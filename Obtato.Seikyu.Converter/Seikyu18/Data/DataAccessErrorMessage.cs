namespace Obtato.Seikyu.Converter.Seikyu18.Data
{
    /// <summary>
    /// データアクセスエラーのメッセージ。コンバート中は画面に出さず、例外を呼び出し元に任せます。
    /// </summary>
    public class DataAccessErrorMessage : Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Core.IDataAccessErrorMessage
    {
        /// <summary>
        /// メッセージを表示します。
        /// </summary>
        public void Show()
        {
        }
    }
}
