using Ixdalin.Ace.Services.Models.Configurations;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers
{
    /// <summary>
    /// Provider for areas
    /// </summary>
    public interface IContextAreaProvider
    {
        /// <summary>
        /// Get area
        /// </summary>
        Task<Area> GetAsync(string areaId, IReadOnlyList<string> grantedDivisions);
    }
}
