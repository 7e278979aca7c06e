using Profile.Core.Queries.Abstractions;

namespace Profile.Core.Queries
{
    /// <summary>
    /// The {"Result": ...} envelope that query endpoints answer with.
    /// </summary>
    public class QueryResponse<TResult> : IQueryResponse<TResult>
    {
        public TResult Result { get; set; }
    }
}
