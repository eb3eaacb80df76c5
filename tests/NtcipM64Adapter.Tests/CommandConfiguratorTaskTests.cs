/*
 * Runs the service with only the configurator task enabled, drops one file of four commands on its
 * queue and checks the single response file it writes. The responses must come in command order,
 * all executed, each carrying one parameter value.
 */
using System.Linq;
using Braroro.Elvovia.TC.Libs.DataModels;
using Xunit;
using static Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tests.CommandTaskTests;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tests
{
    public class CommandConfiguratorTaskTests
    {
        [Fact]
        public void AWriteTheDeviceTakesIsSeenByTheNextRead()
        {
            using var service = new ServiceHarness("--ConfiguratorTaskConfig:Enabled=true").Start();
            service.Drop("ConfiguratorQueue", Commands(
                Command("read", (CommandType)93, ("sensorZoneNumber", 2)),
                Command("write", (CommandType)145, ("sensorZoneNumber", 2), ("sensorZoneLabel", "Northbound")),
                Command("read again", (CommandType)93, ("sensorZoneNumber", 2)),
                Command("daylight saving", (CommandType)36)));

            var responses = service.WaitFor<CommandResponseCollection>("ConfiguratorResponseQueue", m => m.Count > 0).Single().Items;

            Assert.Equal(new[] { "read", "write", "read again", "daylight saving" }, responses.Select(r => r.UId));
            Assert.All(responses, r => Assert.Equal(ResponseStatusType.Executed, r.Status));
            // The first read gives "Lane 2" and the repeated read gives "Northbound", so the write
            // reached the device before the later read ran.
            Assert.Equal(new object[] { "Lane 2", true, "Northbound", 1 }, responses.Select(r => r.Parameters.Single().Value));
        }
    }
}
