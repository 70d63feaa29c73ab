using RestFeedbackOption = syriRia.eTerminalService.Core.Model.eTFeedbackMessageOption;

namespace syriRia.eTerminalService.RestAPI.Model
{
    /// <summary>
    /// Represents a rest model for a feedback message.
    /// </summary>
    public class RestFeedbackMessage
    {
        /// <summary>
        /// The feedback choice selected by the customer.
        /// </summary>
        public RestFeedbackOption Choice { get; set; }
        /// <summary>
        /// Gets or sets the feedback message entered by the customer.
        /// </summary>
        public string Message { get; set; }

    }
}
