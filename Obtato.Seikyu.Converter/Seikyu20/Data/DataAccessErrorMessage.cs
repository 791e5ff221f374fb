/*
 * Implements the message hook that DataAccessErrorMessageBehavior calls when a DAO call fails and
 * SupressError is false.
 */
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core;

namespace Obtato.Seikyu.Converter.Seikyu20.Data
{
    /// <summary>
    /// データアクセスのエラーメッセージ。
    /// コンバート中は画面を持たないため、何も表示しません (例外は呼び出し元に届きます)。
    /// </summary>
    public class DataAccessErrorMessage : IDataAccessErrorMessage
    {
        public void Show()
        {
        }
    }
}
