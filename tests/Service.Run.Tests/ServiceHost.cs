using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using HL7.Tests;
using Jwt;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace Service.Run.Tests
{
    /// <summary>
    /// Runs the real service: copies its build output (with Plugins/) to a temp folder, starts
    /// <c>dotnet eTerminalService.dll</c> there on a free loopback port, waits until the start has run through and
    /// the port answers, and stops it on Dispose. <paramref name="prepare"/> gets the service root before the start
    /// (to write settings, flag files, ...).
    /// </summary>
    public class ServiceHost : IDisposable
    {
        public const string StartedLogLine = "eTerminalService started";
        /// <summary>The default environment of a fresh start.</summary>
        public const string DefaultEnv = "6f1aaaa9-6b0e-4d6d-89a9-e926a18f2b06_DEFAULT";
        /// <summary>The public-API key of AllowedRestClients.mdWaitingRoomHelper.</summary>
        public const string PublicApiKey = "C27A3741-756A-45B1-B30E-8ABB35AD9646";

        private readonly Process mProcess;
        private readonly StringBuilder mLog = new StringBuilder();

        public string Root { get; }
        public int Port { get; }
        public HttpClient Client { get; }

        /// <summary>The service's console output so far.</summary>
        public string Log { get { lock (mLog) { return mLog.ToString(); } } }

        public static string OutputDir => typeof(ServiceHost).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(x => x.Key == "ServiceOutputDir").Value;

        public ServiceHost(Action<string> prepare = null)
        {
            Root = Path.Combine(Path.GetTempPath(), "eTerminalService-" + Guid.NewGuid().ToString("N"));
            CopyOutput(OutputDir, Root);
            prepare?.Invoke(Root);
            Port = Mllp.FreePort();

            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = Root,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add("eTerminalService.dll");
            start.ArgumentList.Add($"--AppOptions:ListenPort={Port}");
            mProcess = new Process { StartInfo = start };
            mProcess.OutputDataReceived += (s, e) => { lock (mLog) { mLog.AppendLine(e.Data); } };
            mProcess.ErrorDataReceived += (s, e) => { lock (mLog) { mLog.AppendLine(e.Data); } };
            mProcess.Start();
            mProcess.BeginOutputReadLine();
            mProcess.BeginErrorReadLine();

            Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Port}/"), Timeout = TimeSpan.FromSeconds(30) };
            WaitUntilUp(TimeSpan.FromSeconds(90));
        }

        /// <summary>A value of Settings/srvConf.json's SecurityOptions (JWTAPISecret, JWTPublicAPISecret).</summary>
        public string Secret(string name = "JWTAPISecret")
        {
            var conf = JsonNode.Parse(File.ReadAllText(Path.Combine(Root, "Settings", "srvConf.json")));
            return (string)conf["SecurityOptions"][name];
        }

        /// <summary>A device JWT as a terminal sends it: the payload signed with the client secret.</summary>
        public string DeviceJwt(string deviceID = "terminal-1", string environmentID = null)
        {
            var payload = new Dictionary<string, string> { ["DeviceID"] = deviceID };
            if (environmentID != null)
            {
                payload["EnvironmentID"] = environmentID;
            }
            return JsonWebToken.Encode(payload, Secret(), JwtHashAlgorithm.HS512);
        }

        /// <summary>GET api/System/session/device/open; returns the session token (AuthToken, Kind).</summary>
        public async Task<Session> OpenDeviceSessionAsync(string deviceID = "terminal-1", string kind = "eTerminalClient")
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "api/System/session/device/open");
            request.Headers.Add("JWTToken", DeviceJwt(deviceID));
            request.Headers.Add("kind", kind);
            return await ReadSessionAsync(await Client.SendAsync(request));
        }

        /// <summary>GET api/System/session/patient/open for a patient at the device of <paramref name="device"/>.</summary>
        public async Task<Session> OpenPatientSessionAsync(Session device, string initials = "AM")
        {
            var jwt = syriRia.eTerminalService.Core.Model.eTJWTAuthToken.CreatePatient(Secret(), device.AuthToken, initials).JWTToken;
            var request = new HttpRequestMessage(HttpMethod.Get, "api/System/session/patient/open");
            request.Headers.Add("JWTToken", jwt);
            return await ReadSessionAsync(await Client.SendAsync(request));
        }

        /// <summary>Sends a request with the session's token headers (AuthToken, Kind).</summary>
        public Task<HttpResponseMessage> SendAsync(HttpMethod method, string route, Session session, HttpContent content = null)
        {
            var request = new HttpRequestMessage(method, route) { Content = content };
            if (session != null)
            {
                request.Headers.Add("AuthToken", session.AuthToken);
                request.Headers.Add("Kind", session.Kind);
            }
            return Client.SendAsync(request);
        }

        /// <summary>GET with the session's token headers; the JSON answer of a success status, else fails with the body.</summary>
        public async Task<JsonNode> GetJsonAsync(string route, Session session)
        {
            var response = await SendAsync(HttpMethod.Get, route, session);
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"{route}: {(int)response.StatusCode} {body}");
            return JsonNode.Parse(body);
        }

        /// <summary>Connects to one of the service's SignalR hubs with the given handlers registered.</summary>
        public async Task<HubConnection> ConnectAsync(string hub, Action<HubConnection> handlers)
        {
            var connection = new HubConnectionBuilder().WithUrl(new Uri(Client.BaseAddress, hub)).Build();
            handlers(connection);
            await connection.StartAsync();
            return connection;
        }

        public void Dispose()
        {
            Client.Dispose();
            if (!mProcess.HasExited)
            {
                mProcess.Kill(true);
                mProcess.WaitForExit(10000);
            }
            mProcess.Dispose();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        private static async Task<Session> ReadSessionAsync(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"session open: {(int)response.StatusCode} {body}");
            var json = JsonNode.Parse(body);
            return new Session((string)json["authToken"], (string)json["kind"]);
        }

        private void WaitUntilUp(TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < timeout)
            {
                if (mProcess.HasExited || Log.Contains("eTerminalService start failed"))
                {
                    Dispose();
                    throw new InvalidOperationException("The service did not start:" + Environment.NewLine + Log);
                }
                if (Log.Contains(StartedLogLine) && Answers())
                {
                    return;
                }
                Thread.Sleep(250);
            }
            Dispose();
            throw new TimeoutException("The service did not answer in time:" + Environment.NewLine + Log);
        }

        private bool Answers()
        {
            try
            {
                Client.GetAsync("api/System/session/state").GetAwaiter().GetResult().Dispose();
                return true;
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }

        /// <summary>
        /// The build output without what a run leaves there (the files directly in Settings/, EnvironmentSettings/),
        /// so each host starts fresh.
        /// </summary>
        private static void CopyOutput(string source, string target)
        {
            foreach (var file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
            {
                var relative = Path.GetRelativePath(source, file);
                var folder = Path.GetDirectoryName(relative);
                if (folder == "Settings" || relative.StartsWith("EnvironmentSettings" + Path.DirectorySeparatorChar))
                {
                    continue;
                }
                var dest = Path.Combine(target, relative);
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(file, dest);
            }
        }
    }

    /// <summary>A session token as api/System/session/*/open gives it back; sent as headers AuthToken and Kind.</summary>
    public record Session(string AuthToken, string Kind);

    /// <summary>The service with its default settings, shared by all test classes marked [Collection("Service")].</summary>
    public class ServiceFixture : ServiceHost
    {
        public ServiceFixture() : base(null) { }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}
