/*
 * Converts a WPF brush into a ColorInfo that holds its alpha, red, green and blue bytes.
 */
using System.Windows.Media;

using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.Helpers
{
    public static class BrushHelper
    {
        public static ColorInfo ToColorInfo(this Brush brush)
        {
            var solidBrush = brush as SolidColorBrush;

            // Gradient, image and other non-solid brushes give null, and so does the shared
            // Brushes.Transparent instance (matched by reference), which ColorInfoHelper.ToBrush
            // turns back into transparent.
            if (solidBrush == null || solidBrush == Brushes.Transparent)
            {
                return null;
            }

            return new ColorInfo()
            {
                A = solidBrush.Color.A,
                R = solidBrush.Color.R,
                B = solidBrush.Color.B,
                G = solidBrush.Color.G
            };
        }
    }
}
