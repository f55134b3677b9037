using System;

namespace Ixdalin.Access.Api.Models.ContextualCommands
{
    /// <summary>
    /// A state of a device or area, as the state service reports it.
    /// </summary>
    public class State
    {
        public string SourceId { get; set; }

        public string TypeId { get; set; }

        public string Value { get; set; }

        public DateTimeOffset LastUpdated { get; set; }
    }
}
