/*
 * Tests ThreatLevelRule against threat levels 1 to 3 stored in AceData and a MAC_THREAT_LEVEL
 * state on the MAC. Also tests ClaimsRule and ContextClaimsProvider against user claims. Each test
 * builds a CommandRuleContext directly, runs one rule on it, and reads back allowed ids and reason
 * types through the Rule helpers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdalin.Access.Api.Application.Services.CommandContexts;
using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
using Ixdalin.Access.Api.Application.Services.CommandContexts.Rules;
using Ixdalin.Ace.Services;
using Ixdalin.Ace.Services.Utils;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using static Ixdalin.Access.Api.Tests.Rules.Rule;
using ThreatLevel = Ixdalin.Ace.Services.Models.Configurations.ThreatLevel;

namespace Ixdalin.Access.Api.Tests.Rules
{
    public class ThreatLevelRuleTests
    {
        /// <summary>
        /// activeLevels chooses which of levels 1 to 3 are marked active. macThreatLevel is passed
        /// as the raw state string, so non-numeric values can be tried. MacSwitch is a control
        /// command that every test expects to stay allowed.
        /// </summary>
        private static async Task<CommandRuleContext> ApplyAsync(string macThreatLevel, params int[] activeLevels)
        {
            var data = new AceData();
            for (var number = 1; number <= 3; number++)
            {
                // Array.IndexOf returns -1 for a level not listed, so e.g. activeLevels { 1, 3 }
                // marks only levels 1 and 3 active.
                data.ThreatLevels.Add(new ThreatLevel { Number = number, IsActive = System.Array.IndexOf(activeLevels, number) >= 0 });
            }

            var states = new FakeStates();
            states.Set("MAC", ("MAC_THREAT_LEVEL", macThreatLevel));
            var context = Context(Device("MAC", "MAC"), "MAC", "DeviceFamilies.MainAccessController", "MacDeactivateThreatLevel",
                "MacActivateThreatLevel-01", "MacActivateThreatLevel-02", "MacActivateThreatLevel-03", "MacSwitch");
            await new ThreatLevelRule(NullLogger<ThreatLevelRule>.Instance, states, new AceDataServices(data)).ApplyAsync(context);
            return context;
        }

        [Fact]
        public async Task NoActiveLevel_DeniesEveryThreatLevelCommandAsOffline()
        {
            // With no active level, every threat-level command, including deactivate, is denied as
            // Offline.
            var context = await ApplyAsync("0");

            Assert.Equal(new[] { "MacSwitch" }, context.Allowed());
            Assert.Equal(ReasonType.Offline, context.Of("MacDeactivateThreatLevel").ReasonType);
        }

        [Fact]
        public async Task CurrentLevel_IsNotOfferedAgain_NorInactiveLevels()
        {
            // With levels 1 and 3 active and the MAC at 3, activate 3 is UnsupportedByDevice
            // because it is the current level, and activate 2 is Offline because it is inactive.
            var context = await ApplyAsync("3", 1, 3);

            Assert.Equal(new[] { "MacDeactivateThreatLevel", "MacActivateThreatLevel-01", "MacSwitch" }, context.Allowed());
            Assert.Equal(ReasonType.Offline, context.Of("MacActivateThreatLevel-02").ReasonType);
            Assert.Equal(ReasonType.UnsupportedByDevice, context.Of("MacActivateThreatLevel-03").ReasonType);
        }

        [Fact]
        public async Task LevelZero_HidesDeactivate()
        {
            // Same active levels with the MAC at 0: deactivate is denied, while activate 1 and
            // activate 3 are both offered.
            var context = await ApplyAsync("0", 1, 3);

            Assert.Equal(new[] { "MacActivateThreatLevel-01", "MacActivateThreatLevel-03", "MacSwitch" }, context.Allowed());
        }

        [Fact]
        public async Task UnreadableLevel_DeniesEveryThreatLevelCommand()
        {
            // A state value that is not a number leaves only MacSwitch.
            Assert.Equal(new[] { "MacSwitch" }, (await ApplyAsync("high", 1, 3)).Allowed());
        }
    }

    public class ClaimsRuleTests
    {
        [Fact]
        public async Task CommandNeedingAClaimTheUserLacks_IsDenied_OthersKeepTheirStatus()
        {
            // Only one claim type is granted, and it is expected to satisfy the Reader permission
            // only. Free has no permission property. Asm's IntrusionControl permission is expected
            // to pass without any claim.
            var claims = new FakeClaims();
            claims.Granted.Add("http://claims.example/claims/canissuereadercommands");
            var context = Context(Device("D"), "DOOR", "DeviceFamilies.Door",
                Command("Door", permission: "Door"), Command("Reader", permission: "Reader"), Command("Free"),
                Command("Asm", permission: "IntrusionControl"), Command("Denied", permission: "Door"));
            // Denied already carries Transient before the rule runs, and the rule must keep that
            // reason rather than replace it with NoPermission.
            context.Of("Denied").SetNotAllowed(ReasonType.Transient);

            await new ClaimsRule(NullLogger<ClaimsRule>.Instance, claims).ApplyAsync(context);

            Assert.Equal(new[] { "Reader", "Free", "Asm" }, context.Allowed());
            Assert.Equal(ReasonType.NoPermission, context.Of("Door").ReasonType);
            Assert.Equal(ReasonType.Transient, context.Of("Denied").ReasonType);
        }

        [Fact]
        public async Task ClaimsProvider_DoesNotGrantAClaimWhoseValueIsFalse()
        {
            // The claim type is present, but its value false is expected not to count as granted.
            var user = new UserContext { Claims = new List<Claim> { new() { Type = "door", Value = "false" } } };

            Assert.False(await new ContextClaimsProvider().HasClaimAsync("door", user));
        }
    }
}
