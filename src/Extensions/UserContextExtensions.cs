using System.Collections.Generic;
using System.Linq;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.Access.Api.Extensions
{
    /// <summary>
    /// Helpers for the user context of a request
    /// </summary>
    public static class UserContextExtensions
    {
        /// <summary>
        /// The ids of the divisions granted to the user; empty when none are, so that a query
        /// limited to them finds nothing.
        /// </summary>
        public static IReadOnlyList<string> GrantedDivisionIds(this UserContext userContext)
        {
            return userContext.GrantedDivisions?.Keys.ToList() ?? new List<string>();
        }
    }
}
