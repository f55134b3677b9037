/*
 * Wraps the device service with queries limited to the divisions granted to a user context. One
 * method checks for a redundant MAC and the other fetches one device by id; both build their
 * division filter from the same GrantedDivisionIds extension.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Access.Api.Extensions;
using Ixdalin.Ace.Services.Configurations;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers
{
    public class ContextDeviceProvider : IContextDeviceProvider
    {
        private readonly IDeviceService _deviceService;

        public ContextDeviceProvider(IDeviceService deviceService)
        {
            _deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
        }

        /// <summary>
        /// The device service's task is returned directly without being awaited, so its result and
        /// any exception pass straight to the caller.
        /// </summary>
        public Task<bool> HasRedundantMacAsync(UserContext userContext)
        {
            var query = new DeviceConfigurationDomainQuery
            {
                DivisionIds = userContext.GrantedDivisionIds()
            };

            return _deviceService.HasRedundantMacAsync(query);
        }

        /// <summary>
        /// Returns the first non-null device in the response, or null when no device within the
        /// granted divisions matches; unlike the area provider, a miss is not logged.
        /// </summary>
        public async Task<Device> GetAsync(string deviceId, UserContext userContext)
        {
            var query = new DeviceDomainQuery { DeviceId = deviceId, DivisionIds = userContext.GrantedDivisionIds() };

            var response = await _deviceService.QueryAsync(query).ConfigureAwait(false);
            return response.Results.FirstOrDefault(c => c != null);
        }
    }
}
