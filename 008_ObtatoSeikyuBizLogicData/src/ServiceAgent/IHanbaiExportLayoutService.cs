using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// レイアウトの書き出し(販売ネット向け)の帳票情報ファイルを書き出すサービス。
    /// </summary>
    public interface IHanbaiExportLayoutService
    {
        void Serialize(string fileName, HanbaiExportLayoutInfo info);
    }
}
