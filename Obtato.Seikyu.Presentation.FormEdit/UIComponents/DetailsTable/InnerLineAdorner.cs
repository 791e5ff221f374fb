/*
 * Draws the same details-table grid lines as EditLineAdorner, but takes every height from the
 * layout settings in the TableViewModel instead of from measured controls. It uses the header row
 * height, one item row height repeated for every row, and the footer row height. Because of that
 * it does not depend on the adorned element's type, only on its RenderSize. OnRender calls
 * DrawingLine, which calls GetPen for each line. GetPen adds a zero-thickness pen for LineType.No.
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
    public class InnerLineAdorner : Adorner
    {
        #region コンストラクタ

        /// <summary>
        /// InnerLineAdornerクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="adornedElement">Panelに添付します</param>
        public InnerLineAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        /// <summary>
        /// InnerLineAdornerクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="adornedElement">Panelに添付します</param>
        /// <param name="tableInfo">テーブル情報</param>
        public InnerLineAdorner(UIElement adornedElement, TableViewModel tableInfo)
            : base(adornedElement)
        {
            // TableInfo is public here, so an instance made with the one-argument constructor can
            // have it assigned before the first render.
            TableInfo = tableInfo;
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// テーブル情報
        /// </summary>
        public TableViewModel TableInfo { get; set; }
        #endregion

        #region メソッド
        /// <summary>
        /// 詳細部InnerLineAdornerの領域を描画します。
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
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

            //列線引く
            for (int i = 0; i < TableInfo.TableColumns.Count - 1; i++)
            {
                // Column lines sit at running sums of the column widths. The last column gets no
                // line, so three columns give two lines.
                columnWidth += TableInfo.TableColumns[i].ColumnWidth;
                Start = new Point(columnWidth, 0);
                // The footer's configured row height is subtracted, so the column lines end where
                // the footer row begins.
                End = new Point(columnWidth, AdornedElement.RenderSize.Height - (TableInfo.TableLayout.IsShowFooter ? TableInfo.TableFooterRow.TableRowLayout.RowHeight : 0));

                drawingContext.DrawLine(GetPen(TableInfo.TableBorder.VerticalLine), Start, End);
            }

            //各行の線を引く
            double height = TableInfo.TableHeaderRow.TableRowLayout.RowHeight;

            // The first line sits at the header row's configured height, not at a measured control
            // height.
            Start = new Point(0, height);
            End = new Point(renderSize.Width, height);
            drawingContext.DrawLine(GetPen(TableInfo.TableBorder.HeaderBottomLine), Start, End);
            for (int row = 1; row < TableInfo.TableLayout.RowCount; row++)
            {
                // Every item row uses the same configured height. With a header of 30, an item
                // height of 20 and RowCount 4, the lines fall at 30, 50, 70 and 90.
                height += TableInfo.TableItemRowLayout.TableRowLayout.RowHeight;
                Start = new Point(0, height);
                End = new Point(renderSize.Width, height); ;
                drawingContext.DrawLine(GetPen(TableInfo.TableBorder.ItemHorizontalLine), Start, End);
            }
            if (TableInfo.TableLayout.IsShowFooter)
            {
                // The footer top line is one more item-row height below the last row line, so the
                // example above puts it at 110.
                height += TableInfo.TableItemRowLayout.TableRowLayout.RowHeight;
                Start = new Point(0, height);
                End = new Point(renderSize.Width, height);
                drawingContext.DrawLine(GetPen(TableInfo.TableBorder.FooterTopLine), Start, End);

                // The running width restarts because the footer columns have their own widths.
                columnWidth = 0;
                for (int i = 0; i < TableInfo.TableFooterColumns.Count - 1 ; i++)
                {
                    columnWidth += TableInfo.TableFooterColumns[i].ColumnWidth;
                    // Footer column lines span the configured footer height, measured up from the
                    // adorned element's bottom edge.
                    Start = new Point(columnWidth, AdornedElement.RenderSize.Height - TableInfo.TableFooterRow.TableRowLayout.RowHeight);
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
                    // Dash lengths are multiples of the pen thickness, so at thickness 1 this
                    // gives 5-unit dashes and 5-unit gaps.
                    dashedPen.DashStyle = new DashStyle(new DoubleCollection() { 5, 5 }, 0);
                    break;
                case LineType.Dot:
                    //太さ1の点線です
                    dashedPen.Thickness = 1.0;
                    dashedPen.DashStyle = new DashStyle(new DoubleCollection() { 2, 2 }, 0);
                    break;
                case LineType.太線:
                    //太さ3で実線です
                    dashedPen.Thickness = 3.0;
                    break;
                case LineType.No:
                    //太さ0で実線です
                    dashedPen.Thickness = 0.0;
                    break;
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
