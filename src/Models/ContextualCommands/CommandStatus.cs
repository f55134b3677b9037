using System;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.Access.Api.Models.ContextualCommands
{
    /// <summary>
    /// Whether a command can be executed, and why.
    /// </summary>
    public class CommandStatus
    {
        public string CommandTypeId { get; set; }

        public bool CanExecute { get; set; }

        public ReasonType ReasonType { get; set; }

        public string ReasonText { get; set; }

        public DateTimeOffset EvaluatedOn { get; set; }
    }
}
