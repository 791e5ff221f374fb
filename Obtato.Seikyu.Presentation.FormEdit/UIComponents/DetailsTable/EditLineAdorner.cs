/*
 * Draws the grid lines of the details table over a DetailsTablePanel. Column widths and line
 * styles come from a TableViewModel, while row heights come from the ActualHeight of the panel's
 * header, row and footer controls. OnRender hands all drawing to DrawingLine. DrawingLine draws
 * the vertical column lines, then the line under the header, then the item row lines, and, when
 * the footer is shown, the footer top line and the footer column lines. GetPen turns each
 * LineArgsViewModel into a Pen. TableInfo must be set before rendering, since DrawingLine reads it
 * on every render.
 */
using Obtato.Common.Core;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    /// <summary>
    /// 詳細部テーブル枠線クラス
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class EditLineAdorner : Adorner
    {
        #region コンストラクタ

        /// <summary>
        /// EditLineAdornerクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="adornedElement">Panelに添付します</param>
        public EditLineAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        /// <summary>
        /// EditLineAdornerクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="adornedElement">Panelに添付します</param>
        /// <param name="tableInfo">テーブル情報</param>
        public EditLineAdorner(UIElement adornedElement, TableViewModel tableInfo)
            : base(adornedElement)
        {
            // Only this constructor sets TableInfo, and its setter is protected, so the
            // one-argument constructor leaves it null unless a subclass assigns it.
            TableInfo = tableInfo;
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// テーブル情報
        /// </summary>
        protected TableViewModel TableInfo { get; set; }

        #endregion

        #region メソッド
        /// <summary>
        /// 詳細部EditLineAdornerの領域を描画します。
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing else is drawn; the whole adorner is the set of lines from DrawingLine.
            DrawingLine(drawingContext);
        }

        /// <summary>
        /// 線データを描画します。
        /// </summary>
        /// <param name="drawingContext">DrawingContext</param>
        private void DrawingLine(DrawingContext drawingContext)
        {
            double columnWidth = 0;
            Size renderSize = AdornedElement.RenderSize;

            Point Start = new Point();
            Point End = new Point();

            // Header, row and footer heights are read from this panel's controls, so the adorned
            // element has to be a DetailsTablePanel.
            DetailsTablePanel editPanel = AdornedElement as DetailsTablePanel;

            //列線引く
            for (int i = 0; i < TableInfo.TableColumns.Count - 1; i++)
            {
                // Each line sits at the running sum of the widths before it, and the loop stops
                // one column early, so no line follows the last column. For example, widths 100,
                // 50 and 80 give lines at x=100 and x=150.
                columnWidth += TableInfo.TableColumns[i].ColumnWidth;
                Start = new Point(columnWidth, 0);
                // With the footer shown, the column lines stop at the top of the footer control,
                // which gets its own column lines further down.
                End = new Point(columnWidth, AdornedElement.RenderSize.Height - (TableInfo.TableLayout.IsShowFooter ? editPanel.CustomFooterControl.ActualHeight : 0));

                drawingContext.DrawLine(GetPen(TableInfo.TableBorder.VerticalLine), Start, End);
            }

            //各行の線を引く
            double height = editPanel.CustomHeaderControl.ActualHeight;

            // The first horizontal line lies at the header control's actual height and uses the
            // header-bottom style.
            Start = new Point(0, height);
            End = new Point(renderSize.Width, height);
            drawingContext.DrawLine(GetPen(TableInfo.TableBorder.HeaderBottomLine), Start, End);
            for (int row = 1; row < TableInfo.TableLayout.RowCount; row++)
            {
                // Starting at index 1, each RowControls entry's actual height is added and a line
                // is drawn under it. With a header of 20, RowCount 3 and rows of 25, the lines
                // fall at 20, 45 and 70.
                height += editPanel.RowControls[row].ActualHeight;
                Start = new Point(0, height);
                End = new Point(renderSize.Width, height);
                drawingContext.DrawLine(GetPen(TableInfo.TableBorder.ItemHorizontalLine), Start, End);
            }
            if (TableInfo.TableLayout.IsShowFooter)
            {
                // The footer top line is placed one more row down, using the height of the
                // second-to-last entry in RowControls.
                height += editPanel.RowControls[editPanel.RowControls.Count - 2].ActualHeight;
                Start = new Point(0, height);
                End = new Point(renderSize.Width, height);
                drawingContext.DrawLine(GetPen(TableInfo.TableBorder.FooterTopLine), Start, End);

                // The running width restarts because the footer has its own column widths.
                columnWidth = 0;
                for (int i = 0; i < TableInfo.TableFooterColumns.Count - 1; i++)
                {
                    columnWidth += TableInfo.TableFooterColumns[i].ColumnWidth;
                    // Footer column lines run only from the top of the footer control to the
                    // bottom edge of the adorned element.
                    Start = new Point(columnWidth, AdornedElement.RenderSize.Height - editPanel.CustomFooterControl.ActualHeight);
                    End = new Point(columnWidth, AdornedElement.RenderSize.Height);

                    drawingContext.DrawLine(GetPen(TableInfo.TableBorder.VerticalLine), Start, End);
                }
            }

        }

        /// <summary>
        /// 線の設定情報に従ってPenのインスタンスを作って返します。
        /// </summary>
        /// <param name="lineArgs">LineArgsViewModel</param>
        /// <returns>Pen</returns>
        private Pen GetPen(LineArgsViewModel lineArgs)
        {
            //最後に定義色で線をひきます
            Pen dashedPen = new Pen();
            dashedPen.Brush = lineArgs.LineBrush;
            switch (lineArgs.LineType)
            {
                case LineType.Dash:
                    //太さ1の破線です
                    dashedPen.Thickness = 1.0;
                    // WPF measures dash lengths in multiples of the pen's thickness, so {5,5} at
                    // thickness 1 gives 5-unit dashes with 5-unit gaps, starting at offset 0.
                    dashedPen.DashStyle = new DashStyle(new DoubleCollection() { 5, 5 }, 0);
                    break;
                case LineType.Dot:
                    //太さ1の点線です
                    dashedPen.Thickness = 1.0;
                    // This has the same pattern as the dash, but with 2-unit marks and 2-unit
                    // gaps.
                    dashedPen.DashStyle = new DashStyle(new DoubleCollection() { 2, 2 }, 0);
                    break;
                case LineType.太線:
                    //太さ3で実線です
                    dashedPen.Thickness = 3.0;
                    break;
                // LineType.No has no case here, so it falls to the default and is drawn as a solid
                // line with a thickness of 1.
                default:
                    //太さ1で実線です
                    dashedPen.Thickness = 1.0;
                    break;
            }

            return dashedPen;
        }
        #endregion
    }
}
