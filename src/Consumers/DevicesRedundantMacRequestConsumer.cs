/*
 * Answers, for the ACE domain only, whether a device query matches a redundant MAC address, over
 * MassTransit request/response. Consume drops missing messages and requests for other domains
 * without replying. It passes the rest to HandleRequestAsync, which maps the request to a device
 * configuration query and asks the device service. Unlike the list consumers, failures here are
 * not rethrown. They become a normal reply whose answer is null.
 */
namespace Ixdalin.Access.Api.Consumers
{
    using System;
    using System.Threading.Tasks;
    using AutoMapper;
    using Ixdalin.Ace.Services.Configurations;
    using Ixdalin.Ace.Services.Models.Configurations;
    using Ixdalin.MessageBroker.Contracts.RequestResponse;
    using Ixdalin.MessageBroker.Contracts.RequestResponse.Devices;
    using MassTransit;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// The <see cref="IDevicesRedundantMacRequest"/> to determine if a device has a redundant MAC address.
    /// </summary>
    public class DevicesRedundantMacRequestConsumer : IConsumer<IDevicesRedundantMacRequest>
    {
        /// <summary>
        /// Injected once and never reassigned; no per-message state is held on the instance.
        /// </summary>
        private readonly ILogger<DevicesRedundantMacRequestConsumer> _logger;
        private readonly IDeviceService _deviceService;
        private readonly IMapper _mapper;

        /// <summary>
        /// The <see cref="DevicesRedundantMacRequestConsumer"/> constructor.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger{DevicesRedundantMacRequestConsumer}"/>.</param>
        /// <param name="deviceService">The <see cref="IDeviceService"/> interface.</param>
        /// <param name="mapper">The <see cref="IMapper"/> used for mapping from domain models to message broker contracts.</param>
        public DevicesRedundantMacRequestConsumer(
            ILogger<DevicesRedundantMacRequestConsumer> logger,
            IDeviceService deviceService,
            IMapper mapper)
        {
            // Guards make a missing dependency fail at construction instead of during a message.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <summary>
        /// The consumption handler.
        /// </summary>
        /// <param name="context">The message context.</param>
        public async Task Consume(ConsumeContext<IDevicesRedundantMacRequest> context)
        {
            // Nothing to answer without a message; the call is logged and ends with no reply.
            if (context?.Message is null)
            {
                _logger.LogError("IDevicesRedundantMacRequest context is null.");
                return;
            }

            var request = context.Message;
            // Ordinal, case-sensitive match: only "ACE" proceeds. Any other value, including null,
            // is logged and receives no response from here.
            if (request.DomainId != "ACE")
            {
                _logger.LogWarning("{0} Ignoring request for DevicesRedundantMacRequest of domain '{1}'!", context.CorrelationId, request.DomainId);
                return;
            }

            var response = await HandleRequestAsync(context.Message);
            // Always reached once the domain check passes, because the handler never throws; the
            // requester gets a reply even after a failure.
            await context.RespondAsync(response);
        }

        private async Task<DevicesRedundantMacResponse> HandleRequestAsync(IDevicesRedundantMacRequest request)
        {
            try
            {
                var deviceConfigurationQuery = _mapper.Map<DeviceConfigurationDomainQuery>(request);
                // The service receives a DeviceConfigurationDomainQuery mapped straight from the
                // request, with no paging or result mapping involved.
                var hasRedundantMac = await _deviceService.HasRedundantMacAsync(deviceConfigurationQuery);

                return new DevicesRedundantMacResponse(hasRedundantMac);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to handle devices RedundantMac request");
                // The exception is absorbed and answered with null, so in this handler null in
                // HasRedundantMac marks a failed lookup. True and false both mean the service
                // returned an answer.
                return new DevicesRedundantMacResponse(null);
            }
        }

        /// <summary>
        /// Private reply for IDevicesRedundantMacResponse; the nullable flag is stored as given,
        /// with no null guard.
        /// </summary>
        private class DevicesRedundantMacResponse : IDevicesRedundantMacResponse
        {
            public DevicesRedundantMacResponse(bool? hasRedundantMac)
            {
                HasRedundantMac = hasRedundantMac;
            }

            public bool? HasRedundantMac { get; }
        }
    }
}
