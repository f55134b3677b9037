/*
 * Answers area-type requests for the ACE domain with a fixed list of four area types built from
 * members of the ACE configuration AreaType enum. Consume drops null messages and other domains,
 * then HandleRequestAsync builds each entry through BuildAceAreaType and responds with them
 * wrapped in the private response class. No service is queried, so every answered request gets the
 * same list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.AreaTypes;
using MassTransit;
using Microsoft.Extensions.Logging;
using AceAreaType = Ixdalin.Ace.Services.Models.Configurations.AreaType;

namespace Ixdalin.Access.Api.Consumers
{
    public class AreaTypesRequestConsumer : IConsumer<IAreaTypesRequest>
    {
        private const string _areaFamily = "AreaFamilies.AceAreas";
        private readonly ILogger<AreaTypesRequestConsumer> _logger;

        public AreaTypesRequestConsumer(ILogger<AreaTypesRequestConsumer> logger)
        {
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
        }

        public async Task Consume(ConsumeContext<IAreaTypesRequest> context)
        {
            // A null context or message ends handling silently, so the requester receives no
            // response.
            if (context?.Message is null)
            {
                return;
            }

            var request = context.Message;

            // Only the exact, case-sensitive domain id "ACE" is served; any other domain is logged
            // with the correlation id and left unanswered.
            if (request.DomainId != "ACE")
            {
                _logger.LogWarning(
                    "{0} Ignoring request for area types of domain '{1}'!",
                    context.CorrelationId,
                    request.DomainId);

                return;
            }

            await HandleRequestAsync(context);
        }

        private async Task HandleRequestAsync(ConsumeContext context)
        {
            try
            {
                // The list order here is the order the requester sees, since the response copies
                // it unchanged.
                var areaTypes = new List<AreaType>
                {
                    BuildAceAreaType(AceAreaType.Area),
                    BuildAceAreaType(AceAreaType.AreaWithLockOnly),
                    BuildAceAreaType(AceAreaType.OccupanciAreaWithDualAuthMan),
                    BuildAceAreaType(AceAreaType.OccupanciAreaWithDualAuthScan)
                };

                var response = new AreaTypesResponse(areaTypes);
                await context.RespondAsync(response);
            }
            catch (System.Exception e)
            {
                // The exception is logged and not rethrown, so a failure leaves the request with
                // no response at all.
                _logger.LogError(e, $"Failed to handle event types request");
            }
        }

        /// <summary>
        /// The enum member name is passed as both the first and third arguments, so
        /// AceAreaType.Area yields "Area" for both, with domain "ACE", the family from _areaFamily,
        /// null for the fourth argument and empty collections for the rest.
        /// </summary>
        private static AreaType BuildAceAreaType(Ixdalin.Ace.Services.Models.Configurations.AreaType areaType)
        {
            var areaTypeId = areaType.ToString();
            return new AreaType(areaTypeId, "ACE", areaType.ToString(),
                null, _areaFamily, System.Array.Empty<string>(), new Dictionary<string, string>(),
                System.Array.Empty<string>(), System.Array.Empty<string>(), System.Array.Empty<string>(),
                System.Array.Empty<string>());
        }

        private class AreaTypesResponse : IAreaTypesResponse
        {
            public AreaTypesResponse(IEnumerable<AreaType> areaTypes)
            {
                // Materializes the sequence into a list owned by the response.
                AreaTypes = areaTypes.ToList();
            }

            public IList<MessageBroker.Contracts.Payloads.AreaType> AreaTypes { get; }
        }
    }
}
