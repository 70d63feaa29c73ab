/*
 * Exercises the service's public REST routes under api/ExternalAPI as an outside caller would, on
 * the shared default service and on a second service started by the class fixture. Most requests
 * go through PublicApiAsync, which posts a JSON body with the public-API key under the kind
 * PublicAPI. AssertErrorAsync then checks an error's status code and the type in its body. The
 * fixture starts a local aiosmtpd process and waits until its port accepts connections. Only then
 * does it start the second service, with the SMTP port and a medical practice ID written into its
 * copied settings, so login-notification mail lands in a Maildir the test can read.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using HL7.Tests;
using mdWaitingRoomHelper;
using mdWaitingRoomHelper.Modes;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;
using static Service.Run.Tests.ServiceHost;

namespace Service.Run.Tests
{
    /// <summary>
    /// The public API (api/ExternalAPI) as practice software and tool 010 call it. The waiting-room call and the device
    /// status that opens a patient session are in HubsBackgroundTests (the TV and the terminal get them).
    /// </summary>
    [Collection("Service")]
    public class PublicApiTests : IClassFixture<PublicApiTests.OutsideServersHost>
    {
        /// <summary>
        /// The default-settings service shared by every class in the "Service" collection; used by
        /// the tests that need neither the SMTP server nor a practice ID.
        /// </summary>
        private readonly ServiceFixture mService;
        /// <summary>
        /// Created once for this class; its service runs in its own process, so state set up there
        /// does not reach mService.
        /// </summary>
        private readonly OutsideServersHost mOutside;

        /// <summary>
        /// xUnit supplies the collection fixture through [Collection("Service")] and the class
        /// fixture through IClassFixture.
        /// </summary>
        public PublicApiTests(ServiceFixture service, OutsideServersHost outside)
        {
            mService = service;
            mOutside = outside;
        }

        [Fact]
        public async Task LoginNotificationMailArrivesAtSmtpServer()
        {
            // The three entries cover three outcomes: a complete one that gets mailed, one with an
            // appointment ID but no mail address, and one with a mail address but no appointment
            // ID.
            var response = await PublicApiAsync(mOutside.Service, "loginnotification", new[]
            {
                new Dictionary<string, string> { ["appointmentID"] = "LN-1", ["patientName"] = "Muster", ["patientFirstName"] = "Max", ["patientMail"] = "max@example.org",
                    ["patientInitials"] = "MM", ["patientBirth"] = "1975-11-18", ["departmentName"] = "Praxis Nord", ["appointmentFromVisitDatetime"] = "2030-01-02_10:30:00" },
                new Dictionary<string, string> { ["appointmentID"] = "LN-2", ["patientName"] = "Ohnemail" },
                new Dictionary<string, string> { ["patientMail"] = "ohne-termin@example.org" }
            });
            // sendResults is keyed by appointment ID, so the entry without one can't be looked up
            // by key; the check for it below searches all values instead.
            var results = JsonNode.Parse(await response.Content.ReadAsStringAsync())["sendResults"].AsObject();

            Assert.Equal("Successful", (string)results["LN-1"]["status"]);
            Assert.Equal("PatientMail Missing", (string)results["LN-2"]["statusDetails"]);
            Assert.Contains(results, x => (string)x.Value["statusDetails"] == "MissingAppointmentID");
            // Assert.Single also shows that only the first entry was mailed, because the Mailbox
            // handler files each delivered mail in the Maildir's new subfolder.
            var mail = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(mOutside.MailDir, "new"))));
            Assert.Contains("<max@example.org>", mail);
            Assert.Matches("Subject: .*bei Praxis Nord", mail);
            // The appointment time is sent as yyyy-MM-dd_HH:mm:ss and comes back in the mail as
            // dd.MM.yyyy HH:mm:ss.
            Assert.Contains("Praxis Nord: 02.01.2030 10:30:00", mail);
            Assert.Contains("data:image/png;base64,", mail);   // the login code
        }

        [Fact]
        public async Task WebPushTriesThePortalAndSendsNothing()
        {
            // The practice's push service connects to the code's portal, which can't be reached from here.
            var watch = Stopwatch.StartNew();
            // Polls the service log every 200 ms until the push service reports its start, so the
            // request below is not sent before the connection attempt. After 30 seconds it fails
            // and shows the log.
            while (!mOutside.Service.Log.Contains("[AzureWebPushService] - StartAsync"))
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "no portal connection tried:" + Environment.NewLine + mOutside.Service.Log);
                await Task.Delay(200);
            }

            var response = await PublicApiAsync(mOutside.Service, "patientWebPushNotification", new Dictionary<string, string>
            {
                ["patientID"] = "P1", ["pnTitle"] = "Hallo", ["pnContent"] = "Bitte in Raum 3", ["pnUrgent"] = "true", ["pnMSGIcon"] = "1"
            });
            var result = JsonNode.Parse(await response.Content.ReadAsStringAsync());

            // The call itself succeeds; the failure shows only in the two flags, since neither
            // registering nor sending reached the portal.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.False((bool)result["serviceRegisterDone"]);
            Assert.False((bool)result["patientMessageSendDone"]);
        }

        [Fact]
        public async Task DeviceMessageWithoutAppointmentReachesTheTerminalAsError()
        {
            // ConnectAsync registers the handler before StartAsync, so an event sent right after
            // the connection opens is not missed.
            await mService.OpenDeviceSessionAsync("status-terminal");
            // TrySetResult keeps the first event and ignores any later one without throwing.
            var received = new TaskCompletionSource<JsonElement>();
            await using var hub = await mService.ConnectAsync("clientAPI?deviceID=status-terminal", c => c.On<JsonElement>("PatientSessionChangedResponse", x => received.TrySetResult(x)));

            // Whatever the event: "inserted" alone would open a patient session (HubsBackgroundTests).
            (await PublicApiAsync(mService, "deviceStatusNotification", new Dictionary<string, string>
            {
                ["targetTerminalid"] = "status-terminal", ["deviceEvent"] = "inserted", ["patientInitials"] = "MM", ["patientBirth"] = "1975-11-18", ["deviceMessage"] = "Karte unlesbar"
            })).EnsureSuccessStatusCode();
            // WaitAsync throws TimeoutException if the hub sends nothing within 20 seconds.
            var status = await received.Task.WaitAsync(TimeSpan.FromSeconds(20));

            Assert.Equal(3, status.GetProperty("status").GetInt32()); // Error
            Assert.Equal("Karte unlesbar", status.GetProperty("message").GetString());
            // An error opens no patient session, so no token is handed out.
            Assert.Equal(JsonValueKind.Null, status.GetProperty("patientSessionAuthToken").ValueKind);
        }

        [Fact]
        public async Task PublicApiErrorsAreRestErrorResponses()
        {
            // Tool 010's own request: its AuthToken placeholder names no known client.
            var tool = await AppContextService.PostRequest(new DataValues { PatBirthDate = new DateTime(1975, 11, 18), PatInitials = "MD", AppointmentID = "1922" },
                new AppOptions { eTerminalServiceURL = mService.Client.BaseAddress.ToString(), Mode = mdWorkMode.CMD });
            await AssertErrorAsync(tool, HttpStatusCode.Unauthorized, "eTAuthFailedException");

            // The right key sent under the kind Device: the route wants a PublicAPI session, so
            // the answer is 400, not 401.
            var wrongKind = await mService.SendAsync(HttpMethod.Post, "api/ExternalAPI/waitingroom", new Session(PublicApiKey, "Device"), JsonContent.Create(new Dictionary<string, string>()));
            await AssertErrorAsync(wrongKind, HttpStatusCode.BadRequest, "eTGeneralProgrammException");

            // A dd.MM.yyyy birth date is not parsed; the parse exception's type comes back as the
            // error type, with status 500.
            var otherDateFormat = await PublicApiAsync(mService, "waitingroom", new Dictionary<string, string> { ["patientBirth"] = "18.11.1975" });
            await AssertErrorAsync(otherDateFormat, HttpStatusCode.InternalServerError, "FormatException");
        }

        /// <summary>
        /// Posts the body as JSON to api/ExternalAPI/ plus the route, with the public-API key as
        /// AuthToken and PublicAPI as Kind; the caller checks the status.
        /// </summary>
        private static Task<HttpResponseMessage> PublicApiAsync(ServiceHost host, string route, object body)
        {
            return host.SendAsync(HttpMethod.Post, "api/ExternalAPI/" + route, new Session(PublicApiKey, "PublicAPI"), JsonContent.Create(body));
        }

        /// <summary>
        /// The body is parsed before the status is compared, so an error body that isn't JSON
        /// throws before either assertion runs.
        /// </summary>
        private static async Task AssertErrorAsync(HttpResponseMessage response, HttpStatusCode status, string type)
        {
            var error = JsonNode.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal(status, response.StatusCode);
            Assert.Equal(type, (string)error["type"]);
        }

        /// <summary>
        /// A service whose login-notification mail goes to an SMTP server on this machine (Debian's aiosmtpd, keeping
        /// each mail in a Maildir), for a practice with a medical practice ID (which web push needs).
        /// </summary>
        public sealed class OutsideServersHost : IDisposable
        {
            /// <summary>
            /// The aiosmtpd process; killed on Dispose, or right away if the service fails to
            /// start.
            /// </summary>
            private readonly Process mSmtp;

            public ServiceHost Service { get; }
            /// <summary>
            /// A new path under the temp folder for each fixture. It is not created here, because
            /// aiosmtpd creates it.
            /// </summary>
            public string MailDir { get; } = Path.Combine(Path.GetTempPath(), "eTerminalMail-" + Guid.NewGuid().ToString("N"));

            public OutsideServersHost(ServiceFixture defaults)
            {
                // The port is chosen before either process starts and is given both to aiosmtpd's
                // -l option and to the service's MailKit settings.
                int smtpPort = Mllp.FreePort();
                // The Mailbox handler creates the Maildir itself (one that exists already must have its subfolders).
                mSmtp = Process.Start(new ProcessStartInfo("/usr/bin/python3")
                {
                    ArgumentList = { "-m", "aiosmtpd", "-n", "-c", "aiosmtpd.handlers.Mailbox", MailDir, "-l", $"127.0.0.1:{smtpPort}" },
                    UseShellExecute = false
                });
                // If this constructor throws, xUnit has no fixture to dispose, so the SMTP process
                // is killed here before the exception is rethrown.
                try
                {
                    WaitForPort(smtpPort);
                    // ServiceHost calls Prepare on the copied service root before it starts the
                    // service process.
                    Service = new ServiceHost(Prepare);
                }
                catch
                {
                    mSmtp.Kill();
                    throw;
                }

                void Prepare(string root)
                {
                    // appsettings.json is part of the copied build output, so only this host's
                    // copy is changed.
                    var appSettings = JsonNode.Parse(File.ReadAllText(Path.Combine(root, "appsettings.json")));
                    appSettings["MailKit"]["Port"] = smtpPort;
                    File.WriteAllText(Path.Combine(root, "appsettings.json"), appSettings.ToJsonString());

                    // Read from the default service's root, because the copy leaves out files
                    // directly in Settings/. Comments are skipped on parse and are not in the
                    // written copy.
                    var plugin = JsonNode.Parse(File.ReadAllText(Path.Combine(defaults.Root, "Settings", "pluginConf.json")),
                        documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
                    plugin["InternalModulesConfig"]["MedicalPracticeId"] = "3f2b8f0e-5b7a-4c55-9a53-0d7f3e1c2a11";
                    // CreateDirectory does nothing if the folder already exists.
                    Directory.CreateDirectory(Path.Combine(root, "Settings"));
                    File.WriteAllText(Path.Combine(root, "Settings", "pluginConf.json"), plugin.ToJsonString());
                }
            }

            /// <summary>
            /// Stops the service before the SMTP server. A Maildir that can't be deleted is left in
            /// place rather than failing the run.
            /// </summary>
            public void Dispose()
            {
                Service.Dispose();
                mSmtp.Kill();
                mSmtp.Dispose();
                try { Directory.Delete(MailDir, true); } catch (IOException) { }
            }

            /// <summary>
            /// Retries every 200 ms. Once 20 seconds have passed or aiosmtpd has exited, the filter
            /// no longer matches and the SocketException propagates to the constructor.
            /// </summary>
            private void WaitForPort(int port)
            {
                var watch = Stopwatch.StartNew();
                while (true)
                {
                    try
                    {
                        using var client = new TcpClient();
                        client.Connect(IPAddress.Loopback, port);
                        return;
                    }
                    catch (SocketException) when (watch.Elapsed < TimeSpan.FromSeconds(20) && !mSmtp.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
        }
    }
}
