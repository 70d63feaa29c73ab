using Microsoft.AspNetCore.Http;
using RestFormTemplateTypeEnum = syriRia.eTerminalService.Core.Model.eTFormTemplateTypeEnum;

namespace syriRia.eTerminalService.RestAPI.Model.Fhir
{
    /// <summary>
    /// Represents a form file from the Fhir service.
    /// </summary>
    public class FhirFormFile
    {
        /// <summary>
        /// Gets or sets the type of the document.
        /// </summary>
        public RestFormTemplateTypeEnum DocumentType { get; set; }
        /// <summary>
        /// Gets or sets the data of the document.
        /// </summary>
        public string DocumentData { get; set; }
        /// <summary>
        /// Gets or sets the document as an IFormFile
        /// </summary>
        public IFormFile Document { get; set; }
    }
}
