/*
 * Builds one row of the details table as a Grid from a row ViewModel, with one grid row per
 * section and one grid column per distinct column number. Each cell becomes a Border that holds a
 * ContentPresenter; the Border's background and the presenter's content are bound to the cell
 * ViewModel. Cells lists those Borders in section-then-column order, and RefreshCellTemplate
 * depends on that Border-around-ContentPresenter shape. The IsSelected property and the Loaded
 * event both call UpdateSelectAdorner, which adds or removes the single selection frame on the
 * row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Obtato.Common.Core;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    /// <summary>
    /// 詳細部テーブルの1行（見出し行・明細行・フッター行）。
    /// セルを列番号の列、セクション番号の行に並べます。DataContext は行のViewModelです。
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class DetailsTableRow : Grid
    {
        #region IsSelected

        /// <summary>
        /// Every change of this value goes through OnIsSelectedChanged to UpdateSelectAdorner, so
        /// the frame follows the value.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
                "IsSelected", typeof(bool), typeof(DetailsTableRow), new FrameworkPropertyMetadata(false, OnIsSelectedChanged));

        /// <summary>
        /// 行が選択されているか（選択中は選択行枠を表示します）
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var row = (DetailsTableRow)sender;
            row.UpdateSelectAdorner();
        }

        #endregion

        /// <summary>
        /// 選択行枠
        /// </summary>
        private SelectRowAdorner selectAdorner;

        /// <summary>
        /// DetailsTableRowクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="row">行のViewModel</param>
        /// <param name="rowIndex">テーブル内の行番号</param>
        /// <param name="cellTemplateSelector">セルの入力コントロールのテンプレート選択</param>
        public DetailsTableRow(TableRowViewModel row, int rowIndex, DataTemplateSelector cellTemplateSelector)
        {
            // DataContext, RowIndex and Cells are set before the null check, so a row built from a
            // null ViewModel still has an empty, non-null Cells list.
            DataContext = row;
            RowIndex = rowIndex;
            Cells = new List<FrameworkElement>();
            // The adorner layer can't be found until the row is in a visual tree, so a selection
            // set before loading only takes effect here.
            Loaded += (s, e) => UpdateSelectAdorner();

            // With no ViewModel or no cells, the grid gets no row or column definitions and no
            // children.
            if (row == null || row.TableCells == null)
            {
                return;
            }

            // 行の高さはセクション数で等分します
            int sectionCount = row.TableRowLayout != null && row.TableRowLayout.SectionCount > 0 ? row.TableRowLayout.SectionCount : 1;
            // With no layout, the height is 0 and every section row collapses to zero height.
            double rowHeight = row.TableRowLayout != null ? row.TableRowLayout.RowHeight : 0;
            for (int i = 0; i < sectionCount; i++)
            {
                // Each section gets an equal share, e.g. RowHeight 60 with 3 sections gives three
                // rows of 20 px.
                RowDefinitions.Add(new RowDefinition() { Height = new GridLength(rowHeight / sectionCount, GridUnitType.Pixel) });
            }

            // 列は列番号順に並べ、幅は最初のセルの幅を使います
            var columnIndexes = row.TableCells.Select(cell => ColumnIndexOf(cell)).Distinct().OrderBy(index => index).ToList();
            foreach (var columnIndex in columnIndexes)
            {
                // A column's width comes from the first cell with that column number in TableCells
                // order; widths of later cells in the same column are ignored.
                var first = row.TableCells.First(cell => ColumnIndexOf(cell) == columnIndex);
                ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(first.ColumnWidth, GridUnitType.Pixel) });
            }

            // Because of this ordering, Cells and Children both come out section by section, and
            // left to right within a section.
            foreach (var cell in row.TableCells.OrderBy(cell => cell.SectionIndex).ThenBy(cell => ColumnIndexOf(cell)))
            {
                var border = new Border() { DataContext = cell };
                // The background follows later changes to the cell's Background because the
                // binding is OneWay from the cell.
                border.SetBinding(Border.BackgroundProperty, new Binding("Background") { Source = cell, Mode = BindingMode.OneWay });

                // The selector picks the input template from the InputControl content;
                // RefreshCellTemplate later finds this presenter as the Border's Child.
                var presenter = new ContentPresenter() { ContentTemplateSelector = cellTemplateSelector };
                presenter.SetBinding(ContentPresenter.ContentProperty, new Binding("InputControl") { Source = cell, Mode = BindingMode.OneWay });
                border.Child = presenter;

                // A SectionIndex past the last section is put in the last row, e.g. SectionIndex 5
                // with 3 sections goes to grid row 2.
                Grid.SetRow(border, cell.SectionIndex < sectionCount ? cell.SectionIndex : sectionCount - 1);
                // The cell's column number is turned into its position among the sorted distinct
                // numbers, e.g. numbers {0, 2, 5} put a cell of column 5 in grid column 2.
                Grid.SetColumn(border, columnIndexes.IndexOf(ColumnIndexOf(cell)));
                Children.Add(border);
                Cells.Add(border);
            }
        }

        /// <summary>
        /// テーブル内の行番号（0:見出し行）
        /// </summary>
        public int RowIndex { get; private set; }

        /// <summary>
        /// セルの表示要素（セクション順、列順）。各要素の DataContext はセルのViewModelです。
        /// </summary>
        public List<FrameworkElement> Cells { get; private set; }

        /// <summary>
        /// セルの列番号を取得します。
        /// </summary>
        public static int ColumnIndexOf(TableCellViewModel cell)
        {
            // Cells with no Column count as column 0 and share that grid column.
            return cell.Column != null ? cell.Column.ColumnIndex : 0;
        }

        /// <summary>
        /// セルのテンプレートを選び直します（編集中かどうかでテンプレートが変わるため）。
        /// </summary>
        public static void RefreshCellTemplate(FrameworkElement cellElement)
        {
            // Any element not shaped as Border → ContentPresenter, as the constructor builds it,
            // is left as it is.
            var border = cellElement as Border;
            var presenter = border != null ? border.Child as ContentPresenter : null;
            if (presenter == null)
            {
                return;
            }
            var selector = presenter.ContentTemplateSelector;
            // Setting the same selector again would not count as a change, so clearing it first
            // makes the presenter pick its template again for the current content.
            presenter.ContentTemplateSelector = null;
            presenter.ContentTemplateSelector = selector;
        }

        private void UpdateSelectAdorner()
        {
            // Before the row is loaded there is no layer, so nothing happens; the Loaded handler
            // calls this again.
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }

            // The null checks keep at most one frame per row, so repeated calls with the same
            // IsSelected add or remove nothing.
            if (IsSelected && selectAdorner == null)
            {
                selectAdorner = new SelectRowAdorner(this);
                layer.Add(selectAdorner);
            }
            else if (!IsSelected && selectAdorner != null)
            {
                layer.Remove(selectAdorner);
                selectAdorner = null;
            }
        }
    }
}
