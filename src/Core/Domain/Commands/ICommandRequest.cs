namespace Profile.Core.Domain.Commands
{
    /// <summary>
    /// Marker for the models that command posts send.
    /// </summary>
    public interface ICommandRequest
    {
    }
}
