/*
 * Contract for displaying a data access error message; Show takes no arguments and returns
 * nothing.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Core
{
    /// <summary>
    /// データアクセスエラーのメッセージを表示します。
    /// </summary>
    public interface IDataAccessErrorMessage
    {
        void Show();
    }
}
