using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Devices;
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

        [Fact]
        public async Task Devices_AreThoseOfTheGrantedDivisions()
        {
            var response = await _bus.RequestAsync<IDevicesRequest, IDevicesResponse>(
                new { DomainId = "ACE", UserContext = BusFixture.User("DIV-B") });

            Assert.Equal(new[] { "MAC-R", "DOOR-B" }, response.Devices.Select(d => d.Id));
            Assert.Null(response.PagingResponse.NextCursor);
        }
    }
}
