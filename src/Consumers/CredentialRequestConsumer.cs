/*
 * Serves credential queries sent over MassTransit request/response. Consume rejects a missing
 * message, hands the payload to HandleRequestAsync, and replies with the result. The handler
 * translates the request into a domain query, runs it through the credential service, and maps the
 * domain response back to contract types. The reply is a list of Credential payloads plus the
 * next-page cursor. Any domain id on the request is not inspected, so every credential request
 * that arrives is answered.
 */
namespace Ixdalin.Access.Api.Consumers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using AutoMapper;
    using Ixdalin.Ace.Services.Credentials;
    using Ixdalin.Ace.Services.Models.Credentials;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using Ixdalin.MessageBroker.Contracts.RequestResponse.Credentials;
    using MassTransit;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// The <see cref="Credential"/> request consumer.
    /// </summary>
    public class CredentialRequestConsumer : IConsumer<ICredentialRequest>
    {
        /// <summary>
        /// Set once by the constructor and never reassigned, so one instance can handle messages
        /// without shared mutable state.
        /// </summary>
        private readonly ILogger<CredentialRequestConsumer> _logger;
        private readonly ICredentialService _credentialService;
        private readonly IMapper _mapper;

        /// <summary>
        /// The <see cref="CredentialRequestConsumer"/> constructor.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger{CredentialRequestConsumer}"/>.</param>
        /// <param name="credentialService">The <see cref="ICredentialService"/> interface.</param>
        /// <param name="mapper">The <see cref="IMapper"/> used for mapping from domain models to message broker contracts.</param>
        public CredentialRequestConsumer(
            ILogger<CredentialRequestConsumer> logger,
            ICredentialService credentialService,
            IMapper mapper)
        {
            // Throwing here surfaces a missing registration at construction time instead of as a
            // null reference during consumption.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _credentialService = credentialService ?? throw new ArgumentNullException(nameof(credentialService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <summary>
        /// The consumption handler.
        /// </summary>
        /// <param name="context">The message context.</param>
        public async Task Consume(ConsumeContext<ICredentialRequest> context)
        {
            // With no message there is nothing to map; the call is logged and ends without any
            // reply or fault.
            if (context?.Message is null)
            {
                _logger.LogError("ICredentialRequest context is null.");
                return;
            }

            var response = await HandleRequestAsync(context.Message);
            // Runs only after a successful query; when the handler rethrows, this reply is never
            // sent.
            await context.RespondAsync(response);
        }

        private async Task<CredentialResponse> HandleRequestAsync(ICredentialRequest request)
        {
            // Exceptions from mapping or the service are logged and rethrown, so the requester gets
            // a fault rather than an empty reply.
            try
            {
                var credentialDomainQuery = _mapper.Map<CredentialDomainQuery>(request);
                CredentialDomainQueryResponse domainCredentialsResponse = await _credentialService.QueryAsync(credentialDomainQuery);
                // Two-step mapping: the whole domain response becomes a contract query response,
                // and each of its Results is converted to a Credential payload.
                CredentialQueryResponse credentialQueryResponse = _mapper.Map<CredentialQueryResponse>(domainCredentialsResponse);
                // Materialising with ToList keeps per-item mapping errors inside the try block. An
                // empty Results gives an empty list, which is still sent as a valid reply.
                IList<Credential> credentials = credentialQueryResponse.Results.Select(credential => _mapper.Map<Credential>(credential)).ToList();

                // NextCursor is passed through unchanged; the PagingResponse wrapper is never
                // null, whatever the cursor holds.
                return new CredentialResponse(credentials, new PagingResponse(credentialQueryResponse.NextCursor));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to handle credential request");
                throw;
            }
        }

        /// <summary>
        /// Private carrier for the ICredentialResponse contract; both properties are fixed at
        /// construction and null is rejected for either argument.
        /// </summary>
        private class CredentialResponse : ICredentialResponse
        {
            public CredentialResponse(IList<Credential> credentials, PagingResponse pagingResponse)
            {
                Credentials = credentials ?? throw new ArgumentNullException(nameof(credentials));
                PagingResponse = pagingResponse ?? throw new ArgumentNullException(nameof(pagingResponse));
            }

            public IList<Credential> Credentials { get; }

            public PagingResponse PagingResponse { get; }
        }
    }
}
