/*
 * Carries one workspace tab move as two values that are set once in the constructor and cannot
 * change afterwards.
 */
using Obtato.Seikyu.PresentationCore.ViewModels;

namespace Obtato.Seikyu.Presentation.MainWindow.Arguments
{
    /// <summary>
    /// タブ移動の引数: 移動するワークスペースと、移動先の挿入位置(移動前の並びで数える)。
    /// </summary>
    public class MoveWorkspaceArgs
    {
        public IWorkspace SourceWorkspace { get; private set; }

        public int MoveIndex { get; private set; }

        public MoveWorkspaceArgs(IWorkspace sourceWorkspace, int moveIndex)
        {
            this.SourceWorkspace = sourceWorkspace;
            // The index is stored as given; this class does not check it against the number of
            // tabs.
            this.MoveIndex = moveIndex;
        }
    }
}
