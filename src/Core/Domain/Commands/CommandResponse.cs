/*
 * A plain settable command response; ValidationMessages starts empty, so initializers can add
 * entries directly.
 */
using Profile.Core.Domain.Enums;

namespace Profile.Core.Domain.Commands
{
    public class CommandResponse : ICommandResponse
    {
        public CommandStatusCode StatusCode { get; set; }
        public Exception Exception { get; set; }
        public Dictionary<string, string> ValidationMessages { get; set; } = new();
    }
}
