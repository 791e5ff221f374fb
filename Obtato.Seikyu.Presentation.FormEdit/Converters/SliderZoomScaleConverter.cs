/*
 * Maps a slider value to a zoom scale at half its value, and a typed scale back to a slider value
 * at double it.
 */
using System;
using System.Windows.Data;

namespace Obtato.Seikyu.Presentation.FormEdit.Converters
{
    [ValueConversion(typeof(double), typeof(string))]
    public class SliderZoomScaleConverter : IValueConverter
    {
        private const double FACTOR = 0.5;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A direct cast, so the bound value must be a boxed double.
            var d = (double)value;
            return d * FACTOR;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var t = value.ToString();

            double x;
            if (!double.TryParse(t, out x))
            {
                // Text that does not parse gives a boxed int 0, not a double.
                return 0;
            }

            // Example: "75" gives 150, the reverse of Convert turning 150 into 75.
            return x / FACTOR;
        }
    }
}
