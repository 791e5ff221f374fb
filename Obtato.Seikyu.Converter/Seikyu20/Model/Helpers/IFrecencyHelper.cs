/*
 * Small checks on frecency data: a capped usage count and a rating range test.
 */
namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    using System;

    public static class IFrecencyHelper
    {
        public static int TameUsedCount(this IFrecency frecency)
        {
            // Caps the count at 1,000,000. Smaller counts pass through unchanged.
            return Math.Min(frecency.UsedCount, 1000000);
        }

        public static bool ValidateRating(this IFrecencyWithRating frecency)
        {
            // Accepts ratings from 1 to 5 inclusive.
            return (frecency.Rating >= 1) && (frecency.Rating <= 5);
        }
    }
}
