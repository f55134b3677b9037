namespace Ixdalin.Access.Api.Consumers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using AutoMapper;
    using Ixdalin.Ace.Services.Configurations;
    using Ixdalin.Ace.Services.Models.Configurations;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using Ixdalin.MessageBroker.Contracts.RequestResponse.Areas;
    using MassTransit;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// The <see cref="Area"/> request consumer.
    /// </summary>
    public class AreasRequestConsumer : IConsumer<IAreasRequest>
    {
        private readonly ILogger<AreasRequestConsumer> _logger;
        private readonly IAreaService _areaService;
        private readonly IMapper _mapper;

        /// <summary>
        /// The <see cref="AreasRequestConsumer"/> constructor.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger{AreasRequestConsumer}"/>.</param>
        /// <param name="areaService">The <see cref="IAreaService"/> interface.</param>
        /// <param name="mapper">The <see cref="IMapper"/> used for mapping from domain models to message broker contracts.</param>
        public AreasRequestConsumer(
            ILogger<AreasRequestConsumer> logger,
            IAreaService areaService,
            IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _areaService = areaService ?? throw new ArgumentNullException(nameof(areaService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <summary>
        /// The consumption handler.
        /// </summary>
        /// <param name="context">The message context.</param>
        public async Task Consume(ConsumeContext<IAreasRequest> context)
        {
            // If the context or message is null, no response is sent.
            if (context?.Message is null)
            {
                _logger.LogError("IAreasRequest context is null.");
                return;
            }

            var request = context.Message;
            // Only "ACE" requests are handled, compared case-sensitively. Any other domain is
            // logged and left without a reply.
            if (request.DomainId != "ACE")
            {
                _logger.LogWarning("{0} Ignoring request for areas of domain '{1}'!",
                    context.CorrelationId, request.DomainId);
                return;
            }

            var response = await HandleRequestAsync(context.Message);
            await context.RespondAsync(response);
        }

        /// <summary>
        /// The request is mapped to a domain query and sent to the area service. Its response is
        /// mapped back, and each result becomes an area payload.
        /// </summary>
        private async Task<AreasResponse> HandleRequestAsync(IAreasRequest request)
        {
            try
            {
                var areaDomainQuery = _mapper.Map<AreaDomainQuery>(request);
                AreaDomainQueryResponse domainAreasResponse = await _areaService.QueryAsync(areaDomainQuery);
                AreaQueryResponse areaQueryResponse = _mapper.Map<AreaQueryResponse>(domainAreasResponse);
                // ToList maps every area here, so a mapping exception is raised inside the try
                // block and reaches the requester as a fault.
                IList<AreaPayload> areas = areaQueryResponse.Results.Select(area => _mapper.Map<AreaPayload>(area)).ToList();

                // The cursor from the query response is wrapped unchanged, so a null cursor means
                // there is no further page.
                return new AreasResponse(areas, new PagingResponse(areaQueryResponse.NextCursor));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to handle areas request");
                throw;
            }
        }

        /// <summary>
        /// This private reply type implements the contract, and its constructor throws on a null
        /// list or paging object.
        /// </summary>
        private class AreasResponse : IAreasResponse
        {
            public AreasResponse(IList<AreaPayload> areas, PagingResponse pagingResponse)
            {
                Areas = areas ?? throw new ArgumentNullException(nameof(areas));
                PagingResponse = pagingResponse ?? throw new ArgumentNullException(nameof(pagingResponse));
            }

            public IList<AreaPayload> Areas { get; }

            public PagingResponse PagingResponse { get; }
        }
    }
}
