/*
 * Answers command-type requests for the ACE domain by turning the broker request into a domain
 * query, running it through ICommandTypeService and turning the result back into a page of broker
 * command types. Consume checks the message and domain, and HandleRequestAsync performs the
 * AutoMapper conversions around the service call. The mapper needs maps from the request to
 * CommandTypeDomainQuery, from the service result to CommandTypeQueryResponse, and from each
 * result item to the broker CommandType. The page's NextCursor travels back inside a
 * PagingResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.Ace.Services.Commands;
using Ixdalin.Ace.Services.Models.Commands;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CommandTypes;
using MassTransit;
using Microsoft.Extensions.Logging;
using CommandType = Ixdalin.MessageBroker.Contracts.Payloads.CommandType;

namespace Ixdalin.Access.Api.Consumers
{
    public class CommandTypesRequestConsumer : IConsumer<ICommandTypesRequest>
    {
        private readonly ILogger<CommandTypesRequestConsumer> _logger;
        private readonly ICommandTypeService _commandTypeService;
        private readonly IMapper _mapper;

        public CommandTypesRequestConsumer(
            ILogger<CommandTypesRequestConsumer> logger,
            ICommandTypeService commandTypeService,
            IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _commandTypeService = commandTypeService ?? throw new ArgumentNullException(nameof(commandTypeService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task Consume(ConsumeContext<ICommandTypesRequest> context)
        {
            // Unlike the area-type consumer, a null message is logged as an error before being
            // dropped unanswered.
            if (context?.Message is null)
            {
                _logger.LogError("ICommandTypesRequest context is null.");

                return;
            }

            var request = context.Message;

            // Domain ids other than exactly "ACE" are logged with the correlation id and get no
            // response.
            if (context.Message.DomainId != "ACE")
            {
                _logger.LogWarning(
                    "{0} Ignoring request for command types of domain '{1}'!",
                    context.CorrelationId,
                    request.DomainId);

                return;
            }

            var response = await HandleRequestAsync(context.Message);

            // Reached only when HandleRequestAsync succeeds, because its exceptions propagate out
            // of Consume.
            await context.RespondAsync(response);
        }

        private async Task<CommandTypesResponse> HandleRequestAsync(ICommandTypesRequest request)
        {
            try
            {
                // The steps run in a fixed order: request to domain query, service result to an
                // intermediate CommandTypeQueryResponse, then only its Results mapped item by item
                // to broker types.
                var query = _mapper.Map<CommandTypeDomainQuery>(request);

                var response = await _commandTypeService.QueryAsync(query);
                var payload = _mapper.Map<CommandTypeQueryResponse>(response);

                var commandTypes = payload.Results
                    .Select(commandType => _mapper.Map<Ixdalin.MessageBroker.Contracts.Payloads.CommandType>(commandType)).ToList();

                // NextCursor is passed through as-is, so the requester can continue paging from
                // where this result ended.
                return new CommandTypesResponse(commandTypes, new PagingResponse(payload.NextCursor));
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, $"Failed to handle command types request");

                // On any failure the requester gets a fault, not an empty page.
                throw;
            }
        }

        private class CommandTypesResponse : ICommandTypesResponse
        {
            public CommandTypesResponse(IList<CommandType> commandTypes, PagingResponse pagingResponse)
            {
                // Both arguments are required; a null cursor is passed inside a PagingResponse,
                // never null itself.
                CommandTypes = commandTypes ?? throw new ArgumentNullException(nameof(commandTypes));
                PagingResponse = pagingResponse ?? throw new ArgumentNullException(nameof(pagingResponse));
            }

            public IList<CommandType> CommandTypes { get; }
            public PagingResponse PagingResponse { get; }
        }
    }
}
