/*
 * Declares GET and POST operations, each paired with an overload that takes an access token.
 * Results are a command response, a typed result, or nothing for the single-model
 * PostGenericAsync.
 */
using Profile.Core.Domain.Commands;

namespace Profile.Core.ApiIntegration
{
    public interface IApiIntegration
    {
        /// <summary>
        /// Paths are relative strings throughout, including for PostGenericAsync, and GetAsync
        /// yields TResult directly rather than a response envelope.
        /// </summary>
        Task<TResult> GetAsync<TResult>(string path) where TResult : class;
        Task<TResult> GetAsync<TResult>(string path, string accessToken) where TResult : class;
        Task<ICommandResponse> PostAsync(string path);
        Task<ICommandResponse> PostAsync(string path, string accessToken);
        Task<ICommandResponse> PostAsync<TModel>(string path, TModel model) where TModel : ICommandRequest;
        Task<ICommandResponse> PostAsync<TModel>(string path, TModel model, string accessToken) where TModel : ICommandRequest;
        Task PostGenericAsync<TModel>(string path, TModel model) where TModel : class;
        Task PostGenericAsync<TModel>(string path, TModel model, string accessToken) where TModel : class;

        Task<TResult?> PostGenericAsync<TModel, TResult>(string path, TModel model)
            where TModel : class
            where TResult : class;
        Task<TResult?> PostGenericAsync<TModel, TResult>(string path, TModel model, string accessToken)
            where TModel : class
            where TResult : class;
    }
}
