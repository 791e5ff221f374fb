/*
 * Makes table parts (cells, row headers, column headers) selectable on the layout canvas without
 * move or resize handles. SelectionTarget decides what the canvas reports as selected:
 * SelectionContent first, then DataContext or Content depending on a flag. Deletion comes from the
 * Delete key, or from an optional context menu that wraps the delete in the canvas's begin/end
 * record commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obtato.Common.Core;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.EditorTable
{
    /// <summary>
    /// 表の中 (セル、行見出し、列見出し) に置く選択要素。キャンバス上の LayoutItem と同じく選択できるが、
    /// 移動やサイズ変更のつまみは持たない。
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class LayoutContainerItem : LayoutItem
    {
        /// <summary>
        /// 選択した時に選択中のコントロールとして扱う物 (設定されていればこれが優先)
        /// </summary>
        public object SelectionContent { get; set; }

        /// <summary>
        /// true なら DataContext を選択対象にする (SelectionContent が無い時)
        /// </summary>
        public bool IsUseDataContextForSelection { get; set; }

        /// <summary>
        /// 削除できるかどうか
        /// </summary>
        public bool CanDelete { get; set; }

        /// <summary>
        /// Backing field for IsUseDefaultContextMenu; the setter also replaces ContextMenu.
        /// </summary>
        private bool _isUseDefaultContextMenu;

        /// <summary>
        /// 既定の右クリックメニュー (削除) を使うかどうか
        /// </summary>
        public bool IsUseDefaultContextMenu
        {
            get { return _isUseDefaultContextMenu; }
            set
            {
                _isUseDefaultContextMenu = value;
                if (value)
                {
                    // Each time true is set, a new menu is built and replaces whatever ContextMenu
                    // was there before.
                    var menu = new ContextMenu();
                    var delete = new MenuItem { Header = "削除" };
                    delete.Click += (s, e) =>
                    {
                        // The canvas is looked up at click time. Outside a canvas, the delete
                        // still runs but is not wrapped in record commands.
                        var canvas = LayoutCanvas.GetCanvasFrom(this);
                        // Begin and End around Delete make the removal one recorded change.
                        if (canvas != null) canvas.ExecuteBeginRecordChangesCommand();
                        this.Delete();
                        if (canvas != null) canvas.ExecuteEndRecordChangesCommand();
                    };
                    // The enabled state is read each time the menu opens, so later changes to
                    // CanDelete are reflected.
                    menu.Opened += (s, e) => delete.IsEnabled = this.CanDelete;
                    menu.Items.Add(delete);
                    this.ContextMenu = menu;
                }
                else
                {
                    this.ContextMenu = null;
                }
            }
        }

        /// <summary>
        /// The canvas uses this value to publish SelectedControls and to match a ViewModel
        /// selection back onto items.
        /// </summary>
        internal override ISelectable SelectionTarget
        {
            get
            {
                if (this.SelectionContent != null)
                {
                    // A SelectionContent that is not ISelectable gives null here, with no fallback
                    // to DataContext or Content. PublishSelection drops null targets.
                    return this.SelectionContent as ISelectable;
                }
                return (this.IsUseDataContextForSelection ? this.DataContext : this.Content) as ISelectable;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // The key only deletes when the item is both deletable and selected; Handled keeps the
            // key from going on to parent elements.
            if (e.Key == Key.Delete && this.CanDelete && this.IsSelected)
            {
                this.Delete();
                e.Handled = true;
            }
        }

        protected override ControlTemplate CreateTemplate()
        {
            // The template is only a Border with the templated Background around a
            // ContentPresenter, so no move or resize thumbs appear.
            var template = new ControlTemplate(typeof(LayoutContainerItem));
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            template.VisualTree = border;
            return template;
        }
    }
}
