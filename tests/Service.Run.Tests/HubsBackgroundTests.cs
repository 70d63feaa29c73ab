/*
 * Exercises the running service's SignalR hubs and timed background work through the shared
 * ServiceFixture. Each test connects a hub client and writes every pushed message into an
 * unbounded channel. It then triggers a change over HTTP (public API calls, an info message, a
 * settings file edit) and reads the channel until a matching message arrives. NextAsync is the
 * common wait: it discards messages that don't match and fails by cancellation after 20 seconds.
 * Tests use their own waiting room, terminal and portal IDs so that pushes caused by other tests
 * in the same collection can't satisfy their waits.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;
using static Service.Run.Tests.ServiceHost;

namespace Service.Run.Tests
{
    /// <summary>The SignalR hubs and the background services of the started service.</summary>
    [Collection("Service")]
    public class HubsBackgroundTests
    {
        /// <summary>
        /// Collection fixture shared by every test in the "Service" collection, so sessions,
        /// settings files and the log are common to all of them.
        /// </summary>
        private readonly ServiceFixture mService;

        public HubsBackgroundTests(ServiceFixture service)
        {
            mService = service;
        }

        [Fact]
        public async Task WaitingRoomTvGetsThePatientCallOfThePublicApiWithNews()
        {
            // An unbounded channel lets the handler's TryWrite always succeed, and it keeps pushes
            // that arrive before the test reads them, in order.
            var received = Channel.CreateUnbounded<JsonElement>();
            await using var tv = await mService.ConnectAsync("wrservice", c => c.On<JsonElement>("OnDataResponse", x => received.Writer.TryWrite(x)));
            // A TV of its own waiting room, so calls of other tests on the room queues don't come first.
            await tv.InvokeAsync("Login", "HUBS-TV:" + DefaultEnv);
            // The first dataset after Login is read and dropped, so the later wait only looks at
            // pushes that come after it.
            await NextAsync(received, x => true);
            // One tick of the TV state timer takes the new group into the current dataset.
            await Task.Delay(1500);

            // The call goes through the public API for room HUBS-TV, the room this TV logged into.
            await CallPatientAsync("Tvtester", "TV-1", "HUBS-TV");

            // Datasets without the call are skipped; the match searches the raw JSON text of each
            // call entry for the name, and CallEntries yields nothing when callEntrys is not an
            // array.
            var call = await NextAsync(received, x => CallEntries(x).Any(c => c.ToString().Contains("Tvtester")));
            Assert.Equal("PatientCall", call.GetProperty("smartTVDisplayMode").GetString());
            // The test accepts either a text news object or a media news object alongside the
            // call.
            Assert.True(call.GetProperty("textNewsEntry").ValueKind == JsonValueKind.Object || call.GetProperty("mediaNewsEntry").ValueKind == JsonValueKind.Object);
        }

        [Fact]
        public async Task TerminalGetsTheDeviceStatusOfThePublicApiWithAPatientSession()
        {
            // The device session has to exist before the hub connect, because a terminal without
            // one is disconnected, as TerminalWithoutDeviceSessionIsDisconnected shows.
            await mService.OpenDeviceSessionAsync("hubs-terminal");
            var received = Channel.CreateUnbounded<JsonElement>();
            await using var terminal = await mService.ConnectAsync("clientAPI?deviceID=hubs-terminal", c => c.On<JsonElement>("PatientSessionChangedResponse", x => received.Writer.TryWrite(x)));

            // Sends the event "inserted" for this terminal's ID, which the clientAPI connection
            // above receives.
            await DeviceStatusAsync("hubs-terminal", "inserted");

            var status = await NextAsync(received, x => true);
            Assert.Equal(2, status.GetProperty("status").GetInt32()); // Ready
            Assert.Equal("EM", status.GetProperty("patientInitials").GetString());
            // The token from the push is used directly as a Patient session, and session/state
            // returning true shows a usable patient session was opened.
            var patient = new Session(status.GetProperty("patientSessionAuthToken").GetString(), "Patient");
            Assert.True((bool)await mService.GetJsonAsync("api/System/session/state", patient));
        }

        [Fact]
        public async Task TerminalGetsARemovedCardWithoutPatientSession()
        {
            await mService.OpenDeviceSessionAsync("hubs-terminal-2");
            var received = Channel.CreateUnbounded<JsonElement>();
            await using var terminal = await mService.ConnectAsync("clientAPI?deviceID=hubs-terminal-2", c => c.On<JsonElement>("PatientSessionChangedResponse", x => received.Writer.TryWrite(x)));

            // A "removed" event for a second terminal, so the pushes of the other terminal test
            // can't reach this channel.
            await DeviceStatusAsync("hubs-terminal-2", "removed");

            var status = await NextAsync(received, x => true);
            Assert.Equal(0, status.GetProperty("status").GetInt32()); // Removed
            // The token property is present but null, not absent; GetProperty would throw if it
            // were missing.
            Assert.Equal(JsonValueKind.Null, status.GetProperty("patientSessionAuthToken").ValueKind);
        }

        [Fact]
        public async Task TerminalWithoutDeviceSessionIsDisconnected()
        {
            var closed = new TaskCompletionSource();
            // TrySetResult rather than SetResult keeps a repeated Closed event from throwing.
            await using var terminal = await mService.ConnectAsync("clientAPI?deviceID=hubs-unknown-terminal", c => c.Closed += e => { closed.TrySetResult(); return Task.CompletedTask; });

            // If the server keeps the connection open, WaitAsync throws a TimeoutException after
            // 10 seconds and the test fails.
            await closed.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(HubConnectionState.Disconnected, terminal.State);
        }

        [Fact]
        public async Task LiveMonitorGetsTheWaitingRoomListWithTheCalledPatient()
        {
            var received = Channel.CreateUnbounded<JsonElement>();
            // This TV needs no handler; it only has to stay connected, and await using closes it
            // at the end of the test.
            await using var tv = await mService.ConnectAsync("wrservice", c => { });
            // Calls are kept for a TV that shows them.
            await tv.InvokeAsync("Login", "HUBS-MON:" + DefaultEnv);
            await using var monitor = await mService.ConnectAsync("livemon", c => c.On<JsonElement>("OnDataResponseAsync", x => received.Writer.TryWrite(x)));
            // Login takes the environment and the list kind; the first push is that list, and
            // checking its kind gives the later wait a known starting point.
            await monitor.InvokeAsync("Login", DefaultEnv, "WaitingRoomManager");
            Assert.Equal("WaitingRoomManager", (await NextAsync(received, x => true)).GetProperty("kind").GetString());

            await CallPatientAsync("Montester", "MON-1", "HUBS-MON");

            // Rows and Column read listValues[].columValues[key].columnDisplayValue; a null
            // display value becomes "", so Contains never runs on null.
            var list = await NextAsync(received, x => Rows(x).Any(r => Column(r, "PatientDisplayName").Contains("Montester")));
            // The same search runs again on the matched list to pick out the row itself.
            var row = Rows(list).First(r => Column(r, "PatientDisplayName").Contains("Montester"));
            Assert.Equal("CalledBySmartTV", Column(row, "Status"));
        }

        [Fact]
        public async Task LiveMonitorGetsTheInfoMessageAndSetsItsStatus()
        {
            var received = Channel.CreateUnbounded<JsonElement>();
            await using var monitor = await mService.ConnectAsync("livemon", c => c.On<JsonElement>("OnDataResponseAsync", x => received.Writer.TryWrite(x)));
            await monitor.InvokeAsync("Login", DefaultEnv, "RequestManager");
            Assert.Equal("RequestManager", (await NextAsync(received, x => true)).GetProperty("kind").GetString());

            // The GUID suffix makes the text unique, so rows left by earlier posts in the same
            // environment can't match.
            var text = "Rezept bitte " + Guid.NewGuid().ToString("N");
            // The info message is posted with a patient session that is opened on a new device
            // session.
            var patient = await mService.OpenPatientSessionAsync(await mService.OpenDeviceSessionAsync("hubs-terminal-3"), "EM");
            var message = new { AppointmentID = "A-1", ExternalDepartmentID = "", PatientID = "P1", PatientName = "Mustermann", PatientFirstName = "Erika", PatientBirth = "1970-01-02", Message = new { Message = text, MessageIdentifier = "recipe", TranslationKey = "md-recipe" } };
            (await mService.SendAsync(HttpMethod.Post, "api/InfoMessage/infomessage", patient, JsonContent.Create(message))).EnsureSuccessStatusCode();

            // The row's itemKey is the handle that SetUserMessageStatusAsync takes in the next
            // step.
            var open = Rows(await NextAsync(received, x => Rows(x).Any(r => Column(r, "UserMessage") == text))).First(r => Column(r, "UserMessage") == text);
            Assert.Equal("Open", Column(open, "Status"));
            var itemKey = open.GetProperty("itemKey").GetString();

            await monitor.InvokeAsync("SetUserMessageStatusAsync", itemKey, "Done");

            // The test passes only when a later push shows the same itemKey with status Done;
            // otherwise NextAsync times out after 20 seconds.
            await NextAsync(received, x => Rows(x).Any(r => r.GetProperty("itemKey").GetString() == itemKey && Column(r, "Status") == "Done"));
        }

        [Theory]
        [InlineData("<device session>", "connected")]
        [InlineData("portal-process-token", "disconnected")]
        [InlineData("", "disconnected")]
        public async Task PartnerPortalConnectorIsAnsweredOnInitialize(string token, string answer)
        {
            // Only the token of an open device session joins its group.
            if (token == "<device session>")
            {
                // The placeholder is replaced at run time because a device token exists only after
                // its session is opened; the other token and the empty string stay as given.
                token = (await mService.OpenDeviceSessionAsync("hubs-portal")).AuthToken;
            }
            var received = Channel.CreateUnbounded<string>();
            await using var connector = await mService.ConnectAsync("chathub", c =>
            {
                c.On("connected", () => received.Writer.TryWrite("connected"));
                c.On("disconnected", () => received.Writer.TryWrite("disconnected"));
            });

            // Whatever the token is, the answer arrives on the client method "connected" or
            // "disconnected", each of which writes its own name into the channel.
            await connector.InvokeAsync("InitializeAsync", token);

            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            // Only the first answer is compared; ReadAsync throws after 10 seconds if none
            // arrives.
            Assert.Equal(answer, await received.Reader.ReadAsync(timeout.Token));
        }

        [Fact]
        public async Task TranslationSyncTakesTheRoomsOfThePlugin()
        {
            var device = await mService.OpenDeviceSessionAsync("hubs-terminal-4");
            // A 30-second deadline at a 10-second sync interval allows about three sync rounds.
            var deadline = DateTime.Now.AddSeconds(30);
            string room;
            // The state DB takes the plugin's rooms every 10 seconds (once per UpdateRoomTranslationSourceTime).
            while ((room = (string)(await mService.GetJsonAsync("api/CustomerCenter/lang/de-DE", device))["translations"]["xx_ROOM_xx_sur_name_S1"]) == null && DateTime.Now < deadline)
            {
                await Task.Delay(1000);
            }
            Assert.Equal("Blutentnahme xxx", room);
        }

        [Fact]
        public async Task EditedSettingsFileIsReloaded()
        {
            var device = await mService.OpenDeviceSessionAsync("hubs-terminal-5");
            // The state id before the edit; the reload is detected by this id changing.
            var before = (string)(await mService.GetJsonAsync("api/CustomerCenter/state", device))["id"];
            var file = Path.Combine(mService.Root, "Settings", "clientConf.json");
            // The current log length marks where new output starts, so the assertion only sees
            // lines written after the edit.
            var logBefore = mService.Log.Length;

            // Written in place, as an editor saves it: same content, new write time.
            File.WriteAllText(file, File.ReadAllText(file));

            // While the environment reloads its settings it answers 500; the new state comes after.
            var deadline = DateTime.Now.AddSeconds(15);
            // after starts equal to before, so the loop polls at least once and ends on the first
            // new id or at the 15-second deadline.
            string after = before;
            while (after == before && DateTime.Now < deadline)
            {
                await Task.Delay(500);
                var response = await mService.SendAsync(HttpMethod.Get, "api/CustomerCenter/state", device);
                // Failed responses, such as the 500 during the reload, are skipped and the loop
                // polls again.
                if (response.IsSuccessStatusCode)
                {
                    after = (string)JsonNode.Parse(await response.Content.ReadAsStringAsync())["id"];
                }
            }
            Assert.NotEqual(before, after);
            var log = mService.Log.Substring(logBefore);
            // The log must show a change detected for the default environment.
            Assert.Contains("Environment-Settings change detected: ENV:" + DefaultEnv, log);
        }

        /// <summary>
        /// Sends one patient call to a waiting room through the public API; EnsureSuccessStatusCode
        /// throws on any status outside 2xx.
        /// </summary>
        private async Task CallPatientAsync(string name, string appointmentID, string waitingRoomID)
        {
            var body = new Dictionary<string, string> { ["patientName"] = name, ["patientFirstName"] = "Erika", ["appointmentID"] = appointmentID, ["waitingRoomID"] = waitingRoomID };
            (await PublicApiAsync("waitingroom", body)).EnsureSuccessStatusCode();
        }

        private async Task DeviceStatusAsync(string terminalID, string deviceEvent)
        {
            // The initials "EM" here are what
            // TerminalGetsTheDeviceStatusOfThePublicApiWithAPatientSession asserts in the push.
            var body = new Dictionary<string, string> { ["targetTerminalid"] = terminalID, ["deviceEvent"] = deviceEvent, ["patientInitials"] = "EM", ["patientBirth"] = "1970-01-02", ["appointmentID"] = "A-1" };
            (await PublicApiAsync("deviceStatusNotification", body)).EnsureSuccessStatusCode();
        }

        private Task<HttpResponseMessage> PublicApiAsync(string route, object body)
        {
            // Every public API call authenticates with PublicApiKey as a session of kind
            // "PublicAPI".
            return mService.SendAsync(HttpMethod.Post, "api/ExternalAPI/" + route, new Session(PublicApiKey, "PublicAPI"), JsonContent.Create(body));
        }

        private static IEnumerable<JsonElement> CallEntries(JsonElement dataset)
        {
            // GetProperty throws if callEntrys is absent, while a null or non-array value gives an
            // empty sequence.
            var calls = dataset.GetProperty("callEntrys");
            return calls.ValueKind == JsonValueKind.Array ? calls.EnumerateArray() : Enumerable.Empty<JsonElement>();
        }

        private static IEnumerable<JsonElement> Rows(JsonElement dataset)
        {
            // Unlike CallEntries, this throws when listValues is not an array, because
            // EnumerateArray only accepts arrays.
            return dataset.GetProperty("listValues").EnumerateArray();
        }

        private static string Column(JsonElement row, string key)
        {
            return row.GetProperty("columValues").GetProperty(key).GetProperty("columnDisplayValue").GetString() ?? "";
        }

        /// <summary>
        /// A single timeout covers the whole search, not each read, so skipped messages count
        /// against the same 20 seconds.
        /// </summary>
        private static async Task<JsonElement> NextAsync(Channel<JsonElement> channel, Func<JsonElement, bool> match)
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            while (true)
            {
                // ReadAsync throws an OperationCanceledException once the 20 seconds have passed,
                // which fails the calling test.
                var item = await channel.Reader.ReadAsync(timeout.Token);
                if (match(item))
                {
                    return item;
                }
            }
        }
    }
}
