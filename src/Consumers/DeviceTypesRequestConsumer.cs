/*
 * Answers device type queries for the ACE domain over MassTransit request/response. Consume first
 * drops a missing message, then silently ignores requests addressed to any other domain. Matching
 * requests go to HandleRequestAsync, which maps the request to a domain query and calls the device
 * type service. It then maps the domain result back into a list of DeviceType payloads with a
 * paging cursor. The handler's result is returned to the requester with RespondAsync.
 */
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
    using Ixdalin.MessageBroker.Contracts.RequestResponse;
    using Ixdalin.MessageBroker.Contracts.RequestResponse.DeviceTypes;
    using MassTransit;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// The <see cref="DeviceType"/> request consumer.
    /// </summary>
    public class DeviceTypesRequestConsumer : IConsumer<IDeviceTypesRequest>
    {
        /// <summary>
        /// Read-only dependencies supplied by injection; the consumer keeps no other state between
        /// messages.
        /// </summary>
        private readonly ILogger<DeviceTypesRequestConsumer> _logger;
        private readonly IDeviceTypeService _deviceTypeService;
        private readonly IMapper _mapper;

        /// <summary>
        /// The <see cref="DeviceTypesRequestConsumer"/> constructor.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger{DeviceTypesRequestConsumer}"/>.</param>
        /// <param name="deviceTypeService">The <see cref="IDeviceTypeService"/> interface.</param>
        /// <param name="mapper">The <see cref="IMapper"/> used for mapping from domain models to message broker contracts.</param>
        public DeviceTypesRequestConsumer(
            ILogger<DeviceTypesRequestConsumer> logger,
            IDeviceTypeService deviceTypeService,
            IMapper mapper)
        {
            // A missing dependency fails immediately at construction rather than later inside a
            // message handler.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _deviceTypeService = deviceTypeService ?? throw new ArgumentNullException(nameof(deviceTypeService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <summary>
        /// The consumption handler.
        /// </summary>
        /// <param name="context">The message context.</param>
        public async Task Consume(ConsumeContext<IDeviceTypesRequest> context)
        {
            // A null context or message cannot be answered; it is logged and the method returns
            // without sending a reply.
            if (context?.Message is null)
            {
                _logger.LogError("IDeviceTypesRequest context is null.");
                return;
            }

            var request = context.Message;
            // The comparison is ordinal and case-sensitive, so only the exact string "ACE" passes;
            // "ace" or a null DomainId is ignored. That path returns with a warning and sends no
            // response or fault from this consumer.
            if (request.DomainId != "ACE")
            {
                _logger.LogWarning("{0} Ignoring request for device types of domain '{1}'!", context.CorrelationId, request.DomainId);
                return;
            }

            var response = await HandleRequestAsync(request);
            // Skipped when the handler rethrows, so the requester never receives a partial list.
            await context.RespondAsync(response);
        }

        private async Task<DeviceTypesResponse> HandleRequestAsync(IDeviceTypesRequest request)
        {
            // Every exception in mapping or in the query is logged and rethrown, so the requester
            // gets a fault rather than an empty reply.
            try
            {
                var deviceTypeDomainQuery = _mapper.Map<DeviceTypeDomainQuery>(request);
                DeviceTypeDomainQueryResponse domainDeviceTypesResponse = await _deviceTypeService.QueryAsync(deviceTypeDomainQuery);
                // The domain response is mapped whole to the contract query response; its Results
                // are then converted one at a time into DeviceType payloads.
                DeviceTypeQueryResponse deviceTypeQueryResponse = _mapper.Map<DeviceTypeQueryResponse>(domainDeviceTypesResponse);
                // ToList runs each mapping now, inside the try. A null Results throws from Select
                // and is logged and rethrown; an empty one produces an empty list and a normal
                // reply.
                IList<DeviceType> deviceTypes = deviceTypeQueryResponse.Results.Select(deviceType => _mapper.Map<DeviceType>(deviceType)).ToList();

                // A fresh PagingResponse wraps NextCursor, so the reply always carries a non-null
                // paging object even on the last page.
                return new DeviceTypesResponse(deviceTypes, new PagingResponse(deviceTypeQueryResponse.NextCursor));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to handle device types request");
                throw;
            }
        }

        /// <summary>
        /// Immutable reply implementing IDeviceTypesResponse; its constructor rejects null lists
        /// and null paging.
        /// </summary>
        private class DeviceTypesResponse : IDeviceTypesResponse
        {
            public DeviceTypesResponse(IList<DeviceType> deviceTypes, PagingResponse pagingResponse)
            {
                DeviceTypes = deviceTypes ?? throw new ArgumentNullException(nameof(deviceTypes));
                PagingResponse = pagingResponse ?? throw new ArgumentNullException(nameof(pagingResponse));
            }

            public IList<DeviceType> DeviceTypes { get; }

            public PagingResponse PagingResponse { get; }
        }
    }
}
