/*
 * Declares a pair of getters for each of versions 15 through 21: the data folder and the data
 * source (file name). Together they locate that version's data file, like the folder and file name
 * pair kept in the file history.
 */
namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 旧バージョン(15～21)のレジストリからデータフォルダーとデータファイル名を読むサービス。
    /// A missing value reads as null.
    /// </summary>
    public interface ISeikyuOldVersionRegistryService
    {
        string Get15DataFolder();

        string Get15DataDataSource();

        string Get16DataFolder();

        string Get16DataDataSource();

        string Get17DataFolder();

        string Get17DataDataSource();

        string Get18DataFolder();

        string Get18DataDataSource();

        string Get19DataFolder();

        string Get19DataDataSource();

        string Get20DataFolder();

        string Get20DataDataSource();

        string Get21DataFolder();

        string Get21DataDataSource();
    }
}
