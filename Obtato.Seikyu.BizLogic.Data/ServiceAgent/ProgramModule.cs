using System.Diagnostics;
using System.IO;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 製品と一緒にインストールされる別プログラム(宛名、サポート、設定)を起動する。The programs are
    /// the maker's own and lie in the program's folder; a missing one makes Process.Start throw,
    /// and the callers show their error message.
    /// </summary>
    internal static class ProgramModule
    {
        /// <summary> 起動して、waitForExit なら終了を待つ。終了コードが 0 以外なら DataServiceException。 </summary>
        internal static void Run(string exeFileName, string arguments, bool waitForExit)
        {
            var path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, exeFileName);
            var startInfo = new ProcessStartInfo(path, arguments) { UseShellExecute = false };
            using (var process = Process.Start(startInfo))
            {
                if (!waitForExit)
                {
                    return;
                }

                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new DataServiceException(string.Format("{0} が終了コード {1} で終了しました。", exeFileName, process.ExitCode));
                }
            }
        }

        /// <summary> 引数1つ分("" で囲む) </summary>
        internal static string Quote(string argument)
        {
            return "\"" + argument + "\"";
        }
    }
}
