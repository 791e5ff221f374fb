/*
 * Turns a PrintPreviewPageCount setting into a page count: HighSize gives 30 and LowSize gives 10.
 * Any other value throws NotSupportedException with no message.
 */
using System;
namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    public static class PrintPreviewPageCountHelper
    {
        public static int ToPageCount(this PrintPreviewPageCount printPreviewPageCount)
        {
            switch (printPreviewPageCount)
            {
                case PrintPreviewPageCount.HighSize:
                    return 30;

                case PrintPreviewPageCount.LowSize:
                    return 10;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
