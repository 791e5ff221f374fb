/*
 * Draws a border whose four sides and four corners each have their own brush and line type,
 * painted in OnRender beneath the content. Each corner is drawn after the sides as two 5-unit
 * strokes from its corner point, so a corner style covers the ends of the adjoining sides. Setting
 * ContentFitting rebuilds the template: Shrink wraps the content presenter in a down-only Viewbox,
 * and any other mode shows the content unscaled. The line properties are plain properties without
 * change notification, and they are read when the element renders.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Obtato.Common.Core;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents
{
    /// <summary>
    /// 四辺と四隅の線をそれぞれの色と線種で描く枠。ContentFitting が Shrink なら、
    /// 枠に収まらない中身を縮めて表示する。
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class RichBorder : ContentControl
    {
        /// <summary>
        /// 隅の線の長さ
        /// </summary>
        private const double CornerLength = 5d;

        /// <summary>
        /// Every side and corner starts with no line, and every brush starts null. Either of these
        /// alone suppresses drawing.
        /// </summary>
        public RichBorder()
        {
            this.LeftLineStyle = LineType.No;
            this.TopLineStyle = LineType.No;
            this.RightLineStyle = LineType.No;
            this.BottomLineStyle = LineType.No;
            this.TopLeftCornerStyle = LineType.No;
            this.TopRightCornerStyle = LineType.No;
            this.BottomRightCornerStyle = LineType.No;
            this.BottomLeftCornerStyle = LineType.No;
        }

        private AdjustMode _contentFitting;

        /// <summary>
        /// 中身を枠に合わせる方法
        /// </summary>
        public AdjustMode ContentFitting
        {
            get { return _contentFitting; }
            set
            {
                _contentFitting = value;
                // Only this setter assigns a template, and it builds a new one on every set, even
                // when the value is unchanged.
                this.Template = CreateTemplate(value);
            }
        }

        public Brush LeftLineBrush { get; set; }
        public Brush TopLineBrush { get; set; }
        public Brush RightLineBrush { get; set; }
        public Brush BottomLineBrush { get; set; }
        public Brush TopLeftCornerBrush { get; set; }
        public Brush TopRightCornerBrush { get; set; }
        public Brush BottomRightCornerBrush { get; set; }
        public Brush BottomLeftCornerBrush { get; set; }

        public LineType LeftLineStyle { get; set; }
        public LineType TopLineStyle { get; set; }
        public LineType RightLineStyle { get; set; }
        public LineType BottomLineStyle { get; set; }
        public LineType TopLeftCornerStyle { get; set; }
        public LineType TopRightCornerStyle { get; set; }
        public LineType BottomRightCornerStyle { get; set; }
        public LineType BottomLeftCornerStyle { get; set; }

        private static ControlTemplate CreateTemplate(AdjustMode mode)
        {
            var template = new ControlTemplate(typeof(RichBorder));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            if (mode == AdjustMode.Shrink)
            {
                var viewbox = new FrameworkElementFactory(typeof(Viewbox));
                // DownOnly shrinks content to fit but never enlarges it. For example, 200-wide
                // content in a 100-wide border is drawn at half size, while 50-wide content stays
                // at 50.
                viewbox.SetValue(Viewbox.StretchDirectionProperty, StretchDirection.DownOnly);
                viewbox.AppendChild(presenter);
                template.VisualTree = viewbox;
            }
            else
            {
                template.VisualTree = presenter;
            }
            return template;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The background is painted here because the templates contain only the presenter.
            // OnRender output lies beneath child visuals, so the content stays on top of the
            // background and the lines.
            base.OnRender(drawingContext);
            var size = this.RenderSize;
            if (this.Background != null)
            {
                drawingContext.DrawRectangle(this.Background, null, new Rect(size));
            }

            // The lines run exactly along the render bounds, and a pen is centred on its line. A
            // 1-wide pen is therefore half outside the element, and a 3-wide pen extends 1.5
            // beyond the bounds.
            var topLeft = new Point(0, 0);
            var topRight = new Point(size.Width, 0);
            var bottomRight = new Point(size.Width, size.Height);
            var bottomLeft = new Point(0, size.Height);

            DrawLine(drawingContext, this.LeftLineBrush, this.LeftLineStyle, topLeft, bottomLeft);
            DrawLine(drawingContext, this.TopLineBrush, this.TopLineStyle, topLeft, topRight);
            DrawLine(drawingContext, this.RightLineBrush, this.RightLineStyle, topRight, bottomRight);
            DrawLine(drawingContext, this.BottomLineBrush, this.BottomLineStyle, bottomLeft, bottomRight);

            // 隅は辺の端の短い部分を隅の線で描き直す
            DrawCorner(drawingContext, this.TopLeftCornerBrush, this.TopLeftCornerStyle, topLeft, 1, 1);
            DrawCorner(drawingContext, this.TopRightCornerBrush, this.TopRightCornerStyle, topRight, -1, 1);
            DrawCorner(drawingContext, this.BottomRightCornerBrush, this.BottomRightCornerStyle, bottomRight, -1, -1);
            DrawCorner(drawingContext, this.BottomLeftCornerBrush, this.BottomLeftCornerStyle, bottomLeft, 1, -1);
        }

        /// <summary>
        /// directionX and directionY are +1 or -1 and point from the corner into the box. For the
        /// bottom-right corner of a 100 by 40 box, the strokes run from (100,40) to (95,40) and
        /// from (100,40) to (100,35).
        /// </summary>
        private static void DrawCorner(DrawingContext drawingContext, Brush brush, LineType lineType, Point corner, int directionX, int directionY)
        {
            DrawLine(drawingContext, brush, lineType, corner, new Point(corner.X + directionX * CornerLength, corner.Y));
            DrawLine(drawingContext, brush, lineType, corner, new Point(corner.X, corner.Y + directionY * CornerLength));
        }

        private static void DrawLine(DrawingContext drawingContext, Brush brush, LineType lineType, Point start, Point end)
        {
            // When CreatePen returns null, the line is not drawn at all.
            var pen = CreatePen(brush, lineType);
            if (pen != null)
            {
                drawingContext.DrawLine(pen, start, end);
            }
        }

        /// <summary>
        /// 線種に合うペンを作る。線なしか色が無ければ null。
        /// </summary>
        private static Pen CreatePen(Brush brush, LineType lineType)
        {
            if (brush == null || lineType == LineType.No)
            {
                return null;
            }

            // A line type not matched below keeps this solid pen, 1 wide.
            var pen = new Pen(brush, 1d);
            switch (lineType)
            {
                case LineType.Dash:
                    // Dash lengths are multiples of the pen thickness. At width 1, the values 5
                    // and 5 give 5-unit dashes separated by 5-unit gaps.
                    pen.DashStyle = new DashStyle(new DoubleCollection { 5, 5 }, 0);
                    break;
                case LineType.LongDash:
                    pen.DashStyle = new DashStyle(new DoubleCollection { 10, 5 }, 0);
                    break;
                case LineType.Dot:
                    pen.DashStyle = new DashStyle(new DoubleCollection { 2, 2 }, 0);
                    break;
                // LineType.太線 keeps the solid pattern and only changes the width to 3.
                case LineType.太線:
                    pen.Thickness = 3d;
                    break;
            }
            return pen;
        }
    }
}
