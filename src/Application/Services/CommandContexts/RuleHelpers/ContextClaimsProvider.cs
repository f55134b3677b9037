/*
 * Reports whether a user context holds a claim of the given type whose value parses as true,
 * wrapped in an already completed task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers
{
    public class ContextClaimsProvider : IContextClaimsProvider
    {
        public Task<bool> HasClaimAsync(string claimType, UserContext userContext)
        {
            if (string.IsNullOrEmpty(claimType))
            {
                throw new ArgumentNullException(nameof(claimType));
            }

            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // Only claims of the matching type are parsed; bool.Parse throws FormatException when
            // such a claim's value is not a boolean string.
            var isInRole = userContext.Claims
                .Any(x => x.Type == claimType && bool.Parse(x.Value));

            return Task.FromResult(isInRole);
        }
    }
}
