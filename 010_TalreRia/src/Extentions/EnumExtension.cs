/*
 * Extension helpers that turn values into display text: an enum value gives its
 * DescriptionAttribute text or, failing that, its own name, and a byte count gives a size text.
 */
using System;
using System.ComponentModel;

namespace TalreRia.Extentions
{
    public static class EnumExtension
    {
        public static string GetDescriptionText(this Enum source)
        {
            DescriptionAttribute[] attr = source.GetType().GetField(source.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
            if (attr.Length > 0)
            {
                return attr[0].Description;
            }
            return source.ToString();
        }

        public static string FormatFileSize(this long bytes)
        {
            // Thresholds are powers of 1024, shown with two decimals: 1536 becomes "1.50 KB" and
            // 1073741824 becomes "1.00 GB".
            if (bytes >= 1073741824L)
            { return string.Format("{0:F2} GB", (double)bytes / 1.073741824E+09); }
            if (bytes >= 1048576L)
            { return string.Format("{0:F2} MB", (double)bytes / 1048576.0); }
            if (bytes >= 1024L)
            { return string.Format("{0:F2} KB", (double)bytes / 1024.0); }
            return string.Format("{0} bytes", bytes);
        }
    }
}
