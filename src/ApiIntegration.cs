/*
 * Wraps one HttpClient with typed GET and POST helpers. Each helper resolves a relative path
 * against the client's BaseAddress, sends the request model as JSON with Microsoft-style dates,
 * and reads the body back with Newtonsoft.Json. Each token-taking overload stores its token in an
 * AsyncLocal and awaits its token-less twin. SendAsync reads that slot when it builds the request,
 * so the token reaches the request without being passed down as an argument. GetAsync and the
 * PostGenericAsync methods turn a non-success status into an HttpRequestException carrying the
 * reason phrase, while the PostAsync methods deserialize whatever body comes back.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Profile.Core.Domain.Commands;
using Profile.Core.Queries;
using Profile.Core.Queries.Abstractions;

namespace Profile.Core.ApiIntegration
{
    /// <summary>
    /// Base for typed service clients. Every call goes through the one injected HttpClient; a
    /// token given to one call goes on that call's request alone.
    /// </summary>
    public abstract class ApiIntegration
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// The value is per async flow. A value set inside an async method is seen by the methods
        /// it awaits, and that change is dropped once the method returns to its caller, so a later
        /// token-less call from the same caller sends no Authorization header.
        /// </summary>
        private readonly AsyncLocal<string?> _accessToken = new();

        protected ApiIntegration(HttpClient client)
        {
            _httpClient = client;
        }

        /// <summary>
        /// The body is read as a QueryResponse&lt;TResult&gt; envelope, not as a bare TResult. A
        /// non-success status is thrown as HttpRequestException and passes through the catch
        /// unchanged.
        /// </summary>
        protected async Task<IQueryResponse<TResult>> GetAsync<TResult>(string path)
        {
            try
            {
                var uri = CreateRequestUri(path);
                var response = await SendAsync(HttpMethod.Get, uri);
                if (response.IsSuccessStatusCode)
                {
                    var payLoad = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<QueryResponse<TResult>>(payLoad);
                }

                throw new HttpRequestException(response.ReasonPhrase);
            }
            catch (Exception ex)
            {
                // Only an AggregateException is unwrapped; HTTP and cancellation exceptions reach
                // the caller as thrown.
                if(ex is AggregateException && ex.InnerException is not null)
                    throw ex.InnerException;
                throw;
            }
        }

        protected async Task<IQueryResponse<TResult>> GetAsync<TResult>(string path, string accessToken)
        {
            // The token is set before the await so that the inner GetAsync, and the SendAsync it
            // calls, see it in this flow.
            _accessToken.Value = accessToken;
            return await GetAsync<TResult>(path);
        }

        protected async Task<ICommandResponse> PostAsync(string path)
        {
            // Sends an empty string body. The status code is not checked: any body that comes
            // back, success or error, is deserialized into a CommandResponse, so a failure shows
            // only through what that envelope holds.
            var response = await SendAsync(HttpMethod.Post, CreateRequestUri(path), new StringContent(string.Empty));
            var payLoad = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<CommandResponse>(payLoad);
        }

        protected async Task<ICommandResponse> PostAsync(string path, string accessToken)
        {
            _accessToken.Value = accessToken;
            return await PostAsync(path);
        }

        protected async Task<ICommandResponse> PostAsync<TModel>(string path, TModel model) where TModel : ICommandRequest
        {
            var content = CreateHttpContent(model);
            // Follows the same steps as the parameterless PostAsync, with the model sent as JSON,
            // and again deserializes without checking the status first.
            var response = await SendAsync(HttpMethod.Post, CreateRequestUri(path), content);
            var payLoad = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<CommandResponse>(payLoad);
        }

        protected async Task<ICommandResponse> PostAsync<TModel>(string path, TModel model, string accessToken) where TModel : ICommandRequest
        {
            _accessToken.Value = accessToken;
            return await PostAsync(path, model);
        }

        protected async Task<ICommandResponse<TResponse>> PostAsync<TModel, TResponse>(string path, TModel model)
            where TResponse : ICommandResult, new()
            where TModel : ICommandRequest
        {
            var content = CreateHttpContent(model);
            var response = await SendAsync(HttpMethod.Post, CreateRequestUri(path), content);
            var payLoad = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<CommandResponse<TResponse>>(payLoad);
        }

        protected async Task<ICommandResponse<TResponse>> PostAsync<TModel, TResponse>(string path, TModel model, string accessToken)
            where TResponse : ICommandResult, new()
            where TModel : ICommandRequest
        {
            _accessToken.Value = accessToken;
            return await PostAsync<TModel, TResponse>(path, model);
        }

        /// <summary>
        /// The Uri is sent as given and is not resolved against BaseAddress. On success the body is
        /// read and discarded, and nothing is returned.
        /// </summary>
        protected async Task PostGenericAsync<TModel>(Uri requestUri, TModel model) where TModel : class
        {
            try
            {
                var content = CreateHttpContent(model);
                var response = await SendAsync(HttpMethod.Post, requestUri, content);
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    return;
                }

                throw new HttpRequestException(response.ReasonPhrase);
            }
            catch (Exception ex)
            {
                if (ex is AggregateException && ex.InnerException is not null) throw ex.InnerException;
                throw;
            }
        }

        protected async Task PostGenericAsync<TModel>(Uri requestUri, TModel model, string accessToken) where TModel : class
        {
            _accessToken.Value = accessToken;
            await PostGenericAsync(requestUri, model);
        }

        protected async Task<TResult?> PostGenericAsync<TModel, TResult>(string path, TModel model)
            where TModel : class
            where TResult : class
        {
            try
            {
                var content = CreateHttpContent(model);
                var response = await SendAsync(HttpMethod.Post, CreateRequestUri(path), content);
                if (response.IsSuccessStatusCode)
                {
                    var payLoad = await response.Content.ReadAsStringAsync();
                    // A successful response with an empty body skips this block and ends at the
                    // return null below.
                    if (!string.IsNullOrEmpty(payLoad))
                    {
                        // A top-level JSON array is unwrapped by stripping its first and last
                        // characters, so "[{...}]" becomes "{...}" for single-object results.
                        // Collections (List<T>, arrays) and DataTable keep the array. An array holding
                        // several elements would not form valid JSON after stripping.
                        if (JsonSerializer.CreateDefault().ContractResolver.ResolveContract(typeof(TResult)) is not JsonArrayContract && typeof(TResult).Name != "DataTable" && payLoad[0] == '[')
                        {
                            // Example: the payload [{"id":1}] followed by a newline first loses
                            // its leading '[', giving {"id":1}] and the newline. The next line
                            // trims only to measure the length, so it cuts from the closing ']'
                            // onward and leaves {"id":1}. A payload with whitespace before '[' is
                            // not stripped, because only index 0 is checked.
                            payLoad = payLoad.Remove(0, 1);
                            payLoad = payLoad.Remove(payLoad.TrimEnd().Length - 1);
                        }
                        return JsonConvert.DeserializeObject<TResult>(payLoad);
                    }
                }
                else
                    throw new HttpRequestException(response.ReasonPhrase);
            }
            catch (Exception ex)
            {
                if (ex is AggregateException && ex.InnerException is not null) throw ex.InnerException;
                throw;
            }

            // This line is reached only for a successful response with an empty body.
            return null;
        }

        protected async Task<TResult?> PostGenericAsync<TModel, TResult>(string path, TModel model, string accessToken)
            where TModel : class
            where TResult : class
        {
            _accessToken.Value = accessToken;
            return await PostGenericAsync<TModel, TResult>(path, model);
        }

        /// <summary>
        /// Sends through the shared HttpClient with the calling flow's token, if any, on this
        /// request alone.
        /// </summary>
        private Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri requestUri, HttpContent? content = null)
        {
            // A new HttpRequestMessage per call keeps the Authorization header off the shared
            // client's DefaultRequestHeaders, which every other call would otherwise carry.
            var request = new HttpRequestMessage(method, requestUri) { Content = content };
            if (_accessToken.Value is not null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken.Value);
            return _httpClient.SendAsync(request);
        }

        private HttpContent CreateHttpContent<T>(T content)
        {
            // Dates are written in the Microsoft form \/Date(milliseconds)\/ instead of ISO 8601.
            var json = JsonConvert.SerializeObject(content, MicrosoftDateFormatSettings);

            return new StringContent(json, System.Text.Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// The property is expression-bodied, so each access builds a new settings object.
        /// </summary>
        private static JsonSerializerSettings MicrosoftDateFormatSettings => new()
        {
            DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
        };

        /// <summary>
        /// relativePath resolves against BaseAddress with standard Uri rules. Without a trailing
        /// slash on the base, its last segment is replaced. A query already in the path is kept
        /// unless a queryString is given, which then replaces it.
        /// </summary>
        private Uri CreateRequestUri(string relativePath, string queryString = "")
        {
            // Example: a base of .../api/ with the path users/1 gives .../api/users/1, while a
            // base of .../api gives .../users/1.
            var builder = new UriBuilder(new Uri(_httpClient.BaseAddress, relativePath));
            if (!string.IsNullOrEmpty(queryString))
                builder.Query = queryString;
            return builder.Uri;
        }

    }
}
