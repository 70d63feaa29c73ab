/*
 * Serves, accepts and generates the images an environment shows: the customer logo, language
 * flags, physician avatars and QR codes. The static helpers build relative URLs that point back at
 * this controller's GET actions, and other code can embed them in its output. The GET actions
 * resolve a file path from the data layer or department config and stream it, or render a PNG on
 * the fly with ZXing and ImageSharp. The POST actions validate the upload, store it through
 * RestUtility with a backup, and write the new path into the full config only when the path
 * changed. TryCreatePhysicanAvatarURL runs the same order of checks as GetPAvatar, so it hands out
 * an avatar URL only when the endpoint has a source to serve from.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Exceptions;
using syriRia.eTerminalService.Core.Model.Settings;
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Datalayer;
using Microsoft.ApplicationInsights;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.StaticFiles;
using System.Numerics;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp;
using SixLabors.Fonts;
using SixLabors.ImageSharp.Drawing.Processing;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.Drawing;
using System.Text;

namespace syriRia.eTerminalService.RestAPI.Controllers
{
    /// <summary>
    /// The route resolves to api/ImageCenter, which is the same prefix GetControllerBaseURL builds,
    /// so the static URL helpers and these actions stay in step.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    public class ImageCenterController : ControllerBase
    {
        #region Private Members
        private readonly ILogger<ImageCenterController> _Logger;
        private readonly TelemetryClient _TelemetryLogger;
        /// <summary>
        /// Per-environment settings: UI options, physician mappings and storage directories.
        /// </summary>
        private readonly IDepartmentsConfigDataLayer _Config;
        /// <summary>
        /// Source of customer info for reads, and of the full config that uploads load, edit and
        /// write back whole.
        /// </summary>
        private readonly IDataLayerService _DLService;

        /// <summary>
        /// The services come from dependency injection and are stored as given, with no null
        /// checks.
        /// </summary>
        public ImageCenterController(ILogger<ImageCenterController> logger, TelemetryClient telemetryClient, IDataLayerService dlService,
            IDepartmentsConfigDataLayer confService)
        {
            _Logger = logger;
            _TelemetryLogger = telemetryClient;
            _Config = confService;
            _DLService = dlService;
        }
        #endregion

        #region Public Static Members
        /// <summary>
        /// Example: envID "a b" gives "/api/ImageCenter/logo?envID=a+b", because
        /// WebUtility.UrlEncode turns a space into a plus.
        /// </summary>
        public static string GetCustomerLogoURL(string envID)
        {
            var baseURL = GetControllerBaseURL();
            return $"{baseURL}/logo?{GetEnvIDUrlPart(envID)}";
        }
        /// <summary>
        /// The doubled braces leave a literal {0} in the result for CreateFlagURL to fill later;
        /// envID is encoded here, but the language code filled in later is not.
        /// </summary>
        public static string GetFlagURLTemplate(string envID)
        {
            var baseURL = GetControllerBaseURL();
            return $"{baseURL}/flag?langCode={{0}}&{GetEnvIDUrlPart(envID)}";
        }
        /// <summary>
        /// The result is a finished URL, not a template. Its query keys must stay "id",
        /// "physicanName" and "envID", because model binding maps them onto GetPAvatar's parameter
        /// names.
        /// </summary>
        public static string GetPhysicanURLTemplate(string envID, string physicianID, string physicianName)
        {
            var baseURL = GetControllerBaseURL();
            return $"{baseURL}/physican?id={WebUtility.UrlEncode(physicianID)}&physicanName={WebUtility.UrlEncode(physicianName)}&{GetEnvIDUrlPart(envID)}";
        }
        /// <summary>
        /// The text is turned into UTF-8 bytes, then Base64, then URL-encoded, because Base64 can
        /// contain '+', '/' and '='. Example: "AB" gives "QUI=" and then "QUI%3D"; model binding
        /// decodes it back to "QUI=" for GetCodeUrlValue.
        /// </summary>
        public static string GetCodeUrl(string envID, string codeContent)
        {
            var baseURL = GetControllerBaseURL();
            var plainBytes = System.Text.Encoding.UTF8.GetBytes(codeContent);
            var base64CodeContent = Convert.ToBase64String(plainBytes);
            return $"{baseURL}/genCode?id={WebUtility.UrlEncode(base64CodeContent)}&{GetEnvIDUrlPart(envID)}";
        }
        /// <summary>
        /// Reverses GetCodeUrl's Base64 step. Invalid Base64 throws a FormatException, which
        /// GetCodeImage catches and turns into a BadRequest.
        /// </summary>
        private static string GetCodeUrlValue(string codeContentID)
        {
            var encodedDataAsBytes = Convert.FromBase64String(codeContentID);
            var returnValue = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
            return returnValue;
        }

        /// <summary>
        /// This method is static, so it has no injected services and pulls the config from the
        /// global service provider. It returns null when no image source is found or when anything
        /// throws.
        /// </summary>
        public static string TryCreatePhysicanAvatarURL(string envID, string physicanID, string physicanName, ILogger logger = null)
        {
            bool couldCreateURL = false;
            string generatedURL = null;

            try
            {
                // Requires AppContextService._ServiceProvider to be set before the first call.
                var config = AppContextService._ServiceProvider.GetService<IDepartmentsConfigDataLayer>();
                var envUIConfig = config.GetEnvUIConfig(envID);
                var envPhysicans = config.GetEnvPhysicans(envID);
                var envPhysicansImageDirecotry = config.GetStorageDirectory(envID, eTTargetDirectory.PhyiciansImageStore);
                var physiciansUIConfig = envUIConfig.PhysiciansUIConfig;

                //try set default
                var defaultEntry = envPhysicans?.Where(x => x.IsDefault)?.FirstOrDefault();

                //try get physicanID
                var physicanEntry = !string.IsNullOrEmpty(physicanID) ? envPhysicans.Where(x => x.PhysicianID == physicanID).FirstOrDefault() : null;

                //overwrite if enabled and physican is not valid
                if (physiciansUIConfig.OverwriteAllMissingMappingsWithDefault && physicanEntry is null)
                {
                    // With this option on, an unknown or empty ID falls back to the default entry,
                    // and that default may itself be null.
                    physicanEntry = defaultEntry;
                }

                //has mapped file
                var mappedFileExistsAndSet = physicanEntry != null && !string.IsNullOrEmpty(physicanEntry.PhysicianImageFilePath) && System.IO.File.Exists(physicanEntry.PhysicianImageFilePath);

                //try autoMap
                if (!mappedFileExistsAndSet && physiciansUIConfig.ShouldTryAutoMapPhysicianImagesIfNotSet && Directory.Exists(envPhysicansImageDirecotry))
                {
                    // The pattern "<id>.*" matches any extension, such as "p7.png" or "p7.jpg"; a
                    // null ID leaves the pattern ".*".
                    var possibleFile = Directory.GetFiles(envPhysicansImageDirecotry, physicanID + ".*");
                    var useFirstOfGeneratedFile = possibleFile?.FirstOrDefault();

                    // File.Exists returns false for null, so a search with no matches leaves the
                    // flag unset.
                    if (System.IO.File.Exists(useFirstOfGeneratedFile))
                    {
                        couldCreateURL = true;
                    }
                }

                //generation is enabled
                if (!couldCreateURL && !mappedFileExistsAndSet && physiciansUIConfig.GeneratePhysicianImageIfNotSet && !string.IsNullOrEmpty(physicanName))
                {
                    // Unlike GetPAvatar, generation only counts here when a name is given, since
                    // the initials are drawn from it.
                    couldCreateURL = true;
                }

                //direct file call is possible
                if (!couldCreateURL && mappedFileExistsAndSet)
                {
                    // The explicitly mapped file is checked last, matching GetPAvatar's priority;
                    // the URL built is the same whichever branch set the flag.
                    couldCreateURL = true;
                }

                if (couldCreateURL)
                {
                    // Which image is actually served is decided again by GetPAvatar on each
                    // request.
                    generatedURL = ImageCenterController.GetPhysicanURLTemplate(envID, physicanID, physicanName);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only when a logger was passed in, and the method then returns
                // null.
                logger?.LogError(ex, $"Could not handle phyicanImage-URLBuild-Request for EnvID: {envID}, PhysicanID: {physicanID}, PhysicanName: {physicanName}. See Details");
            }

            return generatedURL;
        }
        /// <summary>
        /// Example: envID "e1" and langCode "de" give
        /// "/api/ImageCenter/flag?langCode=de&amp;envID=e1".
        /// </summary>
        public static string CreateFlagURL(string envID, string langCode)
        {
            return string.Format(GetFlagURLTemplate(envID), langCode);
        }
        private static string GetEnvIDUrlPart(string envID)
        {
            return $"envID={WebUtility.UrlEncode(envID)}";
        }
        /// <summary>
        /// nameof yields "ImageCenterController", and stripping "Controller" leaves "ImageCenter".
        /// </summary>
        private static string GetControllerBaseURL()
        {
            return "/api/" + nameof(ImageCenterController).Replace("Controller", "");
        }
        #endregion

        #region Get
        [HttpGet("logo")]
        public IActionResult GetCLogo(string envID)
        {
            // The logo path comes from customer info. GetActionResult throws if the file is
            // missing, because OpenRead does not check first.
            var requestResult = _DLService.GetCustomerInfo(envID);
            var fp = requestResult.CustomerLogoFilePath; //config
            var returnValue = GetActionResult(fp);

            // The result object itself is passed under RESPONSE_KEY so that it is logged with the
            // call.
            var funcParams = Utility.CreateFuncParams("envID", envID)
                .CreateFuncParams("fp", fp)
                .CreateFuncParams("RESPONSE_KEY", returnValue);

            _Logger.LogFunctionCall(_TelemetryLogger, null, requestPath: this.Request.Path.Value, funcParams: funcParams);

            return returnValue;
        }
        [HttpGet("flag")]
        public IActionResult GetFLogo(string langCode, string envID)
        {
            // Languages are matched by exact, case-sensitive equality on LanguageCode.
            var dlResult = _DLService.GetCustomerInfo(envID).SupportedLanguages.Where(x => x.LanguageCode == langCode);
            var fp = dlResult.FirstOrDefault()?.LogoFilePath;
            // An unknown language, or a language with no logo path, returns 404 before any file
            // access.
            var returnValue = fp is null ? NotFound() : GetActionResult(fp);

            var funcParams = Utility.CreateFuncParams("envID", envID)
                .CreateFuncParams("fp", fp)
                .CreateFuncParams("RESPONSE_KEY", returnValue);

            _Logger.LogFunctionCall(_TelemetryLogger, null, requestPath: this.Request.Path.Value, funcParams: funcParams);

            return returnValue;
        }
        [HttpGet("physican")]
        public IActionResult GetPAvatar(string id, string physicanName, string envID)
        {
            // A null result means nothing has been found yet. Each later branch runs only while
            // the result is still null, which gives the order: auto-mapped file, then generated
            // avatar, then mapped file.
            IActionResult returnValue = null;
            Utility.ParamsData funcParams;

            try
            {
                //read env config
                var envUIConfig = _Config.GetEnvUIConfig(envID);
                var envPhysicans = _Config.GetEnvPhysicans(envID);
                var envPhysicansImageDirecotry = _Config.GetStorageDirectory(envID, eTTargetDirectory.PhyiciansImageStore);
                var physiciansUIConfig = envUIConfig.PhysiciansUIConfig;

                //try set default
                var defaultEntry = envPhysicans?.Where(x => x.IsDefault)?.FirstOrDefault();

                //try get physicanID
                var physicanEntry = !string.IsNullOrEmpty(id) ? envPhysicans.Where(x => x.PhysicianID == id).FirstOrDefault() : null;

                //overwrite if enabled and physican is not valid
                if (physiciansUIConfig.OverwriteAllMissingMappingsWithDefault && physicanEntry is null)
                {
                    physicanEntry = defaultEntry;
                }

                //has mapped file
                var mappedFileExistsAndSet = physicanEntry != null && !string.IsNullOrEmpty(physicanEntry.PhysicianImageFilePath) && System.IO.File.Exists(physicanEntry.PhysicianImageFilePath);

                //try autoMap
                if (!mappedFileExistsAndSet && physiciansUIConfig.ShouldTryAutoMapPhysicianImagesIfNotSet && Directory.Exists(envPhysicansImageDirecotry))
                {
                        // The same "<id>.*" pattern as in TryCreatePhysicanAvatarURL, so both
                        // agree on which files count as auto-mapped.
                        var possibleFile = Directory.GetFiles(envPhysicansImageDirecotry, id + ".*");

                    if (possibleFile != null && possibleFile.Length != 1)
                    {
                        _Logger.LogWarning("Found more than one match for physican. Use first match. ENV:" + envID + " -> Physican: " + id);
                    }

                    // Directory.GetFiles does not guarantee any order, so with several matches the
                    // file served is not fixed.
                    var useFirstOfGeneratedFile = possibleFile?.FirstOrDefault();

                    if (System.IO.File.Exists(useFirstOfGeneratedFile))
                    {
                        returnValue = GetActionResult(useFirstOfGeneratedFile);
                    }
                }

                //try generate image
                if (returnValue == null && !mappedFileExistsAndSet && physiciansUIConfig.GeneratePhysicianImageIfNotSet)
                {
                    // The name is split on spaces and only the first two words are used. Example:
                    // "Anna Maria Berg" gives the initials "AM". A null name gives null parts and
                    // empty avatar text.
                    var names = physicanName?.Split(" ");
                    var avatarStream = GeneratePhysicanAvatarAsCircle(names?.ElementAtOrDefault(0), names?.ElementAtOrDefault(1));
                    // The generated MemoryStream is handed to the FileStreamResult, which writes
                    // it out and disposes it.
                    returnValue = File(avatarStream, "image/png");
                }

                //try return actual image
                if (returnValue == null && mappedFileExistsAndSet)
                {
                    // Reached only when neither auto-mapping nor generation produced a result.
                    returnValue = GetActionResult(physicanEntry.PhysicianImageFilePath);
                }
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, $"Could not handle phyicanImage-Request for EnvID: {envID}, PhysicanID: {id}, PhysicanName: {physicanName}. See Details");
            }
            if (returnValue == null)
            {
                // Every failure, whether no source was found or an exception was thrown, ends as a
                // 400.
                returnValue = BadRequest();
            }

            funcParams = Utility.CreateFuncParams("envID", envID)
                .CreateFuncParams("id", id)
                .CreateFuncParams("physicanName", physicanName)
                .CreateFuncParams("envID", envID)
                .CreateFuncParams("RESPONSE_KEY", returnValue);

            _Logger.LogFunctionCall(_TelemetryLogger, null, requestPath: this.Request.Path.Value, funcParams: funcParams);

            return returnValue;
        }

        [HttpGet("genCode")]
        public IActionResult GetCodeImage(string id, string envID)
        {
            IActionResult returnValue = null;
            Utility.ParamsData funcParams;

            try
            {
                // Recovers the original text that GetCodeUrl encoded into the ID.
                var codeData = GetCodeUrlValue(id);

                var genCodeImageStream = GeneratCodeImage(codeData);
                // The PNG stream is returned as the response body, starting from position zero.
                returnValue = File(genCodeImageStream, "image/png");
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, $"Could not handle code-Request for EnvID: {envID}, Id: {id}. See Details");
            }

            if (returnValue == null)
            {
                returnValue = BadRequest();
            }

            funcParams = Utility.CreateFuncParams("id", id)
                .CreateFuncParams("RESPONSE_KEY", returnValue);

            _Logger.LogFunctionCall(_TelemetryLogger, null, requestPath: this.Request.Path.Value, funcParams: funcParams);

            return returnValue;
        }
        #endregion

        #region Upload
        [HttpPost("logo")]
        public async Task<IActionResult> UploadCLogo(string envID, [FromForm] IFormFile fileContent)
        {
            // This check throws instead of returning false, so a rejected upload stops before
            // anything is written to disk or config.
            CheckUploadAllowed(fileContent);

            var dlResult = _DLService.GetCustomerInfo(envID);
            var fp = dlResult.CustomerLogoFilePath; //config

            //save file to disk
            var newImageFilePath = await RestUtility.StoreFileToDiskWithBackupAsync(fp, fileContent);
            // When the stored path equals the configured one, the file was replaced in place and
            // the config does not need to change.
            var requestChangedToNewFile = fp != newImageFilePath;

            //only store to config if changed to new file
            if (requestChangedToNewFile)
            {
                //store new path to DB
                var token = eTAuthToken.CreateInternalUsage(envID);
                // The whole config is loaded with an internal token for this environment, one
                // field is changed, and the whole config is written back through ApplyNewConfig.
                var currentState = _DLService.GetFullConfig(token);
                currentState.EnvConfig.ClientConfig.UIOptions.CustomerLogoFilePath = newImageFilePath; //new value and save
                _DLService.ApplyNewConfig(token, currentState);
            }

            // A final existence check on the stored file decides between 200 and 404.
            if (System.IO.File.Exists(newImageFilePath))
            {
                return Ok();
            }
            else
            {
                return NotFound();
            }
        }
        [HttpPost("flag")]
        public async Task<IActionResult> UploadFLogo(string envID, string langCode, [FromForm] IFormFile fileContent)
        {
            CheckUploadAllowed(fileContent);

            var allLanguages = _DLService.GetCustomerInfo(envID).SupportedLanguages;
            // A flag can only be uploaded for a language that already exists, and the lookup
            // happens before any disk write.
            var targetLanguage = allLanguages.Where(x => x.LanguageCode == langCode).FirstOrDefault();

            if (targetLanguage is null)
            {
                return NotFound("Language not available create it first");
            }

            var fp = targetLanguage.LogoFilePath;

            //save file to disk
            var newImageFilePath = await RestUtility.StoreFileToDiskWithBackupAsync(fp, fileContent);
            var requestChangedToNewFile = fp != newImageFilePath;

            //only store to config if changed to new file
            if (requestChangedToNewFile)
            {
                //store new path to DB
                var token = eTAuthToken.CreateInternalUsage(envID);
                var currentState = _DLService.GetFullConfig(token);
                // A second lookup is made in the full config. If the language is missing there,
                // 404 is returned, and the file already stored on disk stays where it is.
                var languageConfigForLanguage = currentState.EnvConfig.ClientConfig.GetAllowedLanguage(langCode);
                if (languageConfigForLanguage != null)
                {
                    languageConfigForLanguage.FlagFilePath = newImageFilePath; //new value and save
                    _DLService.ApplyNewConfig(token, currentState);
                }
                else
                {
                    return NotFound("Language not available create it first");
                }
            }

            if (System.IO.File.Exists(newImageFilePath))
            {
                return Ok();
            }
            else
            {
                return NotFound();
            }
        }
        [HttpPost("physican")]
        public async Task<IActionResult> UploadPAvatar(string envID, string id, string physicanName, [FromForm] IFormFile fileContent)
        {
            CheckUploadAllowed(fileContent);

            //get settings
            var token = eTAuthToken.CreateInternalUsage(envID);
            var currentState = _DLService.GetFullConfig(token);
            var currPhysicanConf = currentState.EnvConfig.PluginConfig.PhysiciansConfig;
            var envPhysicansDirecotry = _Config.GetStorageDirectory(envID, eTTargetDirectory.PhyiciansImageStore);

            // The ID must be a bare file name. "a/b" gives the file name "b" and "../x" gives "x",
            // both different from the ID, and ".." itself is rejected, so each of these returns
            // 400. A null or empty ID passes this check.
            if (!string.IsNullOrEmpty(id) && (id != System.IO.Path.GetFileName(id) || id == ".."))
            {
                return BadRequest();
            }

            //save file to disk
            var newImageFilePath = await RestUtility.StoreFileToDiskWithBackupAsync(System.IO.Path.Combine(envPhysicansDirecotry, id ?? ""), fileContent);

            //get or create entry
            var pEntry = currPhysicanConf.PhysicianMappings.Where(x => x.PhysicianID == id).FirstOrDefault() ?? new eTPluginConfigFilePhysicanMapping();
            // The comparison is made before the entry is overwritten, so it reflects whether the
            // stored path really changed.
            var requestChangedToNewFile = pEntry.PhysicianImageFilePath != newImageFilePath;

            //fillEntry
            pEntry.PhysicianID = id;
            // A name already on the entry is kept; the supplied name only fills an empty one.
            pEntry.PhysicianName = string.IsNullOrEmpty(pEntry.PhysicianName) ? physicanName : pEntry.PhysicianName;
            pEntry.PhysicianImageFilePath = newImageFilePath;

            //only store to config if changed to new file
            if (requestChangedToNewFile)
            {
                //store new path to DB                
                AddOrReplacePhysicianMappings(currentState, pEntry);
                // Persists the updated mapping list together with the rest of the loaded config.
                _DLService.ApplyNewConfig(token, currentState);
            }

            if (System.IO.File.Exists(newImageFilePath))
            {
                return Ok();
            }
            else
            {
                return NotFound();
            }
        }
        #endregion

        #region Helper
        private IActionResult GetActionResult(string filePath)
        {
            // Throws if the file does not exist. The open stream passes to the FileStreamResult,
            // which disposes it after writing.
            var imageStream = System.IO.File.OpenRead(filePath);

            // The return value is ignored; if the extension is not in the provider's table,
            // contentType stays null.
            new FileExtensionContentTypeProvider().TryGetContentType(filePath, out string contentType);

            return File(imageStream, contentType);
        }
        /// <summary>
        /// Replaces by PhysicianID: every entry with the same ID is removed and pEntry is appended,
        /// so the list ends with one entry for that ID, placed last. The edit is made on a ToList
        /// copy, which is then assigned back. Nothing happens if any link in the config chain is
        /// null or the ID is empty.
        /// </summary>
        private void AddOrReplacePhysicianMappings(eTFullServerConfig currentState, eTPluginConfigFilePhysicanMapping pEntry)
        {
            var allPhysicans = currentState?.EnvConfig?.PluginConfig?.PhysiciansConfig?.PhysicianMappings?.ToList();

            if (allPhysicans != null && pEntry != null && !string.IsNullOrEmpty(pEntry.PhysicianID))
            {
                var physicanExist = allPhysicans.Where(x => x.PhysicianID == pEntry.PhysicianID);

                if (physicanExist != null)
                {
                    allPhysicans.RemoveAll(x => x.PhysicianID == pEntry.PhysicianID);
                }

                allPhysicans.Add(pEntry);

                currentState.EnvConfig.PluginConfig.PhysiciansConfig.PhysicianMappings = allPhysicans;
            }
        }
        /// <summary>
        /// Returns null for empty content; otherwise returns a PNG stream rewound to its start.
        /// </summary>
        private MemoryStream GeneratCodeImage(string codeContent, int width = 100, int height = 100)
        {
            if (string.IsNullOrEmpty(codeContent))
            {
                return null;
            }

            // ZXing renders the QR code as raw pixels at the requested size, with a zero margin so
            // no quiet zone is added around the code.
            var writer = new ZXing.BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.QrCode.QrCodeEncodingOptions
                {
                    Height = width,
                    Width = height,
                    Margin = 0
                }
            };

            var memoryStream = new MemoryStream();
            var pixelData = writer.Write(codeContent);

            // The raw pixel buffer is loaded as Bgra32 and encoded as PNG into the stream. The
            // image is disposed afterwards, but the stream stays open.
            using (SixLabors.ImageSharp.Image<Bgra32> image = SixLabors.ImageSharp.Image.LoadPixelData<Bgra32>(pixelData.Pixels, pixelData.Width, pixelData.Height))
            {
                image.SaveAsPng(memoryStream);
            }

            // The stream is rewound because the response reads from the current position.
            memoryStream.Position = 0;

            return memoryStream;
        }
        private MemoryStream GeneratePhysicanAvatarAsCircle(string firstName, string lastName)
        {
            var bgColor = SixLabors.ImageSharp.Color.ParseHex("#339966");
            // Takes the first letter of each name and upper-cases them. Example: "anna" and "berg"
            // give "AB". A null name adds nothing to the text.
            var avatarString = string.Format("{0}{1}", firstName?.ElementAtOrDefault(0), lastName?.ElementAtOrDefault(0)).ToUpper();

            // Uses the installed Arial if there is one. Otherwise it asks SkiaSharp for the family
            // name of its closest match to "Arial" and loads that family from SystemFonts, at 72
            // points and bold.
            var font = (SystemFonts.TryGet("Arial", out var arial) ? arial : SystemFonts.Get(SkiaSharp.SKTypeface.FromFamilyName("Arial").FamilyName)).CreateFont(72, FontStyle.Bold);

            var textOptions = new RichTextOptions(font)
            {
                TextAlignment = TextAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top
            };            

            var returnValue = new MemoryStream();

            // On a 192×192 canvas, the filled ellipse of diameter 192 at the centre touches every
            // edge, so only the corners stay transparent.
            using (var image = new Image<Rgba32>(192, 192))
            {
                var center = new System.Numerics.Vector2(image.Width / 2, image.Height / 2);
                textOptions.Origin = center;

                //clear image
                image.Mutate(x => x.Clear(SixLabors.ImageSharp.Color.Transparent));

                //inner circle
                image.Mutate(x => x.Fill(bgColor, new EllipsePolygon(center.X, center.Y, 192, 192)));

                //avatar letters
                image.Mutate(x => x.DrawText(textOptions, avatarString, SixLabors.ImageSharp.Color.WhiteSmoke));

                image.SaveAsPng(returnValue);
            }

            returnValue.Position = 0;

            return returnValue;
        }
        /// <summary>
        /// Only the declared content type is checked, not the bytes, and it must start with
        /// "image/" in any case, so "IMAGE/PNG" passes. The size limit is 10,000,000 bytes.
        /// </summary>
        private bool CheckUploadAllowed(IFormFile file)
        {
            var ret = true;

            if (!file.ContentType.StartsWith("image/", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new eTUnsupportedMediaException(file.ContentType);
            }

            //get request length               
            if (file.Length > 10 * 1000 * 1000)
            {
                // A file of exactly 10,000,000 bytes is still accepted; one byte more is rejected.
                throw new eTUnsupportedMediaException(file.ContentType, "Filesize is to large must be smaller than 10 MB");
            }

            return ret;
        }
        #endregion
    }
}
