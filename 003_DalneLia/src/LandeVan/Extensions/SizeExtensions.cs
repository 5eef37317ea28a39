using System;

namespace DalneLia.LandeVan.Extensions
{
    public static class SizeExtensions
    {
        public static double BytesToGigabytes(this double bytes)
        {
            return bytes / Math.Pow(1024, 3);
        }
    }
}
