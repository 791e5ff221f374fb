/*
 * Declares a single call, Start, which launches the support helper program.
 */
namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// サポートヘルパー(リモートサポートのプログラム)を起動するサービス。
    /// </summary>
    public interface ISupportHelperService
    {
        void Start();
    }
}
