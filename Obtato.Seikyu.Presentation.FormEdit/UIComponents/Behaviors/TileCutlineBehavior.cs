/*
 * Lets XAML set Cols and Rows on any FrameworkElement to lay a TileCutlineAdorner with that grid
 * over it. Each change of either attached property rebuilds the overlay: the element's existing
 * adorners are removed, and a new adorner with the current values is added. If the element has no
 * adorner layer yet, the work waits for its Loaded event.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using Obtato.Common.Core;
using Obtato.Seikyu.Presentation.FormEdit.UIComponents.Adorners;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.Behaviors
{
    [CoverageExclusive("Viewクラスのため")]
    public class TileCutlineBehavior
    {
        public static readonly DependencyProperty ColsProperty =
            DependencyProperty.RegisterAttached("Cols",
                              typeof(int),
                                  typeof(TileCutlineBehavior),
                          new UIPropertyMetadata(1,
                            (d, e) =>
                            {
                                // The as-cast yields null for a DependencyObject that is not a
                                // FrameworkElement, and SetAdorner then does nothing.
                                SetAdorner(d as FrameworkElement);
                            }
                          ));

        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.RegisterAttached("Rows",
                              typeof(int),
                                  typeof(TileCutlineBehavior),
                          new UIPropertyMetadata(1,
                            (d, e) =>
                            {
                                SetAdorner(d as FrameworkElement);
                            }
                          ));

        public static int GetCols(DependencyObject obj)
        {
            return (int)obj.GetValue(ColsProperty);
        }

        public static void SetCols(DependencyObject obj, int value)
        {
            obj.SetValue(ColsProperty, value);
        }

        public static int GetRows(DependencyObject obj)
        {
            return (int)obj.GetValue(RowsProperty);
        }

        public static void SetRows(DependencyObject obj, int value)
        {
            obj.SetValue(RowsProperty, value);
        }

        private static void SetAdorner(FrameworkElement target)
        {
            if (target == null)
            {
                return;
            }

            int row = GetRows(target);
            int col = GetCols(target);

            // Returns null when the element has no adorner layer above it, for example before it
            // is in the visual tree; the adorner is then placed once the element has loaded.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(target);
            if (layer == null)
            {
                // Unhooking first keeps at most one Loaded handler, even when both Cols and Rows
                // change before loading. An element that is already loaded but has no layer gets
                // no overlay.
                target.Loaded -= OnTargetLoaded;
                if (!target.IsLoaded)
                {
                    target.Loaded += OnTargetLoaded;
                }
                return;
            }
            // All adorners on the target are removed, not only earlier cut-line ones, before the
            // new one is added.
            var adorners = layer.GetAdorners(target);
            if (adorners != null)
            {
                foreach (var adorner in adorners)
                {
                    layer.Remove(adorner);
                }
            }

            TileCutlineAdorner mask = new TileCutlineAdorner(target);
            mask.Rows = row;
            mask.Cols = col;
            // Not hit-testable, so clicks pass through the lines to the element beneath.
            mask.IsHitTestVisible = false;

            layer.Add(mask);
        }

        private static void OnTargetLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement target = (FrameworkElement)sender;
            // The handler detaches itself before retrying, so it runs once per deferral. The
            // element is loaded by now, so if the layer is still missing, no further retry is set
            // up.
            target.Loaded -= OnTargetLoaded;
            SetAdorner(target);
        }


    }
}
