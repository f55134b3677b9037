using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.MessageBroker.Contracts.Payloads;
using System.Threading.Tasks;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers
{
    /// <summary>
    /// Provider for devices
    /// </summary>
    public interface IContextDeviceProvider
    {
        /// <summary>
        /// Check if devices have redundant macs
        /// </summary>
        Task<bool> HasRedundantMacAsync(UserContext userContext);

        /// <summary>
        /// Get device
        /// </summary>
        Task<Device> GetAsync(string deviceId, UserContext userContext);
    }
}
