/*
 * A multi-binding converter that scales a margin around an origin of 50 on every side. It takes
 * the margin as the first value and a numeric ratio as the second, and it returns a new Thickness.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Obtato.Seikyu.Presentation.FormEdit.Converters
{
    public class ControlScaleToMarginConverter : IMultiValueConverter
    {
        #region IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns Binding.DoNothing, leaving the target as it is, when fewer than two values
            // arrive, the first is not a Thickness, or the second does not parse as a double.
            if (values == null || values.Length < 2 || !(values[0] is Thickness) || !double.TryParse(values[1].ToString(), out double ratio))
            {
                return Binding.DoNothing;
            }

            // Thickness is a struct, so the edits below change a local copy and not the bound
            // source.
            Thickness margin = (Thickness)values[0];

            // 帳票デザインと印刷プレビュー用帳票デザインにwaterMark,waterMarkPosition,DocumentLogoCutArea,DocumentLogoの座標計算設定処理のため
            // 初期座標は-50の増加する計算で計算する
            margin.Left = ((margin.Left - 50) * ratio) + 50;
            // Example: Top 150 with ratio 2 gives ((150 - 50) * 2) + 50 = 250, and 50 stays 50 for
            // any ratio.
            margin.Top = ((margin.Top - 50) * ratio) + 50;
            margin.Right = ((margin.Right - 50) * ratio) + 50;
            margin.Bottom = ((margin.Bottom - 50) * ratio) + 50;
            return margin;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not implemented");
        }

        #endregion
    }
}
