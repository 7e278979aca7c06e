/*
 * A command response that also carries a typed ICommandResult payload.
 */
namespace Profile.Core.Domain.Commands
{
    public interface ICommandResponse<TResponse> : ICommandResponse where TResponse : ICommandResult, new()
    {
        TResponse Result { get; set; }
    }
}
