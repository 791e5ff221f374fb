/*
 * Shows a dashed rubber-band rectangle while the left mouse button drags over a LayoutCanvas, and
 * asks the canvas to select whatever lies inside it on each move. The adorner's only visual child
 * is a transparent Canvas, and that Canvas holds the dashed Rectangle. A drag starts from the
 * point given to the constructor. Each mouse move records the end point, resizes the rectangle and
 * updates the selection. Mouse up releases capture and removes the adorner from its layer, so each
 * instance serves one drag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.Adorners
{
    //ここに定義 マウスドラッグ用処理
    //http://www.codeproject.com/KB/WPF/DragSelectionCanvasWPF.aspx
    [CoverageExclusive("Viewクラスのため")]
    public class LassoAdorner : Adorner
    {
        /// <summary>
        /// Shared by all instances; the static constructor freezes it so one brush can serve them
        /// all.
        /// </summary>
        private static readonly SolidColorBrush _selectBorderBrush;
        private Point? _start;
        private Point? _end;  
        private Rectangle _lasso;
        private LayoutCanvas _canvas;
        private readonly VisualCollection _visuals;
        private readonly Canvas _adornerCanvas;
        #region constractor
        static LassoAdorner()
        {
            
            _selectBorderBrush = new SolidColorBrush(new Color
                                                         {
                                                             A = 255,
                                                             R = 255,
                                                             G = 147,
                                                             B = 162,
                                                         });
            _selectBorderBrush.Freeze();
                }

        public LassoAdorner(LayoutCanvas canvas, Point? dragStart)
            : base(canvas)
        {
            this._canvas = canvas;
            this._start = dragStart;
            this._adornerCanvas = new Canvas();
            // A transparent rather than null background makes the whole adorner area hit-testable,
            // so it receives mouse moves anywhere over the canvas.
            this._adornerCanvas.Background = Brushes.Transparent;
            this._visuals = new VisualCollection(this);
            this._visuals.Add(this._adornerCanvas);

            //Rectangleの枠を作る
            this._lasso = new Rectangle();
            this._lasso.Stroke = _selectBorderBrush;
            this._lasso.StrokeThickness = 1;
            this._lasso.StrokeDashArray = new DoubleCollection(new double[] { 2 });
            this._adornerCanvas.Children.Add(this._lasso);
        }
        #endregion
        /// <summary>
        /// Together with GetVisualChild, this exposes the single Canvas so WPF renders and
        /// hit-tests it as this adorner's child.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        #region Arrange
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The Canvas is stretched to the adorner's full size so the lasso can be placed
            // anywhere within it.
            this._adornerCanvas.Arrange(new Rect(finalSize));
            return finalSize;
        }

        #endregion

        #region Mouse

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            //左ボタンなら選択
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Capturing the mouse keeps mouse moves coming when the pointer leaves the adorner
                // during the drag.
                if (!this.IsMouseCaptured)
                {
                    this.CaptureMouse();
                }

                //終了位置
                this._end = e.GetPosition(this);

                this.UpdateLasso();
                this.UpdateSelection();
                e.Handled = true;
            }

        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            //自分自んたを開放する
            if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();
            }

            // Removing itself from the AdornerLayer ends the lasso; a new drag needs a new
            // adorner.
            var parent = this.Parent as AdornerLayer;
            if (parent != null)
            {
                parent.Remove(this);
            }
        }
        #endregion

        #region Lasso

        private void UpdateSelection()
        {
            // Both _start and _end must hold values here. Rect normalises the two corners, so
            // dragging left or up still gives a positive size.
            Rect rect = new Rect(this._start.Value, this._end.Value);
            this._canvas.SelectWithinRect(rect);
        }

        private void UpdateLasso()
        {
            double x, y, width, height;

            // get width/height
            x = Math.Min(_start.Value.X, _end.Value.X);
            // Normalises the corners: from start (50,40) to end (20,70) gives left 20, top 40,
            // width 30 and height 30.
            y = Math.Min(_start.Value.Y, _end.Value.Y);
            width = Math.Abs(_start.Value.X - _end.Value.X);
            height = Math.Abs(_start.Value.Y - _end.Value.Y);
            // move lasso
            _lasso.Width = width;
            _lasso.Height = height;            
            System.Windows.Controls.Canvas.SetLeft(_lasso, x);
            System.Windows.Controls.Canvas.SetTop(_lasso, y);

        }
        #endregion
    }
}
