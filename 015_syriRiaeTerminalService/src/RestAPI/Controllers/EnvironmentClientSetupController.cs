/*
 * Serves an HTTP GET that lists the active environments after checking the caller's tools auth
 * token. The token arrives as query parameters and is converted to a DTO before the data layer
 * checks it. The department-mode flag and environment list then come from the config service, and
 * the converter turns them into the response. The request is logged together with the response
 * before it is returned.
 */
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Datalayer;
using syriRia.eTerminalService.RestAPI.Model;
using Microsoft.ApplicationInsights;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Text.Json;
using Converter = syriRia.eTerminalService.RestAPI.Model.Converter;

namespace syriRia.eTerminalService.RestAPI.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class EnvironmentClientSetupController : ControllerBase
    {
        private readonly ILogger<EnvironmentClientSetupController> _Logger;
        private readonly TelemetryClient _TelemetryLogger;
        private readonly IDepartmentsConfigDataLayer _ConfigService;
        private readonly IDataLayerService _DLService;

        public EnvironmentClientSetupController(ILogger<EnvironmentClientSetupController> logger, TelemetryClient telemetryClient, IDepartmentsConfigDataLayer config, IDataLayerService dlService)
        {
            this._Logger = logger;
            this._TelemetryLogger = telemetryClient;
            this._ConfigService = config;
            this._DLService = dlService;
        }

        /// <summary>
        /// This method will return a list of all active environments available at this server.
        /// </summary>
        /// <param name="toolsAuthToken"></param>
        /// <returns></returns>
        [HttpGet("environments")]
        public RestEnvironmentResponse GetEnvironments([FromQuery] RestToolsAuthToken toolsAuthToken)
        {
            // The token must belong to an open session of its kind (device, patient or public API).
            var token = Converter.ToDTO(toolsAuthToken);
            // The result is ignored, so a bad session only stops the request if this call throws.
            _DLService.ValidateSessionThrowExIfNot(token, token.Type, true);

            // The flag is read fresh on each request and passed to the converter alongside the
            // environments.
            bool isDepMode = _ConfigService.IsDepartmentModeEnabled;
            var environments = _ConfigService.GetAllActiveEnvironments();

            RestEnvironmentResponse response = Converter.ToRestResponseModel(environments, isDepMode);

            // This runs after the response is built, so the response is logged under RESPONSE_KEY
            // next to the token. A failed validation skips this logging.
            Utility.LogFunctionCall(_Logger, _TelemetryLogger, requestPath: Request.Path.Value, paramsData: Utility.CreateFuncParams(Utility.CreateFuncParams("toolsAuthToken", toolsAuthToken), "RESPONSE_KEY", response)
                              );

            return response;
        }
    }
}
