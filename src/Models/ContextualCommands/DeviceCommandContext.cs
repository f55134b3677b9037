using System.Collections.Generic;
using System.Linq;

namespace Ixdalin.Access.Api.Models.ContextualCommands
{
    /// <summary>
    /// The commands of a device, each with whether the user can execute it now.
    /// </summary>
    public class DeviceCommandContext
    {
        public DeviceCommandContext(string deviceId, IEnumerable<CommandStatus> commands)
        {
            DeviceId = deviceId;
            Commands = commands.ToList();
        }

        public string DeviceId { get; }

        public IReadOnlyList<CommandStatus> Commands { get; }
    }
}
