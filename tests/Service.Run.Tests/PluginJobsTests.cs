/*
 * Runs the service and checks what its plugins do: which modules the folder scan registers and
 * loads, and how check-in, feedback and close feed the CSV statistics once the internal modules
 * are selected in pluginConf.json. It also checks how a file dropped in the card-reader folder
 * reaches a terminal over SignalR. The check-in test starts its own ServiceHost, whose setup
 * callback writes the selection and the modules' settings into the new root. The other tests use
 * the fixture shared through the Service collection, reading its log and writing into its root.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;
using static Service.Run.Tests.ServiceHost;

namespace Service.Run.Tests
{
    /// <summary>The plugins' jobs as the started service loads them from Plugins/ and the settings select them.</summary>
    [Collection("Service")]
    public class PluginJobsTests
    {
        /// <summary>
        /// These IDs are matched verbatim against the GUID: entries in the service log, so their
        /// case must stay as it is logged.
        /// </summary>
        private const string Notification = "515f0b63-deb0-4e31-80fb-dc0e06be12b2";   // 002
        private const string CsvStats = "8c320007-7fe1-4d32-8e10-7016c1fc0c54";       // 007
        private const string PortalStats = "af8dab24-7ecc-401d-94ca-7302cd77dea1";    // 012
        private const string AppInsights = "cf5aa0ed-ff99-495d-be68-a469336d256a";    // 013
        private const string Dummy = "9fcd15fd-c14f-440d-a491-8a4f6490a93d";          // 019
        private readonly ServiceFixture mService;

        public PluginJobsTests(ServiceFixture service)
        {
            mService = service;
        }

        [Fact]
        public void FolderScanRegistersEachPluginAndOnlySelectedReadyModulesLoad()
        {
            foreach (var id in new[] { Notification, CsvStats, PortalStats, AppInsights })
            {
                Assert.Contains($"KIND:syriRia.eTerminalService.InternalAPI.IDatalayerInt GUID:{id}", mService.Log);
            }
            // The same plugin ID registers twice, once for each of the two external interfaces.
            Assert.Contains($"KIND:syriRia.eTerminalService.ExternalAPI.PVS.IPVSDataLayer GUID:{Dummy}", mService.Log);
            Assert.Contains($"KIND:syriRia.eTerminalService.ExternalAPI.Term.ITermDataLayer GUID:{Dummy}", mService.Log);

            // The default pluginConf.json lists only 013, and without a MedicalPracticeId it stays unloaded.
            Assert.Contains($"Internal Module not loaded: ENVID: {DefaultEnv} -> {AppInsights}", mService.Log);
            Assert.DoesNotContain("Internal Module loaded:", mService.Log);
        }

        [Fact]
        public async Task CheckinWithSelectedModulesWritesTheCsvStats()
        {
            // MP-7 becomes the MedicalPracticeId, which each CSV row is expected to end with.
            using var host = new ServiceHost(root => SelectInternalModules(root, mService.Root, "MP-7"));
            foreach (var id in new[] { Notification, CsvStats, PortalStats, AppInsights })
            {
                Assert.Contains($"Internal Module loaded: ENVID: {DefaultEnv} -> {id}", host.Log);
            }

            // Completed: appointments, check-in, feedback, close. Interrupted: appointments, then cancelled.
            var (patient, appointment) = await FindAppointmentAsync(host, "jobs-terminal-1", 1980);
            // The appointment node is cloned because it already belongs to the reply's array, and
            // a System.Text.Json node can have only one parent.
            await SendOkAsync(host, HttpMethod.Put, "api/Checkin/" + (string)appointment["appointmentID"], patient, new JsonObject { ["appointment"] = appointment.DeepClone() });
            await SendOkAsync(host, HttpMethod.Put, "api/Feedback", patient, new JsonObject { ["choice"] = "VeryGood" });
            await SendOkAsync(host, HttpMethod.Put, "api/System/session/patient/close?reason=Default", patient);
            var (cancelled, _) = await FindAppointmentAsync(host, "jobs-terminal-2", 1990);
            // A second terminal and a different birth year give the second CSV row its own age,
            // and the asserts below use that age.
            await SendOkAsync(host, HttpMethod.Put, "api/System/session/patient/close?reason=CancelledByUser", cancelled);

            // Exactly one file is expected, so both sessions must land in one CSV whose name
            // starts with eight digits.
            var csv = Assert.Single(Directory.GetFiles(Path.Combine(host.Root, "Settings", "galveZo", "StatLogs")));
            Assert.Matches(@"^\d{8}_stats\.csv$", Path.GetFileName(csv));
            var rows = File.ReadAllLines(csv);
            Assert.StartsWith("CreationDate;AppEntry;ErrorReason;FeedbackReason;", rows[0]);
            // Patients born on 1 January, so their age is this year less the birth year.
            Assert.Matches($@";CheckIn;Unknown;High;{DateTime.Today.Year - 1980};Male;Blutentnahme_Exam\d;MP-7$", rows[1]);
            // Closing with CancelledByUser puts that reason in the error column and, since no
            // feedback was given, Unknown in the feedback column.
            Assert.Matches($@";CheckIn;CancelledByUser;Unknown;{DateTime.Today.Year - 1990};Male;Blutentnahme_Exam\d;MP-7$", rows[2]);
        }

        [Fact]
        public async Task CardReaderFolderNotifiesConnectedTerminalWithPatientSession()
        {
            await mService.OpenDeviceSessionAsync("card-terminal");
            var received = new TaskCompletionSource<JsonElement>();
            // The deviceID in the query names the terminal the notification is expected for;
            // TrySetResult keeps a repeated notification from throwing.
            await using var hub = await mService.ConnectAsync("clientAPI?deviceID=card-terminal", c => c.On<JsonElement>("PatientSessionChangedResponse", n => received.TrySetResult(n)));

            // The test writes only an empty file into the CARD_Reader folder, then waits up to 20
            // seconds for the notification.
            File.WriteAllText(Path.Combine(mService.Root, "Settings", "DummyPluginTest", "CARD_Reader", "p1.card"), "");
            var notification = await received.Task.WaitAsync(TimeSpan.FromSeconds(20));

            Assert.Equal("Ready_P1", notification.GetProperty("codeLoginData").GetString());
            Assert.Equal("SS", notification.GetProperty("patientInitials").GetString());
            var token = notification.GetProperty("patientSessionAuthToken").GetString();
            // The token taken from the notification works as a Patient session, and the state
            // endpoint answers true for it.
            Assert.Equal("true", (await mService.GetJsonAsync("api/System/session/state", new Session(token, "Patient"))).ToJsonString());
        }

        /// <summary>The default environment's pluginConf.json (as a fresh start writes it) with 002, 007, 012 and 013 selected.</summary>
        private static void SelectInternalModules(string root, string defaultsRoot, string medicalPracticeId)
        {
            // Comments are skipped because JsonNode.Parse rejects them by default; the file is
            // read from the fixture's root rather than the new host's.
            var conf = JsonNode.Parse(File.ReadAllText(Path.Combine(defaultsRoot, "Settings", "pluginConf.json")), documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            conf["InternalModules"] = new JsonArray(Notification, CsvStats, PortalStats, AppInsights);
            conf["InternalModulesConfig"]["MedicalPracticeId"] = medicalPracticeId;
            // Both plugin folders are created first, because File.WriteAllText does not create
            // directories.
            Directory.CreateDirectory(Path.Combine(root, "Settings", "galveZo"));
            Directory.CreateDirectory(Path.Combine(root, "Settings", "solnoVel"));
            File.WriteAllText(Path.Combine(root, "Settings", "pluginConf.json"), conf.ToJsonString());
            // 007's and 012's settings as their first start would write them; the service's watcher takes such a write
            // for a plugin settings change and reloads every plugin a second after the start, dropping the sessions they track.
            File.WriteAllText(Path.Combine(root, "Settings", "galveZo", "settings.json"), "{\"SplitCSV\": true}");
            File.WriteAllText(Path.Combine(root, "Settings", "solnoVel", "settings.json"), "{\"BaseURL\": null, \"ClientId\": null, \"ClientSecret\": null, \"TenantId\": null, \"Scopes\": null}");
        }

        private static async Task<(Session, JsonNode)> FindAppointmentAsync(ServiceHost host, string deviceID, int birthYear)
        {
            // 019's scenario for initials starting with S: one appointment, whose check-in it confirms.
            var patient = await host.OpenPatientSessionAsync(await host.OpenDeviceSessionAsync(deviceID), "SM");
            // Birth is 1 January of the given year, the date is now in sortable form, and the
            // first appointment found is returned.
            var found = await host.GetJsonAsync($"api/Appointment?date={DateTime.Now:s}&birth={birthYear}-01-01&initials=SM", patient);
            return (patient, found["appointments"][0]);
        }

        private static async Task SendOkAsync(ServiceHost host, HttpMethod method, string route, Session session, JsonNode body = null)
        {
            var response = await host.SendAsync(method, route, session, body == null ? null : JsonContent.Create(body));
            // The failure message carries the route, the status and the body, so a failed step
            // shows why it failed.
            Assert.True(response.IsSuccessStatusCode, $"{route}: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
        }
    }
}
