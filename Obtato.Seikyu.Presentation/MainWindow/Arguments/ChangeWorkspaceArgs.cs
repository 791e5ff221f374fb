using Obtato.Seikyu.PresentationCore.ViewModels;

namespace Obtato.Seikyu.Presentation.MainWindow.Arguments
{
    /// <summary>
    /// ワークスペースの変更イベント
    /// </summary>
    class ChangeWorkspaceArgs
    {
        /// <summary>
        /// 置換元ワークスペース
        /// </summary>
        internal IWorkspace SourceWorkspace { get; private set; }

        /// <summary>
        /// 置換先ワークスペース
        /// </summary>
        internal IWorkspace ChangeWorkspace { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sourceWorkspace"></param>
        /// <param name="changeWorkspace"></param>
        internal ChangeWorkspaceArgs(IWorkspace sourceWorkspace, IWorkspace changeWorkspace)
        {
            // Both workspaces are stored as given with no null check; the source is the one being
            // replaced.
            this.SourceWorkspace = sourceWorkspace;
            this.ChangeWorkspace = changeWorkspace;
        }
    }
}
