/*
 * Wraps a query's returned value in a settable Result.
 */
namespace Profile.Core.Queries.Abstractions
{
    public interface IQueryResponse<TResult>
    {
        TResult Result { get; set; }
    }
}
