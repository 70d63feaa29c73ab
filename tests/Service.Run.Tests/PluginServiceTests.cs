/*
 * Drives the running service's appointment and check-in endpoints through two PVS plugins that
 * reach an outside system. PluginHost starts a service whose plugin settings.json is already in
 * place, selects the plugin in srvConf.json, then polls the log until loading has settled.
 * Plugin006Host adds a local web app that serves and records appointment data over HTTP, and
 * Plugin020Host adds two MLLP ports. Each nested test class takes one host as its class fixture
 * and seeds data, either by a POST to the web app or by an SIU message. It then finds the
 * appointment through api/Appointment, checks in through api/Checkin and checks what the outside
 * side received.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using HL7.Tests;
using Microsoft.AspNetCore.Builder;
using TerminServiceWebApiServer;
using Xunit;

namespace Service.Run.Tests
{
    /// <summary>
    /// The service's appointment and check-in jobs through the PVS plugins that talk to an outside system: 006 with
    /// the stand-in appointment server, 020 with the test playing the HL7 partner over MLLP.
    /// </summary>
    public class PluginServiceTests
    {
        /// <summary>
        /// A service that starts with its defaults, its plugin's settings.json written beforehand, and then gets the
        /// plugin selected in srvConf.json as a user does.
        /// </summary>
        public abstract class PluginHost : ServiceHost
        {
            /// <summary>
            /// Stored in lower case because the Regex matches against the log are case-sensitive
            /// and search for the lower-case ID.
            /// </summary>
            private readonly string mPluginID;

            /// <summary>Half an hour from now: inside the hours in which the service lets a patient check in.</summary>
            public static readonly DateTime Visit = DateTime.Parse(DateTime.Now.AddMinutes(30).ToString("yyyy-MM-dd HH:mm"));

            protected PluginHost(string pluginID, string pluginName, string settingsJson)
                : base(root => File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "Settings", pluginName)).FullName, "settings.json"), settingsJson))
            {
                mPluginID = pluginID.ToLowerInvariant();
                var path = Path.Combine(Root, "Settings", "srvConf.json");
                var conf = JsonNode.Parse(File.ReadAllText(path));
                // The PVS and appointment slots both name this plugin, and WaitUntilLoaded then
                // watches for the load tries that follow the write.
                conf["ExternalModules"]["PVSPlugin"] = pluginID;
                conf["ExternalModules"]["TerminPlugin"] = pluginID;
                File.WriteAllText(path, conf.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                WaitUntilLoaded();
            }

            /// <summary>
            /// Waits until the service has tried to load the plugin more often than <paramref name="triesBefore"/> times,
            /// every try got it ready (each try logs the plugin ID once, and once more when the plugin is ready), and no
            /// further try came for two seconds: a settings reload comes a second after the write.
            /// </summary>
            public void WaitUntilLoaded(int triesBefore = 0)
            {
                var watch = Stopwatch.StartNew();
                var quiet = Stopwatch.StartNew();
                // A count is never -1, so the first poll always restarts the quiet timer.
                var last = -1;
                // Ends only after two seconds in which the try count stays unchanged, stays above
                // triesBefore and has two log mentions per try; any other poll restarts the quiet
                // timer.
                while (quiet.Elapsed < TimeSpan.FromSeconds(2))
                {
                    var tries = Tries();
                    // Example: one try logged with the ID seen twice settles the loop. A reload
                    // during the wait raises tries to 2 with only 3 mentions, so the wait
                    // continues until the fourth mention appears.
                    if (tries != last || tries <= triesBefore || Regex.Matches(Log, "PVSPlugin: " + mPluginID).Count != 2 * tries)
                    {
                        quiet.Restart();
                    }
                    last = tries;
                    if (watch.Elapsed > TimeSpan.FromSeconds(30))
                    {
                        // The log is copied before Dispose so that the failure message still
                        // contains it.
                        var log = Log;
                        Dispose();
                        Assert.Fail($"plugin not ready:{Environment.NewLine}{log}");
                    }
                    Thread.Sleep(200);
                }
            }

            /// <summary>
            /// \s+ accepts any run of whitespace between the prefix and the plugin ID.
            /// </summary>
            public int Tries() => Regex.Matches(Log, @"Try load extModule:\s+PVSPlugin: " + mPluginID).Count;

            public async Task<Session> PatientAsync(string initials)
            {
                // Each call opens a new device session under the patient session.
                return await OpenPatientSessionAsync(await OpenDeviceSessionAsync(), initials);
            }

            /// <summary>The first appointment api/Appointment finds, or fails.</summary>
            public async Task<JsonNode> FindAppointmentAsync(Session patient, DateTime date, DateTime birth, string initials)
            {
                var found = await GetJsonAsync($"api/Appointment?date={date:yyyy-MM-dd}&birth={birth:yyyy-MM-dd}&initials={initials}", patient);
                // The whole reply goes into the message, so a failed lookup shows what the service
                // sent; Assert.Single also fails on zero or several appointments.
                Assert.True((bool)found["wasSuccessfull"], found.ToJsonString());
                return Assert.Single(found["appointments"].AsArray());
            }

            /// <summary>PUT api/Checkin/{id} with the appointment as api/Appointment gave it.</summary>
            public async Task<JsonNode> CheckinAsync(Session patient, JsonNode appointment)
            {
                // DeepClone is needed because the node already has a parent in the api/Appointment
                // reply, and a System.Text.Json node cannot be attached to a second parent.
                var response = await SendAsync(HttpMethod.Put, "api/Checkin/" + (string)appointment["appointmentID"], patient,
                    JsonContent.Create(new JsonObject { ["appointment"] = appointment.DeepClone() }));
                var body = await response.Content.ReadAsStringAsync();
                Assert.True(response.IsSuccessStatusCode, $"check-in: {(int)response.StatusCode} {body}");
                return JsonNode.Parse(body);
            }
        }

        public class Plugin006Host : PluginHost, IDisposable
        {
            public const string ID = "676C4A21-1F60-4A80-8A0D-71BEC70A8E29";

            public int StandInPort { get; }
            public WebApplication StandIn { get; private set; }

            /// <summary>
            /// The public constructor starts the web app first so that its port is known when the
            /// private constructor builds the settings JSON for the base constructor.
            /// </summary>
            public Plugin006Host() : this(StartStandIn(Mllp.FreePort())) { }

            private Plugin006Host(WebApplication standIn)
                : base(ID, "TerminServiceWebApi", $$"""{ "TargetApplication": "xisynet", "ServiceProtocol": "http", "ServiceEndpoint": "127.0.0.1", "ServicePort": {{Port(standIn)}}, "DefaultEterminalServerDepartmentValue": "*", "ConnectionTimeout": 10, "IncrementBySizeTimeout": 100 }""")
            {
                StandIn = standIn;
                // The port is kept separately so that RestartStandIn can bind the same port that
                // the plugin's settings already name.
                StandInPort = Port(standIn);
            }

            /// <summary>
            /// Creates and starts a new app on the old port, replacing the stopped one.
            /// </summary>
            public void RestartStandIn() => StandIn = StartStandIn(StandInPort);

            public static WebApplication StartStandIn(int port)
            {
                var app = StandInServer.Create(new[] { "--port", port.ToString() });
                // Blocks until the app has started, since neither the constructor path nor
                // RestartStandIn awaits.
                app.StartAsync().GetAwaiter().GetResult();
                return app;
            }

            private static int Port(WebApplication app) => new Uri(app.Urls.Single()).Port;

            /// <summary>
            /// Hides the base Dispose. Because the class lists IDisposable again, calls through
            /// that interface, such as the fixture's disposal, reach this method, which stops the
            /// service before the web app.
            /// </summary>
            public new void Dispose()
            {
                base.Dispose();
                StandIn.StopAsync().GetAwaiter().GetResult();
            }
        }

        public class Plugin020Host : PluginHost
        {
            public const string ID = "8CA1304F-666B-49D6-8E16-2593D8E557F9";

            /// <summary>
            /// The port the plugin listens on for incoming HL7, which SendSiu targets; PartnerPort
            /// is where the test's Partner receives what the plugin sends.
            /// </summary>
            public int ListenPort { get; }
            public int PartnerPort { get; }

            public Plugin020Host() : this(Mllp.FreePort(), Mllp.FreePort()) { }

            private Plugin020Host(int listenPort, int partnerPort) : base(ID, "Samedi-HL7-API", $$"""
                { "ReceivingApplication": { "NamespaceID": "APPLICATIONMD", "Endpoint": "127.0.0.1", "Port": {{listenPort}} },
                  "ReceivingFacility": { "NamespaceID": "CLINICMD", "Endpoint": "127.0.0.1", "Port": {{partnerPort}} },
                  "SendingApplication": { "NamespaceID": "samedi-hl7gateway" }, "SendingFacility": { "NamespaceID": "samedi" },
                  "AdhocSettings": { "Ressourcen_Referenz": "samedi-referenz", "Terminart_Referenz": "samedi-Terminreferenz" } }
                """)
            {
                ListenPort = listenPort;
                PartnerPort = partnerPort;
                // On a first start the plugin writes its settings.json, and the write reloads the settings: the same
                // plugin is applied again while its listener holds the port.
                var settings = Path.Combine(Root, "Settings", "Samedi-HL7-API", "settings.json");
                // Counting the tries first lets WaitUntilLoaded require a try beyond those already
                // seen, instead of accepting the earlier settled state.
                var tries = Tries();
                // Rewriting the unchanged content sets off that reload here, inside the fixture.
                File.WriteAllText(settings, File.ReadAllText(settings));
                WaitUntilLoaded(tries);
            }
        }

        public class TerminServiceWebApi : IClassFixture<Plugin006Host>
        {
            /// <summary>
            /// Matches the PatientBirth that each PutAsync entry carries, so lookups by this date
            /// find those entries.
            /// </summary>
            private static readonly DateTime Birth = new DateTime(1988, 9, 7);
            private readonly Plugin006Host mHost;

            public TerminServiceWebApi(Plugin006Host host)
            {
                mHost = host;
            }

            private async Task PutAsync(string id, string firstName, string name)
            {
                // Seeds one appointment per call at Visit, with the test ID also forming the
                // PatientID after a P prefix.
                var data = $$"""
                    {"Appointments":[{"AppointmentID":"{{id}}","DepartmentID":"1","PatientID":"P{{id}}","PatientName":"{{name}}","PatientFirstName":"{{firstName}}",
                      "PatientBirth":"1988-09-07T00:00:00","PatientSex":"female","WaitingRoomID":"W1","WaitingRoomName":"Wartezimmer",
                      "FromVisitDatetime":"{{PluginHost.Visit:s}}"}]}
                    """;
                // The data goes to the web app's /stub/data, and EnsureSuccessStatusCode makes a
                // rejected upload fail the test at this point.
                using var http = new HttpClient();
                (await http.PostAsync($"http://127.0.0.1:{mHost.StandInPort}/stub/data", new StringContent(data, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
            }

            [Fact]
            public async Task AppointmentOfTheServer_IsFoundThroughApiAppointment()
            {
                await PutAsync("3512", "Maria", "Muster");
                // The initials are the first-name initial followed by the surname initial of the
                // seeded patient.
                var patient = await mHost.PatientAsync("MM");

                var appointment = await mHost.FindAppointmentAsync(patient, PluginHost.Visit, Birth, "MM");

                Assert.Equal("3512", (string)appointment["appointmentID"]);
                Assert.Equal("Wartezimmer", (string)appointment["waitingRoomName"]);
                // Seeded as female, the sex comes back from the service as Female.
                Assert.Equal("Female", (string)appointment["patientSex"]);
            }

            [Fact]
            public async Task CheckinThroughApiCheckin_ChangesTheStateInTheServer()
            {
                await PutAsync("3600", "Erika", "Beispiel");
                var patient = await mHost.PatientAsync("EB");
                var appointment = await mHost.FindAppointmentAsync(patient, PluginHost.Visit, Birth, "EB");

                var result = await mHost.CheckinAsync(patient, appointment);

                Assert.True((bool)result["wasSuccessfull"], result.ToJsonString());
                using var http = new HttpClient();
                var state = JsonNode.Parse(await http.GetStringAsync($"http://127.0.0.1:{mHost.StandInPort}/stub/state"));
                // The web app's /stub/state records the check-in under the appointment ID, with
                // eTerminal as the issuer.
                Assert.Equal("eTerminal", (string)state["CheckIns"]["3600"]["Issuer"]);
                var rooms = await mHost.GetJsonAsync($"api/Checkin/state?date={PluginHost.Visit:yyyy-MM-dd}&birth=1988-09-07&initials=EB", patient);
                // The check-in state lists exactly one waiting room, the W1 that was seeded.
                Assert.Equal("W1", (string)Assert.Single(rooms.AsArray())["waitingRoomID"]);
            }

            [Fact]
            public async Task ServerThatDoesNotAnswer_GivesTheServicesErrorResponse()
            {
                var patient = await mHost.PatientAsync("MM");
                // Once the app is stopped nothing listens on its port, so the plugin's request is
                // refused.
                await mHost.StandIn.StopAsync();
                try
                {
                    var response = await mHost.SendAsync(HttpMethod.Get, $"api/Appointment?date={PluginHost.Visit:yyyy-MM-dd}&birth=1988-09-07&initials=MM", patient);
                    var error = JsonNode.Parse(await response.Content.ReadAsStringAsync());

                    Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                    Assert.Contains("Connection refused", (string)error["message"]);
                    Assert.NotNull((string)error["type"]);
                    // The service still answers.
                    await mHost.GetJsonAsync("api/CustomerCenter", await mHost.OpenDeviceSessionAsync());
                }
                finally
                {
                    // Restarted on the same port in every case, because later tests in this class
                    // share the fixture and need the app running.
                    mHost.RestartStandIn();
                }
            }
        }

        public class HL7 : IClassFixture<Plugin020Host>
        {
            private static readonly DateTime Visit = PluginHost.Visit;
            private readonly Plugin020Host mHost;

            public HL7(Plugin020Host host)
            {
                mHost = host;
            }

            private string SendSiu(string id, string patientName, string birth)
            {
                // Fields follow HL7 v2: PID-5 holds surname^given, PID-7 holds the birth date as
                // yyyyMMdd, and TQ1 holds a start at Visit and an end fifteen minutes later. The
                // acknowledgement text is returned.
                return Mllp.Send(mHost.ListenPort,
                    $"MSH|^~\\&|samedi-hl7gateway|samedi|APPLICATIONMD|CLINICMD|20250101120000||SIU^S12^SIU_S12|M{id}|P|2.5",
                    $"SCH||{id}^samedi||||ROUTINE||^Checkup^^EX1|900|s",
                    $"TQ1|1||||||{Visit:yyyyMMddHHmmss}|{Visit.AddMinutes(15):yyyyMMddHHmmss}",
                    "NTE|||Bring your card",
                    $"PID|1|EXT{id}|SYS{id}||{patientName}||{birth}|F",
                    "RGS|1|A",
                    "AIS|1|A|EX1|||||||Booked",
                    "AIG|1|A|R1^Room 1");
            }

            [Fact]
            public async Task SiuS12OverMllp_AppearsThroughApiAppointment()
            {
                var ack = SendSiu("A100", "Meyer^Anna", "19800102");
                // AA accepts the message, and MSA-2 echoes the control ID from MSH-10, which is M
                // followed by the appointment ID.
                Assert.Equal(("AA", "MA100"), (Mllp.Field(ack, "MSA", 1), Mllp.Field(ack, "MSA", 2)));
                var patient = await mHost.PatientAsync("AM");

                var appointment = await mHost.FindAppointmentAsync(patient, Visit, new DateTime(1980, 1, 2), "AM");

                Assert.Equal("A100", (string)appointment["appointmentID"]);
                Assert.Equal("Checkup", (string)appointment["examination"]);
                Assert.Equal("Bring your card", (string)appointment["appointmentNote"]);
                // PID-5's surname^given is split into patientName and patientFirstName, and F
                // reads as Female.
                Assert.Equal(("Anna", "Meyer", "Female"), ((string)appointment["patientFirstName"], (string)appointment["patientName"], (string)appointment["patientSex"]));
            }

            [Fact]
            public async Task CheckinThroughApiCheckin_SendsSrmS03WithWaitlistToThePartner()
            {
                SendSiu("A200", "Berg^Olga", "19750506");
                var patient = await mHost.PatientAsync("OB");
                var appointment = await mHost.FindAppointmentAsync(patient, Visit, new DateTime(1975, 5, 6), "OB");
                // The partner starts listening only here, after the lookup and just before the
                // check-in that sends to it.
                using var partner = new Partner(mHost.PartnerPort);

                var result = await mHost.CheckinAsync(patient, appointment);

                Assert.True((bool)result["wasSuccessfull"], result.ToJsonString());
                Assert.True(partner.Received.TryTake(out var srm, 5000));
                Assert.Equal("SRM^S03^SRM_S01", Mllp.Field(srm, "MSH", 9));
                // The plugin sends as the application the SIU was addressed to and addresses the
                // SIU's sender, so MSH-3 and MSH-5 swap roles.
                Assert.Equal(("APPLICATIONMD", "samedi-hl7gateway"), (Mllp.Field(srm, "MSH", 3), Mllp.Field(srm, "MSH", 5)));
                // ARQ-2 carries the same ID as the SIU's SCH-2.
                Assert.Equal("A200^samedi", Mllp.Field(srm, "ARQ", 2));
                Assert.Equal("Waitlist", Mllp.Field(srm, "AIS", 10));
            }
        }
    }
}
