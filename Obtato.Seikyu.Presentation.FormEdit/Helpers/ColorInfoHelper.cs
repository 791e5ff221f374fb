/*
 * Builds a frozen solid brush from a ColorInfo, reversing BrushHelper.ToColorInfo; a null
 * ColorInfo gives the shared transparent brush.
 */
using System.Windows.Media;

using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.Helpers
{
    public static class ColorInfoHelper
    {
		public static Brush ToBrush(this ColorInfo color)
		{
			if (color == null) { return Brushes.Transparent; }
			var brush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
			// Freezing makes the brush read-only, so it can be shared across threads.
			brush.Freeze();
			return brush;
		}
	}
}
