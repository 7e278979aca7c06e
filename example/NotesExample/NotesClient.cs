/*
 * Defines the notes request and result models and a typed client over the inherited ApiIntegration
 * helpers. Each method passes a path relative to the client's base address plus a bearer token.
 * Create posts a Note and reads a NoteCreated command envelope, Get and ByTag read query
 * envelopes, and Search posts a filter note and reads the body directly as a list.
 */
using Profile.Core.ApiIntegration;
using Profile.Core.Domain.Commands;
using Profile.Core.Queries.Abstractions;

namespace NotesExample
{
    public class Note : ICommandRequest
    {
        public int Id { get; set; }
        public string? Text { get; set; }
        public string? Tag { get; set; }
    }

    public class NoteCreated : ICommandResult
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// A typed client of the notes service, as the library's callers write them.
    /// </summary>
    public class NotesClient(HttpClient client) : ApiIntegration(client)
    {
        public Task<ICommandResponse<NoteCreated>> Create(Note note, string token) => PostAsync<Note, NoteCreated>("notes", note, token);
        public Task<IQueryResponse<Note>> Get(int id, string token) => GetAsync<Note>($"notes/{id}", token);
        /// <summary>
        /// Escaping keeps characters such as &amp; or = in a tag from breaking the query string;
        /// for example, "a&amp;b" is sent as "a%26b".
        /// </summary>
        public Task<IQueryResponse<List<Note>>> ByTag(string tag, string token) => GetAsync<List<Note>>($"notes?tag={Uri.EscapeDataString(tag)}", token);
        public Task<List<Note>?> Search(string tag, string token) => PostGenericAsync<Note, List<Note>>("notes/search", new Note { Tag = tag }, token);
    }
}
