/*
 * Answers threat level requests from the message bus with the full list of threat levels. Consume
 * rejects a null message. HandleRequestAsync maps the request into a domain query, awaits the
 * threat level service and maps each returned level into the message contract. Consume then sends
 * that list as the single reply.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.Ace.Services.Configurations;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ThreatLevels;
using MassTransit;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Access.Api.Consumers
{
    /// <summary>
    /// Service to handle threat levels requests.
    /// </summary>
    public class ThreatLevelsRequestConsumer : IConsumer<IThreatLevelsRequest>
    {
        private readonly ILogger<ThreatLevelsRequestConsumer> _logger;
        private readonly IThreatLevelService _threatLevelService;
        private readonly IMapper _mapper;

        /// <summary>
        /// Service to handle threat level requests.
        /// </summary>
        public ThreatLevelsRequestConsumer(ILogger<ThreatLevelsRequestConsumer> logger, IThreatLevelService threatLevelService, IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _threatLevelService = threatLevelService ?? throw new ArgumentNullException(nameof(threatLevelService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <inheritdoc/>
        public async Task Consume(ConsumeContext<IThreatLevelsRequest> context)
        {
            // A null context or message is only logged; no reply is sent and no exception is
            // raised.
            if (context?.Message is null)
            {
                _logger.LogError("IThreatLevelsRequest context is null.");
                return;
            }

            // Exceptions from HandleRequestAsync propagate from here, so a reply is sent only when
            // the whole list was built.
            var response = await HandleRequestAsync(context.Message);

            await context.RespondAsync(response);
        }

        /// <summary>
        /// On any failure it logs and rethrows, so the requester gets a fault rather than an empty
        /// list. The reply has no paging block.
        /// </summary>
        private async Task<ThreatLevelsResponse> HandleRequestAsync(IThreatLevelsRequest request)
        {
            try
            {
                var domainQuery = _mapper.Map<IThreatLevelsRequest, ThreatLevelDomainQuery>(request);
                // The service result is enumerated directly, with no Results wrapper or cursor,
                // unlike the event type and card consumers.
                var threatLevelsResponse = await _threatLevelService.QueryAsync(domainQuery);

                // ToList forces every mapping inside the try block, so a failure on any one level
                // is logged and rethrown here instead of during a later enumeration.
                return new ThreatLevelsResponse(threatLevelsResponse.Select(threatLevel => _mapper.Map<Ace.Services.Models.Configurations.ThreatLevel, MessageBroker.Contracts.Payloads.ThreatLevel>(threatLevel)).ToList());
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to handle threat levels request");

                throw;
            }
        }

        /// <summary>
        /// Immutable reply object implementing the contract interface; it keeps the list reference
        /// it is given.
        /// </summary>
        private class ThreatLevelsResponse : IThreatLevelsResponse
        {
            public ThreatLevelsResponse(System.Collections.Generic.IList<MessageBroker.Contracts.Payloads.ThreatLevel> levels)
            {
                // Null is rejected.
                ThreatLevels = levels ?? throw new ArgumentNullException(nameof(levels));
            }

            public System.Collections.Generic.IList<MessageBroker.Contracts.Payloads.ThreatLevel> ThreatLevels { get; }
        }
    }
}
