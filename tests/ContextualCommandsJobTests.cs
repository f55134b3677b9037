/*
 * Checks the service's contextual command replies over the bus, and how its container is wired.
 * The bus tests ask as a user granted DIV-A, holding every command claim. They check which
 * commands DOOR-1 offers, and that an unknown device and an area give empty lists. The wiring test
 * builds a separate container and only resolves from it.
 */
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Ixdalin.Access.Api.Application.Services.CommandContexts;
using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ContextualCommands;
using Xunit;

namespace Ixdalin.Access.Api.Tests
{
    [Collection("bus")]
    public class ContextualCommandsJobTests
    {
        private readonly BusFixture _bus;

        public ContextualCommandsJobTests(BusFixture bus)
        {
            _bus = bus;
        }

        /// <summary>
        /// DomainId "ACE" lets the request pass the bus domain filter; a message naming another
        /// domain is dropped before any consumer runs.
        /// </summary>
        private Task<IContextualCommandsResponse> DeviceCommandsAsync(string deviceId) =>
            _bus.RequestAsync<IContextualDeviceCommandsRequest, IContextualCommandsResponse>(
                new { DomainId = "ACE", UserContext = BusFixture.User("DIV-A"), DeviceId = deviceId });

        [Fact]
        public async Task OnlineDoorInNormalMode_OffersAllButTheCommandsThatUndoAMode()
        {
            var response = await DeviceCommandsAsync("DOOR-1");

            // Assert.Equal on sequences also compares order, so the executable commands must come
            // back in exactly this order. Commands with CanExecute false are left out of this
            // check.
            Assert.Equal(new[] { "DoorGrantAccessIn", "DoorGrantAccessOut", "DoorBlock", "EnablePermanentOpen" },
                response.ContextualCommands.Where(c => c.CanExecute).Select(c => c.CommandTypeId));
            // DoorUnblock is still listed but refused. Single also requires that it appears
            // exactly once.
            var unblock = response.ContextualCommands.Single(c => c.CommandTypeId == "DoorUnblock");
            Assert.Equal(ReasonType.Transient, unblock.ReasonType);
            Assert.False(string.IsNullOrEmpty(unblock.ReasonText));
        }

        [Fact]
        public async Task UnknownDevice_HasNoCommands()
        {
            // An unknown id gives an empty list, not a fault or a timeout.
            Assert.Empty((await DeviceCommandsAsync("NO-SUCH-DEVICE")).ContextualCommands);
        }

        [Fact]
        public async Task Area_HasNoCommands()
        {
            var response = await _bus.RequestAsync<IContextualAreaCommandsRequest, IContextualCommandsResponse>(
                new { DomainId = "ACE", UserContext = BusFixture.User("DIV-A"), AreaId = "AREA-1" });

            Assert.Empty(response.ContextualCommands);
        }

        [Fact]
        public void Wiring_RunsTheClaimsRuleLast_AndKeepsOneStateProviderPerMessageScope()
        {
            // Gives this test its own container with two sibling lifetime scopes, apart from the
            // one the fixture runs.
            using var container = Program.BuildContainer("localhost", System.IO.Path.Combine(System.AppContext.BaseDirectory, "ace-data.json"));
            using var first = container.BeginLifetimeScope();
            using var second = container.BeginLifetimeScope();

            // The array is expected in this order, ending with ClaimsRule; registering rules in
            // another order changes it and fails this test.
            Assert.Equal(
                new[] { "DoorConfigRule", "ReaderConfigRule", "MacConfigRule", "DoorStateRule", "DopStateRule", "LacStateRule", "MacStateRule", "ReaderStateRule", "ThreatLevelRule", "ClaimsRule" },
                first.Resolve<ICommandRule[]>().Select(r => r.GetType().Name));
            // The same scope gives one instance, and sibling scopes get separate ones, so state
            // that a provider caches does not leak from one scope to another.
            Assert.Same(first.Resolve<IContextStateProvider>(), first.Resolve<IContextStateProvider>());
            Assert.NotSame(first.Resolve<IContextStateProvider>(), second.Resolve<IContextStateProvider>());
        }
    }
}
