// Stand-in for the practice software's "TerminServiceWebApi" REST server, the appointment server that plugin 006
// (mdTerminServiceWebApi) talks to; the real one can't be had here. It serves the plugin's 12 routes under
// http://127.0.0.1:{port}/TerminServiceWebApi/... from its own in-memory store: appointments, rooms, physicians,
// examinations and departments that a run or test puts in (POST /stub/data, or a JSON file given with --seed),
// the check-in state that the check-in call changes, and the options, ad-hoc appointments and info messages it was sent
// (all readable at GET /stub/state).
// Start: dotnet run --project stubs/TerminServiceWebApiServer -- --port 9000 [--seed data.json]
using System.Globalization;
using System.Text.Json.Nodes;

namespace TerminServiceWebApiServer
{
    public static class StandInServer
    {
        static readonly JsonNodeOptions NodeOptions = new() { PropertyNameCaseInsensitive = true };
        static readonly string[] Lists = { "Appointments", "Waitingrooms", "Surgeryrooms", "Physicians", "Examinations", "Departments", "AdhocAppointments", "InfoMessages" };

        public static void Main(string[] args) => Create(args).Run();

        /// <summary>Builds the server on 127.0.0.1 and the port given by --port (default 9000).</summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration["port"] ?? "9000"}");
            var app = builder.Build();

            var store = new JsonObject(NodeOptions);
            foreach (var name in Lists)
                store[name] = new JsonArray();
            store["CheckIns"] = new JsonObject(NodeOptions);
            store["Options"] = null;
            var seed = builder.Configuration["seed"];
            if (!string.IsNullOrEmpty(seed))
                AddData(store, JsonNode.Parse(File.ReadAllText(seed), NodeOptions));

            // --- the store: put data in, read everything back ---
            app.MapPost("/stub/data", async (HttpRequest req) => { var data = await ReadBody(req); lock (store) AddData(store, data); return Results.Ok(); });
            app.MapGet("/stub/state", () => { lock (store) return Json(store); });

            // --- the plugin's routes ---
            const string api = "/TerminServiceWebApi";
            app.MapPut(api + "/options", async (HttpRequest req) => { var body = await ReadBody(req); lock (store) store["Options"] = body; return Results.Ok(); });
            app.MapPut(api + "/Appointment/adhoc", async (HttpRequest req) => await Append(store, "AdhocAppointments", req));
            app.MapPost(api + "/infomessage", async (HttpRequest req) => await Append(store, "InfoMessages", req));

            app.MapGet(api + "/Patient/Appointment", (HttpRequest req) =>
            {
                lock (store) return JsonList(Appointments(store, req));
            });
            app.MapGet(api + "/Patient/{patientID}/Appointment", (string patientID, HttpRequest req) =>
            {
                lock (store)
                {
                    var from = Date(req, "startDate") ?? DateTime.MinValue;
                    var found = Items(store, "Appointments", Q(req, "departmentID"))
                        .Where(a => Str(a, "PatientID") == patientID && (Time(a, "FromVisitDatetime") ?? DateTime.MinValue).Date >= from)
                        .OrderBy(a => Time(a, "FromVisitDatetime"));
                    return JsonList(Page(found, req));
                }
            });
            app.MapPut(api + "/Appointment/{appointmentId}/checkin", async (string appointmentId, HttpRequest req) =>
            {
                var body = await ReadBody(req);
                lock (store)
                {
                    var appointment = Items(store, "Appointments", Q(req, "departmentID")).FirstOrDefault(a => Str(a, "AppointmentID") == appointmentId);
                    if (appointment == null)
                        return Results.NotFound();
                    store["CheckIns"][appointmentId] = new JsonObject
                    {
                        ["Issuer"] = body?["Issuer"]?.DeepClone(),
                        ["DisplayCardNeededStatus"] = body?["DisplayCardNeededStatus"]?.DeepClone(),
                        ["CheckinTime"] = DateTime.Now
                    };
                    return Json(appointment);
                }
            });
            app.MapGet(api + "/Appointment/checkinState", (HttpRequest req) =>
            {
                lock (store)
                {
                    var checkIns = store["CheckIns"].AsObject();
                    string[] fields = { "DepartmentID", "Department", "PatientID", "PatientName", "PatientFirstName", "PatientBirth", "PatientSex", "SurgeryRoomID", "SurgeryRoomName", "WaitingRoomID", "WaitingRoomName" };
                    var rooms = Appointments(store, req).Where(a => checkIns.ContainsKey(Str(a, "AppointmentID") ?? ""))
                        .Select(a => new JsonObject(fields.Select(f => KeyValuePair.Create(f, a[f]?.DeepClone()))));
                    return JsonList(rooms);
                }
            });
            foreach (var list in new[] { "Examinations", "Physicians", "Waitingrooms", "Surgeryrooms", "Departments" })
                app.MapGet($"{api}/{list}", (HttpRequest req) => { lock (store) return JsonList(Page(Items(store, list, Q(req, "departmentID")), req)); });

            return app;
        }

        /// <summary>Appends each list of a data object (Appointments, Waitingrooms, ...) to the store.</summary>
        static void AddData(JsonObject store, JsonNode data)
        {
            foreach (var name in Lists)
                foreach (var item in data?[name]?.AsArray() ?? new JsonArray())
                    store[name].AsArray().Add(item?.DeepClone());
        }

        static async Task<IResult> Append(JsonObject store, string list, HttpRequest req)
        {
            var body = await ReadBody(req);
            lock (store) store[list].AsArray().Add(body);
            return Results.Ok();
        }

        /// <summary>Appointments on the asked date for the asked birth date and initials; an empty value doesn't filter.</summary>
        static IEnumerable<JsonNode> Appointments(JsonObject store, HttpRequest req)
        {
            var date = Date(req, "date");
            var birth = Date(req, "birth");
            var initials = Q(req, "initials");
            return Items(store, "Appointments", Q(req, "departmentID")).Where(a =>
                (date == null || Time(a, "FromVisitDatetime")?.Date == date) &&
                (birth == null || Time(a, "PatientBirth")?.Date == birth) &&
                InitialsMatch(a, initials));
        }

        /// <summary>
        /// Initials are the first n letters of the first name and of the last name, n being half their length:
        /// "HM" and "HAMU" both match Hans Müller.
        /// </summary>
        static bool InitialsMatch(JsonNode a, string initials)
        {
            if (string.IsNullOrEmpty(initials))
                return true;
            int n = Math.Max(1, initials.Length / 2);
            string Part(string s) => s == null ? "" : s.Length > n ? s[..n] : s;
            return string.Equals(Part(Str(a, "PatientFirstName")) + Part(Str(a, "PatientName")), initials, StringComparison.OrdinalIgnoreCase);
        }

        static IEnumerable<JsonNode> Items(JsonObject store, string list, string departmentID) =>
            store[list].AsArray().Where(x => string.IsNullOrEmpty(departmentID) || Str(x, "DepartmentID") == departmentID);

        static IEnumerable<JsonNode> Page(IEnumerable<JsonNode> items, HttpRequest req) =>
            items.Skip(int.TryParse(Q(req, "skip"), out var skip) ? skip : 0).Take(int.TryParse(Q(req, "results"), out var results) ? results : int.MaxValue);

        static async Task<JsonNode> ReadBody(HttpRequest req)
        {
            using var reader = new StreamReader(req.Body);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, NodeOptions);
        }

        static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

        static IResult JsonList(IEnumerable<JsonNode> items) => Json(new JsonArray(items.Select(x => x?.DeepClone()).ToArray()));

        static string Q(HttpRequest req, string key) => req.Query[key].FirstOrDefault(v => !string.IsNullOrEmpty(v));

        static DateTime? Date(HttpRequest req, string key) =>
            DateTime.TryParseExact(Q(req, key), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

        static string Str(JsonNode item, string field) => item?[field] is JsonValue v ? v.ToString() : null;

        static DateTime? Time(JsonNode item, string field) =>
            DateTime.TryParse(Str(item, field), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
    }
}
