using System;

namespace DalneLia.Infrastructure
{
    public class DriverInformation
    {
        public DriverInformation(string driverName, string version, string publishName = null)
        {
            DriverName = driverName;
            Version = version;
            PublishName = publishName;
        }

        public string DriverName { get; private set; }
        public string Version { get; private set; }
        public string PublishName { get; private set; }

        /// <summary>
        /// Two entries are equal, with equal hash codes, when name and version match; PublishName is
        /// ignored, so entries differing only in it count as duplicates.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DriverInformation;
            return other != null && DriverName == other.DriverName && Version == other.Version;
        }
        public override int GetHashCode()
        {
            return HashCode.Combine(DriverName, Version);
        }
        public int CompareTo(DriverInformation other)
        {
            // Orders by name first, then by parsed version; Version(string) throws if either
            // version string is not in dotted numeric form.
            int nameComparison = DriverName.CompareTo(other.DriverName);
            if (nameComparison == 0)
            {
                var thisVersion = new Version(Version);
                return thisVersion.CompareTo(new Version(other.Version));
            }
            else
            {
                return nameComparison;
            }

        }
    }
}
