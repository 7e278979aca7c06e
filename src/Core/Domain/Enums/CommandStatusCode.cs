/*
 * Success is 0, ValidationError 1 and BusinessException 2.
 */
namespace Profile.Core.Domain.Enums
{
    public enum CommandStatusCode
    {
        Success = 0,
        ValidationError,
        BusinessException
    }
}
