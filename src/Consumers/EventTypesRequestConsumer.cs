/*
 * Answers event type requests from the message bus for the ACE domain with one page of event
 * types. Consume drops null messages and other domains. HandleRequestAsync maps the request to a
 * domain query, runs it through the event type service and maps the result back into message
 * contracts. Consume then sends that page and its next cursor as the reply.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.Ace.Services.Events;
using Ixdalin.Ace.Services.Models.Events;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.EventTypes;
using MassTransit;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Access.Api.Consumers
{
    public class EventTypesRequestConsumer : IConsumer<IEventTypesRequest>
    {
        private readonly ILogger<EventTypesRequestConsumer> _logger;
        private readonly IEventTypeService _eventTypeService;
        private readonly IMapper _mapper;

        public EventTypesRequestConsumer(
            ILogger<EventTypesRequestConsumer> logger,
            IEventTypeService eventTypeService,
            IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _eventTypeService = eventTypeService ?? throw new ArgumentNullException(nameof(eventTypeService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task Consume(ConsumeContext<IEventTypesRequest> context)
        {
            if (context?.Message is null)
            {
                _logger.LogError("IEventTypesRequest context is null.");
                return;
            }

            // Only the exact, case-sensitive DomainId "ACE" is served; any other value, null
            // included, is logged as a warning and the method returns without sending a reply.
            if (context.Message.DomainId != "ACE")
            {
                _logger.LogWarning("{0} Ignoring request for event types of domain '{1}'!", context.CorrelationId, context.Message.DomainId);
                return;
            }

            // A failure inside HandleRequestAsync is rethrown, so this await throws and
            // RespondAsync below is never reached.
            var response = await HandleRequestAsync(context.Message);

            await context.RespondAsync(response);
        }

        /// <summary>
        /// Any mapping or service failure is logged and rethrown, so the caller receives a fault
        /// instead of an empty list.
        /// </summary>
        private async Task<EventTypesResponse> HandleRequestAsync(IEventTypesRequest request)
        {
            try
            {
                // The mapper is used twice: contract to domain query here, then domain response
                // back to a query response whose Results and NextCursor feed the reply.
                var domainQuery = _mapper.Map<IEventTypesRequest, EventTypeDomainQuery>(request);
                var domainEventTypeQueryResponse = await _eventTypeService.QueryAsync(domainQuery);
                var eventsTypeQueryResponse = _mapper.Map<EventTypeDomainQueryResponse, EventTypeQueryResponse>(domainEventTypeQueryResponse);

                // Each result is mapped on its own, and ToList forces this inside the try block,
                // so a mapping failure for any single event type discards the whole page; the
                // cursor is passed through unchanged.
                return new EventTypesResponse(
                    eventsTypeQueryResponse.Results.Select(eventType => _mapper.Map<Ace.Services.Models.Events.EventType, MessageBroker.Contracts.Payloads.EventType>(eventType)).ToList(),
                    new PagingResponse(eventsTypeQueryResponse.NextCursor));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to handle event types request");

                throw;
            }
        }

        private class EventTypesResponse : IEventTypesResponse
        {
            public EventTypesResponse(
                System.Collections.Generic.IList<MessageBroker.Contracts.Payloads.EventType> eventTypes,
                PagingResponse pagingResponse)
            {
                // Both arguments are required.
                EventTypes = eventTypes ?? throw new ArgumentNullException(nameof(eventTypes));
                PagingResponse = pagingResponse ?? throw new ArgumentNullException(nameof(pagingResponse));
            }

            public System.Collections.Generic.IList<MessageBroker.Contracts.Payloads.EventType> EventTypes { get; }

            public PagingResponse PagingResponse { get; }
        }
    }
}
