using Obtato.Seikyu.PresentationCore.ViewModels;

namespace Obtato.Seikyu.Presentation.MainWindow.Arguments
{
    /// <summary>
    /// ワークスペース挿入イベント
    /// </summary>
    class InsertWorkspaceArgs
    {
        /// <summary>
        /// 追加されたワークスペース
        /// </summary>
        internal IWorkspace InsertWorkspace { get; private set; }

        /// <summary>
        /// 対象となったワークスペース
        /// </summary>
        internal IWorkspace TargetWorkspace { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="targetWorkspace"></param>
        /// <param name="insertWorkspace"></param>
        internal InsertWorkspaceArgs(IWorkspace targetWorkspace, IWorkspace insertWorkspace)
        {
            // The target is the workspace the insert relates to, and the insert is the one added;
            // neither is checked for null.
            this.TargetWorkspace = targetWorkspace;
            this.InsertWorkspace = insertWorkspace;
        }
    }
}
