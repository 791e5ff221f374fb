/*
 * Maps PageSize values to page dimensions in units of 1/96 inch and to Japanese labels.
 */
using System;
using System.Windows;

namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    public static class PageSizeHelper
    {
        public static Size ToSize(this PageSize size)
        {
            switch (size)
            {
                case PageSize.A4:
                    // 210 × 297 mm at 96 per inch: 210 / 25.4 × 96 ≈ 793.70 and 297 / 25.4 × 96 ≈
                    // 1122.52; the rotated entry swaps the two.
                    return new Size(793.70d, 1122.52d);
                case PageSize.A4Rotated:
                    return new Size(1122.52d, 793.70d);
                case PageSize.B5Transverse:
                    // B5Transverse is the wide one; B5JisRotected swaps the same pair.
                    return new Size(971.34d, 687.87d);
                case PageSize.B5JisRotected:
                    return new Size(687.87d, 971.34d);
                default:
                    // Custom and any unlisted value give a zero size instead of throwing, unlike
                    // ToDisplayString.
                    return new Size(0, 0);
            }
        }

        public static string ToDisplayString(this PageSize size)
        {
            switch (size)
            {
                case PageSize.A4:
                    return "A4縦";
                case PageSize.A4Rotated:
                    return "A4横";
                case PageSize.B5Transverse:
                    return "B5横";
                case PageSize.B5JisRotected:
                    return "B5縦";
                case PageSize.Custom:
                    return "ユーザー定義";
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
