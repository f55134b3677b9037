/*
 * Looks up a single area by id through the area service, with the query limited to the divisions
 * granted to the caller. When nothing matches, it logs a warning and returns null rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Ace.Services.Configurations;
using Ixdalin.Ace.Services.Models.Configurations;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers
{
    public class ContextAreaProvider : IContextAreaProvider
    {
        private readonly ILogger<ContextAreaProvider> _logger;
        private readonly IAreaService _areaService;

        public ContextAreaProvider(ILogger<ContextAreaProvider> logger, IAreaService areaService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _areaService = areaService ?? throw new ArgumentNullException(nameof(areaService));
        }

        /// <summary>
        /// Returns the first non-null entry of the query results, or null when there is none, so
        /// callers must handle a null area. An empty grantedDivisions list is accepted and passed
        /// into the query unchanged.
        /// </summary>
        public async Task<Area> GetAsync(string areaId, IReadOnlyList<string> grantedDivisions)
        {
            // An empty id is rejected here too, and it is also reported as ArgumentNullException.
            if (string.IsNullOrEmpty(areaId))
            {
                throw new ArgumentNullException(nameof(areaId));
            }

            if (grantedDivisions == null)
            {
                throw new ArgumentNullException(nameof(grantedDivisions));
            }

            var query = new AreaDomainQuery
            {
                AreaId = areaId,
                DivisionIds = grantedDivisions
            };

            var response = await _areaService.QueryAsync(query).ConfigureAwait(false);
            // Null entries in Results are skipped, so a response that holds only nulls counts as
            // no match.
            var area = response.Results.FirstOrDefault(c => c != null);

            if (area == null)
            {
                _logger.LogWarning("Failed to find area matching area id {areaId}", areaId);
            }

            return area;
        }
    }
}
