using Ixdalin.Access.Api.Models.ContextualCommands;
using Ixdalin.MessageBroker.Contracts.Payloads;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers
{
    /// <summary>
    /// Provider for states
    /// </summary>
    public interface IContextStateProvider
    {
        /// <summary>
        /// Check if device is offline
        /// </summary>
        Task<bool> IsOfflineAsync(string deviceId, UserContext userContext);

        /// <summary>
        /// Check if area is armed
        /// </summary>
        Task<bool> IsArmed(string areaId, UserContext userContext);

        /// <summary>
        /// Get device states
        /// </summary>
        Task<IReadOnlyCollection<State>> GetStatesAsync(string deviceId, UserContext userContext);
    }
}
