using System;

namespace Fensanix.Foundation.Data.Sbo
{
    public static class SboQuantity
    {
        /// <summary>
        /// True when the quantity rounded to the given decimals is above zero.
        /// </summary>
        public static bool IsGreaterThanZero(double quantity, int decimals)
        {
            return Math.Round(quantity, decimals) > 0;
        }
    }
}
