/*
 * Answers credential holder queries over MassTransit request/response. The incoming request is
 * mapped to a domain query and run through the credential holder service. The domain result is
 * then mapped back into a contract query response, whose results become payload records sent with
 * a paging cursor. Consume checks the message, delegates to HandleRequestAsync and replies with
 * what it returns. The mapper does all translation in both directions, so its configuration must
 * define each of the four maps used here.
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
    using Ixdalin.MessageBroker.Contracts.RequestResponse.CredentialHolders;
    using MassTransit;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// The <see cref="ICredentialHolderRequest"/> request consumer.
    /// </summary>
    public class CredentialHolderRequestConsumer : IConsumer<ICredentialHolderRequest>
    {
        /// <summary>
        /// Dependencies are injected once and only read afterwards, so concurrent consume calls
        /// share no mutable state in this class.
        /// </summary>
        private readonly ILogger<CredentialHolderRequestConsumer> _logger;
        private readonly ICredentialHolderService _credentialHolderService;
        private readonly IMapper _mapper;

        /// <summary>
        /// The <see cref="CredentialHolderRequestConsumer"/> constructor.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger{CredentialHolderRequestConsumer}"/>.</param>
        /// <param name="credentialHolderService">The <see cref="ICredentialHolderService"/> interface.</param>
        /// <param name="mapper">The <see cref="IMapper"/> used for mapping from domain models to message broker contracts.</param>
        public CredentialHolderRequestConsumer(
            ILogger<CredentialHolderRequestConsumer> logger,
            ICredentialHolderService credentialHolderService,
            IMapper mapper)
        {
            // These guards make a misconfigured container fail when the consumer is built, not on
            // the first message.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _credentialHolderService = credentialHolderService ?? throw new ArgumentNullException(nameof(credentialHolderService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <summary>
        /// The consumption handler.
        /// </summary>
        /// <param name="context">The message context.</param>
        public async Task Consume(ConsumeContext<ICredentialHolderRequest> context)
        {
            // A null context or message is logged and dropped, and no reply is sent, so the
            // requester gets neither a response nor a fault from this consumer.
            if (context?.Message is null)
            {
                _logger.LogError("ICredentialHolderRequest context is null.");
                return;
            }

            var response = await HandleRequestAsync(context.Message);
            // Reached only when the handler succeeded; a rethrown exception skips the reply
            // entirely.
            await context.RespondAsync(response);
        }

        private async Task<CredentialHolderResponse> HandleRequestAsync(ICredentialHolderRequest request)
        {
            // Any failure, whether in mapping or in the service, is logged here and rethrown, so
            // the requester gets a fault rather than an empty reply.
            try
            {
                var credentialHolderDomainQuery = _mapper.Map<CredentialHolderDomainQuery>(request);
                CredentialHolderDomainQueryResponse domainCredentialHoldersResponse = await _credentialHolderService.QueryAsync(credentialHolderDomainQuery);
                // The domain response is first mapped as a whole to the contract query response;
                // its Results are then mapped item by item to CredentialHolder payloads.
                CredentialHolderQueryResponse credentialHolderQueryResponse = _mapper.Map<CredentialHolderQueryResponse>(domainCredentialHoldersResponse);
                // ToList forces every item's mapping inside the try block. A null Results makes
                // Select throw, which is logged and rethrown, while an empty Results yields an
                // empty list and still a normal reply.
                IList<CredentialHolder> credentialHolders = credentialHolderQueryResponse.Results.Select(ch => _mapper.Map<CredentialHolder>(ch)).ToList();

                // A new PagingResponse is always built here, even when NextCursor is null, so the
                // response constructor's null guard on paging cannot trip from this call.
                return new CredentialHolderResponse(credentialHolders, new PagingResponse(credentialHolderQueryResponse.NextCursor));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to handle credential holder request");
                throw;
            }
        }

        /// <summary>
        /// Immutable reply object; the requester sees it only through the ICredentialHolderResponse
        /// members, both set once in the constructor.
        /// </summary>
        private class CredentialHolderResponse : ICredentialHolderResponse
        {
            public CredentialHolderResponse(IList<CredentialHolder> credentialHolders, PagingResponse pagingResponse)
            {
                CredentialHolders = credentialHolders ?? throw new ArgumentNullException(nameof(credentialHolders));
                PagingResponse = pagingResponse ?? throw new ArgumentNullException(nameof(pagingResponse));
            }

            public IList<CredentialHolder> CredentialHolders { get; }

            public PagingResponse PagingResponse { get; }
        }
    }
}
