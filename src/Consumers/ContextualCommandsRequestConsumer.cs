/*
 * Answers contextual command requests for devices and areas in the ACE domain, with one Consume
 * overload per message type. For a device, IDeviceCommandContextService is queried with the device
 * id and user context, and each returned command is copied into a broker ContextualCommand
 * carrying whether it can execute and the reason. An area request that passes the checks is
 * answered with an empty command list. Both overloads share the same null and domain checks and
 * wrap results in the private response class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Access.Api.Application.Services.CommandContexts;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ContextualCommands;
using MassTransit;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Access.Api.Consumers
{
    public class ContextualCommandsRequestConsumer :
        IConsumer<IContextualAreaCommandsRequest>,
        IConsumer<IContextualDeviceCommandsRequest>
    {
        private readonly ILogger<ContextualCommandsRequestConsumer> _logger;
        private readonly IDeviceCommandContextService _deviceCommandContextService;

        public ContextualCommandsRequestConsumer(ILogger<ContextualCommandsRequestConsumer> logger,
            IDeviceCommandContextService deviceCommandContextService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _deviceCommandContextService = deviceCommandContextService ?? throw new ArgumentNullException(nameof(deviceCommandContextService));
        }

        public async Task Consume(ConsumeContext<IContextualDeviceCommandsRequest> context)
        {
            // A null message ends handling with neither a response nor a log entry.
            if (context?.Message is null)
            {
                return;
            }

            var request = context.Message;

            // Only the exact domain id "ACE" is served; others are logged with the correlation id
            // and not answered.
            if (request.DomainId != "ACE")
            {
                _logger.LogWarning(
                    "{0} Ignoring request for devices of domain '{1}'!",
                    context.CorrelationId,
                    request.DomainId);

                return;
            }

            // Exceptions from the service query are not caught here and propagate out of Consume.
            var commands = await HandleDeviceRequestAsync(request);

            await context.RespondAsync(new ContextualCommandsResponse(commands));
        }

        public async Task Consume(ConsumeContext<IContextualAreaCommandsRequest> context)
        {
            if (context?.Message is null)
            {
                return;
            }

            var request = context.Message;

            if (request.DomainId != "ACE")
            {
                _logger.LogWarning(
                    "{0} Ignoring request for devices of domain '{1}'!",
                    context.CorrelationId,
                    request.DomainId);

                return;
            }

            // Nothing is queried for areas; every area request passing the checks receives a
            // response with zero commands.
            var response = new ContextualCommandsResponse(Array.Empty<ContextualCommand>());
            await context.RespondAsync(response);
        }

        private async Task<IEnumerable<ContextualCommand>> HandleDeviceRequestAsync(
            IContextualDeviceCommandsRequest request)
        {
            var ctx = await _deviceCommandContextService.QueryAsync(request.DeviceId, request.UserContext);

            // A null context from the service becomes an empty list, so the requester still gets a
            // response.
            if (ctx is null)
            {
                return Array.Empty<ContextualCommand>();
            }

            // Each command is rebuilt field by field into a new list, so the response holds its
            // own ContextualCommand objects.
            return ctx.Commands.Select(x => new ContextualCommand(x.CommandTypeId, x.CanExecute, x.ReasonType,
                x.ReasonText, x.EvaluatedOn)).ToList();
        }

        private class ContextualCommandsResponse : IContextualCommandsResponse
        {
            public ContextualCommandsResponse(IEnumerable<ContextualCommand> cmds)
            {
                // The response keeps a list built from cmds, not the sequence passed in.
                ContextualCommands = cmds.ToList();
            }

            public IList<ContextualCommand> ContextualCommands { get; }
        }
    }
}
