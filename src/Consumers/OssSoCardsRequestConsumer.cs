using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.Ace.Services.Configurations;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Cards;
using MassTransit;
using Microsoft.Extensions.Logging;
using AceOssSoCard = Ixdalin.Ace.Services.Models.Configurations.OssSoCard;
using OssSoCard = Ixdalin.MessageBroker.Contracts.Payloads.OssSoCard;

namespace Ixdalin.Access.Api.Consumers
{
    /// <summary>
    /// Service to handle OSS-SO badges requests.
    /// </summary>
    public class OssSoCardsRequestConsumer : IConsumer<IOssSoCardsRequest>
    {
        private readonly ILogger<OssSoCardsRequestConsumer> _logger;
        private readonly IOssSoCardService _cardService;
        private readonly IMapper _mapper;

        /// <summary>
        /// Service to handle OSS-SO badges requests.
        /// </summary>
        public OssSoCardsRequestConsumer(ILogger<OssSoCardsRequestConsumer> logger, IOssSoCardService cardService, IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _cardService = cardService ?? throw new ArgumentNullException(nameof(cardService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <inheritdoc/>
        public async Task Consume(ConsumeContext<IOssSoCardsRequest> context)
        {
            // Without a message there is nothing to answer, so this returns before the finally
            // block and sends no reply.
            if (context?.Message is null)
            {
                _logger.LogError("IOssSoCardsRequest context is null.");
                return;
            }

            // Assigned only on the success path; a failure is rethrown and leaves it null.
            OssSoCardsResponse response = null;

            try
            {
                var cardsRequest = context.Message;
                var domainQuery = _mapper.Map<IOssSoCardsRequest, OssSoCardDomainQuery>(cardsRequest);
                var domainOssSoCardDomainQueryResponse = await _cardService.QueryAsync(domainQuery);
                var ossSoCardQueryResponse = _mapper.Map<OssSoCardDomainQueryResponse, OssSoCardQueryResponse>(domainOssSoCardDomainQueryResponse);

                // Each domain card is mapped one by one; an exception from any single card
                // discards the whole page and faults the request.
                response = new OssSoCardsResponse(
                    ossSoCardQueryResponse.Results.Select(card => _mapper.Map<AceOssSoCard, OssSoCard>(card)).ToList(),
                    new PagingResponse(ossSoCardQueryResponse.NextCursor));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to handle OssSo card request");

                // The requester gets a fault, not an empty list that reads as no cards found.
                throw;
            }
            finally
            {
                // A successful query gets exactly one reply here; if RespondAsync itself throws,
                // that exception escapes Consume.
                if (response != null)
                {
                    await context.RespondAsync(response);
                }
            }
        }

        private class OssSoCardsResponse : IOssSoCardsResponse
        {
            public OssSoCardsResponse(
                System.Collections.Generic.IList<OssSoCard> cards,
                PagingResponse pagingResponse)
            {
                Cards = cards ?? throw new ArgumentNullException(nameof(cards));
                PagingResponse = pagingResponse ?? throw new ArgumentNullException(nameof(pagingResponse));
            }

            public System.Collections.Generic.IList<OssSoCard> Cards { get; }

            public PagingResponse PagingResponse { get; }
        }
    }
}
