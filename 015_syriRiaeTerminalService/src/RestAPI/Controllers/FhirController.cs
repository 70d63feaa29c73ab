/*
 * Serves two device endpoints under api/Fhir: one returns the questionnaire order for a device
 * session, and the other stores an uploaded document on disk. Each converts the query token to the
 * core token type and validates it as a device session before doing any work. Uploads get a random
 * name in the environment's FHIR document store directory. For PDFs that come with text data, that
 * text is saved beside the file with a .txt extension. The upload answers with the stored file's
 * name, or 404 if no file exists at the returned path.
 */
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Datalayer;
using syriRia.eTerminalService.RestAPI.Model;
using syriRia.eTerminalService.RestAPI.Model.Fhir;
using syriRia.eTerminalService.Services.FhirService;
using Microsoft.ApplicationInsights;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading.Tasks;
using static syriRia.eTerminalService.RestAPI.Controllers.Utility;
using RestFormTemplateTypeEnum = syriRia.eTerminalService.Core.Model.eTFormTemplateTypeEnum;
using Converter = syriRia.eTerminalService.RestAPI.Model.Converter;

namespace syriRia.eTerminalService.RestAPI.Controllers
{     
    [ApiController]
    [Route("api/[controller]")]
    public class FhirController : ControllerBase
    {
        private readonly ILogger<FhirController> _Logger;
        private readonly TelemetryClient _TelemetryLogger;
        private readonly IDataLayerService _DLService;
        private readonly IDepartmentsConfigDataLayer _Config;
        private readonly FhirService _FhirService;
        public FhirController(ILogger<FhirController> logger, TelemetryClient telemetryClient, IDepartmentsConfigDataLayer config, IDataLayerService dataLayerService, FhirService fhir)
        {
            this._Logger = logger;
            this._TelemetryLogger = telemetryClient;
            this._DLService = dataLayerService;
            this._Config = config;
            this._FhirService = fhir;
        }

        [HttpGet("list")]
        public RestEFormsOrderPP GetQuestionaireList([FromQuery] RestAuthToken deviceAuthToken)
        {
            eTAuthToken eTAuthToken = Converter.ToDTO(deviceAuthToken);
            // Validation runs before the order is fetched, with access logging turned on.
            _DLService.ValidateSessionThrowExIfNot(eTAuthToken, eTSessionType.Device, logAccess: true);
            RestEFormsOrderPP eFormsOrderPP = _FhirService.GetOrder(eTAuthToken);
            // Logging happens after retrieval so the returned order can be recorded under
            // RESPONSE_KEY next to the token.
            LogFunctionCall(_Logger, _TelemetryLogger, null, null, 0, null,Request.Path.Value, CreateFuncParams("deviceAuthToken", deviceAuthToken).CreateFuncParams("RESPONSE_KEY", eFormsOrderPP));
            return eFormsOrderPP;
        }

        [HttpPost("document")]
        public async Task<IActionResult> UploadDocument(String envID, [FromQuery] RestAuthToken deviceAuthToken, [FromForm] FhirFormFile fileContent)
        {
            _DLService.ValidateSessionThrowExIfNot(Converter.ToDTO(deviceAuthToken), eTSessionType.Device, logAccess: true);

            CheckUploadAllowed(fileContent);

            var storageDirectory = _Config.GetStorageDirectory(envID, eTTargetDirectory.FhirDocumentStore);

            // The "N" format gives 32 hex digits with no hyphens, so the base name has no
            // extension and does not reuse client input.
            var name = Guid.NewGuid().ToString("N");
            var fpDocument = Path.Combine(storageDirectory, $"{name}");
            var newFp = await RestUtility.StoreFileToDiskWithBackupAsync(fpDocument, fileContent.Document);
            // Only the file name goes back to the client, never the storage directory.
            var identWithExt = Path.GetFileName(newFp);

            // The text file is written only when the type is Pdf and DocumentData is non-empty.
            // Its name is the document path with the extension changed to .txt.
            if (fileContent.DocumentType == RestFormTemplateTypeEnum.Pdf && !String.IsNullOrEmpty(fileContent.DocumentData))
            {
                //store ocr file next to pdf to same folder
                var fpOCR = await RestUtility.StoreFileToDiskWithBackupAsync(Path.ChangeExtension(newFp, ".txt"), fileContent.DocumentData);
            }

            // The check is made on the path the storage helper returned, not on the one that was
            // requested.
            if (System.IO.File.Exists(newFp))
            {
                return Ok(identWithExt);
            }
            else
            {
                return NotFound();
            }
        }

        private bool CheckUploadAllowed(FhirFormFile file)
        {
            return true;
        }
    }   
}
