using Newtonsoft.Json;
using RestFormTemplateTypeEnum = syriRia.eTerminalService.Core.Model.eTFormTemplateTypeEnum;

namespace syriRia.eTerminalService.RestAPI.Model.Fhir
{
    /// <summary>
    /// Represents information about an eForms template from the Fhir service.
    /// </summary>
    public class RestEFormsTemplateInfoPP
    {
        /// <summary>
        /// Gets or sets the form id.
        /// </summary>
        [JsonProperty("id")]
        public int? Id { get; set; }
        /// <summary>
        /// Gets or sets the filename of the form template.
        /// </summary>
        [JsonProperty("filename")]
        public string FileName { get; set; }
        /// <summary>
        /// Gets or sets a Url of the form template to download it from.
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }
        /// <summary>
        /// Gets or sets a description of the form template.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets a document id pointing to the template in the questionnaire response.
        /// </summary>
        [JsonProperty("templateDocumentId")]
        public int? TemplateDocumentId { get; set; }
        /// <summary>
        /// Gets or sets the type of the form template.
        /// </summary>
        [JsonProperty("formTemplateType")]
        public RestFormTemplateTypeEnum FormTemplateType { get; set; }
    }
}
