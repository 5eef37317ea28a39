/*
 * Extension helpers that read WMI properties and related classes by enum member name instead of
 * raw strings.
 */
using System;
using System.Management;
using System.Runtime.CompilerServices;


namespace DalneLia.Infrastructure
{
    public static class ManagementBaseObjectExtension
    {
        public static string GetDiskDriveValue(this ManagementBaseObject managementObject, Win32DiskDriveKey key)
        {
            // A missing value throws ArgumentException naming the key, which the per-drive catch
            // blocks in UsbManager absorb.
            if (managementObject[key.ToString()] == null)
                throw new ArgumentException("WmiObject Access Error => (" + key.ToString() + ") ," +
                                            managementObject.ToString());

            return managementObject[key.ToString()].ToString();
        }

        public static ManagementObjectCollection WmiGetRelate(this ManagementObject managementObject, WmiQueryPath key)
        {
            return managementObject.GetRelated(key.ToString());
        }

    }
}
