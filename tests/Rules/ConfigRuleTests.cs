/*
 * Tests three configuration rules: DoorConfigRule, ReaderConfigRule and MacConfigRule. Each test
 * builds a small device tree in FakeDevices, and for doors also in FakeAreas. It wraps the device
 * under test in a CommandRuleContext through the Rule helpers, runs the rule once, and checks
 * which commands stay executable and which ReasonType the denied ones get. xUnit creates a new
 * class instance for every test, so the door fakes held in fields start empty each time.
 */
using System.Threading.Tasks;
using Ixdalin.Access.Api.Application.Services.CommandContexts.Rules;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using static Ixdalin.Access.Api.Tests.Rules.Rule;

namespace Ixdalin.Access.Api.Tests.Rules
{
    public class DoorConfigRuleTests
    {
        /// <summary>
        /// ApplyAsync adds the entrance and its readers here, and the rule receives this object as
        /// its device provider.
        /// </summary>
        private readonly FakeDevices _devices = new();
        private readonly FakeAreas _areas = new();

        /// <summary>
        /// Builds the chain DOOR -&gt; ENT -&gt; LAC, with ENT's areadest property naming area
        /// AREA. It adds one reader per tuple, named R0, R1 and so on, each with its own parent and
        /// devdirct value. Every reader is listed in AREA whatever its parent, which lets a test
        /// check that readers of another entrance are ignored.
        /// </summary>
        private async Task<Application.Services.CommandContexts.CommandRuleContext> ApplyAsync(string entranceTypeId, params (string Parent, string Direction)[] readers)
        {
            _devices.Devices.Add(Device("ENT", entranceTypeId, "LAC", ("areadest", "AREA")));
            var area = new Area { Id = "AREA" };
            for (var i = 0; i < readers.Length; i++)
            {
                // The reader id comes from the loop index, so ("ENT", "O"), ("OTHER", "I") gives
                // R0 under ENT facing O and R1 under OTHER facing I.
                _devices.Devices.Add(Device($"R{i}", "READER", readers[i].Parent, ("devdirct", readers[i].Direction)));
                area.DeviceIds.Add($"R{i}");
            }

            _areas.Areas.Add(area);
            // The command order In, Out, Block is the order in which Allowed and Reasons report
            // results, so the expected arrays below must follow it.
            var context = Context(Device("DOOR", "DOOR", "ENT"), "DOOR", "DeviceFamilies.Door",
                Command("In", "CommandCategories.GrantAccess", "I"), Command("Out", "CommandCategories.GrantAccess", "O"), Command("Block"));
            await new DoorConfigRule(NullLogger<DoorConfigRule>.Instance, _devices, _areas).ApplyAsync(context);
            return context;
        }

        [Fact]
        public async Task UnsupportedEntrance_DeniesEveryCommandAsNotConfigured()
        {
            // With no readers and entrance type 01r, all three commands are expected to be denied
            // as NotConfigured.
            var context = await ApplyAsync("01r");

            Assert.Equal(new[] { ReasonType.NotConfigured, ReasonType.NotConfigured, ReasonType.NotConfigured }, context.Reasons());
        }

        [Fact]
        public async Task EntranceWithoutOutboundGrantAccess_DeniesOnlyOutboundGrantAccess()
        {
            // Entrance type 01b keeps In and Block and denies only Out, the outbound grant access,
            // as DoesNotApply.
            var context = await ApplyAsync("01b");

            Assert.Equal(new[] { "In", "Block" }, context.Allowed());
            Assert.Equal(ReasonType.DoesNotApply, context.Of("Out").ReasonType);
        }

        [Fact]
        public async Task ReadersOfTheEntranceFacingOut_DenyInboundGrantAccess_OtherEntrancesReadersAside()
        {
            var context = await ApplyAsync("05a", ("ENT", "O"), ("ENT", "O"), ("OTHER", "I"));

            Assert.Equal(new[] { "Out", "Block" }, context.Allowed());
            Assert.Equal(ReasonType.NotConfigured, context.Of("In").ReasonType);
        }

        [Fact]
        public async Task ReadersOfBothDirections_ChangeNothing()
        {
            // One inbound and one outbound reader under ENT leave all three commands allowed.
            var context = await ApplyAsync("05a", ("ENT", "I"), ("ENT", "O"));

            Assert.Equal(new[] { "In", "Out", "Block" }, context.Allowed());
        }
    }

    public class ReaderConfigRuleTests
    {
        /// <summary>
        /// The reader type id is used both as the reader's DeviceTypeId and as the context's device
        /// type. Its parent ENT is the only device the rule can look up.
        /// </summary>
        private static async Task<Application.Services.CommandContexts.CommandRuleContext> ApplyAsync(string readerTypeId, string entranceTypeId)
        {
            var devices = new FakeDevices();
            devices.Devices.Add(Device("ENT", entranceTypeId));
            var context = Context(Device("R", readerTypeId, "ENT"), readerTypeId, "DeviceFamilies.Reader", "ReaderBlock", "ReaderUnblock");
            await new ReaderConfigRule(NullLogger<ReaderConfigRule>.Instance, devices).ApplyAsync(context);
            return context;
        }

        /// <summary>
        /// A BUTTON under a 05a entrance is denied as DoesNotApply. An OSDP reader under a 06a
        /// entrance is denied as NotConfigured. Both commands get the same reason.
        /// </summary>
        [Theory]
        [InlineData("BUTTON", "05a", ReasonType.DoesNotApply)]
        [InlineData("OSDP_READER", "06a", ReasonType.NotConfigured)]
        public async Task ButtonOrUnsupportedEntrance_DeniesEveryCommand(string readerTypeId, string entranceTypeId, ReasonType reason)
        {
            var context = await ApplyAsync(readerTypeId, entranceTypeId);

            Assert.Equal(new[] { reason, reason }, context.Reasons());
        }

        [Fact]
        public async Task ReaderOfASupportedEntrance_KeepsItsCommands()
        {
            // The same reader type under a 05a entrance keeps both commands.
            var context = await ApplyAsync("OSDP_READER", "05a");

            Assert.Equal(new[] { "ReaderBlock", "ReaderUnblock" }, context.Allowed());
        }
    }

    public class MacConfigRuleTests
    {
        /// <summary>
        /// The MAC has no parent. redundantMac only sets what the fake's HasRedundantMacAsync
        /// returns, independent of the device's own type.
        /// </summary>
        private static async Task<Application.Services.CommandContexts.CommandRuleContext> ApplyAsync(string macTypeId, bool redundantMac)
        {
            var devices = new FakeDevices { RedundantMac = redundantMac };
            var context = Context(Device("MAC", macTypeId), macTypeId, "DeviceFamilies.MainAccessController", "MacSwitch", "MacDeactivateThreatLevel");
            await new MacConfigRule(NullLogger<MacConfigRule>.Instance, devices).ApplyAsync(context);
            return context;
        }

        [Fact]
        public async Task RedundantMac_GetsNoCommands()
        {
            // A device of type REDUNDANT_MAC loses both commands as DoesNotApply, even though a
            // redundant MAC exists.
            var context = await ApplyAsync("REDUNDANT_MAC", true);

            Assert.Equal(new[] { ReasonType.DoesNotApply, ReasonType.DoesNotApply }, context.Reasons());
        }

        /// <summary>
        /// MacSwitch is allowed only when a redundant MAC exists, and MacDeactivateThreatLevel is
        /// kept in both cases.
        /// </summary>
        [Theory]
        [InlineData(false, new[] { "MacDeactivateThreatLevel" })]
        [InlineData(true, new[] { "MacSwitch", "MacDeactivateThreatLevel" })]
        public async Task MacSwitch_NeedsARedundantMac(bool redundantMac, string[] allowed)
        {
            var context = await ApplyAsync("MAC", redundantMac);

            Assert.Equal(allowed, context.Allowed());
        }
    }
}
