/*
 * Denies, with ReasonType.NoPermission, each still-executable command whose command type names a
 * required permission that the user lacks as a claim. ApplyAsync skips commands that are already
 * not allowed, so their earlier reason stands and no claim lookup is made for them. For the rest,
 * GetRequiredClaim maps the command type's permission property to a claim, and the claims provider
 * is asked once per command whether the user context holds it. Commands with no mapped claim are
 * left unchanged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
using Ixdalin.Access.Api.Configuration;
using Ixdalin.Access.Api.Constants;
using Ixdalin.Ace.Services.Models.Commands;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Rules
{
    public class ClaimsRule : ICommandRule
    {
        private readonly ILogger<ClaimsRule> _logger;
        private readonly IContextClaimsProvider _contextClaimsProvider;

        public ClaimsRule(
            ILogger<ClaimsRule> logger,
            IContextClaimsProvider contextClaimsProvider)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _contextClaimsProvider = contextClaimsProvider ?? throw new ArgumentNullException(nameof(contextClaimsProvider));
        }

        public async Task ApplyAsync(CommandRuleContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            foreach (var command in context.Commands.Where(e => e.CanExecute))
            {
                var claim = GetRequiredClaim(command.CommandType);

                if (claim != null && !await _contextClaimsProvider.HasClaimAsync(claim, context.UserContext))
                {
                    command.SetNotAllowed(ReasonType.NoPermission);
                }
            }
        }

        private static string GetRequiredClaim(CommandType commandType)
        {
            // Each of these cases returns null, meaning no claim is required: a missing property,
            // a value Enum.TryParse rejects (this parse is case-sensitive), or a value that parses
            // but has no case below, such as an undefined numeric string like "99".
            if (!commandType.Properties.TryGetValue(CommandTypePropertiesKeys.RequiredPermissionName, out var v)
                || !Enum.TryParse<CommandPermission>(v, out var permission))
            {
                return null;
            }

            return permission switch
            {
                CommandPermission.Controller   => "http://claims.example/claims/canissuecontrollercommands",
                CommandPermission.Door         => "http://claims.example/claims/canissuedoorcommands",
                CommandPermission.Reader       => "http://claims.example/claims/canissuereadercommands",
                CommandPermission.SpecialDoor  => "http://claims.example/claims/canissuespecialdoorcommands",
                CommandPermission.System       => "http://claims.example/claims/canissuesystemcommands",
                CommandPermission.DipDop       => "http://claims.example/claims/canissuedipdopcommands",
                _ => null,
            };
        }
    }
}
