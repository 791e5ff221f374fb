using System.Diagnostics;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// ファイル、URL をシェルで開くサービス。
    /// </summary>
    public interface IProcessProxy
    {
        /// <summary> ファイル、URL を関連付けられたプログラム(URL はブラウザー)で開く </summary>
        Process Start(string fileName);
    }
}
