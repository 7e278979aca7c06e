using Profile.Core.Domain.Enums;

namespace Profile.Core.Domain.Commands
{
    /// <summary>
    /// Outcome of a command. ValidationMessages maps a field name to its message.
    /// </summary>
    public interface ICommandResponse
    {
        CommandStatusCode StatusCode { get; set; }
        Exception Exception { get; set; }
        Dictionary<string, string> ValidationMessages { get; set; }
    }
}
