using System.Collections.Generic;
using DalneLia.Infrastructure;
using Xunit;

namespace Security.Tests.Libraries
{
    public class InfrastructureTests
    {
        [Fact]
        public void DriverEntries_EqualByNameAndVersion_AreOneInAHashSet()
        {
            var drivers = new HashSet<DriverInformation>
            {
                new DriverInformation("Audio", "1.2.0", "oem1.inf"),
                new DriverInformation("Audio", "1.2.0", "oem2.inf"),
                new DriverInformation("Audio", "1.3.0"),
            };

            Assert.Equal(2, drivers.Count);
        }
    }
}
