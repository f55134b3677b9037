using Ixdalin.Access.Api.Models.ContextualCommands;
using Ixdalin.MessageBroker.Contracts.Payloads;
using System.Threading.Tasks;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts
{
    /// <summary>
    /// Service for determine application layer command contexts.
    /// </summary>
    public interface IDeviceCommandContextService
    {
        /// <summary>
        /// Queries application layer command contexts from specific device.
        /// </summary>
        /// <param name="deviceId">Id of device</param>
        /// <param name="userContext">User context</param>
        /// <returns>Devices command context</returns>
        public Task<DeviceCommandContext> QueryAsync(string deviceId, UserContext userContext);
    }
}
