/*
 * Serves device queries for the ACE domain over MassTransit request/response. Consume drops a
 * missing message and ignores requests naming any other domain, sending no reply in either case.
 * HandleRequestAsync maps the request to a domain query and runs it through the device service. It
 * then translates the domain response into Device payloads plus the next-page cursor. Any
 * exception in that chain is logged and rethrown, so the reply is only sent on success.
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
    using Ixdalin.MessageBroker.Contracts.RequestResponse.Devices;
    using MassTransit;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// The <see cref="Device"/> request consumer.
    /// </summary>
    public class DevicesRequestConsumer : IConsumer<IDevicesRequest>
    {
        /// <summary>
        /// Read-only dependencies shared by all messages this instance handles; nothing else is
        /// stored on it.
        /// </summary>
        private readonly ILogger<DevicesRequestConsumer> _logger;
        private readonly IDeviceService _deviceService;
        private readonly IMapper _mapper;

        /// <summary>
        /// The <see cref="DevicesRequestConsumer"/> constructor.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger{DevicesRequestConsumer}"/>.</param>
        /// <param name="deviceService">The <see cref="IDeviceService"/> interface.</param>
        /// <param name="mapper">The <see cref="IMapper"/> used for mapping from domain models to message broker contracts.</param>
        public DevicesRequestConsumer(
            ILogger<DevicesRequestConsumer> logger,
            IDeviceService deviceService,
            IMapper mapper)
        {
            // Fails fast at construction if the container supplies null for any dependency.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <summary>
        /// The consumption handler.
        /// </summary>
        /// <param name="context">The message context.</param>
        public async Task Consume(ConsumeContext<IDevicesRequest> context)
        {
            // With no message there is nothing to route or map; it is logged and returns without
            // responding.
            if (context?.Message is null)
            {
                _logger.LogError("IDevicesRequest context is null.");
                return;
            }

            var request = context.Message;
            // String inequality is ordinal and case-sensitive, so only "ACE" is served. Any other
            // value, or a null DomainId, takes the warning path and gets no reply.
            if (request.DomainId != "ACE")
            {
                _logger.LogWarning("{0} Ignoring request for devices of domain '{1}'!",
                    context.CorrelationId, request.DomainId);
                return;
            }

            var response = await HandleRequestAsync(context.Message);
            // Not reached when the handler rethrows, so a failed query never produces a reply,
            // only the fault.
            await context.RespondAsync(response);
        }

        private async Task<DevicesResponse> HandleRequestAsync(IDevicesRequest request)
        {
            try
            {
                var deviceDomainQuery = _mapper.Map<DeviceDomainQuery>(request);
                DeviceDomainQueryResponse domainDevicesResponse = await _deviceService.QueryAsync(deviceDomainQuery);
                // The domain response is first mapped whole to the contract query response, whose
                // Results are mapped next.
                DeviceQueryResponse deviceQueryResponse = _mapper.Map<DeviceQueryResponse>(domainDevicesResponse);
                // ToList maps every device here, so a mapping exception is raised inside the try
                // block and reaches the requester as a fault.
                IList<Device> devices = deviceQueryResponse.Results.Select(device => _mapper.Map<Device>(device)).ToList();

                // PagingResponse is built fresh around NextCursor, so the paging object is never
                // null even when the cursor is.
                return new DevicesResponse(devices, new PagingResponse(deviceQueryResponse.NextCursor));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to handle devices request");
                throw;
            }
        }

        /// <summary>
        /// Immutable IDevicesResponse carrier; the constructor rejects a null device list or null
        /// paging.
        /// </summary>
        private class DevicesResponse : IDevicesResponse
        {
            public DevicesResponse(IList<Device> devices, PagingResponse pagingResponse)
            {
                Devices = devices ?? throw new ArgumentNullException(nameof(devices));
                PagingResponse = pagingResponse ?? throw new ArgumentNullException(nameof(pagingResponse));
            }

            public IList<Device> Devices { get; }

            public PagingResponse PagingResponse { get; }
        }
    }
}
