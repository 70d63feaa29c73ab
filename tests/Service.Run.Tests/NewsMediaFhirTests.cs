/*
 * Covers the service's news, image, media and FHIR form endpoints. Most tests use the shared
 * fixture's client and sessions and compare responses with files under Root/Settings and
 * Root/ExternalResources. Upload tests then check what the upload wrote to disk. Tests that need
 * other plugin settings start their own ServiceHost; its settings come from WritePluginConf, which
 * copies the shared pluginConf.json and applies one change. Helpers build multipart uploads, fetch
 * images while asserting a PNG content type, and read the PNG dimensions from its header.
 */
using System.Buffers.Binary;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;
using static Service.Run.Tests.ServiceHost;

namespace Service.Run.Tests
{
    /// <summary>News (api/News, the TV's news providers), images and media (api/ImageCenter, api/MediaCenter), FHIR e-forms (api/Fhir).</summary>
    [Collection("Service")]
    public class NewsMediaFhirTests
    {
        /// <summary>
        /// Query part for routes that are called without a session and take the environment from
        /// the query string.
        /// </summary>
        private const string Env = "envID=" + DefaultEnv;
        private readonly ServiceFixture mService;

        public NewsMediaFhirTests(ServiceFixture service)
        {
            mService = service;
        }

        [Fact]
        public async Task DeviceGetsGlobalNewsAndPatientGetsPracticeNewsWithoutMedia()
        {
            // newsConf.json from the shared root is the expected source for both news lists.
            var newsConf = ReadJson(mService.Root, "newsConf.json");
            var device = await mService.OpenDeviceSessionAsync("news-terminal");
            var patient = await mService.OpenPatientSessionAsync(device);

            var global = (await mService.GetJsonAsync("api/News/gcnews", device)).AsArray();
            var practice = (await mService.GetJsonAsync("api/News/pcnews", patient)).AsArray();

            // The global news must match GlobalNews in count, order and topic key.
            Assert.Equal(newsConf["GlobalNews"].AsArray().Select(x => (string)x["TopicTranslationKey"]), global.Select(x => (string)x["topicTranslationKey"]));
            // Patients get only the practice news without a MediaFilePath; the next assertion
            // proves the settings contain at least one media entry, so the filter really removes
            // something.
            var textNews = newsConf["PraxisNews"].AsArray().Where(x => x["MediaFilePath"] == null).ToList();
            Assert.True(textNews.Count < newsConf["PraxisNews"].AsArray().Count);
            Assert.Equal(textNews.Select(x => (string)x["NewsHeaderTranslationKey"]), practice.Select(x => (string)x["newsHeaderTranslationKey"]));
            // pcnews is refused with 400 for a device session.
            Assert.Equal(HttpStatusCode.BadRequest, (await mService.SendAsync(HttpMethod.Get, "api/News/pcnews", device)).StatusCode);
        }

        [Fact]
        public async Task WaitingRoomTvGetsPracticeNewsFromTheConfiguredProviders()
        {
            // The news-search stand-in finds nothing, so the rotation goes on to the practice news; a media news waits
            // for the TV's end signal.
            using var host = new ServiceHost(root => WritePluginConf(root, conf =>
            {
                // Only the copied settings of the new host change; the shared service keeps its
                // own.
                conf["UIWaitingRoomOptions"]["AllowedNewsProviders"] = new JsonArray("BingNewsProviderService", "PraxisNewsProviderService");
                // The value is a TimeSpan string of two seconds.
                conf["UIWaitingRoomOptions"]["DisplayNewsBeforeSwitch"] = "00:00:02";
            }));
            var received = Channel.CreateUnbounded<JsonElement>();
            await using var tv = await host.ConnectAsync("wrservice", c => c.On<JsonElement>("OnDataResponse", x => received.Writer.TryWrite(x)));
            await tv.InvokeAsync("Login", "DEFAULT:" + DefaultEnv);

            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            JsonElement dataset;
            // Reads pushes until one shows TextNews: each MediaNews gets an end signal with its
            // mediaSrc, and other modes are skipped; ReadAsync throws after 30 seconds.
            while ((dataset = await received.Reader.ReadAsync(timeout.Token)).GetProperty("smartTVDisplayMode").GetString() != "TextNews")
            {
                if (dataset.GetProperty("smartTVDisplayMode").GetString() == "MediaNews")
                {
                    await tv.InvokeAsync("SendMediaEndSignal", "DEFAULT:" + DefaultEnv, dataset.GetProperty("mediaNewsEntry").GetProperty("mediaSrc").GetString());
                }
            }

            // Which practice news comes first depends on where the rotation stands.
            var newsConf = ReadJson(host.Root, "newsConf.json");
            // Each practice news header key is resolved through Languages de-DE; the assertion
            // only needs membership, so media entries in the list do no harm.
            var headers = newsConf["PraxisNews"].AsArray().Select(x => (string)newsConf["Languages"]["de-DE"][(string)x["NewsHeaderTranslationKey"]]);
            Assert.Contains(dataset.GetProperty("textNewsEntry").GetProperty("newsHeader").GetString(), headers);
            // The pattern matches "News…failed", "News… register failed" and "failed to load", so
            // any of them in the host log fails the test.
            Assert.DoesNotMatch(@"News\w*( register)? failed|failed to load", host.Log);
        }

        [Fact]
        public async Task LogoAndFlagsAreTheShippedDefaultsUntilAnUploadReplacesThem()
        {
            var shippedLogo = File.ReadAllBytes(Path.Combine(mService.Root, "ExternalResources", "logo.png"));
            // Before any upload, the logo is served byte for byte as the shipped file.
            Assert.Equal(shippedLogo, await GetImageAsync("api/ImageCenter/logo?" + Env));
            foreach (var lang in new[] { "de-DE", "en-EN" })
            {
                await GetImageAsync($"api/ImageCenter/flag?langCode={lang}&{Env}");
            }
            // Only a language with a flag gets a PNG; fr-FR gets 404.
            Assert.Equal(HttpStatusCode.NotFound, (await mService.Client.GetAsync($"api/ImageCenter/flag?langCode=fr-FR&{Env}")).StatusCode);

            // A QR PNG that the service draws, with a base64 id, serves as a valid image to
            // upload.
            var qr = await GetImageAsync("api/ImageCenter/genCode?id=" + Convert.ToBase64String(Encoding.UTF8.GetBytes("logo")) + "&" + Env);
            Assert.Equal(HttpStatusCode.OK, (await UploadAsync("api/ImageCenter/logo?" + Env, qr, "image/png")).StatusCode);

            Assert.Equal(qr, await GetImageAsync("api/ImageCenter/logo?" + Env));
            // The upload moves the previous logo into ExternalResources/Backups.
            Assert.Equal(shippedLogo, File.ReadAllBytes(Path.Combine(mService.Root, "ExternalResources", "Backups", "logo.png")));
            // A flag upload for an unknown language gets 404, and a text/plain content type gets
            // 415.
            Assert.Equal(HttpStatusCode.NotFound, (await UploadAsync($"api/ImageCenter/flag?langCode=fr-FR&{Env}", qr, "image/png")).StatusCode);
            Assert.Equal(HttpStatusCode.UnsupportedMediaType, (await UploadAsync("api/ImageCenter/logo?" + Env, qr, "text/plain")).StatusCode);
        }

        [Fact]
        public async Task QrCodeAndMissingPhysicianAvatarAreDrawn()
        {
            var first = await GetImageAsync("api/ImageCenter/genCode?id=" + Convert.ToBase64String(Encoding.UTF8.GetBytes("web-push-1")) + "&" + Env);
            var second = await GetImageAsync("api/ImageCenter/genCode?id=" + Convert.ToBase64String(Encoding.UTF8.GetBytes("web-push-2")) + "&" + Env);
            var avatar = await GetImageAsync("api/ImageCenter/physican?id=nobody&physicanName=Anna%20Muster&" + Env);

            // Dimensions come from the PNG header: 100×100 for a QR code and 192×192 for a drawn
            // avatar; different ids give different bytes.
            Assert.Equal((100, 100), PngSize(first));
            Assert.NotEqual(first, second);
            Assert.Equal((192, 192), PngSize(avatar));
        }

        [Fact]
        public async Task UploadedPhysicianImageIsMappedWhereNoneIsDrawn()
        {
            // A separate host has image generation turned off, so an unknown physician gets no
            // drawn avatar.
            using var host = new ServiceHost(root => WritePluginConf(root, conf => conf["PhysiciansConfig"]["GeneratePhysicianImageIfNotSet"] = false));
            var image = await GetImageAsync("api/ImageCenter/genCode?id=" + Convert.ToBase64String(Encoding.UTF8.GetBytes("dr-x")) + "&" + Env, host);

            // Before the upload, the route answers 400 instead of an image.
            Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.GetAsync("api/ImageCenter/physican?id=dr-x&physicanName=Max%20Muster&" + Env)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await UploadAsync("api/ImageCenter/physican?id=dr-x&physicanName=Max%20Muster&" + Env, image, "image/png", host)).StatusCode);

            Assert.Equal(image, await GetImageAsync("api/ImageCenter/physican?id=dr-x&physicanName=Max%20Muster&" + Env, host));
            // The upload records a mapping for dr-x in the host's pluginConf.json, with the path
            // of the stored file.
            var mapping = ReadJson(host.Root, "pluginConf.json")["PhysiciansConfig"]["PhysicianMappings"].AsArray().Single(x => (string)x["PhysicianID"] == "dr-x");
            Assert.Equal(image, File.ReadAllBytes((string)mapping["PhysicianImageFilePath"]));
        }

        [Fact]
        public async Task UploadedVideoIsServedByItsIdentAndTheCallSoundByItsFixedKey()
        {
            // Short byte contents uploaded as video/mp4; the second is longer, so the two can be
            // told apart.
            var video = Encoding.ASCII.GetBytes("\0\0\0\u0018ftypmp42 video");
            var longer = Encoding.ASCII.GetBytes("\0\0\0\u0018ftypmp42 longer video");
            // A media file whose name begins with another's ident keeps its own content.
            Assert.Equal(HttpStatusCode.OK, (await UploadAsync($"api/MediaCenter/media?{Env}&mediaFileIdent=intro-long", longer, "video/mp4")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await UploadAsync($"api/MediaCenter/media?{Env}&mediaFileIdent=intro", video, "video/mp4")).StatusCode);

            var served = await mService.Client.GetAsync($"api/MediaCenter/media?{Env}&mediaKey=intro");
            // The fixed key needs no upload; it is compared below with sounds/Alarm03.wav.
            var sound = await mService.Client.GetAsync($"api/MediaCenter/media?{Env}&mediaKey=mdwrAudio2023");

            Assert.Equal("video/mp4", served.Content.Headers.ContentType.MediaType);
            Assert.Equal(video, await served.Content.ReadAsByteArrayAsync());
            Assert.Equal(longer, await (await mService.Client.GetAsync($"api/MediaCenter/media?{Env}&mediaKey=intro-long")).Content.ReadAsByteArrayAsync());
            Assert.Equal(File.ReadAllBytes(Path.Combine(mService.Root, "ExternalResources", "sounds", "Alarm03.wav")), await sound.Content.ReadAsByteArrayAsync());
            Assert.Equal(HttpStatusCode.NotFound, (await mService.Client.GetAsync($"api/MediaCenter/media?{Env}&mediaKey=unknown")).StatusCode);
            // An image content type on the media route gets 415.
            Assert.Equal(HttpStatusCode.UnsupportedMediaType, (await UploadAsync($"api/MediaCenter/media?{Env}&mediaFileIdent=still", video, "image/png")).StatusCode);

            // A dynamic key (the file path in base64, as news and form links carry it) serves ExternalResources only.
            string DynamicKey(params string[] path) => Uri.EscapeDataString("mdDynKey-" + Convert.ToBase64String(Encoding.UTF8.GetBytes(Path.Combine(path))));
            var logo = await mService.Client.GetAsync($"api/MediaCenter/media?{Env}&mediaKey={DynamicKey(mService.Root, "ExternalResources", "logo.png")}");
            Assert.Equal(File.ReadAllBytes(Path.Combine(mService.Root, "ExternalResources", "logo.png")), await logo.Content.ReadAsByteArrayAsync());
            // A path under Settings gets 404 even though the file exists.
            Assert.Equal(HttpStatusCode.NotFound, (await mService.Client.GetAsync($"api/MediaCenter/media?{Env}&mediaKey={DynamicKey(mService.Root, "Settings", "srvConf.json")}")).StatusCode);
        }

        [Fact]
        public async Task DeviceGetsTheConfiguredFormTemplates()
        {
            var device = await mService.OpenDeviceSessionAsync("fhir-terminal");

            var files = (await mService.GetJsonAsync("api/Fhir/list", device))["files"].AsArray();

            // The form list must match these two templates in this order, each written as
            // fileName:formTemplateType.
            Assert.Equal(new[] { "D-IP7-02-2020:Xml", "MUSTER-Einverstandniserklarung-Rontgenuntersuchung:PrettyPDF" },
                files.Select(x => $"{x["fileName"]}:{x["formTemplateType"]}"));
            // Each url is a relative MediaCenter link that carries the environment query.
            Assert.All(files, x => Assert.StartsWith("/api/MediaCenter/media?" + Env, (string)x["url"]));
            // A patient session is refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await mService.SendAsync(HttpMethod.Get, "api/Fhir/list", await mService.OpenPatientSessionAsync(device))).StatusCode);
        }

        [Fact]
        public async Task UploadedPdfFormKeepsItsRecognisedTextBesideIt()
        {
            // Minimal PDF header and end marker bytes, enough for the PDF content type.
            var pdf = Encoding.ASCII.GetBytes("%PDF-1.1\n%%EOF\n");
            var device = await mService.OpenDeviceSessionAsync("fhir-terminal");

            // UploadFormAsync returns the stored file name that the response body carries.
            var pdfName = await UploadFormAsync(device, pdf, "application/pdf", "Pdf", "recognised text");
            var xmlName = await UploadFormAsync(device, Encoding.UTF8.GetBytes("<Questionnaire/>"), "application/xml", "Xml", null);

            var store = Path.Combine(mService.Root, "Settings", "FhirDocumentStore");
            Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(store, pdfName)));
            // The DocumentData text is stored beside the PDF under the same name with a .txt
            // extension.
            Assert.Equal("recognised text", File.ReadAllText(Path.Combine(store, Path.ChangeExtension(pdfName, ".txt"))));
            // Without DocumentData, only the XML file itself has its base name in the store.
            Assert.Equal(new[] { xmlName }, Directory.GetFiles(store, Path.GetFileNameWithoutExtension(xmlName) + "*").Select(Path.GetFileName));

            // Without a device session the document is refused and nothing is stored.
            var stored = Directory.GetFiles(store).Length;
            var refused = await mService.Client.PostAsync("api/Fhir/document?" + Env, new MultipartFormDataContent { { FilePart(pdf, "application/pdf"), "Document", "form" }, { new StringContent("Pdf"), "DocumentType" } });
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Equal(stored, Directory.GetFiles(store).Length);
        }

        private async Task<string> UploadFormAsync(Session device, byte[] document, string contentType, string documentType, string documentData)
        {
            // The part names are Document and DocumentType, and the file part has the name "form";
            // DocumentData is added only when given.
            var form = new MultipartFormDataContent { { FilePart(document, contentType), "Document", "form" }, { new StringContent(documentType), "DocumentType" } };
            if (documentData != null)
            {
                form.Add(new StringContent(documentData), "DocumentData");
            }
            var response = await mService.SendAsync(HttpMethod.Post, "api/Fhir/document?" + Env, device, form);
            var name = await response.Content.ReadAsStringAsync();
            // The response body is the assertion message, so a failure shows the server's text.
            Assert.True(response.IsSuccessStatusCode, name);
            return name;
        }

        private async Task<byte[]> GetImageAsync(string route, ServiceHost host = null)
        {
            // A null host means the shared service.
            var response = await (host ?? mService).Client.GetAsync(route);
            // A failed fetch reports the route, status code and body.
            Assert.True(response.IsSuccessStatusCode, $"{route}: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
            Assert.Equal("image/png", response.Content.Headers.ContentType.MediaType);
            return await response.Content.ReadAsByteArrayAsync();
        }

        private Task<HttpResponseMessage> UploadAsync(string route, byte[] content, string contentType, ServiceHost host = null)
        {
            // Upload routes take a single multipart part named fileContent.
            return (host ?? mService).Client.PostAsync(route, new MultipartFormDataContent { { FilePart(content, contentType), "fileContent", "upload" } });
        }

        private static ByteArrayContent FilePart(byte[] content, string contentType)
        {
            var file = new ByteArrayContent(content);
            file.Headers.ContentType = new MediaTypeHeaderValue(contentType);
            return file;
        }

        private static (int, int) PngSize(byte[] png)
        {
            // A PNG starts with an 8-byte signature followed by the IHDR chunk's length and type,
            // so width and height are the big-endian 32-bit values at offsets 16 and 20.
            return (BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
        }

        private static JsonNode ReadJson(string root, string settingsFile)
        {
            // Comments in the settings JSON are skipped; JsonNode.Parse would reject them by
            // default.
            return JsonNode.Parse(File.ReadAllText(Path.Combine(root, "Settings", settingsFile)), documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
        }

        /// <summary>The shared service's pluginConf.json, changed by <paramref name="change"/>, as a new host's settings.</summary>
        private void WritePluginConf(string root, Action<JsonNode> change)
        {
            // The copy always starts from the shared root, so each new host differs from the
            // shared service only by the one change.
            var conf = ReadJson(mService.Root, "pluginConf.json");
            change(conf);
            // The new root may not have a Settings directory yet; CreateDirectory does nothing if
            // it already exists.
            Directory.CreateDirectory(Path.Combine(root, "Settings"));
            File.WriteAllText(Path.Combine(root, "Settings", "pluginConf.json"), conf.ToJsonString());
        }
    }
}
