using System.Collections.Generic;
using RestSuggestedAction = syriRia.eTerminalService.Core.Model.eTSuggestedAction;

namespace syriRia.eTerminalService.RestAPI.Model
{
    /// <summary>
    /// Represents the response for find/get an appointment.
    /// </summary>
    public class RestAppointmentResponse
    {
        /// <summary>
        /// Gets or sets the collection of found multiple appointments for the patient.
        /// </summary>
        public IEnumerable<RestAppointment> Appointments { get; set; }
        /// <summary>
        /// Gets or sets the suggested action for the patient on the client after requesting an appointment.(e.g <see cref="RestSuggestedAction.ShowFeedbackPage"/>)
        /// </summary>
        public RestSuggestedAction SuggestedAction { get; set; }
        /// <summary>
        /// Gets or sets the optional header translation key to be shown on the client.
        /// </summary>
        public string HeaderTranslationKey { get; set; }
        /// <summary>
        /// Gets or sets the optional info translation key to be shown on the client as additional info.
        /// </summary>
        public string InfoTranslationKey { get; set; }
        /// <summary>
        /// Gets or sets the optional custom additional info on the client.
        /// </summary>
        public string InfoA { get; set; }
        /// <summary>
        /// Determines if the call was successfull.
        /// </summary>
        public bool WasSuccessfull { get; set; }
    }
}
