using System;
using System.Globalization;

namespace TORVATIA
{
    public static class TextFormatter
    {
        /// <summary>
        /// Groups thousands with a space, e.g. 12345 gives "12 345".
        /// </summary>
        public static string FormatNumber(int number)
        {
            NumberFormatInfo format = new NumberFormatInfo { NumberGroupSeparator = " " };
            return number.ToString("#,0", format);
        }

        /// <summary>
        /// Minutes, seconds and hundredths, e.g. 83.456 seconds gives "01:23.45".
        /// </summary>
        public static string FormatTimeForStopwatcher(double seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            return string.Format("{0:00}:{1:00}.{2:00}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds / 10);
        }
    }
}
