/*
 * Starts a drag-and-drop of a toolbox part once the left button is held and the mouse has moved
 * far enough. The press handler records a start point. The move handler compares each later
 * position against it, and clears it on release or once a drag begins. It then wraps the element
 * and its view model in a copy-only data object.
 */
using System;
using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents;
using Unity;
using Obtato.Common.Core;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウトエディタのレイアウトタブのview
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class LayoutEditorLayoutTabView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LayoutEditorLayoutTabView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ツールボックスのドラッグデータの形式名 (LayoutCanvas と EditorTableRow が受け取る)
        /// </summary>
        private const string ToolBoxItemFormat = "ToolBoxItem";

        /// <summary>
        /// 左ボタンを押した位置 (ドラッグの開始判定に使う)
        /// </summary>
        private Point? _dragStartPoint;

        /// <summary>
        /// 左ボタンを押した位置を覚える
        /// </summary>
        private void ToolBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to the ToolBox, so later moves are compared in the
            // same coordinates.
            _dragStartPoint = e.GetPosition(this.ToolBox);
        }

        /// <summary>
        /// 部品の上で左ボタンを押したままシステムのドラッグ距離を超えて動かしたら、その部品のドラッグを始める。
        /// フォルダーはドラッグしない。
        /// </summary>
        private void ToolBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A move without the button held, or with no recorded press, cancels any pending drag.
            if (e.LeftButton != MouseButtonState.Pressed || _dragStartPoint == null)
            {
                _dragStartPoint = null;
                return;
            }

            var position = e.GetPosition(this.ToolBox);
            // The drag waits only while both axes stay under the system threshold. For example,
            // with a threshold of 4, moving 5 right and 0 down starts the drag.
            if (Math.Abs(position.X - _dragStartPoint.Value.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(position.Y - _dragStartPoint.Value.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            var element = e.OriginalSource as FrameworkElement;
            // The part is found through the DataContext of the element under the pointer. If none
            // is found, the start point is kept, so the drag can still begin once the pointer is
            // over a part.
            var item = element != null ? element.DataContext as DragSourceControlViewModel : null;
            if (item == null || item.IsDirectory)
            {
                return;
            }

            // Cleared before the drag begins, so the same press cannot start another drag.
            _dragStartPoint = null;
            var data = new DataObject(ToolBoxItemFormat, new ToolBoxItemDragArgs(element, item));
            // The drop target receives the args under the ToolBoxItem format and may only copy.
            DragDrop.DoDragDrop(element, data, DragDropEffects.Copy);
        }
    }
}
