/*
 * Checks the REST helpers against settings held in a small IRestClientSettings class. It covers
 * URL building from protocol, host, port, controller and function, and the PUT, POST and GET
 * helpers run against an HttpListener on a free loopback port. The listener echoes each request
 * body, so a typed reply proves the JSON round trip. Numeric paths make it answer with that
 * status, which shows how a matching status, a mismatched status and a failure are reported.
 */
using System.Net;
using System.Net.Sockets;
using syriRia.eTerminalService.ExternalAPI.RestUtils;
using Xunit;

namespace Sdk.Tests
{
    public class RestUtilsTests
    {
        private class TestSettings : IRestClientSettings
        {
            public RestProtocol ServiceProtocol { get; set; }
            public string ServiceEndpoint { get; set; } = "127.0.0.1";
            public uint ServicePort { get; set; }
            public int ConnectionTimeout { get; set; } = 10;
            public int IncrementBySizeTimeout { get; set; } = 100;
        }

        private class Entry
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void CreateFunctionEndpointURL_JoinsProtocolHostPortControllerAndFunction()
        {
            var settings = new TestSettings { ServiceProtocol = RestProtocol.https, ServiceEndpoint = "pvs.local", ServicePort = 8443 };

            Assert.Equal("https://pvs.local:8443/TerminServiceWebApi/Appointment/adhoc",
                RestUtility.CreateFunctionEndpointURL(settings, "TerminServiceWebApi/Appointment/", "adhoc"));
            settings.ServiceProtocol = RestProtocol.http;
            Assert.Equal("http://pvs.local:8443/TerminServiceWebApi/options", RestUtility.CreateFunctionEndpointURL(settings, "TerminServiceWebApi/options", ""));
        }

        [Fact]
        public async Task Requests_SendJsonAndReadTheReplyOrTheStatus()
        {
            // Port 0 lets the OS choose a free port; the TcpListener is stopped at once so that
            // HttpListener can bind the same number.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            var port = (uint)((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();

            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var ctx = await listener.GetContextAsync();
                    // /echo returns the request body; every other path fails with the status it names.
                    var path = ctx.Request.Url.AbsolutePath;
                    ctx.Response.StatusCode = path == "/echo" ? 200 : int.Parse(path.Trim('/'));
                    await ctx.Request.InputStream.CopyToAsync(ctx.Response.OutputStream);
                    ctx.Response.Close();
                }
            });

            var settings = new TestSettings { ServicePort = port };
            // With an empty controller and function only the base URL remains; the test relies on
            // it ending in a slash, because the paths are appended directly.
            var url = RestUtility.CreateFunctionEndpointURL(settings, "", "");

            var echoed = await HttpClientUtility.CreatePutRequestAsync<Entry>(settings, url + "echo", new Entry { Name = "Raum 3", Count = 7 });
            Assert.Equal("Raum 3", echoed.Name);
            Assert.Equal(7, echoed.Count);
            // The status matches the expected OK, so the bool overload reports true.
            Assert.True(await HttpClientUtility.CreatePostRequestAsync<bool>(settings, url + "echo", echoed, HttpStatusCode.OK));

            // A 404 where OK is expected gives false rather than an exception, while the GET,
            // given no expected status, throws with the code attached.
            Assert.False(await HttpClientUtility.CreatePutRequestAsync<bool>(settings, url + "404", echoed, HttpStatusCode.OK));
            var ex = await Assert.ThrowsAsync<HttpRequestException>(() => HttpClientUtility.CreateGetRequestAsync<Entry[]>(settings, url + "410", incrementFactor: 1));
            Assert.Equal(HttpStatusCode.Gone, ex.StatusCode);
        }
    }
}
