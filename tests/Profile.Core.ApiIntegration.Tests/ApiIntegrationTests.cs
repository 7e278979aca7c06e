/*
 * Exercises the ApiIntegration base class through a private NotesClient subclass that exposes its
 * protected helpers, with FakeService standing in for the network. Each test gets a new client
 * from Client with a canned status and body and calls one helper. It then checks the recorded
 * request (method, absolute URI, bearer header, JSON body) and how the reply was read. The cases
 * cover GET reading a {"Result": ...} envelope and throwing on failure, POST returning the command
 * envelope whatever the status, and generic posts that throw on failure and read the body by the
 * requested type.
 */
using System.Net;
using Profile.Core.Domain.Commands;
using Profile.Core.Domain.Enums;
using Profile.Core.Queries.Abstractions;

namespace Profile.Core.ApiIntegration.Tests
{
    public class ApiIntegrationTests
    {
        /// <summary>
        /// Implements both markers so one model can be sent as a request body and read back as a
        /// typed command result; Created is used to check how dates are serialized.
        /// </summary>
        public class Note : ICommandRequest, ICommandResult
        {
            public int Id { get; set; }
            public string? Text { get; set; }
            public DateTime Created { get; set; }
        }

        /// <summary>
        /// Answers every request with one canned response and keeps what was sent.
        /// </summary>
        private sealed class FakeService(HttpStatusCode status, string body) : HttpMessageHandler
        {
            /// <summary>
            /// Both fields are overwritten on each send, so they describe only the last call.
            /// </summary>
            public HttpRequestMessage? Request;
            public string? RequestBody;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Request = request;
                // Null when the request has no content; the body-less PostAsync still sends
                // content, which reads back as an empty string.
                RequestBody = request.Content is null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
                // The fixed ReasonPhrase lets failing calls be checked against the message they
                // throw.
                return new HttpResponseMessage(status) { Content = new StringContent(body), ReasonPhrase = "Service says no" };
            }
        }

        private sealed class NotesClient(HttpClient client) : ApiIntegration(client)
        {
            public Task<IQueryResponse<T>> Get<T>(string path) => GetAsync<T>(path);
            public Task<IQueryResponse<T>> Get<T>(string path, string token) => GetAsync<T>(path, token);
            public Task<ICommandResponse> Post(string path) => PostAsync(path);
            public Task<ICommandResponse> Post(string path, Note note, string token) => PostAsync(path, note, token);
            public Task<ICommandResponse<Note>> PostForNote(string path, Note note) => PostAsync<Note, Note>(path, note);
            public Task PostGeneric(Uri uri, Note note) => PostGenericAsync(uri, note);
            public Task<T?> PostGeneric<T>(string path, Note note) where T : class => PostGenericAsync<Note, T>(path, note);
        }

        private static (NotesClient, FakeService) Client(string body, HttpStatusCode status = HttpStatusCode.OK)
        {
            var service = new FakeService(status, body);
            // The base address ends in a slash, so relative paths such as "notes/7" resolve under
            // /api/ and do not replace its last segment.
            return (new NotesClient(new HttpClient(service) { BaseAddress = new Uri("http://service/api/") }), service);
        }

        [Fact]
        public async Task Get_WithToken_ReadsTheEnvelope()
        {
            var (client, service) = Client("""{"Result": {"Id": 7, "Text": "hello"}}""");

            var response = await client.Get<Note>("notes/7", "token-1");

            Assert.Equal("hello", response.Result.Text);
            Assert.Equal(HttpMethod.Get, service.Request!.Method);
            Assert.Equal("http://service/api/notes/7", service.Request.RequestUri!.ToString());
            Assert.Equal("Bearer token-1", service.Request.Headers.Authorization!.ToString());

            // A later call without a token must send no Authorization header, even after a call
            // that had one.
            await client.Get<Note>("notes/7");
            Assert.Null(service.Request.Headers.Authorization);
        }

        [Fact]
        public async Task Get_QueryInPath_ReachesTheServer()
        {
            var (client, service) = Client("""{"Result": []}""");

            await client.Get<List<Note>>("notes?tag=work");

            // The query string written into the path must arrive unchanged.
            Assert.Equal("http://service/api/notes?tag=work", service.Request!.RequestUri!.ToString());
        }

        [Fact]
        public async Task Get_NonSuccess_ThrowsWithTheReasonPhrase()
        {
            var (client, _) = Client("", HttpStatusCode.NotFound);

            var error = await Assert.ThrowsAsync<HttpRequestException>(() => client.Get<Note>("notes/1"));

            Assert.Equal("Service says no", error.Message);
        }

        [Fact]
        public async Task Post_ReturnsTheEnvelopeWhateverTheStatus()
        {
            var envelope = """{"StatusCode": 1, "ValidationMessages": {"Text": "Text is required."}}""";
            // A 400 status together with an envelope body is what shows that PostAsync reads the
            // envelope and does not throw.
            var (client, service) = Client(envelope, HttpStatusCode.BadRequest);

            var empty = await client.Post("notes/archive");
            Assert.Equal("", service.RequestBody);
            var response = await client.Post("notes", new Note { Created = new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc) }, "token-2");

            Assert.Equal(CommandStatusCode.ValidationError, empty.StatusCode);
            Assert.Equal("Text is required.", response.ValidationMessages["Text"]);
            // The date, one second after the Unix epoch, is expected in the "\/Date(1000)\/" form,
            // meaning 1000 milliseconds, and not as ISO 8601 text.
            Assert.Contains("\"Created\":\"\\/Date(1000)\\/\"", service.RequestBody);
            Assert.Equal("application/json; charset=utf-8", service.Request!.Content!.Headers.ContentType!.ToString());
            Assert.Equal("Bearer token-2", service.Request.Headers.Authorization!.ToString());
        }

        [Fact]
        public async Task PostWithTypedResult_FillsResult()
        {
            var (client, _) = Client("""{"StatusCode": 0, "Result": {"Id": 3}}""");

            var response = await client.PostForNote("notes", new Note { Text = "a" });

            Assert.Equal(3, response.Result.Id);
        }

        [Fact]
        public async Task PostGenericToUri_PostsToTheAbsoluteAddress_AndThrowsOnFailure()
        {
            // The reply body is not JSON, so passing here shows that this result-less overload
            // does not parse it.
            var (client, service) = Client("ignored");
            // An absolute Uri replaces the client's base address.
            await client.PostGeneric(new Uri("http://elsewhere/hooks/note"), new Note { Text = "a" });
            Assert.Equal("http://elsewhere/hooks/note", service.Request!.RequestUri!.ToString());
            Assert.Contains("\"Text\":\"a\"", service.RequestBody);

            var (failing, _) = Client("", HttpStatusCode.InternalServerError);
            await Assert.ThrowsAsync<HttpRequestException>(() => failing.PostGeneric(new Uri("http://elsewhere/"), new Note()));
        }

        [Fact]
        public async Task PostGenericWithResult_ReadsBodyByResultType()
        {
            // An empty body yields null, and asking for one Note from a one-element array returns
            // that element; List and array types receive every element.
            Assert.Null(await Client("").Item1.PostGeneric<Note>("notes/search", new Note()));
            Assert.Equal(4, (await Client("""[{"Id": 4}]""").Item1.PostGeneric<Note>("notes/search", new Note()))!.Id);
            var list = await Client("""[{"Id": 4}, {"Id": 5}]""").Item1.PostGeneric<List<Note>>("notes/search", new Note());
            Assert.Equal(new[] { 4, 5 }, list!.Select(n => n.Id));
            var array = await Client("""[{"Id": 4}, {"Id": 5}]""").Item1.PostGeneric<Note[]>("notes/search", new Note());
            Assert.Equal(new[] { 4, 5 }, array!.Select(n => n.Id));
            // A failure status throws even when a result type is asked for.
            await Assert.ThrowsAsync<HttpRequestException>(() => Client("", HttpStatusCode.BadRequest).Item1.PostGeneric<Note>("notes/search", new Note()));
        }
    }
}
