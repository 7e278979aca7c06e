// The library's caller: registers the integration from code, gets a token from the "apiIntegration"
// client and calls the notes service through a typed client. Start the stand-in in stubs/ first.
using Duende.AccessTokenManagement;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using NotesExample;
using Profile.Core.ApiIntegration;
using Profile.Core.ApiIntegration.Configuration;

// The file is read from the folder of the built binaries, not the working directory; the StandIn
// section supplies Address, ClientId and ClientSecret.
var settings = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build().GetSection("StandIn");
var address = settings["Address"];

var services = new ServiceCollection();
services.AddLogging();
services.AddControllersWithViews();
// Registers from code the token endpoint, the client credentials and one API named "notes" with
// its base address and scope.
services.AddApiIntegration(builder =>
{
    builder.SetCredentials($"{address}/connect/token", settings["ClientId"]!, settings["ClientSecret"]!);
    builder.AddApi("notes", $"{address}/", "notes");
});
// The base address is looked up by the name "notes" in the registered configuration; Single throws
// if no API, or more than one, has that name.
services.AddHttpClient<NotesClient>((provider, client) =>
    client.BaseAddress = new Uri(provider.GetRequiredService<IApiIntegrationConfiguration>().Apis.Single(a => a.Name == "notes").Uri));
using var provider = services.BuildServiceProvider();

// One token is fetched up front from the "apiIntegration" client and reused for every call below.
var token = (await provider.GetRequiredService<IClientCredentialsTokenManagementService>().GetAccessTokenAsync("apiIntegration")).AccessToken!;
var notes = provider.GetRequiredService<NotesClient>();

var ids = new List<int>();
foreach (var text in new[] { "Buy milk", "Call Ann" })
    ids.Add((await notes.Create(new Note { Text = text, Tag = "work" }, token)).Result.Id);
Console.WriteLine($"Created notes: {string.Join(", ", ids)}");

foreach (var text in new[] { "", "Buy milk" })
{
    var modelState = new ModelStateDictionary();
    // A fresh ModelState and TempData for each attempt keep one attempt's errors from showing
    // under the next.
    var tempData = provider.GetRequiredService<ITempDataDictionaryFactory>().GetTempData(new DefaultHttpContext());
    ApiIntegrationErrorHelpers.ParseCommandErrorResult(await notes.Create(new Note { Text = text, Tag = "work" }, token), modelState, tempData);
    foreach (var (field, entry) in modelState)
        Console.WriteLine($"Validation error on {field}: {entry.Errors[0].ErrorMessage}");
    if (tempData["FormError"] is string formError)
        Console.WriteLine($"Form error: {formError}");
}

var note = (await notes.Get(ids[0], token)).Result;
Console.WriteLine($"Read back note {note.Id}: {note.Text} [{note.Tag}]");
Console.WriteLine($"Tagged work: {string.Join(", ", (await notes.ByTag("work", token)).Result.Select(n => n.Text))}");
Console.WriteLine($"Search work: {string.Join(", ", (await notes.Search("work", token))!.Select(n => n.Text))}");
