using System.Globalization;

namespace BelriZo
{
    public static class Formatter
    {
        /// <summary>
        /// Two decimals with a point, e.g. 12.5 gives "12.50".
        /// </summary>
        public static string FormatPrice(decimal price) => price.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
