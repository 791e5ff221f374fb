/*
 * Resizes the selected layout items on a LayoutCanvas from a thumb whose alignment chooses the
 * edge it drags. The start handler catches the item and canvas, opens change recording and pauses
 * margin recalculation. Each delta first finds the least room any selected item has above its
 * minimum size, then moves the matching edge of every selected item by the same clamped amount.
 * Completion snaps each selected item's position and size to the grid, ends recording and resumes
 * margin recalculation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents
{
    [CoverageExclusive("Viewクラスのため")]
    public class ResizeThumb : Thumb
    {
        #region Constructor

        /// <summary>
        /// Constructor for the ResizeThumb. Subscribes to DragStart, DragDelta and DragComplete events.
        /// </summary>
        public ResizeThumb()
        {
            this.DragStarted += this.ResizeThumb_DragStarted;
            this.DragDelta += this.ResizeThumb_DragDelta;
            this.DragCompleted += this.ResizeThumb_DragCompleted;
        }

        #endregion Constructor


        #region Private Members

        private LayoutItem _item;
        private LayoutCanvas _canvas;

        #endregion Private Members

        #region Event Handlers

        private void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            this._item = this.DataContext as LayoutItem;
            if (this._item == null)
            {
                return;
            }
            
            this._canvas = LayoutCanvas.GetCanvasFrom(this._item);
            this._canvas.ExecuteBeginRecordChangesCommand();
            this._canvas.ExecuteSuspendRecalcMarginCommand();
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this._item != null && this._canvas != null && this._item.IsSelected)
            {
                // The smallest shrink room across the selection on each axis, so that no selected
                // item is shrunk below its MinHeight or MinWidth; growing has no limit.
                var minDragHorizontal = double.MaxValue;
                var minDragVertical = double.MaxValue;
                foreach (LayoutItem item in this._canvas.Selection)
                {
                    minDragVertical = System.Math.Min(minDragVertical, item.ActualHeight - item.MinHeight);
                    minDragHorizontal = System.Math.Min(minDragHorizontal, item.ActualWidth - item.MinWidth);
                }

                foreach (LayoutItem item in this._canvas.Selection)
                {
                    double deltaVertical;
                    double deltaHorizontal;

                    // deltaVertical and deltaHorizontal are shrink amounts, where a positive value
                    // makes the item smaller. A dragged top or left edge also moves by that
                    // amount, so the opposite edge stays in place. Example: Height 50 and
                    // MinHeight 20 give a room of 30; dragging the top edge down by 40 gives
                    // min(40, 30) = 30, so Top rises by 30 and Height becomes 20. Any other
                    // alignment leaves that axis unchanged.
                    switch (this.VerticalAlignment)
                    {
                        case VerticalAlignment.Bottom:
                            // Dragging the bottom edge down gives a positive VerticalChange, and
                            // negating it makes the height larger.
                            deltaVertical = System.Math.Min(-e.VerticalChange, minDragVertical);
                            item.Height = item.ActualHeight - deltaVertical;
                            break;
                        case VerticalAlignment.Top:
                            deltaVertical = System.Math.Min(e.VerticalChange, minDragVertical);
                            Canvas.SetTop(item, Canvas.GetTop(item) + deltaVertical);
                            item.Height = item.ActualHeight - deltaVertical;
                            break;
                    }

                    switch (this.HorizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            deltaHorizontal = System.Math.Min(e.HorizontalChange, minDragHorizontal);
                            Canvas.SetLeft(item, Canvas.GetLeft(item) + deltaHorizontal);
                            item.Width = item.ActualWidth - deltaHorizontal;
                            break;
                        case HorizontalAlignment.Right:
                            deltaHorizontal = System.Math.Min(-e.HorizontalChange, minDragHorizontal);
                            item.Width = item.ActualWidth - deltaHorizontal;
                            break;
                    }
                }

                e.Handled = true;
            }
        }

        private void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this._item == null)
            {
                return;
            }

            // Snaps every selected item even when nothing moved, and rounds Height and Width as
            // well as the position.
            foreach (LayoutItem item in this._canvas.Selection)
            {
                Canvas.SetLeft(item, this.AdjustPosision(Canvas.GetLeft(item)));
                Canvas.SetTop(item, this.AdjustPosision(Canvas.GetTop(item)));
                item.Height = this.AdjustPosision(item.Height);
                item.Width = this.AdjustPosision(item.Width);
            }
            
            this._canvas.ExecuteEndRecordChangesCommand();
            this._canvas.ExecuteResumeRecalcMarginCommand();
        }

        //グリッドの大きさをもとうして、配置を補正する
        private double AdjustPosision(double posision)
        {
            // Snaps only when exactly one of the snap setting and the Alt key is on, rounding to
            // whole grid units with the midpoint going to the even number.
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
