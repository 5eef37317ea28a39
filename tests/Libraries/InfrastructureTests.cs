using DalneLia.Infrastructure;
using Xunit;

namespace Security.Tests.Libraries
{
    public class InfrastructureTests
    {
        [Fact]
        public void UsbData_KeepsTheSizeInGigabytesRoundedToOneDecimal()
        {
            Assert.Equal(15.0, new UsbData(1, "Disk", 16106127360UL, "E:", "USB").DeviceSize);
            Assert.Equal(1.5, new UsbData(1, "Disk", 1600000000UL, "E:", "USB").DeviceSize);
        }
    }
}
