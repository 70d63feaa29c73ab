/*
 * Serves media files for an environment over HTTP and stores uploaded videos in that environment's
 * media store. A GET request turns a media key into a file path by trying four resolvers in turn:
 * the fixed patient-call key, the static key table, a dynamic key that carries a Base64-encoded
 * absolute path, and finally a lookup in the media store. An empty path gives 404; otherwise the
 * file is streamed back. The static link helpers build the relative URLs whose mediaKey values
 * this resolution understands. Upload checks the file's type and size, keeps the target inside the
 * media store, then writes the file.
 */
using syriRia.eTerminalService.RestAPI.Model;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.AspNetCore.Mvc;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using syriRia.eTerminalService.Core.Model;
using System.IO;
using System;
using System.Net;
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Core.Model.Exceptions;
using syriRia.eTerminalService.Datalayer;
using static syriRia.eTerminalService.RestAPI.Controllers.Utility;

namespace syriRia.eTerminalService.RestAPI.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class MediaCenterController : ControllerBase
    {
        /// <summary>
        /// GetMediaFilePathByFixedKey maps this key to the customer's patient-call audio path, and
        /// GetRelativPatientCallAudio puts it into links.
        /// </summary>
        private const string WaitingRoomPatientCallAudio_StaticMediaKey = "mdwrAudio2023";
        /// <summary>
        /// Marks a key whose remainder is a Base64-encoded absolute path, built by
        /// GetDynamicMediaKeyFromAbsoluteFilePath and reversed in
        /// GetMediaFilePathByDynamicMediaKey.
        /// </summary>
        private const string DynamicMediaKeyPrefix = "mdDynKey-";

        /// <summary>
        /// Maps static keys to paths relative to the external resources media root. Lookup is
        /// case-sensitive, so "pvscardanimation" finds nothing.
        /// </summary>
        static private Dictionary<string, string> _StaticMediaKeys = new Dictionary<string, string>()
        {
            { "PVSCARDANIMATION", "PVSCARDAnimation.mp4" }
        };

        private readonly ILogger<MediaCenterController> _Logger;
        private readonly TelemetryClient _TelemetryLogger;
        private readonly IDataLayerService _DLService;
        private readonly IDepartmentsConfigDataLayer _Config;

        public static string GetRelativPatientCallAudio(string envID)
        {
            // Yields "MediaCenter", the route segment that [controller] produces.
            var controllerName = "MediaCenterController".Replace("Controller", "");
            var tmpMediaKey = WaitingRoomPatientCallAudio_StaticMediaKey;
            string relativepath = $"/api/{controllerName}/media?envID={WebUtility.UrlEncode(envID)}&mediaKey={tmpMediaKey}";

            return relativepath;
        }

        /// <summary>
        /// Einfügen in eTMediaNews braucht relativen Pfad
        /// </summary>
        public static string GetRelativMediaLinkFromAbsoluteFilePath(string envID, string mediaFilePath)
        {
            var controllerName = "MediaCenterController".Replace("Controller", "");
            var tmpMediaKey = GetDynamicMediaKeyFromAbsoluteFilePath(mediaFilePath);
            string relativepath = $"/api/{controllerName}/media?envID={WebUtility.UrlEncode(envID)}&mediaKey={tmpMediaKey}";

            return relativepath;
        }

        public static string GetDynamicMediaKeyFromAbsoluteFilePath(string mediaFilePath)
        {
            // For example, a path becomes "mdDynKey-" followed by the Base64 text of that path, so
            // the GET endpoint can recover it without any lookup table.
            var tmpMediaKey = DynamicMediaKeyPrefix + Utility.Base64Encode(mediaFilePath);
            return tmpMediaKey;
        }



        public MediaCenterController(ILogger<MediaCenterController> logger, TelemetryClient telemetryClient, IDataLayerService dlService, IDepartmentsConfigDataLayer config)
        {
            _Logger = logger;
            _TelemetryLogger = telemetryClient;
            _DLService = dlService;
            _Config = config;
        }

        [HttpGet("media")]
        public IActionResult GetMedia(string envID, string mediaKey)
        {
            // Returns an empty string when no resolver finds a file.
            string filePath = GetMediaFilePath(mediaKey, envID);
            IActionResult actionResult = GetActionResult(filePath, mediaKey);

            // Logs the environment, the resolved path and the chosen result together with the
            // route.
            ParamsData data = CreateFuncParams("envID", envID).CreateFuncParams("fp", filePath).CreateFuncParams(RESPONSE_KEY, actionResult);
            LogFunctionCall(_Logger, _TelemetryLogger, route: Request.Path.Value, funcParams: data);

            return actionResult;
        }

        private IActionResult GetActionResult(string filePath, string key)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return NotFound();
            }

            // The stream is handed to the file result, which writes it to the response and
            // disposes of it.
            FileStream fileStream = System.IO.File.OpenRead(filePath);
            var provider = new FileExtensionContentTypeProvider();
            string contentType;
            // For example, ".mp4" gives "video/mp4". Unknown extensions fall back to
            // application/octet-stream.
            bool provied = provider.TryGetContentType(filePath, out contentType);
            if (!provied)
            {
                contentType = "application/octet-stream";
            }

            // The key becomes the download file name, and the final true enables range requests,
            // so media players can seek.
            return File(fileStream, contentType, key, true);
        }

        private string GetMediaFilePath(string mediaKey, string envID)
        {
            // in den fixed keys stecken alle aliase, welche fix an eine IKS geknüpft sind, es darf nicht abhängig vom App Type sein (Mdt vs WR)
            var fp = GetMediaFilePathByFixedKey(mediaKey, envID);
            
            // Runs only when the fixed key did not apply, so the fixed key always takes
            // precedence.
            if (string.IsNullOrEmpty(fp))
            {
                fp = GetMediaFilePathByStaticMediaKey(mediaKey);
            }

            //  relative media path is generated and used by backend
            if (string.IsNullOrEmpty(fp))
            {
                // Runs only after the fixed and static lookups found nothing.
                fp = GetMediaFilePathByDynamicMediaKey(mediaKey, envID);
            }

            // falls sich der aufruf über UploadMedia bezogen hat, liegt die folge mit dem mediaKey im Mediastore
            // an der stelle kann versucht werden diese zu finden wenn vorher nichts gefunden wurde
            if (string.IsNullOrEmpty(fp))
            {
                // Last resort: the key is treated as an identifier in the media store.
                fp = TryGetMediaFilePathFromMediaStore(mediaKey, envID);
            }

            return fp;
        }

        private string GetMediaFilePathByFixedKey(string mediaKey, string envID)
        {
            var result = "";

            if (mediaKey == WaitingRoomPatientCallAudio_StaticMediaKey)
            {
                // The customer's path is returned without an existence check, unlike the other
                // resolvers.
                result = _DLService.GetCustomerInfo(envID).PatientCallAudioFilePath;
            }

            return result;
        }

        private string GetMediaFilePathByStaticMediaKey(string mediaKey)
        {
            var result = "";

            // FirstOrDefault yields null for an unknown key, which IsNullOrEmpty treats like an
            // empty result.
            var relativmMediaPath = _StaticMediaKeys.Where(x => x.Key == mediaKey)
                .Select(x=>x.Value).FirstOrDefault();

            if (!string.IsNullOrEmpty(relativmMediaPath))
            {
                var tmpRootDir = syriRia.eTerminalService.Utility.GetExternalResourcesMediaRootDir();
                var fullPath = Path.Combine(tmpRootDir, relativmMediaPath);
                // A missing file leaves the result empty, so the next resolver still runs.
                if (System.IO.File.Exists(fullPath))
                {
                    result = fullPath;
                }
            }

            return result;
        }

        private string GetMediaFilePathByDynamicMediaKey(string mediaKey, string envID)
        {
            var result = "";

            if (mediaKey.StartsWith(DynamicMediaKeyPrefix))
            {
                var keyBase64Encoded = mediaKey.Replace(DynamicMediaKeyPrefix, "");
                // The decoded path is accepted only if the file exists and lies inside the
                // external resources root or this environment's media store.
                var absoluteFilePath = Utility.Base64Decode(keyBase64Encoded);

                // Only files inside ExternalResources (media, templates) or the environment's media
                // store are served.
                if(System.IO.File.Exists(absoluteFilePath) && (RestUtility.IsPathInsideDirectory(syriRia.eTerminalService.Utility.GetExternalResourcesRootDir(), absoluteFilePath)
                    || RestUtility.IsPathInsideDirectory(_Config.GetStorageDirectory(envID, eTTargetDirectory.MediaStore), absoluteFilePath)))
                {
                    result = absoluteFilePath;
                }
            }

            return result;
        }

        private string TryGetMediaFilePathFromMediaStore(string mediaKey, string envID)
        {
            var result = "";
            // The media key itself serves as the identifier for the media store lookup.
            var fp = RestUtility.TryGetFilePathFromMediaIdent(_Config, eTTargetDirectory.MediaStore, envID, mediaKey);
            if(System.IO.File.Exists(fp))
            {
                result = fp;
            }
            return result;
        }

        [HttpPost("media")]
        public async Task<IActionResult> UploadMedia(string envID, string mediaFileIdent, [FromForm] IFormFile fileContent)
        {
            // Throws eTUnsupportedMediaException instead of returning false, so the boolean result
            // is not used.
            CheckUploadAllowed(fileContent);

            var targetDirectoryPath = _Config.GetStorageDirectory(envID, eTTargetDirectory.MediaStore);
            // A null identifier combines to the directory itself, which then fails the prefix
            // check below.
            var fileTargetPath = Path.Combine(targetDirectoryPath, mediaFileIdent??"");
            // Normalizes the directory to end with exactly one separator, so a sibling directory
            // such as "MediaStore2" cannot pass the prefix test.
            var targetDirectoryFullPath = Path.GetFullPath(targetDirectoryPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // For example, the identifier "../x.mp4" resolves to a path outside the store and gets
            // 400 Bad Request.
            if (!Path.GetFullPath(fileTargetPath).StartsWith(targetDirectoryFullPath, StringComparison.Ordinal))
            {
                return BadRequest();
            }
            // The helper returns the path it actually wrote to.
            var writeToPath = await RestUtility.StoreFileToDiskWithBackupAsync(fileTargetPath, fileContent);

            // Success is confirmed by checking that a file exists at the written path.
            if (System.IO.File.Exists(writeToPath))
            {
                return Ok();
            }
            return NotFound();
        }

        private bool CheckUploadAllowed(IFormFile file)
        {
            // Checks the content type sent by the client: "video/mp4" passes, while "image/png"
            // throws.
            if (!file.ContentType.StartsWith("video/", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new eTUnsupportedMediaException(file.ContentType);
            }

            // The limit is 100,000,000 bytes, so a 100 MiB file (104,857,600 bytes) is rejected.
            if (file.Length > 100 * 1000 * 1000)
            {
                throw new eTUnsupportedMediaException(file.ContentType, "Filesize is to large must be smaller than 100 MB");
            }

            return true;
        }
    }
}
