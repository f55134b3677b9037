/*
 * Exercises each query consumer over the bus against the shared data file. Covers fixed reference
 * lists, cursor paging, filtering by granted division, faults, the domain filter and the version
 * command. Request builds an anonymous object, and MassTransit fills the paged request interface
 * from the properties whose names match it. The paging tests show that the cursor counts the items
 * already returned: page size 2 from the start gives "2", and cursor "2" resumes at the third
 * item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Commands.Versions;
using Ixdalin.MessageBroker.Contracts.Facts.Versions;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Areas;
using Ixdalin.MessageBroker.Contracts.RequestResponse.AreaTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Cards;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CommandTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CredentialHolders;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Credentials;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Devices;
using Ixdalin.MessageBroker.Contracts.RequestResponse.DeviceTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.EventTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ThreatLevels;
using MassTransit;
using Xunit;

namespace Ixdalin.Access.Api.Tests
{
    [Collection("bus")]
    public class QueryJobTests
    {
        private readonly BusFixture _bus;

        public QueryJobTests(BusFixture bus)
        {
            _bus = bus;
        }

        /// <summary>
        /// A null PageSize asks for everything that remains, and a null cursor starts at the first
        /// item.
        /// </summary>
        private static object Request(string division, int? pageSize = null, string cursor = null) =>
            new { DomainId = "ACE", UserContext = BusFixture.User(division), PageSize = pageSize, Cursor = cursor };

        [Fact]
        public async Task AreaTypes_AreTheFourAceAreaTypes()
        {
            // IAreaTypesRequest carries only a domain, so this request sends no user or paging.
            var response = await _bus.RequestAsync<IAreaTypesRequest, IAreaTypesResponse>(new { DomainId = "ACE" });

            Assert.Equal(new[] { "Area", "AreaWithLockOnly", "OccupanciAreaWithDualAuthMan", "OccupanciAreaWithDualAuthScan" },
                response.AreaTypes.Select(t => t.Id));
        }

        [Fact]
        public async Task CommandTypes_FollowingTheCursorGivesEveryCommandTypeOnce()
        {
            var ids = new List<string>();
            string cursor = null;
            do
            {
                // Feeds each page's NextCursor into the next request until it comes back null.
                var page = await _bus.RequestAsync<ICommandTypesRequest, ICommandTypesResponse>(Request("DIV-A", 10, cursor));
                // Each page must hold 1 to 10 items. An empty page that still had a cursor would
                // fail here instead of looping on.
                Assert.InRange(page.CommandTypes.Count, 1, 10);
                ids.AddRange(page.CommandTypes.Select(c => c.Id));
                cursor = page.PagingResponse.NextCursor;
            }
            while (cursor != null);

            // Pages of 10 cover 27 types as 10, 10 and 7.
            Assert.Equal(27, ids.Distinct().Count());
            // Equal distinct and total counts show that no type is repeated or skipped at page
            // boundaries.
            Assert.Equal(27, ids.Count);
            Assert.Equal("DoorGrantAccessIn", ids[0]);
        }

        [Fact]
        public async Task DeviceTypes_AreAnswered()
        {
            var response = await _bus.RequestAsync<IDeviceTypesRequest, IDeviceTypesResponse>(Request("DIV-A", 2));

            Assert.Equal(new[] { "MAC", "REDUNDANT_MAC" }, response.DeviceTypes.Select(t => t.Id));
            Assert.Equal("DeviceFamilies.MainAccessController", response.DeviceTypes[0].DeviceFamily);
            // "2" is the count of types already returned, which becomes the cursor for the next
            // page.
            Assert.Equal("2", response.PagingResponse.NextCursor);
        }

        [Fact]
        public async Task Devices_AreThoseOfTheGrantedDivisionsOnly()
        {
            var response = await _bus.RequestAsync<IDevicesRequest, IDevicesResponse>(Request("DIV-B"));

            // A DIV-B user sees only these two devices, in this order. Without a page size the
            // whole list comes back, so there is no next cursor.
            Assert.Equal(new[] { "MAC-R", "DOOR-B" }, response.Devices.Select(d => d.Id));
            Assert.Null(response.PagingResponse.NextCursor);
        }

        [Fact]
        public async Task RedundantMac_IsFoundWithinTheGrantedDivisions()
        {
            var response = await _bus.RequestAsync<IDevicesRedundantMacRequest, IDevicesRedundantMacResponse>(Request("DIV-B"));

            // HasRedundantMac is a bool?; Assert.True needs it to be true, so both false and null
            // fail.
            Assert.True(response.HasRedundantMac);
        }

        [Fact]
        public async Task EventTypes_AreMappedToPayloads()
        {
            var response = await _bus.RequestAsync<IEventTypesRequest, IEventTypesResponse>(Request("DIV-A", 2));

            Assert.Equal(new[] { "AccessGranted", "AccessDenied" }, response.EventTypes.Select(e => e.Id));
            Assert.Equal("EventCategories.AccessDenied", response.EventTypes[1].Category);
            Assert.Equal("2", response.PagingResponse.NextCursor);
        }

        [Fact]
        public async Task ThreatLevels_AreAllLevelsOfTheSystem()
        {
            var response = await _bus.RequestAsync<IThreatLevelsRequest, IThreatLevelsResponse>(Request("DIV-A"));

            Assert.Equal(new[] { 1, 2, 3 }, response.ThreatLevels.Select(l => l.Number));
            // Checks each level's IsActive in order, so 1 and 3 are active and 2 is not.
            Assert.Equal(new[] { true, false, true }, response.ThreatLevels.Select(l => l.IsActive));
        }

        [Fact]
        public async Task CredentialHolders_AreAnswered()
        {
            var response = await _bus.RequestAsync<ICredentialHolderRequest, ICredentialHolderResponse>(Request("DIV-A", 2));

            Assert.Equal(new[] { "Ada", "Bo" }, response.CredentialHolders.Select(h => h.FirstName));
            Assert.Equal("2", response.PagingResponse.NextCursor);
        }

        [Fact]
        public async Task Credentials_AreAnswered()
        {
            var response = await _bus.RequestAsync<ICredentialRequest, ICredentialResponse>(Request("DIV-A"));

            Assert.Equal(new[] { "1001", "1002", "1003" }, response.Credentials.Select(c => c.CredentialNo));
            Assert.Null(response.PagingResponse.NextCursor);
        }

        [Fact]
        public async Task OssSoCards_TheLastPageHasNoNextCursor()
        {
            // Cursor "2" skips the first two cards. Only OSS-3 remains, so DIV-A has three cards
            // and this page is the last.
            var response = await _bus.RequestAsync<IOssSoCardsRequest, IOssSoCardsResponse>(Request("DIV-A", 2, "2"));

            Assert.Equal(new[] { "OSS-3" }, response.Cards.Select(c => c.Id));
            Assert.Null(response.PagingResponse.NextCursor);
        }

        [Fact]
        public async Task Areas_AreThoseOfTheGrantedDivisionsOnly()
        {
            var response = await _bus.RequestAsync<IAreasRequest, IAreasResponse>(Request("DIV-B"));

            var area = Assert.Single(response.Areas);
            Assert.Equal("AREA-B", area.Id);
            Assert.Null(response.PagingResponse.NextCursor);
        }

        [Fact]
        public async Task AQueryThatFails_ReachesTheRequesterAsAFault_NotAsAnEmptyPage()
        {
            // The cursor "not-a-cursor" cannot be read as a position. Each paged consumer below
            // must fault on it, not answer with an empty page.
            var request = Request("DIV-A", cursor: "not-a-cursor");

            await Assert.ThrowsAsync<RequestFaultException>(() => _bus.RequestAsync<ICredentialRequest, ICredentialResponse>(request));
            await Assert.ThrowsAsync<RequestFaultException>(() => _bus.RequestAsync<IDeviceTypesRequest, IDeviceTypesResponse>(request));
            await Assert.ThrowsAsync<RequestFaultException>(() => _bus.RequestAsync<IDevicesRequest, IDevicesResponse>(request));
            await Assert.ThrowsAsync<RequestFaultException>(() => _bus.RequestAsync<IAreasRequest, IAreasResponse>(request));
            await Assert.ThrowsAsync<RequestFaultException>(() => _bus.RequestAsync<ICommandTypesRequest, ICommandTypesResponse>(request));
            await Assert.ThrowsAsync<RequestFaultException>(() => _bus.RequestAsync<ICredentialHolderRequest, ICredentialHolderResponse>(request));
            await Assert.ThrowsAsync<RequestFaultException>(() => _bus.RequestAsync<IEventTypesRequest, IEventTypesResponse>(request));
            await Assert.ThrowsAsync<RequestFaultException>(() => _bus.RequestAsync<IOssSoCardsRequest, IOssSoCardsResponse>(request));
        }

        [Fact]
        public async Task RequestOfAnotherDomain_ThatOnlyTheBusFilterChecks_GetsNoReply()
        {
            // DomainId "OTHER" is dropped by the bus filter before any consumer runs, so neither a
            // reply nor a fault comes back. The 3-second timeout ends the wait quickly with
            // RequestTimeoutException.
            await Assert.ThrowsAsync<RequestTimeoutException>(() =>
                _bus.RequestAsync<ICredentialRequest, ICredentialResponse>(new { DomainId = "OTHER", UserContext = BusFixture.User("DIV-A") }, 3));
        }

        [Fact]
        public async Task SendVersionCommand_PublishesTheServiceFactAndTheProductFact()
        {
            var facts = new List<IVersionFact>();
            var bothReceived = new TaskCompletionSource();
            // A temporary endpoint on the client bus collects the facts. The lock guards the list
            // because the two facts can be handled at the same time, and the second one added
            // completes the wait.
            var handle = _bus.Client.ConnectReceiveEndpoint(e => e.Handler<IVersionFact>(context =>
            {
                lock (facts)
                {
                    facts.Add(context.Message);
                    if (facts.Count == 2)
                    {
                        bothReceived.TrySetResult();
                    }
                }

                return Task.CompletedTask;
            }));
            // Waits until the endpoint is bound, because facts published before that would not
            // reach it.
            await handle.Ready;

            try
            {
                // Publishes the command to every subscriber; the service replies by publishing its
                // two version facts.
                await _bus.Client.Publish<ISendVersionCommand>(new { });
                // Throws TimeoutException if fewer than two facts arrive within 10 seconds.
                await bothReceived.Task.WaitAsync(System.TimeSpan.FromSeconds(10));
            }
            finally
            {
                // Stops the temporary endpoint even when the wait fails, so it does not keep
                // receiving facts during later tests.
                await handle.StopAsync();
            }

            // Both publishes run at once, so the facts may arrive in either order.
            var serviceFact = Assert.Single(facts, f => f.Id == "AccessManagementSystemAccess");
            // Single with a predicate requires exactly one matching fact, which rules out
            // duplicates.
            Assert.Single(facts, f => f.Id == "AccessManagementSystem");
            Assert.NotNull(serviceFact.Version);
        }
    }
}
