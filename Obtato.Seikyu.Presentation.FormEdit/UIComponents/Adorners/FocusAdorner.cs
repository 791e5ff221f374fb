/*
 * Draws a yellow 3-unit rectangle outline over the element it adorns, marking the element that
 * holds focus. The pen is built once in the constructor and reused on every render. A WPF stroke
 * is centred on the rectangle's edge, so half of it lies outside the element's render size.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.Adorners
{
    /// <summary>
    /// フォーカスを保持している要素に使用するAdrner
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class FocusAdorner : Adorner
    {
        //指定する太さ
        private const double Thickness = 3.0;

        //描画に使用するペン
        private Pen _pen;

        //ボーダー色
        private Brush _borderBrush = Brushes.Yellow;

        public FocusAdorner(UIElement adornedELement)
            : base(adornedELement)
        {
            this._pen = new Pen(this._borderBrush, Thickness);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Rect rect = new Rect(this.RenderSize);
            drawingContext.DrawRectangle(null, this._pen, rect);
        }
    }
}
