// Stand-in for the two servers the library talks to, which can't be had here: a client-credentials
// token endpoint (a sign-in service) and a notes back-end service, both kept in memory. It is no real
// sign-in service. Start it with: dotnet run --project stubs/StandIn --urls http://127.0.0.1:5080
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Profile.Core.Domain.Commands;
using Profile.Core.Domain.Enums;
using Profile.Core.Queries;

var app = WebApplication.CreateBuilder(args).Build();
var tokens = new HashSet<string>();
var notes = new List<Note>();
var gate = new SemaphoreSlim(1);

// One request at a time, so the in-memory lists need no locks.
app.Use(async (context, next) =>
{
    await gate.WaitAsync();
    try { await next(context); }
    finally { gate.Release(); }
});

// Newtonsoft.Json writes the envelopes, as the library reads them, so that an Exception comes back whole.
IResult Json(object value, int status = 200) =>
    Results.Text(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);

app.MapPost("/connect/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string? id = form["client_id"], secret = form["client_secret"];
    if (AuthenticationHeaderValue.TryParse(request.Headers.Authorization, out var header) && header.Scheme == "Basic")
    {
        var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter!)).Split(':', 2);
        (id, secret) = (WebUtility.UrlDecode(pair[0]), WebUtility.UrlDecode(pair[1]));
    }
    if (form["grant_type"] != "client_credentials" || id != app.Configuration["Client:Id"] || secret != app.Configuration["Client:Secret"])
        return Json(new { error = "invalid_client" }, 400);

    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    tokens.Add(token);
    return Json(new { access_token = token, token_type = "Bearer", expires_in = 3600 });
});

var api = app.MapGroup("/notes").AddEndpointFilter(async (context, next) =>
{
    var header = context.HttpContext.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Bearer ") || !tokens.Contains(header[7..]))
        return Results.Unauthorized();
    return await next(context);
});

api.MapPost("", (Note note) =>
{
    if (string.IsNullOrEmpty(note.Text))
        return Json(new CommandResponse { StatusCode = CommandStatusCode.ValidationError, ValidationMessages = { ["Text"] = "Text is required." } }, 400);
    if (notes.Any(n => n.Text == note.Text))
        return Json(new CommandResponse
        {
            StatusCode = CommandStatusCode.BusinessException,
            Exception = new InvalidOperationException($"A note reading \"{note.Text}\" exists already.")
        }, 409);

    note.Id = notes.Count + 1;
    notes.Add(note);
    return Json(new CommandResponse<NoteCreated> { Result = new NoteCreated { Id = note.Id } });
});
api.MapGet("{id:int}", (int id) => notes.Find(n => n.Id == id) is { } note ? Json(new QueryResponse<Note> { Result = note }) : Results.NotFound());
api.MapGet("", (string? tag) => Json(new QueryResponse<List<Note>> { Result = notes.FindAll(n => n.Tag == tag) }));
api.MapPost("search", (Note filter) => Json(notes.FindAll(n => n.Tag == filter.Tag)));

app.Run();

class Note
{
    public int Id { get; set; }
    public string? Text { get; set; }
    public string? Tag { get; set; }
}

class NoteCreated : ICommandResult
{
    public int Id { get; set; }
}
