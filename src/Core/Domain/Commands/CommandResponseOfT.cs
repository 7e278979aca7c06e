/*
 * Adds a typed Result; TResponse needs a parameterless constructor.
 */
namespace Profile.Core.Domain.Commands
{
    public class CommandResponse<TResponse> : CommandResponse, ICommandResponse<TResponse> where TResponse : ICommandResult, new()
    {
        public TResponse Result { get; set; }
    }
}
