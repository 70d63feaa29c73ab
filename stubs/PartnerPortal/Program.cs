// Stand-in for the partner portal's statistics API, which plugin 012 (ValreRen) posts each finished or interrupted
// terminal session to; the real portal can't be had here. It takes POST api/ETerminal/AddCompletedEntry and
// api/ETerminal/AddInterruptedEntry on http://127.0.0.1:{port}/, keeps every entry it got with its route and bearer
// token, answers 200 with an empty body, and serves what it kept at GET /stub/entries.
// Start: dotnet run --project stubs/PartnerPortal -- --port 5090
using System.Text.Json.Nodes;

namespace PartnerPortal
{
    public static class StandInPortal
    {
        public static void Main(string[] args) => Create(args).Run();

        /// <summary>Builds the portal on 127.0.0.1 and the port given by --port (default 5090).</summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration["port"] ?? "5090"}");
            var app = builder.Build();

            var entries = new JsonArray();
            app.MapPost("/api/ETerminal/{entryKind:regex(^(AddCompletedEntry|AddInterruptedEntry)$)}", async (string entryKind, HttpRequest req) =>
            {
                using var reader = new StreamReader(req.Body);
                var body = JsonNode.Parse(await reader.ReadToEndAsync());
                var entry = new JsonObject
                {
                    ["Route"] = entryKind,
                    ["Authorization"] = req.Headers.Authorization.ToString(),
                    ["Entry"] = body
                };
                lock (entries) entries.Add(entry);
                return Results.Ok();
            });
            app.MapGet("/stub/entries", () => { lock (entries) return Results.Content(entries.ToJsonString(), "application/json"); });
            return app;
        }
    }
}
