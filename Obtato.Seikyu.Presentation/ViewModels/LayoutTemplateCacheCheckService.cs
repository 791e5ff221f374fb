/*
 * Holds the layout template cache state in a settable property and lets a caller block until
 * another party sets it to Cached.
 */
using System.Threading;
using System.Windows.Forms;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.ViewModels
{
    /// <summary>
    ///  LayoutTemplateのキャッシュ状態を確認するサービスクラス
    /// </summary>
    public class LayoutTemplateCacheCheckService : ILayoutTemplateCacheCheckService
    {
        private LayoutTemplateCacheStatus _layoutTemplateCacheStatus;

        /// <summary>
        ///  LayoutTemplateのキャッシュ状態
        /// </summary>
        public LayoutTemplateCacheStatus LayoutTemplateCacheStatus
        {
            get { return _layoutTemplateCacheStatus; }
            set { _layoutTemplateCacheStatus = value; }
        }

        /// <summary>
        /// LayoutTemplateのキャシュが完了するまで待機
        /// </summary>
        public void WaiteLayoutTemolateCached()
        {
            // Polls every 100 ms and pumps the Windows Forms message queue between checks, so the
            // status can change while the caller waits; it returns only once Cached is seen.
            while(LayoutTemplateCacheStatus != LayoutTemplateCacheStatus.Cached)
            {
                Thread.Sleep(100);
                Application.DoEvents();
            }
        }
    }
}
