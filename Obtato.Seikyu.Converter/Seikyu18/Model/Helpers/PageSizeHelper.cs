/*
 * Converts a PageSize into a WPF Size and into a Japanese display label.
 */
using System;
using System.Windows;
namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
	public static class PageSizeHelper
	{
		public static Size ToSize(this PageSize size)
		{
			switch (size)
			{
			case PageSize.A4:
				// Each rotated or transverse variant uses the same two dimensions as its
				// counterpart, with width and height swapped.
				return new Size(793.7, 1122.52);
			case PageSize.A4Rotated:
				return new Size(1122.52, 793.7);
			case PageSize.B5Transverse:
				return new Size(971.33999999999992, 687.87);
			case PageSize.B5JisRotected:
				return new Size(687.87, 971.33999999999992);
			default:
				// Custom and any other value get a zero Size here, whereas ToDisplayString throws
				// for values it doesn't list.
				return new Size(0.0, 0.0);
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
