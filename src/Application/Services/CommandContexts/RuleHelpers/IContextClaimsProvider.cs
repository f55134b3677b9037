using Ixdalin.MessageBroker.Contracts.Payloads;
using System.Threading.Tasks;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers
{
    /// <summary>
    /// Service for determine if an entity has a specific claim.
    /// </summary>
    public interface IContextClaimsProvider
    {
        /// <summary>
        /// Determines if the entity has specific claim.
        /// </summary>
        Task<bool> HasClaimAsync(string claimType, UserContext userContext);
    }
}
