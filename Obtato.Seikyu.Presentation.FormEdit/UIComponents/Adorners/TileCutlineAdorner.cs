/*
 * Draws dashed black lines that split the adorned element into a Cols by Rows grid of equal tiles.
 * Cols and Rows are dependency properties that default to 1, and a value of 1 draws no line.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.Adorners
{
    [CoverageExclusive("Viewクラスのため")]
    public class TileCutlineAdorner : Adorner
    {

        public static readonly DependencyProperty ColsProperty =
            DependencyProperty.Register("Cols",
                              typeof(int),
                                  typeof(TileCutlineAdorner),
                          new UIPropertyMetadata(1));

        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register("Rows",
                              typeof(int),
                                  typeof(TileCutlineAdorner),
                          new UIPropertyMetadata(1));

        public TileCutlineAdorner(UIElement adornedELement)
            : base(adornedELement)
        {
        }

        public int Cols
        {
            get { return (int)GetValue(ColsProperty); }
            set { SetValue(ColsProperty, value); }
        }

        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }

        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var pen = new Pen(Brushes.Black, 1);
            pen.DashStyle = DashStyles.Dash;

            // Each cell gets an equal share: ActualWidth 300 with Cols 3 gives 100, and lines are
            // drawn at 100 and 200.
            double unitColor = this.ActualWidth / this.Cols;
            double unitRow = this.ActualHeight / this.Rows;

            // Starting at 1 and stopping before Cols draws only the inner lines, Cols minus 1 of
            // them, and leaves the outer edges bare. With Cols of 1 or less, nothing is drawn.
            for (int col = 1; col < this.Cols; col++)
            {
                double x = unitColor * col;
                drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, this.ActualHeight));
            }

            // Rows follow the same rule, drawing horizontal lines at multiples of the row height.
            for (int row = 1; row < this.Rows; row++)
            {
                double y = unitRow * row;
                drawingContext.DrawLine(pen, new Point(0, y), new Point(this.ActualWidth, y));
            }

        }

    }
}
