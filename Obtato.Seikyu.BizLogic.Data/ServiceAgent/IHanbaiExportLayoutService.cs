/*
 * Writes a HanbaiExportLayoutInfo to an XML file and reads it back; both methods share one element
 * layout.
 */
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// レイアウトの書き出し(販売ネット向け)の帳票情報ファイルを書き出すサービス。
    /// </summary>
    public interface IHanbaiExportLayoutService
    {
        void Serialize(string fileName, HanbaiExportLayoutInfo info);

        /// <summary>
        /// Serialize で書いた帳票情報ファイルを読み込む。
        /// </summary>
        HanbaiExportLayoutInfo Deserialize(string fileName);
    }
}
