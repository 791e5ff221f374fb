/*
 * Lets the user drag layout items around a LayoutCanvas with a thumb bound to one item, moving
 * every selected item together. The three drag handlers share the item and canvas caught when the
 * drag starts. The start opens change recording, pauses margin recalculation and sets the canvas
 * dragging flag. Each delta shifts the selection within ±MaxMoveThreshold on both axes. Completion
 * snaps the final positions to the grid, then ends recording, resumes margin recalculation and
 * clears the flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents
{
    [CoverageExclusive("Viewクラスのため")]
    public class MoveThumb : Thumb
    {
        /// <summary>
        /// Limit for Canvas.Left and Canvas.Top while dragging: each coordinate is kept between the
        /// negative and the positive of this value.
        /// </summary>
        private const double MaxMoveThreshold = 3779.15;

        #region Constructor

        /// <summary>
        /// Constructor for the MoveThumb. Subscribes to DragStart, DragDelta and DragComplete events.
        /// </summary>
        public MoveThumb()
        {
            this.DragStarted += this.MoveThumb_DragStarted;
            this.DragDelta += this.MoveThumb_DragDelta;
            this.DragCompleted += this.MoveThumb_DragCompleted;
        }

        #endregion Constructor

        #region Private Members

        /// <summary>
        /// Set when a drag starts and read by the delta and completion handlers of the same drag;
        /// both fields keep their values after the drag ends.
        /// </summary>
        private LayoutItem _item;
        private LayoutCanvas _canvas;

        #endregion Private Members

        #region Event Handlers

        private void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Only a thumb whose DataContext is a LayoutItem starts a drag; otherwise _item stays
            // null and the later handlers do nothing.
            this._item = this.DataContext as LayoutItem;
            if (this._item == null)
            {
                return;
            }

            this._canvas = LayoutCanvas.GetCanvasFrom(this._item);
            this._canvas.ExecuteBeginRecordChangesCommand();
            this._canvas.ExecuteSuspendRecalcMarginCommand();
            this._canvas.LayoutItemDragging = true;
        }

        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Only a drag on a selected item moves anything, and then every item in the selection
            // moves by the same delta.
            if (this._item != null && this._canvas != null && this._item.IsSelected)
            {
                const double Max_X_Position = double.MaxValue;
                const double Max_Y_Position = double.MaxValue;
                var dragDeltaX = System.Math.Max(-Max_X_Position, e.HorizontalChange);
                var dragDeltaY = System.Math.Max(-Max_Y_Position, e.VerticalChange);

                foreach (LayoutItem item in this._canvas.Selection)
                {
                    double left = Canvas.GetLeft(item);
                    // Each axis is clamped on its own: Left 3770 dragged by +20 gives 3790, which
                    // is above 3779.15, so Left becomes 3779.15.
                    if (left + dragDeltaX < -MaxMoveThreshold)
                    {
                        Canvas.SetLeft(item, -MaxMoveThreshold);
                    }
                    else if (left + dragDeltaX > MaxMoveThreshold)
                    {
                        Canvas.SetLeft(item, MaxMoveThreshold);
                    }
                    else
                    {
                        Canvas.SetLeft(item, left + dragDeltaX);
                    }

                    double top = Canvas.GetTop(item);

                    if (top + dragDeltaY < -MaxMoveThreshold)
                    {
                        Canvas.SetTop(item, -MaxMoveThreshold);
                    }
                    else if (top + dragDeltaY > MaxMoveThreshold)
                    {
                        Canvas.SetTop(item, MaxMoveThreshold);
                    }
                    else
                    {
                        Canvas.SetTop(item, top + dragDeltaY);
                    }
                }

                // The positions were changed through attached properties, so the canvas is asked
                // to measure again.
                this._canvas.InvalidateMeasure();

                e.Handled = true;
            }
        }

        private void MoveThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this._item == null || this._canvas == null)
            {
                return;
            }
            // Snapping runs only when the drag reported movement, so a click without moving leaves
            // the positions as they are.
            if (e.VerticalChange != 0 || e.HorizontalChange != 0)
            {
                foreach (LayoutItem item in this._canvas.Selection)
                {
                    Canvas.SetLeft(item, this.AdjustPosision(Canvas.GetLeft(item)));
                    Canvas.SetTop(item, this.AdjustPosision(Canvas.GetTop(item)));
                }
            }

            this._canvas.ExecuteEndRecordChangesCommand();
            this._canvas.ExecuteResumeRecalcMarginCommand();
            this._canvas.LayoutItemDragging = false;
        }

        //グリッドの大きさをもとうして、配置を補正する
        private double AdjustPosision(double posision)
        {
            // XOR: snapping applies when exactly one of the snap setting and the Alt key is on, so
            // holding Alt flips the setting. With grid units of 10, a position of 25 gives 2.5,
            // which rounds to even as 2, so the result is 20.
            if (this._canvas.IsSnapToGrid ^ this._canvas.IsAltPressing)
            {
                return System.Math.Round(posision / LayoutCanvas.GridLineUnitX, 0, System.MidpointRounding.ToEven) * LayoutCanvas.GridLineUnitY;
            }
            else
            {
                return posision;
            }
        }

        #endregion Event Handlers
    }
}
