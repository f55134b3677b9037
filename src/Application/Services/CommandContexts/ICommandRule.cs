using System.Threading.Tasks;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts
{
    /// <summary>
    /// Represents a rule which is deciding whether some commands are allowed or not
    /// </summary>
    public interface ICommandRule
    {
        /// <summary>
        /// Applies the rule.
        /// </summary>
        /// <param name="context">The context.</param>
        Task ApplyAsync(CommandRuleContext context);
    }
}
