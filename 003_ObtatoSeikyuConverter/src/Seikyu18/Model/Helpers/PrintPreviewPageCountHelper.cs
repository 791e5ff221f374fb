using System;
namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
	public static class PrintPreviewPageCountHelper
	{
		/// <summary>
		/// HighSize previews 30 pages and LowSize 10. Every other value throws
		/// NotSupportedException.
		/// </summary>
		public static int ToPageCount(this PrintPreviewPageCount printPreviewPageCount)
		{
			PrintPreviewPageCount printPreviewPageCount2 = printPreviewPageCount;
			if (printPreviewPageCount2 == PrintPreviewPageCount.HighSize)
			{
				return 30;
			}
			if (printPreviewPageCount2 == PrintPreviewPageCount.LowSize)
			{
				return 10;
			}
			throw new NotSupportedException();
		}
	}
}
