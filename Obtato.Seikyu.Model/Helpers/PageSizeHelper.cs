/*
 * Maps each fixed paper size to its width and height in 1/96-inch units; the landscape sizes
 * return the portrait pair swapped.
 */
namespace Obtato.Seikyu.Model.Helpers
{
    public static class PageSizeHelper
    {
        /// <summary>
        /// 用紙の幅と高さを 1/96 インチ単位で返す(210 mm / 25.4 × 96 ≈ 793.70)。
        /// Other(ユーザー定義)などの決まった大きさのないものは 0 × 0。
        /// </summary>
        public static (double Width, double Height) ToSize(this PageSize size)
        {
            switch (size)
            {
                case PageSize.A4:
                    return (793.70d, 1122.52d);
                case PageSize.A4horizontal:
                    return (1122.52d, 793.70d);
                case PageSize.A5horizontal:
                    return (793.70d, 559.37d);
                case PageSize.A5:
                    return (559.37d, 793.70d);
                default:
                    // A zero result is how callers can tell that a size has no fixed dimensions.
                    return (0d, 0d);
            }
        }
    }
}
