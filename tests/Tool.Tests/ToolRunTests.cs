/*
 * Runs the built tool as a separate `dotnet` process against a local `HttpListener` and checks the
 * single request it sends. Each test calls `Run`, which picks a free port, points the tool at it
 * through environment variables, waits for either the request or the process exit, answers 200 and
 * returns the request together with the captured standard output. The captured JSON body goes
 * through `ExternalAPIParser`, so the assertions check what the service would see rather than the
 * raw JSON.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using syriRia.eTerminalService.Core.Model.PublicAPI;
using Newtonsoft.Json;
using Xunit;

namespace Tool.Tests
{
    /// <summary>
    /// Starts the built mdWaitingRoomHelper as a user would (dotnet mdWaitingRoomHelper.dll ...), with its shipped
    /// appsettings.json and the URL and mode set through environment variables, against a loopback listener that
    /// stands in for the service. The captured body is read back with the service's own parser.
    /// </summary>
    public class ToolRunTests
    {
        /// <summary>
        /// One HTTP request as seen by the listener; `Body` is the JSON body read as a flat
        /// string-to-string map.
        /// </summary>
        private record Captured(string Path, string AuthToken, string Kind, string ContentType, Dictionary<string, string> Body);

        /// <summary>
        /// Writes the lines to a new temp file, each ending in CRLF and encoded as Latin-1. It
        /// returns the path, and the caller deletes the file.
        /// </summary>
        private static string WriteGdt(params string[] lines)
        {
            // The GUID in the name keeps tests that run in parallel from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), $"tool-{Guid.NewGuid():N}.gdt");
            File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n", System.Text.Encoding.Latin1);
            return path;
        }

        /// <summary>
        /// Returns a null request when the tool exits, or 60 seconds pass, without sending
        /// anything. The output is whatever the tool wrote to standard output.
        /// </summary>
        private static (Captured request, string output) Run(string mode, string gdtFile, params string[] args)
        {
            // Binding to port 0 makes the OS choose a free port; the port is read and the probe is
            // released so the `HttpListener` can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // The accept is started before the process so an early request is not missed.
            Task<HttpListenerContext> pending = listener.GetContextAsync();

            // The tool is started from its own folder, so it finds the shipped settings file
            // there.
            string dll = typeof(mdWaitingRoomHelper.Program).Assembly.Location;
            var psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = Path.GetDirectoryName(dll),
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            psi.ArgumentList.Add(dll);
            foreach (var a in args) psi.ArgumentList.Add(a);
            // A double underscore in an environment variable name maps to a nested configuration
            // key, so these values override the matching `AppOptions` and `GDTOptions` entries.
            psi.Environment["AppOptions__eTerminalServiceURL"] = $"http://127.0.0.1:{port}/";
            psi.Environment["AppOptions__Mode"] = mode;
            psi.Environment["AppOptions__AllowPVSDataRequest"] = "true";
            // With no GDT file given, the configured GDT path is left as it is.
            if (gdtFile != null) psi.Environment["GDTOptions__GDTFilePath"] = gdtFile;

            using var process = Process.Start(psi);
            // Standard output is read asynchronously from the start, so the tool cannot block on a
            // full pipe while the test waits.
            Task<string> stdout = process.StandardOutput.ReadToEndAsync();
            Captured captured = null;
            // The tool awaits the answer before it exits, so a request always arrives before the exit.
            Task.WaitAny(new Task[] { pending, process.WaitForExitAsync() }, TimeSpan.FromSeconds(60));
            if (pending.IsCompletedSuccessfully)
            {
                var ctx = pending.Result;
                using var reader = new StreamReader(ctx.Request.InputStream);
                // The headers are read by name, and an absent header gives null.
                captured = new Captured(ctx.Request.Url.AbsolutePath, ctx.Request.Headers["AuthToken"], ctx.Request.Headers["Kind"],
                    ctx.Request.ContentType, JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd()));
                // The status is sent and the response closed so the tool's awaited call returns
                // and it can exit.
                ctx.Response.StatusCode = 200;
                ctx.Response.Close();
            }
            Assert.True(process.WaitForExit(60000), "the tool did not exit");
            return (captured, stdout.Result);
        }

        private static void AssertPublicAPIHeaders(Captured request, string path)
        {
            Assert.NotNull(request);
            Assert.Equal(path, request.Path);
            Assert.Equal("<AUTH_TOKEN>", request.AuthToken);
            Assert.Equal("PublicAPI", request.Kind);
            Assert.StartsWith("application/json", request.ContentType);
        }

        [Fact]
        public void CmdMode_PostsBirthInitialsAndAppointmentToWaitingRoom()
        {
            // The CMD arguments are birth date, initials and appointment ID, in that order.
            var (request, _) = Run("CMD", null, "1975-11-18", "MD", "1922");

            AssertPublicAPIHeaders(request, "/api/ExternalAPI/waitingroom");
            var entry = ExternalAPIParser.Parse(request.Body);
            Assert.Equal(new DateTime(1975, 11, 18), entry.Patient.Birth);
            Assert.Equal("MD", entry.Patient.Initials);
            Assert.Equal("1922", entry.AppointmentID);
            // This is true because `Run` sets `AllowPVSDataRequest` in the environment.
            Assert.True(entry.AllowPVSDataRequest);

            // With the appointment date as the practice software passes it (yyyyMMddHHmmss) the request is sent too.
            (request, _) = Run("CMD", null, "1975-11-18", "MD", "1922", "20211207153700");
            Assert.Equal("1922", ExternalAPIParser.Parse(request.Body).AppointmentID);
        }

        [Fact]
        public void GdtMode_PostsPatientFromGdtFileToWaitingRoom()
        {
            // The record lines carry the patient that the assertions below expect: ID 4711, Berg,
            // Anna, born 18.11.1975.
            string gdt = WriteGdt("01380006301", "01330004711", "0133101Berg", "0133102Anna", "017310318111975");
            try
            {
                var (request, _) = Run("GDT", gdt);

                AssertPublicAPIHeaders(request, "/api/ExternalAPI/waitingroom");
                var entry = ExternalAPIParser.Parse(request.Body);
                Assert.Equal("4711", entry.Patient.ID);
                Assert.Equal("Berg", entry.Patient.Name);
                Assert.Equal("Anna", entry.Patient.FirstName);
                Assert.Equal(new DateTime(1975, 11, 18), entry.Patient.Birth);
            }
            finally { File.Delete(gdt); }
        }

        [Fact]
        public void GdtPushMode_PostsPatientIdAndPushTextsToWebPush()
        {
            string gdt = WriteGdt("01380006301", "01330004711", "0133101Berg", "0133102Anna", "017310318111975");
            try
            {
                // Each option name is followed by its value.
                var (request, _) = Run("GDT_Push", gdt, "-Title", "Hallo", "-Content", "Bitte in Raum 3", "-Footer", "Praxis");

                AssertPublicAPIHeaders(request, "/api/ExternalAPI/patientWebPushNotification");
                var push = ExternalAPIParser.ParseToPatientPushNotification(request.Body, out var patient);
                Assert.Equal("4711", patient.ID);
                Assert.Equal("Hallo", push.MessageHeader);
                Assert.Equal("Bitte in Raum 3", push.MessageContent);
                Assert.Equal("Praxis", push.MessageFooter);
                // Urgency and the icon ID are given neither as arguments nor in the environment,
                // so the tool or its settings supply them.
                Assert.True(push.IsUrgent);
                Assert.Equal(1, push.MessageIconTypeId);
            }
            finally { File.Delete(gdt); }
        }

        [Fact]
        public void GdtMode_WithoutGdtFile_LogsItAndPostsNothing()
        {
            // This path is never created.
            string missing = Path.Combine(Path.GetTempPath(), $"tool-{Guid.NewGuid():N}.gdt");

            var (request, output) = Run("GDT", missing);

            // The tool exits without posting, so `Run` returns no request.
            Assert.Null(request);
            Assert.Contains("GDT File does NOT exist!", output);
        }
    }
}
