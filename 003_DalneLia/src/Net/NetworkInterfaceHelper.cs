/*
 * Reports whether at least one usable network interface exists. After a system-wide availability
 * check, it returns true on the first interface that is up, is neither loopback nor tunnel, and
 * meets the minimum speed. That interface must also have no "virtual" in its name or description
 * and must not be the Microsoft Loopback Adapter.
 */
using System;
using System.Net.NetworkInformation;

namespace DalneLia.Net
{
    public static class NetworkInterfaceHelper
    {
        /// <summary>
        /// Referneced-https://learn.microsoft.com/en-us/dotnet/api/system.net.networkinformation.networkinterfacetype?view=netframework-4.8.1
        /// </summary>
        /// <param name="minimumSpeed"></param>
        /// <returns></returns>
        public static bool IsNetworkAvailable(long minimumSpeed = 0)
        {
            // Skips enumerating interfaces when the system reports no network connection at all.
            if (NetworkInterface.GetIsNetworkAvailable() == false)
            {
                return false;
            }

            // get all network interfaces
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var networkInterface in interfaces)
            {
                // only these which are up and not loopback etc
                if (networkInterface.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }

                // Up interfaces of these two types are skipped regardless of speed or name.
                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback
                    || networkInterface.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                {
                    continue;
                }

                // discard because of standard reasons
                if (networkInterface.Speed < minimumSpeed ||
                    networkInterface.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    networkInterface.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    networkInterface.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                {
                    // Speed is in bits per second; with minimumSpeed 100000000 an adapter
                    // reporting 54000000 is skipped, while the default 0 lets any speed through.
                    continue;
                }

                // The first interface passing every filter ends the search, so the order of
                // interfaces does not change the result.
                return true;
            }

            // Also reached when the interface list is empty.
            return false;
        }
    }
}
