namespace Profile.Core.Domain.Commands
{
    /// <summary>
    /// Marker for the typed results that command responses carry.
    /// </summary>
    public interface ICommandResult
    {
    }
}
