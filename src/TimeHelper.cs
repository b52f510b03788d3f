using System;
using System.Globalization;

namespace BelriZo
{
    public static class TimeHelper
    {
        /// <summary>
        /// Day first with a 12-hour clock, e.g. "13/12/2026 01:05 PM".
        /// </summary>
        public static string GetDateTime12Hr(DateTime dateTime) => dateTime.ToString("dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture);
    }
}
