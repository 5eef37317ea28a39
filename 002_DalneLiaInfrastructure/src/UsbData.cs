/*
 * Immutable record of one disk's index, model label, size in gigabytes, partition label text and
 * interface type.
 */
using System;
using DalneLia.LandeVan.Extensions;

namespace DalneLia.Infrastructure
{
    public class UsbData
    {
       public UsbData(uint realIndex, string name, ulong size, string partition, string interfaceType)

        {
            RealIndex = realIndex;
            Label = name;
            // The size in bytes is converted by the BytesToGigabytes extension, then rounded to
            // one decimal place.
            DeviceSize = Math.Round(Convert.ToDouble(size).BytesToGigabytes(), 1);
            LogicPartitionLabel = partition;
            InterfaceType = interfaceType;
        }
        public string LogicPartitionLabel { get; }

        public uint RealIndex { get; }

        public double DeviceSize { get; }
       
        public string Label { get; }

        public string InterfaceType { get; }
        public override string ToString()
        {
            return "USB device name: " + Label + ", Logic disk name: " + LogicPartitionLabel + ", Interface type: " +
                   InterfaceType;
        }
    }
}
