/*
 * Enum member names double as WMI property, interface-type and related-class names, passed as text
 * through ToString.
 */
namespace DalneLia.Infrastructure
{
    public enum Win32DiskDriveKey
    {
        InterfaceType,
        DeviceID,
        Size,
        Model,
        Name,
        FileSystem
    }

    public enum DiskInterfaceType
    {
        USB,
        SCSI
    }

    public enum WmiQueryPath
    {
        Win32_DiskPartition,
        Win32_LogicalDisk
    }
}
