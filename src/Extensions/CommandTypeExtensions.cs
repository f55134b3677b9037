using Ixdalin.Access.Api.Application.Services.CommandContexts.Constants;
using Ixdalin.Access.Api.Constants;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.Access.Api.Extensions
{
    /// <summary>
    /// Checks of what a command type does
    /// </summary>
    public static class CommandTypeExtensions
    {
        /// <summary>A grant access command for the inbound direction.</summary>
        public static bool IsGrantAccessInboundCommand(this CommandType commandType)
        {
            return commandType.Category == CommandCategories.GrantAccess && commandType.Direction == DeviceParameterConstants.DirectionIn;
        }

        /// <summary>A grant access command for the outbound direction.</summary>
        public static bool IsGrantAccessOutboundCommand(this CommandType commandType)
        {
            return commandType.Category == CommandCategories.GrantAccess && commandType.Direction == DeviceParameterConstants.DirectionOut;
        }

        /// <summary>Deactivating the threat level, or activating one ("MacActivateThreatLevel-NN").</summary>
        public static bool IsThreatLevelCommand(this CommandType commandType)
        {
            return commandType.Id == "MacDeactivateThreatLevel" || commandType.Id.StartsWith("MacActivateThreatLevel-");
        }
    }
}
