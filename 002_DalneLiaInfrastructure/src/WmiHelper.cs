/*
 * Static WMI access shared by the other classes: substring checks and field reads on
 * Win32_ComputerSystem and Win32_BIOS, a deduplicated list of signed drivers, and event watchers
 * for UsbManager. Field reads return lists so callers can take First() whether the property holds
 * one string or an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace DalneLia.Infrastructure
{
    public static class WmiHelper
    {
        public static bool CheckWmiComputerSystemField(string field, string key)
        {
            var result = false;
            var searcher = new ManagementClass("Win32_ComputerSystem");

            foreach (ManagementObject computerSystem in searcher.GetInstances())
                if (computerSystem[field].ToString().Contains(key))
                {
                    result = true;
                    break;
                }
            return result;
        }

        public static IEnumerable<string> GetDeviceModelNames(string field)
        {
            var searcher = new ManagementClass("Win32_ComputerSystem");
            // Only the first Win32_ComputerSystem instance is read.
            var system = searcher.GetInstances().OfType<ManagementObject>().FirstOrDefault();
            var resultList = new List<string>();
            // Array-valued properties give one entry per element and scalar values one entry from
            // ToString, so First() in Infrastructure sees the first element or the whole value.
            if (system[field] is string[] strings)
            {
                foreach (string modelName in strings)
                {
                    resultList.Add(modelName);
                }
            }
            else
            {
                resultList.Add(system[field].ToString());
            }
            
            return resultList;
        }

        public static IEnumerable<string> GetBiosInformation(string field)
        {
            var searcher = new ManagementClass("Win32_BIOS");
            // Same first-instance, array-or-scalar handling as GetDeviceModelNames, applied to
            // Win32_BIOS.
            var bios = searcher.GetInstances().OfType<ManagementObject>().FirstOrDefault();
            var resultList = new List<string>();
            if (bios[field] is string[] strings)
            {
                foreach (string value in strings)
                {
                    resultList.Add(value);
                }
            }
            else
            {
                resultList.Add(bios[field].ToString());
            }

            return resultList;
        }

        public static List<DriverInformation> GetDriverInfs()
        {
            var infs = new List<DriverInformation>();
            using var searcher =
                new ManagementObjectSearcher(
                    "SELECT DeviceName, DriverVersion FROM Win32_PnPSignedDriver WHERE DeviceName<>null AND DriverVersion<>null");
            using var drivers = searcher.Get();

            foreach (ManagementObject driver in
                drivers)
            {
                var driverName = driver["DeviceName"] as string;
                var driverVersion = driver["DriverVersion"] as string;
                var driverInfo = new DriverInformation(driverName, driverVersion);
                // Contains uses DriverInformation.Equals, so a repeated name and version pair
                // keeps only its first occurrence in query order.
                if (!infs.Contains(driverInfo))
                {
                    infs.Add(driverInfo);
                }
            }
            return infs;
        }

        internal static void SubscribeWqlEvent(string wqlQuery, EventArrivedEventHandler eventArrived)
        {
            var wqlEvent = GetWqlEventQuery(wqlQuery);
            // Each call creates and starts its own watcher; EventArrived fires asynchronously for
            // every event the query matches.
            var eventWatcher = new ManagementEventWatcher();
            eventWatcher.EventArrived += eventArrived;
            eventWatcher.Query = wqlEvent;
            eventWatcher.Start();
        }

        private static WqlEventQuery GetWqlEventQuery(string query)
        {
            return new WqlEventQuery(query);
        }
    }
}
