/*
 * Converts the preview page-count setting into the number of pages built per batch, and throws for
 * any value outside the three defined members.
 */
using System;

namespace Obtato.Seikyu.Model.Helpers
{
    public static class PrintPreviewPageCountHelper
    {
        /// <summary>
        /// 印刷プレビューで一度に作るページ数。OnePage は 1 ページ、LowSize は 10 ページ、HighSize は 30 ページ。ほかの値は NotSupportedException。
        /// </summary>
        public static int ToPageCount(this PrintPreviewPageCount printPreviewPageCount)
        {
            switch (printPreviewPageCount)
            {
                case PrintPreviewPageCount.OnePage:
                    return 1;
                case PrintPreviewPageCount.LowSize:
                    return 10;
                case PrintPreviewPageCount.HighSize:
                    return 30;
                default:
                    // Unlike the other helpers, this throws without a message naming the value.
                    throw new NotSupportedException();
            }
        }
    }
}
