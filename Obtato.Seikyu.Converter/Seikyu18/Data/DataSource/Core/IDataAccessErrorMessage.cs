/*
 * Declares a single Show call that presents a data access error message.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Core
{
    /// <summary>
    /// データアクセスエラーのメッセージを表示します。
    /// </summary>
    public interface IDataAccessErrorMessage
    {
        void Show();
    }
}
