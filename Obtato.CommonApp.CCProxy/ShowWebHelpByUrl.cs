/*
 * Opens a URL through the shell on a thread-pool task and reports OK or Error instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Obtato.CommonApp.CCProxy
{
    /// <summary>
    /// 指定した URL の Web ヘルプを既定のブラウザーで開く。
    /// </summary>
    public class ShowWebHelpByUrl
    {
        /// <summary>
        /// URL を既定のブラウザーで開く。開けなかったときは OS のエラーダイアログを owner の上に出し、結果を Error で返す。
        /// </summary>
        /// <param name="owner">エラーダイアログの親ウィンドウのハンドル (ない場合は IntPtr.Zero)</param>
        /// <param name="url">開く URL</param>
        public Task<CCProxyResult> Execute(IntPtr owner, string url)
        {
            // Process.Start runs off the calling thread, so a UI caller is not blocked.
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(url))
                {
                    return new CCProxyResult(ResultType.Error);
                }
                try
                {
                    var info = new ProcessStartInfo(url)
                    {
                        UseShellExecute = true,
                        ErrorDialog = owner != IntPtr.Zero,
                        ErrorDialogParentHandle = owner,
                    };
                    // The Process handle is disposed right away; this does not close the opened
                    // browser.
                    using (Process.Start(info))
                    {
                    }
                    return new CCProxyResult(ResultType.OK);
                }
                catch (Exception)
                {
                    return new CCProxyResult(ResultType.Error);
                }
            });
        }
    }
}
