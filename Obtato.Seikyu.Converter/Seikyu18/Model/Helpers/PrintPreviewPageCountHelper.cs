/*
 * Maps PrintPreviewPageCount to a page count: HighSize gives 30 and LowSize gives 10. Any other
 * value throws NotSupportedException.
 */
using System;
namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
	public static class PrintPreviewPageCountHelper
	{
		public static int ToPageCount(this PrintPreviewPageCount printPreviewPageCount)
		{
			if (printPreviewPageCount == PrintPreviewPageCount.HighSize)
			{
				return 30;
			}
			if (printPreviewPageCount == PrintPreviewPageCount.LowSize)
			{
				return 10;
			}
			throw new NotSupportedException();
		}
	}
}
