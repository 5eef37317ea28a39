/*
 * Contract for listing supported disks as UsbData and raising DeviceChanged with a fresh list.
 */
using System;
using System.Collections.Generic;

namespace DalneLia.Infrastructure
{
    public interface IUsbManager
    {
        event Action<IList<UsbData>> DeviceChanged;
        IList<UsbData> GetDeviceList();
        IList<UsbData> GetSingleDeviceList();
    }
}
