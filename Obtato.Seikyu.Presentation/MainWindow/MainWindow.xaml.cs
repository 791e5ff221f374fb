/*
 * The window resolves its view model from the shared container and copies its normal-state bounds
 * back to it on closing. It also lets the user reorder workspace tabs by dragging headers. A
 * left-button press records the pressed header and the point. Moving that same header past the
 * system drag distance starts a drag that carries the header's workspace. Dropping it on a header
 * computes a new index and sends it through the mediator; the collection is not changed here.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Unity;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.MainWindow.Arguments;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.ViewModels;

namespace Obtato.Seikyu.Presentation.MainWindow
{
    /// <summary>
    /// Viewクラスのため
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class MainWindow
    {
        /// <summary>
        /// The DataContext is set before InitializeComponent so bindings resolve against the view
        /// model when the XAML loads.
        /// </summary>
        public MainWindow()
        {
            // ビューモデルを設定
            DataContext = UnitySingleton.Instance.Container.Resolve<MainWindowViewModel>();
            // Viewのコンポーネントを初期化
            InitializeComponent();
        }

        /// <summary>
        /// ウィンドウCloseイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var viewModel = DataContext as MainWindowViewModel;
            if (viewModel != null)
            {
                // RestoreBounds holds the normal-state size and position, so a maximized or
                // minimized window still saves usable values.
                viewModel.WindowWidth = RestoreBounds.Width;
                viewModel.WindowHeight = RestoreBounds.Height;
                viewModel.WindowTopPosition = RestoreBounds.Top;
                viewModel.WindowLeftPosition = RestoreBounds.Left;
            }
        }

        #region タブの移動

        /// <summary>
        /// 押したタブの見出しと、押した位置
        /// </summary>
        private object _pressedHeader;
        private Point _dragStartPoint;

        private void TabHeader_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedHeader = sender;
            _dragStartPoint = e.GetPosition(this);
        }

        /// <summary>
        /// 見出しを押したまま動かしたら、その見出しのタブ(ワークスペース)をドラッグする
        /// </summary>
        private void TabHeader_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var distance = e.GetPosition(this) - _dragStartPoint;
            // A drag starts only while the left button is held on the header that was pressed, and
            // once movement on either axis reaches the system minimum.
            if (e.LeftButton != MouseButtonState.Pressed || !ReferenceEquals(sender, _pressedHeader) ||
                (Math.Abs(distance.X) < SystemParameters.MinimumHorizontalDragDistance &&
                 Math.Abs(distance.Y) < SystemParameters.MinimumVerticalDragDistance))
            {
                return;
            }
            // Cleared so that later move events cannot start a second drag until a new press.
            _pressedHeader = null;
            var header = (FrameworkElement)sender;
            DragDrop.DoDragDrop(header, new DataObject(typeof(IWorkspace), header.DataContext), DragDropEffects.Move);
        }

        /// <summary>
        /// 落とした先のタブの位置へ移動する(右へ動かすときはそのタブの後ろ、左へ動かすときは前に入る)
        /// </summary>
        private void TabHeader_Drop(object sender, DragEventArgs e)
        {
            var source = e.Data.GetData(typeof(IWorkspace)) as IWorkspace;
            // A drop whose data carries no workspace is ignored.
            if (source == null)
            {
                return;
            }
            var workspaces = ((MainWindowViewModel)DataContext).Workspaces;
            var targetIndex = workspaces.IndexOf((IWorkspace)((FrameworkElement)sender).DataContext);
            // With tabs A, B, C, D, dragging A (0) onto C (2) gives 3, and dragging D (3) onto B
            // (1) gives 1. Dropping a tab on itself gives its own index.
            var moveIndex = workspaces.IndexOf(source) < targetIndex ? targetIndex + 1 : targetIndex;
            Mediator.Instance.NotifyColleagues(MediatorMessages.MOVE_WORKSPACE_MESSAGE, new MoveWorkspaceArgs(source, moveIndex));
        }

        #endregion
    }
}
