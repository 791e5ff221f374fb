/*
 * Starts a file or URL through the shell and returns its Process.
 */
using System.Diagnostics;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// ファイル、URL をシェルで開くサービス。
    /// </summary>
    public class ProcessProxy : IProcessProxy
    {
        public Process Start(string fileName)
        {
            // UseShellExecute lets documents and URLs open with their associated program.
            return Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
        }
    }
}
