/*
 * Provides the item that sits on the layout-editing canvas, and keeps its selection state in step
 * with its view model. A left-button press asks the enclosing LayoutCanvas to change the
 * selection, and the canvas sets IsSelected on this control. The property callback then copies
 * that value to the ISelectable DataContext. The template stacks the content, one move thumb and
 * eight resize thumbs that show only while the item is selected. Delete walks up the visual tree
 * to the nearest container that can remove children.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Obtato.Common.Core;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents
{
    /// <summary>
    /// レイアウト編集のキャンバスに置かれるコントロール。クリックで選択され、選択中は
    /// MoveThumb で移動、四隅と四辺の ResizeThumb で大きさを変えられる。
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class LayoutItem : ContentControl
    {
        /// <summary>
        /// Registered two-way by default, so a binding to a view-model flag updates in both
        /// directions. The change callback forwards every new value to OnIsSelectedChanged.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(LayoutItem),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((LayoutItem)d).OnIsSelectedChanged((bool)e.NewValue)));

        /// <summary>
        /// 選択されているかどうか
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public LayoutItem()
        {
            // The item is not focusable, so clicks do not take keyboard focus here. The canvas is
            // focused explicitly at the end of OnPreviewMouseLeftButtonDown instead.
            this.Focusable = false;
            // CreateTemplate is virtual, so an override in a derived class runs here, before that
            // derived class's own constructor body.
            this.Template = this.CreateTemplate();
        }

        /// <summary>
        /// 選択した時に選択中のコントロールとして扱うビューモデル
        /// </summary>
        internal virtual ISelectable SelectionTarget
        {
            // Null when the DataContext does not implement ISelectable; in that case selection
            // changes are not copied anywhere.
            get { return this.DataContext as ISelectable; }
        }

        /// <summary>
        /// この要素を持っている入れ物 (表など) から削除する
        /// </summary>
        public void Delete()
        {
            // Starts at the visual parent and asks only the first IChildRemoveableContainer found.
            // If no such ancestor exists up to the root, nothing is removed.
            var current = VisualTreeHelper.GetParent(this);
            while (current != null)
            {
                var container = current as IChildRemoveableContainer;
                if (container != null)
                {
                    container.Remove(this);
                    return;
                }
                current = VisualTreeHelper.GetParent(current);
            }
        }

        protected virtual void OnIsSelectedChanged(bool isSelected)
        {
            var target = this.SelectionTarget;
            // Skips the write when the view model already holds the value, so a change that came
            // from the view model is not written back to it.
            if (target != null && target.IsSelected != isSelected)
            {
                target.IsSelected = isSelected;
            }
        }

        /// <summary>
        /// The tunneling preview event reaches this item before its thumbs and content, so the
        /// selection is updated before they handle the same press.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            var canvas = LayoutCanvas.GetCanvasFrom(this);
            // Outside a canvas, the press changes neither the selection nor the focus.
            if (canvas == null)
            {
                return;
            }

            // Ctrl か Shift を押しながらのクリックは選択の追加と解除、それ以外は選択し直し
            bool additive = (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != ModifierKeys.None;
            // Example: Ctrl-click on a selected item removes only that item from the selection.
            // Shift-click on an unselected item adds it and keeps the others selected.
            if (additive)
            {
                if (this.IsSelected)
                {
                    canvas.Deselect(this);
                }
                else
                {
                    canvas.Select(this, true);
                }
            }
            else if (!this.IsSelected)
            {
                canvas.Select(this, false);
            }
            // The canvas takes keyboard focus after every press, including presses that left the
            // selection unchanged.
            canvas.Focus();
        }

        /// <summary>
        /// 中身、移動用のつまみ、サイズ変更用のつまみ (選択中だけ表示) からなるテンプレートを作る
        /// </summary>
        protected virtual ControlTemplate CreateTemplate()
        {
            // Grid children overlap in one cell and are hit-tested from the last added downward.
            // The content is at the bottom, the move thumb above it, and the resize thumbs on top,
            // so at edges and corners the resize thumbs get the mouse first.
            var template = new ControlTemplate(typeof(LayoutItem));
            var grid = new FrameworkElementFactory(typeof(Grid));

            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            grid.AppendChild(presenter);

            // MoveThumb and ResizeThumb get the LayoutItem itself as their DataContext, not the
            // item's view model.
            var self = new Binding { RelativeSource = RelativeSource.TemplatedParent };
            // False becomes Collapsed, so while the item is unselected the resize thumbs are
            // neither drawn nor hit.
            var visibleWhenSelected = new Binding("IsSelected")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter(),
            };

            var move = new FrameworkElementFactory(typeof(MoveThumb));
            move.SetBinding(FrameworkElement.DataContextProperty, self);
            move.SetValue(FrameworkElement.CursorProperty, Cursors.SizeAll);
            // 表と左詰めパネルは中のセルや部品をクリック、ドロップできるように、縁だけを移動用のつまみにする
            move.SetBinding(Control.TemplateProperty, new Binding("Content")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new MoveThumbTemplateConverter(),
            });
            grid.AppendChild(move);

            // One template instance is shared by all eight resize thumbs.
            var resizeTemplate = CreateThumbTemplate(Brushes.DodgerBlue);
            // The four edge thumbs are added before the four corner thumbs, so a corner thumb lies
            // above the edges where they overlap.
            AddResizeThumb(grid, self, visibleWhenSelected, resizeTemplate, VerticalAlignment.Top, HorizontalAlignment.Stretch, Cursors.SizeNS);
            AddResizeThumb(grid, self, visibleWhenSelected, resizeTemplate, VerticalAlignment.Bottom, HorizontalAlignment.Stretch, Cursors.SizeNS);
            AddResizeThumb(grid, self, visibleWhenSelected, resizeTemplate, VerticalAlignment.Stretch, HorizontalAlignment.Left, Cursors.SizeWE);
            AddResizeThumb(grid, self, visibleWhenSelected, resizeTemplate, VerticalAlignment.Stretch, HorizontalAlignment.Right, Cursors.SizeWE);
            AddResizeThumb(grid, self, visibleWhenSelected, resizeTemplate, VerticalAlignment.Top, HorizontalAlignment.Left, Cursors.SizeNWSE);
            AddResizeThumb(grid, self, visibleWhenSelected, resizeTemplate, VerticalAlignment.Top, HorizontalAlignment.Right, Cursors.SizeNESW);
            AddResizeThumb(grid, self, visibleWhenSelected, resizeTemplate, VerticalAlignment.Bottom, HorizontalAlignment.Left, Cursors.SizeNESW);
            AddResizeThumb(grid, self, visibleWhenSelected, resizeTemplate, VerticalAlignment.Bottom, HorizontalAlignment.Right, Cursors.SizeNWSE);

            template.VisualTree = grid;
            return template;
        }

        /// <summary>
        /// A size is fixed to 5 only on an axis aligned to a side; on a Stretch axis the thumb
        /// spans the whole item. For example, Top with Stretch gives a full-width strip 5 high, and
        /// Top with Left gives a 5 by 5 square.
        /// </summary>
        private static void AddResizeThumb(FrameworkElementFactory grid, Binding self, Binding visibility, ControlTemplate template,
            VerticalAlignment vertical, HorizontalAlignment horizontal, Cursor cursor)
        {
            var thumb = new FrameworkElementFactory(typeof(ResizeThumb));
            thumb.SetBinding(FrameworkElement.DataContextProperty, self);
            thumb.SetBinding(UIElement.VisibilityProperty, visibility);
            thumb.SetValue(FrameworkElement.VerticalAlignmentProperty, vertical);
            thumb.SetValue(FrameworkElement.HorizontalAlignmentProperty, horizontal);
            thumb.SetValue(FrameworkElement.CursorProperty, cursor);
            thumb.SetValue(Control.TemplateProperty, template);
            if (vertical != VerticalAlignment.Stretch)
            {
                thumb.SetValue(FrameworkElement.HeightProperty, 5d);
            }
            if (horizontal != HorizontalAlignment.Stretch)
            {
                thumb.SetValue(FrameworkElement.WidthProperty, 5d);
            }
            grid.AppendChild(thumb);
        }

        private static ControlTemplate CreateThumbTemplate(Brush fill)
        {
            // The Transparent fill used by the whole-area move thumb is invisible but still
            // hit-testable, because the fill brush is not null.
            var template = new ControlTemplate(typeof(System.Windows.Controls.Primitives.Thumb));
            var rectangle = new FrameworkElementFactory(typeof(System.Windows.Shapes.Rectangle));
            rectangle.SetValue(System.Windows.Shapes.Shape.FillProperty, fill);
            template.VisualTree = rectangle;
            return template;
        }

        /// <summary>
        /// 移動用のつまみのテンプレート。中身が表か左詰めパネルなら縁 (透明な線) だけ、それ以外は全面 (透明な塗り)
        /// </summary>
        private class MoveThumbTemplateConverter : IValueConverter
        {
            /// <summary>
            /// Both templates are static, so every LayoutItem shares them.
            /// </summary>
            private static readonly ControlTemplate WholeTemplate = CreateThumbTemplate(Brushes.Transparent);
            private static readonly ControlTemplate EdgeTemplate = CreateEdgeTemplate();

            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The binding is on Content, so replacing the content re-evaluates this and
                // switches the shape of the move thumb.
                return value is TableViewModel || value is LeftAlignPanelViewModel ? EdgeTemplate : WholeTemplate;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The binding that uses this converter only reads from Content, so conversion back
                // is never supported.
                throw new System.NotSupportedException();
            }

            private static ControlTemplate CreateEdgeTemplate()
            {
                // 塗りの無い Shape は線の上だけが当たり判定になる。線は 8 (選択中は外側の 5 がサイズ変更のつまみ)
                var template = new ControlTemplate(typeof(System.Windows.Controls.Primitives.Thumb));
                var rectangle = new FrameworkElementFactory(typeof(System.Windows.Shapes.Rectangle));
                rectangle.SetValue(System.Windows.Shapes.Shape.StrokeProperty, Brushes.Transparent);
                rectangle.SetValue(System.Windows.Shapes.Shape.StrokeThicknessProperty, 8d);
                template.VisualTree = rectangle;
                return template;
            }
        }
    }
}
