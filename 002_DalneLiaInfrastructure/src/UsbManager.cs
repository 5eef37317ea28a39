/*
 * Lists disks whose WMI interface type is in a supported set and reports the list again whenever
 * WMI signals a volume arrival or the removal of a USB hub or SCSI controller. Both listing
 * methods walk Win32_DiskDrive, then each drive's related Win32_DiskPartition and
 * Win32_LogicalDisk objects; GetDeviceList yields one UsbData per logical disk while
 * GetSingleDeviceList merges a disk's volumes into one entry. The constructor chooses which method
 * the events call, and the watchers start before any handler can subscribe to DeviceChanged.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Management;

namespace DalneLia.Infrastructure
{
    public class UsbManager : IUsbManager
    {
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Bytes per gigabyte, 1024^3 = 1073741824, used for volume sizes in GetSingleDeviceList.
        /// </summary>
        private static readonly double _byteToGiga = Math.Pow(1024, 3);
        private List<DiskInterfaceType> _supported = new List<DiskInterfaceType>();

        public UsbManager(List<DiskInterfaceType> supportedInterface, bool isSingle = false)
        {
            // The caller's list is kept by reference, so later changes to it alter which drives
            // are accepted.
            _supported = supportedInterface;
            SubscribeUsbAddAndRemoveEvents(isSingle);
        }

        public event Action<IList<UsbData>> DeviceChanged;

        public IList<UsbData> GetDeviceList()
        {
            var result = new List<UsbData>();

            using var rootDrive = new ManagementClass("Win32_Diskdrive");
            using var drives = rootDrive.GetInstances();
            // Each drive has its own try block: a drive whose property read or conversion fails is
            // skipped silently, but entries already added for its earlier partitions stay in the
            // result.
            foreach (ManagementObject drive in drives)
                try
                {
                    var deviceInterface = drive.GetDiskDriveValue(Win32DiskDriveKey.InterfaceType);

                    if (CheckDeviceType(deviceInterface))
                    {
                        var deviceLabel = drive.GetDiskDriveValue(Win32DiskDriveKey.Model);
                        var deviceSize = drive.GetDiskDriveValue(Win32DiskDriveKey.Size);
                        _logger.Info("Start to list all USB device.");

                        foreach (ManagementObject part in drive.WmiGetRelate(WmiQueryPath.Win32_DiskPartition))
                        {
                            var partInfo = part.GetDiskDriveValue(Win32DiskDriveKey.DeviceID);
                            // diskInfo[0] is the disk index taken from the partition DeviceID,
                            // e.g. "Disk #1, Partition #0" gives ["1", "0"].
                            var diskInfo = UsbDiskInfoSplit(partInfo);

                            foreach (ManagementBaseObject disk in part.WmiGetRelate(WmiQueryPath.Win32_LogicalDisk))
                            {
                                var diskLabel = disk.GetDiskDriveValue(Win32DiskDriveKey.Name);
                                // One entry per logical disk, so a drive with two lettered volumes
                                // appears twice with the same index, label and size.
                                var usbData = new UsbData(Convert.ToUInt32(diskInfo[0]), deviceLabel,
                                    Convert.ToUInt64(deviceSize), diskLabel, deviceInterface);
                                _logger.Trace($"Detect USB {usbData}");
                                result.Add(usbData);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // do noting, skip this one
                }

            return result;
        }

        /// <summary>
        /// Get downstream usb device information and add usb volume in Win32_DiskPartition.
        /// </summary>
        /// <returns>usb data list</returns>
        public IList<UsbData> GetSingleDeviceList()
        {
            var result = new List<UsbData>();
            var rootDrive = new ManagementClass("Win32_Diskdrive");
            foreach (ManagementObject drive in rootDrive.GetInstances())
                try
                {
                    var deviceInterface = drive.GetDiskDriveValue(Win32DiskDriveKey.InterfaceType);

                    if (CheckDeviceType(deviceInterface))
                    {
                        var deviceLabel = drive.GetDiskDriveValue(Win32DiskDriveKey.Model);
                        var deviceSize = drive.GetDiskDriveValue(Win32DiskDriveKey.Size);
                        _logger.Info("Start to list all USB device.");
                        // Keyed by disk index; all partitions of a drive share one key, so their
                        // volumes join into one text.
                        var volumesByDiskIndex = new Dictionary<string, string>();
                        foreach (ManagementObject part in drive.WmiGetRelate(WmiQueryPath.Win32_DiskPartition))
                        {
                            var partInfo = part.GetDiskDriveValue(Win32DiskDriveKey.DeviceID);
                            var diskInfo = UsbDiskInfoSplit(partInfo);

                            foreach (ManagementBaseObject disk in part.WmiGetRelate(WmiQueryPath.Win32_LogicalDisk))
                            {
                                _logger.Info("Win32_LogicalDisk exists.");
                                var diskLabel = disk.GetDiskDriveValue(Win32DiskDriveKey.Name);
                                var diskFileSystem = disk.GetDiskDriveValue(Win32DiskDriveKey.FileSystem);
                                // A volume with no Size value throws here; because entries are
                                // added only after the partition loop, the drive then contributes
                                // nothing, and unlike GetDeviceList the failure is logged.
                                var diskSize = disk.GetDiskDriveValue(Win32DiskDriveKey.Size);
                                // The first volume starts the text and later ones append " +
                                // (...)"; e.g. 16000000000 bytes / 1073741824 rounds to 14.9,
                                // giving "(E: 14.9 GB FAT32)".
                                if (!volumesByDiskIndex.ContainsKey(diskInfo[0]))
                                    volumesByDiskIndex.Add(diskInfo[0],
                                        "(" + diskLabel + " " +
                                        Math.Round(Convert.ToUInt64(diskSize) / _byteToGiga, 2) + " GB " +
                                        diskFileSystem + ")");
                                else
                                    volumesByDiskIndex[diskInfo[0]] = volumesByDiskIndex[diskInfo[0]] + " + (" + diskLabel + " " +
                                                       Math.Round(Convert.ToUInt64(diskSize) / _byteToGiga, 2) +
                                                       " GB " + diskFileSystem + ")";
                            }
                        }

                        foreach (var diskVolumes in volumesByDiskIndex)
                        {
                            var usbData = new UsbData(Convert.ToUInt32(diskVolumes.Key), deviceLabel,
                                Convert.ToUInt64(deviceSize), diskVolumes.Value, deviceInterface);
                            result.Add(usbData);
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.Error("Get UsbData Error: " + e);
                }

            return result;
        }

        private string[] UsbDiskInfoSplit(string partitionId)
        {
            return partitionId.Replace("Disk", "").Replace("Partition", "").Replace("#", "").Replace(" ", "").Split(',');
        }

        private bool CheckDeviceType(string interfaceType)
        {
            // The case-sensitive parse rejects interface types with no DiskInterfaceType member,
            // such as "IDE"; parsed values must also be in _supported.
            return Enum.TryParse(interfaceType, out DiskInterfaceType diskInterfaceType) &&
                   _supported.Contains(diskInterfaceType);
        }

        private void SubscribeUsbAddAndRemoveEvents(bool isSingle)
        {
            EventArrivedEventHandler eventArrived;

            // The null-conditional call skips the list query entirely while no one subscribes;
            // otherwise the list is rebuilt on the watcher's thread for each event.
            if (isSingle)
                eventArrived = (s, e) => { DeviceChanged?.Invoke(GetSingleDeviceList()); };
            else
                eventArrived = (s, e) => { DeviceChanged?.Invoke(GetDeviceList()); };


            // EventType 2 is a device arrival; removals are caught by polling every 2 seconds for
            // deleted USB hub or SCSI controller instances.
            WmiHelper.SubscribeWqlEvent("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2", eventArrived);
            WmiHelper.SubscribeWqlEvent(
                "SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'",
                eventArrived);
            WmiHelper.SubscribeWqlEvent(
                "SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_SCSIController'",
                eventArrived);
        }
    }
}
