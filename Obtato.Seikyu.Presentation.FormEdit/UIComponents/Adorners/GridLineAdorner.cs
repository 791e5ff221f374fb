/*
 * Overlays light grey half-unit grid lines on the adorned element, spaced by the LayoutCanvas grid
 * units.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.Adorners
{
    [CoverageExclusive("Viewクラスのため")]
    public class GridLineAdorner : Adorner
    {
        public GridLineAdorner(UIElement adornedELement) : base(adornedELement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var pen = new Pen(Brushes.LightGray, 0.5);

            // Lines start at 0 and stop before the edge: with ActualHeight 100 and a unit of 10,
            // lines fall at 0 through 90, ten in all. A new pen is made on each render.
            for (double y = 0; y < this.ActualHeight; y += LayoutCanvas.GridLineUnitY)
            {
                drawingContext.DrawLine(pen, new Point(0, y), new Point(this.ActualWidth, y));
            }

            for (double x = 0; x < this.ActualWidth; x += LayoutCanvas.GridLineUnitX)
            {
                drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, this.ActualHeight));
            }
        }

    }
}
