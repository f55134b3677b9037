/*
 * Tests DeviceCommandContextService over an in-memory AceData holding one device, MAC, in division
 * DIV-A. Its type lists three command type ids, and only two of them exist as command types. The
 * service receives the test's rules followed by a Recorder that counts its runs, which shows
 * whether the rule chain reached its end. The granted division decides whether a context comes
 * back at all.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Access.Api.Application.Services.CommandContexts;
using Ixdalin.Ace.Services;
using Ixdalin.Ace.Services.Utils;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using static Ixdalin.Access.Api.Tests.Rules.Rule;

namespace Ixdalin.Access.Api.Tests.Rules
{
    public class DeviceCommandContextServiceTests
    {
        /// <summary>
        /// Denies every command in the context as Transient, so no later rule sees an executable
        /// command.
        /// </summary>
        private class DenyAll : ICommandRule
        {
            public Task ApplyAsync(CommandRuleContext context)
            {
                context.SetNotAllowed(ReasonType.Transient);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Changes nothing; Runs tells whether the service called the last rule in the chain.
        /// </summary>
        private class Recorder : ICommandRule
        {
            public int Runs { get; private set; }

            public Task ApplyAsync(CommandRuleContext context)
            {
                Runs++;
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// divisionId becomes the user's only granted division. The same AceDataServices instance
        /// is passed for all three data dependencies the service takes.
        /// </summary>
        private static async Task<(Models.ContextualCommands.DeviceCommandContext Context, Recorder Recorder)> QueryAsync(
            string divisionId, params ICommandRule[] rules)
        {
            var data = new AceData();
            var device = Device("MAC", "MAC");
            device.DivisionId = "DIV-A";
            data.Devices.Add(device);
            data.DeviceTypes.Add(new DeviceType { Id = "MAC", CommandTypeIds = new List<string> { "GetMacState", "MacSwitch", "NoSuchCommand" } });
            data.CommandTypes.AddRange(new[] { Command("GetMacState"), Command("MacSwitch") });
            var services = new AceDataServices(data);
            var recorder = new Recorder();
            var service = new DeviceCommandContextService(NullLogger<DeviceCommandContextService>.Instance, services, services, services,
                rules.Append(recorder));
            var user = new UserContext { GrantedDivisions = new Dictionary<string, string> { [divisionId] = divisionId } };
            return (await service.QueryAsync("MAC", user), recorder);
        }

        [Fact]
        public async Task SkippedAndUnknownCommandTypes_AreLeftOut()
        {
            // Only MacSwitch is expected: NoSuchCommand has no command type, and GetMacState is
            // left out even though it exists. The Recorder runs once.
            var (context, recorder) = await QueryAsync("DIV-A");

            Assert.Equal(new[] { "MacSwitch" }, context.Commands.Select(c => c.CommandTypeId));
            Assert.Equal(1, recorder.Runs);
        }

        [Fact]
        public async Task LaterRules_DoNotRunOnceNoCommandIsExecutable()
        {
            // DenyAll leaves the only command non-executable, so the Recorder placed after it is
            // expected not to run.
            var (context, recorder) = await QueryAsync("DIV-A", new DenyAll());

            Assert.False(context.Commands.Single().CanExecute);
            Assert.Equal(0, recorder.Runs);
        }

        [Fact]
        public async Task DeviceOutsideTheGrantedDivisions_HasNoContext()
        {
            // The device is in DIV-A but only DIV-B is granted, so the expected result is a null
            // context.
            Assert.Null((await QueryAsync("DIV-B")).Context);
        }
    }
}
