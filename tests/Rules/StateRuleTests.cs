/*
 * Tests the state rules for doors, digital outputs, LACs, MACs and readers. Each test sets device
 * states, offline ids or armed areas in FakeStates, runs one rule on a context built with the Rule
 * helpers, and checks which commands remain executable and why the others were denied. Door and
 * reader tests also build a small device tree in FakeDevices, so the rule can inspect devices
 * above the one under test. Fakes held in instance fields start empty for every test, because
 * xUnit creates a new class instance per test.
 */
using System.Threading.Tasks;
using Ixdalin.Access.Api.Application.Services.CommandContexts;
using Ixdalin.Access.Api.Application.Services.CommandContexts.Rules;
using Ixdalin.Ace.Services.Properties;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using static Ixdalin.Access.Api.Tests.Rules.Rule;

namespace Ixdalin.Access.Api.Tests.Rules
{
    public class DoorStateRuleTests
    {
        /// <summary>
        /// The order here is the order Allowed returns, so every expected array below follows it.
        /// </summary>
        private static readonly string[] Commands =
            { "DoorGrantAccessIn", "DoorUnblock", "DisableManualModeDoor", "DisablePermanentOpen", "DoorRestoreConfiguration" };

        private readonly FakeStates _states = new();
        private readonly FakeDevices _devices = new();

        /// <summary>
        /// The defaults let each test vary one input: entrance type 05a with modeoverride 1. ENT
        /// sits under LAC and names area AREA, and the door names its MAC through the parentmac
        /// property. Only ENT is added as a device; MAC and LAC are referenced by id alone, which
        /// is all the offline checks need.
        /// </summary>
        private async Task<CommandRuleContext> ApplyAsync(string entranceTypeId = "05a", string modeOverride = "1")
        {
            _devices.Devices.Add(Device("ENT", entranceTypeId, "LAC", ("areadest", "AREA")));
            var door = Device("DOOR", "DOOR", "ENT", ("parentmac", "MAC"), ("modeoverride", modeOverride));
            var context = Context(door, "DOOR", "DeviceFamilies.Door", Commands);
            await new DoorStateRule(NullLogger<DoorStateRule>.Instance, _states, _devices).ApplyAsync(context);
            return context;
        }

        [Fact]
        public async Task OfflineParentMac_DeniesEveryCommandAsTransient_WithItsReasonText()
        {
            // With the door's MAC offline, every command is expected to be denied as Transient.
            _states.Offline.Add("MAC");

            var context = await ApplyAsync();

            Assert.Empty(context.Allowed());
            // Comparing a tuple checks the reason type and its resource text in one assertion.
            Assert.All(context.Commands, c => Assert.Equal((ReasonType.Transient, Resources.ReasonType_Transient), (c.ReasonType, c.ReasonText)));
        }

        [Fact]
        public async Task OfflineEntranceParent_DeniesEveryCommand()
        {
            // LAC is the entrance's parent, so an offline device two levels above the door also
            // denies everything.
            _states.Offline.Add("LAC");

            Assert.Empty((await ApplyAsync()).Allowed());
        }

        [Theory]
        [InlineData("10a", true)]
        [InlineData("05a", false)]
        public async Task ArmedDestinationArea_DeniesEveryCommand_OnlyForSoftLockAndToiletEntrances(string entranceTypeId, bool denied)
        {
            // The NORMAL mode means only the armed destination area can cause a denial. The test
            // expects 10a to lose every command and 05a to lose none.
            _states.Armed.Add("AREA");
            _states.Set("DOOR", ("DEVICE_MODE", "NORMAL"));

            var context = await ApplyAsync(entranceTypeId);

            Assert.Equal(denied, context.Allowed().Length == 0);
        }

        /// <summary>
        /// A locked bolt leaves only restore. Each mode leaves its own exit command plus restore,
        /// and NORMAL leaves grant access plus restore.
        /// </summary>
        [Theory]
        [InlineData("DOOR_BOLT", "LOCKED", new[] { "DoorRestoreConfiguration" })]
        [InlineData("DEVICE_MODE", "BLOCK", new[] { "DoorUnblock", "DoorRestoreConfiguration" })]
        [InlineData("DEVICE_MODE", "MANUAL", new[] { "DisableManualModeDoor", "DoorRestoreConfiguration" })]
        [InlineData("DEVICE_MODE", "PERM_OPEN", new[] { "DisablePermanentOpen", "DoorRestoreConfiguration" })]
        [InlineData("DEVICE_MODE", "NORMAL", new[] { "DoorGrantAccessIn", "DoorRestoreConfiguration" })]
        public async Task DoorState_LeavesTheCommandsThatFitIt(string typeId, string value, string[] allowed)
        {
            _states.Set("DOOR", (typeId, value));

            Assert.Equal(allowed, (await ApplyAsync()).Allowed());
        }

        [Fact]
        public async Task RestoreConfiguration_NeedsModeOverride()
        {
            _states.Set("DOOR", ("DEVICE_MODE", "BLOCK"));

            // With modeoverride 0, a blocked door keeps DoorUnblock but loses
            // DoorRestoreConfiguration.
            var context = await ApplyAsync(modeOverride: "0");

            Assert.Equal(new[] { "DoorUnblock" }, context.Allowed());
        }
    }

    public class DopStateRuleTests
    {
        /// <summary>
        /// SIGNAL_SET leaves only ClearDigitalOutput, and SIGNAL_NOT_SET leaves only
        /// SetDigitalOutput. The FakeDevices passed in stays empty.
        /// </summary>
        [Theory]
        [InlineData("SIGNAL_SET", "ClearDigitalOutput")]
        [InlineData("SIGNAL_NOT_SET", "SetDigitalOutput")]
        public async Task Signal_LeavesOnlyTheCommandThatChangesIt(string signal, string allowed)
        {
            var states = new FakeStates();
            states.Set("DOP", ("LAC_SIGNAL", signal));
            var context = Context(Device("DOP", "DIGITAL_OUTPUT"), "DIGITAL_OUTPUT", "DeviceFamilies.DigitalOutput", "SetDigitalOutput", "ClearDigitalOutput");

            await new DopStateRule(NullLogger<DopStateRule>.Instance, states, new FakeDevices()).ApplyAsync(context);

            Assert.Equal(new[] { allowed }, context.Allowed());
        }
    }

    public class LacStateRuleTests
    {
        /// <summary>
        /// Sets the two states these tests vary: the connection and the TLS connection of the LAC.
        /// </summary>
        private static async Task<CommandRuleContext> ApplyAsync(string connection, string tls)
        {
            var states = new FakeStates();
            states.Set("LAC", ("CONNECTION", connection), ("LAC_TLS_CONNECTION", tls));
            var context = Context(Device("LAC", "LAC"), "LAC", "DeviceFamilies.AccessController", "SecureSendKey", "LacReset");
            await new LacStateRule(NullLogger<LacStateRule>.Instance, states).ApplyAsync(context);
            return context;
        }

        [Fact]
        public async Task OfflineConnection_DeniesAll_EvenSecureSendKeyWhenTlsIsFaulted()
        {
            // An offline connection denies both commands, even when the faulted TLS state would
            // otherwise offer SecureSendKey.
            Assert.Empty((await ApplyAsync("OFFLINE", "FAULTED")).Allowed());
        }

        [Theory]
        [InlineData("OK", new[] { "LacReset" })]
        [InlineData("FAULTED", new[] { "SecureSendKey", "LacReset" })]
        public async Task SecureSendKey_IsOfferedOnlyWhileTlsIsFaulted(string tls, string[] allowed)
        {
            // While online, LacReset is always kept, and SecureSendKey is added only when TLS is
            // FAULTED.
            Assert.Equal(allowed, (await ApplyAsync("ONLINE", tls)).Allowed());
        }
    }

    public class MacStateRuleTests
    {
        /// <summary>
        /// Each case sets a single state. CONNECTION OFFLINE or MAC_MODE SLAVE denies all commands.
        /// ASM ON offers disable and ASM OFF offers enable. CONNECTION ONLINE with no ASM state
        /// behaves like ASM OFF.
        /// </summary>
        [Theory]
        [InlineData("CONNECTION", "OFFLINE", new string[0])]
        [InlineData("MAC_MODE", "SLAVE", new string[0])]
        [InlineData("ASM", "ON", new[] { "MacDisableAccessSequenceMonitoring", "MacSwitch" })]
        [InlineData("ASM", "OFF", new[] { "MacEnableAccessSequenceMonitoring", "MacSwitch" })]
        [InlineData("CONNECTION", "ONLINE", new[] { "MacEnableAccessSequenceMonitoring", "MacSwitch" })]
        public async Task MacState_LeavesTheCommandsThatFitIt(string typeId, string value, string[] allowed)
        {
            var states = new FakeStates();
            states.Set("MAC", (typeId, value));
            var context = Context(Device("MAC", "MAC"), "MAC", "DeviceFamilies.MainAccessController",
                "MacEnableAccessSequenceMonitoring", "MacDisableAccessSequenceMonitoring", "MacSwitch");

            await new MacStateRule(NullLogger<MacStateRule>.Instance, states).ApplyAsync(context);

            Assert.Equal(allowed, context.Allowed());
        }
    }

    public class ReaderStateRuleTests
    {
        private readonly FakeStates _states = new();
        private readonly FakeDevices _devices = new();

        /// <summary>
        /// The MAC carries accsmon, and the door sits under ENT, which has no device of its own.
        /// The reader is parented to DOOR. parentmac is set after Device builds the dictionary, and
        /// the indexer overwrites any parentmac passed in properties.
        /// </summary>
        private async Task<CommandRuleContext> ApplyAsync(string readerTypeId = "OSDP_READER", string accsmon = "1", params (string, string)[] properties)
        {
            _devices.Devices.Add(Device("MAC", "MAC", null, ("accsmon", accsmon)));
            _devices.Devices.Add(Device("DOOR", "DOOR", "ENT"));
            var reader = Device("R", readerTypeId, "DOOR", properties);
            reader.Properties["parentmac"] = "MAC";
            var context = Context(reader, readerTypeId, "DeviceFamilies.Reader", "ReaderBlock", "ReaderUnblock", "DisableManualMode",
                "ReaderRestoreConfiguration", "OSDPSendKey", "EnableAccessSequenceMonitoring", "DisableAccessSequenceMonitoring");
            await new ReaderStateRule(NullLogger<ReaderStateRule>.Instance, _states, _devices).ApplyAsync(context);
            return context;
        }

        [Theory]
        [InlineData("MAC")]
        [InlineData("ENT")]
        public async Task OfflineParentMacOrEntrance_DeniesEveryCommand(string offlineId)
        {
            // Either the MAC or ENT, the door's parent, being offline denies all reader commands.
            // ReaderBlock gets UnsupportedByDevice.
            _states.Offline.Add(offlineId);

            var context = await ApplyAsync();

            Assert.Empty(context.Allowed());
            Assert.Equal(ReasonType.UnsupportedByDevice, context.Of("ReaderBlock").ReasonType);
        }

        [Theory]
        [InlineData("BLOCK", new[] { "ReaderUnblock", "ReaderRestoreConfiguration" })]
        [InlineData("MANUAL", new[] { "DisableManualMode", "ReaderRestoreConfiguration" })]
        public async Task BlockedOrManualReader_OffersOnlyItsExitAndRestore(string mode, string[] allowed)
        {
            _states.Set("R", ("DEVICE_MODE", mode));

            // modeoverride 1 is needed for ReaderRestoreConfiguration to remain next to the mode's
            // exit command.
            Assert.Equal(allowed, (await ApplyAsync(properties: ("modeoverride", "1"))).Allowed());
        }

        [Fact]
        public async Task NormalReaderWithSecureChannelAndAsmOn_OffersBlockSendKeyAndAsmDisable()
        {
            // Sets a NORMAL mode, send key ON and ASM ON with the secure channel enabled, and
            // osdpscsendkey not set. This is expected to offer block, send key and ASM disable.
            _states.Set("R", ("DEVICE_MODE", "NORMAL"), ("READER_OSDP_SENDKEY", "ON"), ("ASM", "ON"));

            var context = await ApplyAsync(properties: ("osdpscenabled", "1"));

            Assert.Equal(new[] { "ReaderBlock", "OSDPSendKey", "DisableAccessSequenceMonitoring" }, context.Allowed());
        }

        /// <summary>
        /// A WIEGAND reader with the secure channel enabled, or an OSDP reader with it disabled,
        /// gets OSDPSendKey denied as Disabled. In both cases osdpscsendkey is 0.
        /// </summary>
        [Theory]
        [InlineData("WIEGAND", "1", "0")]
        [InlineData("OSDP_READER", "0", "0")]
        public async Task SendKey_IsDisabledWithoutAnOsdpSecureChannelThatSendsNoKeyItself(string readerTypeId, string enabled, string sendKey)
        {
            _states.Set("R", ("DEVICE_MODE", "NORMAL"), ("READER_OSDP_SENDKEY", "ON"));

            var context = await ApplyAsync(readerTypeId, "1", ("osdpscenabled", enabled), ("osdpscsendkey", sendKey));

            Assert.Equal(ReasonType.Disabled, context.Of("OSDPSendKey").ReasonType);
        }

        [Fact]
        public async Task MacWithoutAccessSequenceMonitoring_DeniesBothAsmCommands()
        {
            _states.Set("R", ("DEVICE_MODE", "NORMAL"));

            // accsmon 0 on the MAC removes both ASM commands. With no osdpscenabled and no
            // modeoverride properties, send key and restore are denied too, leaving only
            // ReaderBlock.
            Assert.Equal(new[] { "ReaderBlock" }, (await ApplyAsync(accsmon: "0")).Allowed());
        }
    }
}
