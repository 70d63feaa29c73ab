/*
 * Drives the session, appointment and check-in routes end to end over HTTP. Most tests run on the
 * shared default service; the tests that need practice settings use a second service. Each test
 * opens a device session under its own device ID, usually opens a patient session at it, and then
 * calls routes with those tokens through ServiceHost or the local helpers. The helpers return
 * either the JSON answer or the error type. PracticeHost starts its service on the first Get,
 * after making an empty file at /dev/usb/lp0 if none exists and writing a pluginConf.json with the
 * notification plugin, an ad-hoc limit of one and a check-in time frame for Exam1. Tests using
 * that service share its state, such as the day's ad-hoc count and the printer file.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Jwt;
using Xunit;

namespace Service.Run.Tests
{
    /// <summary>
    /// Sessions (api/System), appointments through 019 (api/Appointment) and check-in (api/Checkin), run against the
    /// started service. 019 picks its scenario from the initials: S one appointment, C five of one patient, N none;
    /// NB/NL one appointment as many minutes ahead/behind as the birth date's day.
    /// </summary>
    [Collection("Service")]
    public class SessionAppointmentCheckinTests : IClassFixture<SessionAppointmentCheckinTests.PracticeHost>
    {
        /// <summary>
        /// The local time in sortable form (yyyy-MM-ddTHH:mm:ss), taken once when the class is
        /// first used and sent as every route's date. A test running after midnight still sends the
        /// starting day.
        /// </summary>
        private static readonly string Today = DateTime.Now.ToString("s");
        /// <summary>
        /// Shared with the other collection classes, so each test uses device IDs of its own:
        /// opening a device again ends the patient sessions it had.
        /// </summary>
        private readonly ServiceFixture mService;
        /// <summary>
        /// Starts its service only when a test calls Get.
        /// </summary>
        private readonly PracticeHost mPractice;

        /// <summary>
        /// xUnit supplies the collection fixture through [Collection("Service")] and the class
        /// fixture through IClassFixture.
        /// </summary>
        public SessionAppointmentCheckinTests(ServiceFixture service, PracticeHost practice)
        {
            mService = service;
            mPractice = practice;
        }

        [Fact]
        public async Task DeviceAndPatientSessionsOpenAndCloseAndAClosedSessionIsForgotten()
        {
            // Distinct device IDs keep this test's sessions apart from the other tests' sessions
            // on the same service.
            var device = await mService.OpenDeviceSessionAsync("sac-sessions");
            var patient = await mService.OpenPatientSessionAsync(device);
            // The device session was asked for with kind eTerminalClient but comes back with kind
            // Device.
            Assert.Equal(("Device", "Patient"), (device.Kind, patient.Kind));
            // The state route answers true while the token's session is open.
            Assert.True(await StateAsync(mService, patient));

            Assert.True(await PutBoolAsync(mService, "api/System/session/patient/close?reason=Default", patient));
            Assert.False(await StateAsync(mService, patient));
            // A closed patient token is refused like an unknown one: 401 with
            // eTAuthFailedException.
            var afterClose = await mService.SendAsync(HttpMethod.Get, $"api/Appointment?date={Today}&birth=1980-05-05&initials=SS", patient);
            Assert.Equal(HttpStatusCode.Unauthorized, afterClose.StatusCode);
            Assert.Equal("eTAuthFailedException", await ErrorTypeAsync(afterClose));

            // Closing the patient session left its device session open.
            Assert.True(await StateAsync(mService, device));
            Assert.True(await PutBoolAsync(mService, "api/System/session/device/close?reason=Default", device));
            Assert.False(await StateAsync(mService, device));
        }

        [Fact]
        public async Task TokenOfOneSessionTypeIsRefusedWhereAnotherIsExpected()
        {
            // Each wrong-kind call below is refused with 400 and eTGeneralProgrammException, not
            // with 401.
            var device = await mService.OpenDeviceSessionAsync("sac-types");
            var patient = await mService.OpenPatientSessionAsync(device);

            // The code lookup wants the terminal's session, the personal-data lookup the patient's.
            var patientAtCode = await mService.SendAsync(HttpMethod.Get, $"api/Appointment/Code?date={Today}&code=dummyData:SS;05.05.1980", patient);
            var deviceAtLookup = await mService.SendAsync(HttpMethod.Get, $"api/Appointment?date={Today}&birth=1980-05-05&initials=SS", device);
            foreach (var response in new[] { patientAtCode, deviceAtLookup })
            {
                // Both mismatches get the same answer, whichever kind was expected.
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Equal("eTGeneralProgrammException", await ErrorTypeAsync(response));
            }
            // A device token named as a patient token is looked up among the patient sessions.
            Assert.False(await StateAsync(mService, device with { Kind = "Patient" }));
        }

        [Fact]
        public async Task PatientSessionNeedsAnOpenDeviceSessionAndASignedJwt()
        {
            var device = await mService.OpenDeviceSessionAsync("sac-parent");
            var patient = await mService.OpenPatientSessionAsync(device);

            // Signed with the right secret, but naming a device token that was never issued.
            var unknownDevice = await OpenPatientRawAsync(mService, mService.Secret(), "no-such-device-token");
            // A real device token, signed with a random secret so the signature does not match.
            var otherSecret = await OpenPatientRawAsync(mService, "another-secret-" + Guid.NewGuid(), device.AuthToken);
            foreach (var response in new[] { unknownDevice, otherSecret })
            {
                // Both cases are refused with 406 and eTSessionException.
                Assert.Equal(HttpStatusCode.NotAcceptable, response.StatusCode);
                Assert.Equal("eTSessionException", await ErrorTypeAsync(response));
            }

            // Opening the terminal's session again ends the patient sessions it had.
            Assert.Equal(device, await mService.OpenDeviceSessionAsync("sac-parent"));
            // The patient session opened before the second device open is no longer open. The
            // record comparison above also shows the device got its same token back.
            Assert.False(await StateAsync(mService, patient));
        }

        [Fact]
        public async Task AppointmentsByDateBirthAndInitials()
        {
            // Each test opens a fresh device and patient session of its own.
            var patient = await mService.OpenPatientSessionAsync(await mService.OpenDeviceSessionAsync("sac-appointments"));

            // Initials SS pick 019's one-appointment scenario; the patient ID comes back as the
            // initials.
            var found = await mService.GetJsonAsync($"api/Appointment?date={Today}&birth=1980-05-05&initials=SS", patient);

            Assert.True((bool)found["wasSuccessfull"]);
            var appointment = Assert.Single(found["appointments"].AsArray());
            Assert.Equal(("SS", "Single"), ((string)appointment["patientID"], (string)appointment["patientFirstName"]));
            // The birth date sent as 1980-05-05 in the query comes back on the appointment.
            Assert.Equal(new DateTime(1980, 5, 5), (DateTime)appointment["patientBirth"]);
        }

        [Fact]
        public async Task LookupWithNoneOrSeveralPatientsIsNotSuccessful()
        {
            var patient = await mService.OpenPatientSessionAsync(await mService.OpenDeviceSessionAsync("sac-lookup-rules"));

            // Initials NN pick 019's scenario with no appointments.
            var none = await mService.GetJsonAsync($"api/Appointment?date={Today}&birth=1980-05-05&initials=NN", patient);
            // 019's ambiguous birth date without initials: two patients.
            var two = await mService.GetJsonAsync($"api/Appointment?date={Today}&birth=1900-11-11", patient);

            // Neither case is an HTTP error, because GetJsonAsync already required a success
            // status; the outcome is only in wasSuccessfull and the empty array.
            foreach (var result in new[] { none, two })
            {
                Assert.False((bool)result["wasSuccessfull"]);
                Assert.Empty(result["appointments"].AsArray());
            }
        }

        [Fact]
        public async Task AppointmentsByQRCodeAndByPluginLoginCode()
        {
            // Code lookups are made with the device session; no patient session is opened here.
            var device = await mService.OpenDeviceSessionAsync("sac-codes");

            // QR code (the default kind) in the form initials;birth, read by the service.
            var byQR = await mService.GetJsonAsync($"api/Appointment/Code?date={Today}&code=dummyData:SS;05.05.1980", device);
            // A card reader's code, handed to the plugin: 019 reads Ready_P2 as birth 2000-10-09 and initials MM.
            var byLogin = await mService.GetJsonAsync($"api/Appointment/Code?date={Today}&code=Ready_P2&codeKind=Plugin", device);

            // The QR code's 05.05.1980 comes back as the birth date 1980-05-05.
            var qrAppointment = Assert.Single(byQR["appointments"].AsArray());
            Assert.Equal(new DateTime(1980, 5, 5), (DateTime)qrAppointment["patientBirth"]);
            // The plugin code yields five appointments, all under patient ID MM.
            Assert.Equal(5, byLogin["appointments"].AsArray().Count);
            Assert.All(byLogin["appointments"].AsArray(), x => Assert.Equal("MM", (string)x["patientID"]));
            Assert.True((bool)byQR["wasSuccessfull"] && (bool)byLogin["wasSuccessfull"]);
        }

        [Fact]
        public async Task FutureAppointmentsByPatientID()
        {
            // Only the device and patient sessions are opened here; the by-ID route is then asked
            // for patient KB.
            var patient = await mService.OpenPatientSessionAsync(await mService.OpenDeviceSessionAsync("sac-by-id"));
            // KB is first looked up through the personal-data route; the answer is not checked.
            await mService.GetJsonAsync($"api/Appointment?date={Today}&birth=1980-05-05&initials=KB", patient);

            // 019 gives one appointment less than asked for.
            var future = (await mService.GetJsonAsync($"api/Appointment/KB?startDate={Today}&skip=0&results=4", patient)).AsArray();

            // Asked for 4 with skip 0, 3 come back.
            Assert.Equal(3, future.Count);
            Assert.All(future, x => Assert.Equal("KB", (string)x["patientID"]));
        }

        [Fact]
        public async Task AdhocAppointmentIsCreatedFromTheWalkInsData()
        {
            var patient = await mService.OpenPatientSessionAsync(await mService.OpenDeviceSessionAsync("sac-adhoc"));

            // WalkIn's body carries only personal data and a message, with no appointment or
            // patient ID.
            var created = await PutJsonAsync(mService, "api/Appointment/adhoc", patient, WalkIn("Anna"));

            Assert.True((bool)created["wasSuccessfull"]);
            // md-adhoc-s-h is the header key on success; when the day's list is full, the answer
            // carries md-adhoc-f-lf-h instead.
            Assert.Equal("md-adhoc-s-h", (string)created["headerTranslationKey"]);
            // The names in the created appointment are the ones sent in the walk-in body.
            Assert.Equal(("Anna", "Berg"), ((string)created["adhocAppointment"]["patientFirstName"], (string)created["adhocAppointment"]["patientName"]));
        }

        [Fact]
        public async Task CheckinStateShowsTheWaitingRoomOnceCheckedIn()
        {
            var patient = await mService.OpenPatientSessionAsync(await mService.OpenDeviceSessionAsync("sac-state"));
            // FindAppointmentAsync takes the first appointment found for SS.
            var appointment = await FindAppointmentAsync(mService, patient, "SS");
            var stateRoute = $"api/Checkin/state?date={Today}&birth=1980-05-05&initials=SS";
            // Before check-in, the state route lists no waiting room.
            Assert.Empty((await mService.GetJsonAsync(stateRoute, patient)).AsArray());

            // DeepClone is needed because a JsonNode that already has a parent can't be added to a
            // second one.
            var checkin = await PutJsonAsync(mService, "api/Checkin/" + appointment["appointmentID"], patient, new JsonObject { ["appointment"] = appointment.DeepClone() });

            Assert.True((bool)checkin["wasSuccessfull"]);
            var rooms = (await mService.GetJsonAsync(stateRoute, patient)).AsArray();
            Assert.NotEmpty(rooms);
            // Once checked in, every listed entry names a waiting room.
            Assert.All(rooms, x => Assert.False(string.IsNullOrEmpty((string)x["waitingRoomID"])));
        }

        [Fact]
        public async Task CheckinRefusesAnAppointmentIDOtherThanTheBodys()
        {
            var patient = await mService.OpenPatientSessionAsync(await mService.OpenDeviceSessionAsync("sac-mismatch"));
            var appointment = await FindAppointmentAsync(mService, patient, "SS");

            // The route ID gets the prefix other-, while the body keeps the real appointment, so
            // the two IDs differ.
            var response = await mService.SendAsync(HttpMethod.Put, "api/Checkin/other-" + appointment["appointmentID"], patient,
                JsonContent.Create(new JsonObject { ["appointment"] = appointment.DeepClone() }));

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("eTGeneralProgrammException", await ErrorTypeAsync(response));
        }

        [Fact]
        public async Task CheckinPrintsTheSlipAndTellsTheNotificationPlugin()
        {
            // Without /dev/usb the printer search finds no printer and logs no error.
            Assert.DoesNotContain("Could not find a part of the path '/dev/usb'", mService.Log);
            // The first call starts the practice service; later calls from the other practice
            // tests reuse it.
            var host = mPractice.Get(mService);
            // The device service found the printer file made before the start and activated it.
            Assert.Contains("[DeviceService] -> PrinterDeviceManager Activate -> " + PracticeHost.Printer, host.Log);
            // Empties the printer file so that only this check-in's slip is read; ReadSlipAsync
            // waits until bytes appear.
            File.WriteAllBytes(PracticeHost.Printer, Array.Empty<byte>());
            var patient = await host.OpenPatientSessionAsync(await host.OpenDeviceSessionAsync("sac-slip"));
            // Initials CC; the first appointment found is the one checked in.
            var appointment = await FindAppointmentAsync(host, patient, "CC");

            var checkin = await PutJsonAsync(host, "api/Checkin/" + appointment["appointmentID"], patient, new JsonObject { ["appointment"] = appointment.DeepClone() });

            Assert.True((bool)checkin["wasSuccessfull"]);
            // Latin1 turns each byte into exactly one char, so control bytes such as ESC are kept
            // for the checks below.
            var text = Encoding.Latin1.GetString(await ReadSlipAsync());
            Assert.Contains("\u001B@", text);   // ESC @: the printer is initialised
            // The call text the check-in returns for the TV is printed on the slip as well.
            Assert.Contains((string)checkin["smartTVCallRegisterInfo"]["callDisplayText"], text);
            Assert.Contains("Ihre Aufruf-Nummer", text);
            // Searched at any depth under Settings/. Exactly one such file is expected, and it
            // must name the checked-in appointment's ID.
            var notifications = Directory.GetFiles(Path.Combine(host.Root, "Settings"), "nofification.txt", SearchOption.AllDirectories);
            Assert.Contains("ID: " + appointment["appointmentID"], File.ReadAllText(Assert.Single(notifications)));
        }

        [Fact]
        public async Task PatientLoginOutsideTheCheckinTimeFrameIsRefused()
        {
            // The practice lets Exam1 (019's NB/NL scenario) check in from 10 minutes before to 10 minutes after its start.
            var host = mPractice.Get(mService);
            // Uses the practice service, which has the ten-minute window for Exam1.
            var patient = await host.OpenPatientSessionAsync(await host.OpenDeviceSessionAsync("sac-timeframe"));

            // Birth day 31: the NB appointment starts 31 minutes from now, more than 10 minutes
            // ahead, so it is too early. NL's started 31 minutes ago, more than 10 behind, so it
            // is too late.
            var early = await host.GetJsonAsync($"api/Appointment?date={Today}&birth=1980-05-31&initials=NB", patient);
            var late = await host.GetJsonAsync($"api/Appointment?date={Today}&birth=1980-05-31&initials=NL", patient);
            // Birth day 2: the NB appointment starts 2 minutes from now, inside the 10-minute
            // window, so login succeeds.
            var inTime = await host.GetJsonAsync($"api/Appointment?date={Today}&birth=1980-05-02&initials=NB", patient);

            Assert.False((bool)early["wasSuccessfull"]);
            Assert.Equal("md-patient-checkin-Error-NotBefore-Message", (string)early["infoTranslationKey"]);
            // infoA holds a clock time in HH:mm form.
            Assert.Matches("^[0-2][0-9]:[0-5][0-9]$", (string)early["infoA"]);
            Assert.False((bool)late["wasSuccessfull"]);
            Assert.Equal("md-patient-checkin-Error-NotLater-Message", (string)late["infoTranslationKey"]);
            Assert.True((bool)inTime["wasSuccessfull"]);
        }

        [Fact]
        public async Task AdhocAppointmentIsRefusedWhenTodaysListIsFull()
        {
            // The practice takes one ad-hoc appointment a day.
            var host = mPractice.Get(mService);
            var patient = await host.OpenPatientSessionAsync(await host.OpenDeviceSessionAsync("sac-adhoc-full"));

            // No other test takes an ad-hoc appointment on the practice service, so this one takes
            // the day's single place.
            var first = await PutJsonAsync(host, "api/Appointment/adhoc", patient, WalkIn("Anna"));
            // The same day's second walk-in finds the list full.
            var second = await PutJsonAsync(host, "api/Appointment/adhoc", patient, WalkIn("Bert"));

            Assert.True((bool)first["wasSuccessfull"]);
            Assert.False((bool)second["wasSuccessfull"]);
            // Both keys are the list-full variants, not the success key md-adhoc-s-h.
            Assert.Equal(("md-adhoc-f-lf-h", "md-adhoc-f-lf-i"), ((string)second["headerTranslationKey"], (string)second["infoTranslationKey"]));
        }

        /// <summary>
        /// A service whose practice has the slip printer (a file standing for /dev/usb/lp0, the printer the device
        /// service configures on Linux), the notification plugin (002), a 10-minute check-in time frame for Exam1 and
        /// one ad-hoc appointment a day. Started on first use, from the shared service's default settings.
        /// </summary>
        public class PracticeHost : IDisposable
        {
            /// <summary>
            /// A fixed system path, not one per host, because the service looks for the printer
            /// there.
            /// </summary>
            public const string Printer = "/dev/usb/lp0";
            /// <summary>
            /// Guards the lazy start in Get.
            /// </summary>
            private readonly object mSync = new object();
            /// <summary>
            /// Null until the first Get starts the service.
            /// </summary>
            private ServiceHost mHost;
            /// <summary>
            /// Set only when Prepare made the file, so Dispose removes only what this fixture
            /// created.
            /// </summary>
            private bool mCreatedPrinter;

            public ServiceHost Get(ServiceFixture defaults)
            {
                lock (mSync)
                {
                    // ??= starts the service only once; defaults.Root is read when Prepare runs,
                    // just before the start.
                    return mHost ??= new ServiceHost(root => Prepare(root, defaults.Root));
                }
            }

            /// <summary>
            /// Stops the service before deleting the printer file; the folder is removed only if
            /// nothing else is left in it.
            /// </summary>
            public void Dispose()
            {
                mHost?.Dispose();
                if (mCreatedPrinter)
                {
                    File.Delete(Printer);
                    if (!Directory.EnumerateFileSystemEntries(Path.GetDirectoryName(Printer)).Any())
                    {
                        Directory.Delete(Path.GetDirectoryName(Printer));
                    }
                }
            }

            private void Prepare(string root, string defaultsRoot)
            {
                // An existing file at the printer path is kept, and is then not deleted on
                // Dispose.
                if (!File.Exists(Printer))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Printer));
                    File.WriteAllBytes(Printer, Array.Empty<byte>());
                    mCreatedPrinter = true;
                }
                // Read from the default service's root, because the copy leaves out files directly
                // in Settings/. JSON comments are skipped and are not written back.
                var conf = JsonNode.Parse(File.ReadAllText(Path.Combine(defaultsRoot, "Settings", "pluginConf.json")), documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
                // InternalModules is replaced by an array holding just this one ID.
                conf["InternalModules"] = new JsonArray("515F0B63-DEB0-4E31-80FB-DC0E06BE12B2");
                // Allows one ad-hoc appointment a day on this service.
                conf["MaxAdhocAppointmentsPerDay"] = 1;
                // Replaces any existing mappings with the single Exam1 entry; both spans are ten
                // minutes, written as TimeSpan strings.
                conf["CheckinTimeMappings"]["Mappings"] = new JsonArray(new JsonObject
                {
                    ["ExaminationID"] = "Exam1",
                    ["NotBeforeThanPatientCheckinTime"] = "00:10:00",
                    ["NotLaterThanPatientCheckinTime"] = "00:10:00"
                });
                // CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(Path.Combine(root, "Settings"));
                File.WriteAllText(Path.Combine(root, "Settings", "pluginConf.json"), conf.ToJsonString());
            }
        }

        /// <summary>
        /// Polls every 100 ms, at most 100 times (about 10 seconds), until the file holds any
        /// bytes.
        /// </summary>
        private static async Task<byte[]> ReadSlipAsync()
        {
            // The slip is printed after the check-in has answered.
            for (var i = 0; i < 100; i++)
            {
                var bytes = File.ReadAllBytes(PracticeHost.Printer);
                if (bytes.Length > 0)
                {
                    return bytes;
                }
                await Task.Delay(100);
            }
            throw new TimeoutException("Nothing was printed to " + PracticeHost.Printer);
        }

        /// <summary>
        /// Always looks up birth 1980-05-05 with the given initials and takes the first
        /// appointment; an empty list makes the index throw.
        /// </summary>
        private static async Task<JsonNode> FindAppointmentAsync(ServiceHost host, Session patient, string initials)
        {
            var found = await host.GetJsonAsync($"api/Appointment?date={Today}&birth=1980-05-05&initials={initials}", patient);
            return found["appointments"][0];
        }

        private static JsonObject WalkIn(string firstName)
        {
            // What the terminal's walk-in page sends: no appointment or patient ID yet.
            return new JsonObject
            {
                ["patientFirstName"] = firstName,
                ["patientName"] = "Berg",
                ["patientBirth"] = "1980-05-05",
                ["patientSex"] = "Female",
                ["message"] = new JsonObject { ["message"] = "Rückenschmerzen", ["messageIdentifier"] = "back" }
            };
        }

        /// <summary>
        /// The state route answers a bare JSON boolean: true while the token's session is open.
        /// </summary>
        private static async Task<bool> StateAsync(ServiceHost host, Session session)
        {
            return (bool)await host.GetJsonAsync("api/System/session/state", session);
        }

        /// <summary>
        /// A PUT with no body whose answer is a bare JSON boolean.
        /// </summary>
        private static async Task<bool> PutBoolAsync(ServiceHost host, string route, Session session)
        {
            return (bool)await PutJsonAsync(host, route, session, null);
        }

        /// <summary>
        /// Sends the body as JSON, or no content when the body is null. A non-success status fails
        /// the test with the route, status and body.
        /// </summary>
        private static async Task<JsonNode> PutJsonAsync(ServiceHost host, string route, Session session, JsonNode body)
        {
            var response = await host.SendAsync(HttpMethod.Put, route, session, body == null ? null : JsonContent.Create(body));
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"{route}: {(int)response.StatusCode} {text}");
            return JsonNode.Parse(text);
        }

        /// <summary>
        /// Builds the patient JWT by hand, so the test chooses both the secret and the device
        /// token. The payload is a tuple of the current time, the device token and the initials SS.
        /// </summary>
        private static async Task<HttpResponseMessage> OpenPatientRawAsync(ServiceHost host, string secret, string deviceAuthToken)
        {
            var jwt = JsonWebToken.Encode(new Tuple<DateTime, string, string>(DateTime.Now, deviceAuthToken, "SS"), secret, JwtHashAlgorithm.HS512);
            var request = new HttpRequestMessage(HttpMethod.Get, "api/System/session/patient/open");
            request.Headers.Add("JWTToken", jwt);
            return await host.Client.SendAsync(request);
        }

        /// <summary>
        /// Reads the type field of an error response's JSON body.
        /// </summary>
        private static async Task<string> ErrorTypeAsync(HttpResponseMessage response)
        {
            return (string)JsonNode.Parse(await response.Content.ReadAsStringAsync())["type"];
        }
    }
}
