using System.Collections.Generic;
using RestExternalAppointmentiFrameShowOptions = syriRia.eTerminalService.Core.Model.eTExternalAppointmentiFrameShowOptions;

namespace syriRia.eTerminalService.RestAPI.Model
{
    /// <summary>
    /// Represents a rest model for the client UI config.
    /// </summary>
    public class RestUIConfig
    {
        /// <summary>
        /// Gets or sets a value indicating whether the news ticker is enabled. 
        /// </summary>
        public bool EnableNewsTicker { get; set; }
        /// <summary>
        /// Determines whether to show the customer feedback page. 
        /// </summary>
        public bool ShowCustomerFeedbackPage { get; set; }
        /// <summary>
        /// Indicates whether eForms is enabled in the waiting room panel.
        /// </summary>
        public bool EnableEForms { get; set; }
        /// <summary>
        /// Determines whether to show the appointment note. 
        /// </summary>
        public bool ShowAppointmentNote { get; set; }
        /// <summary>
        /// Determines wether to show the news tab. (shows various news/info)
        /// </summary>
        public bool ShowNewsTab { get; set; }
        /// <summary>
        /// Determines whether to show the page for creating ad hoc appointments.
        /// </summary>
        public bool ShowCreateAdhocAppointmentPage { get; set; }
        /// <summary>
        /// Gets or sets the maximum allowed user info messages per patient session.
        /// </summary>
        public int MaxAllowedUserInfoMessagesPerPatientSession { get; set; }
        /// <summary>
        /// Gets or sets the maximum length of an information message.
        /// </summary>
        public int MaxInfoMessageLength { get; set; }
        /// <summary>
        /// Gets or sets the translation key for the maximum info message length information.
        /// </summary>
        public string MaxInfoMessageLengthInfoTranslationKey { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether to use a large font as default.
        /// </summary>
        public bool UseLargeFontAsDefault { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether to hide the patient sex selection for ad hoc appointments.
        /// </summary>
        public bool HideSexForAdhocAppointment { get; set; }
        /// <summary>
        /// Gets or sets the URL for the external appointment iframe.
        /// </summary>
        public string ExternalAppointmentiFrameURL { get; set; }
        /// <summary>
        /// Indicates that instead of redirecting to iFrame it will still open eTerminal in a new tab.
        /// </summary>
        public bool OpenExternalAppointmentiFrameShowOnHomeScreenAsTab { get; set; }
        /// <summary>
        /// Indicates how the iFrame should be shown, iFrame, docked with max width, docked with min width
        /// </summary>
        public RestExternalAppointmentiFrameShowOptions ExternalAppointmentiFrameShowOptions { get; set; }
        /// <summary>
        /// Gets or sets the configuration for the login page.
        /// </summary>
        public RestLoginConfig LoginConfig { get; set; }
        /// <summary>
        /// Gets or sets the options for customer questions.
        /// </summary>
        public IEnumerable<RestRadioOption> CustomerQuestionOptions { get; set; }
        /// <summary>
        /// Gets or sets the configuration for the data protection governance.
        /// </summary>
        public RestDSGVOUIConfig DSGVOUIConfig { get; set; }
        /// <summary>
        /// Gets or sets the extended support information.
        /// </summary>
        public string ExtendedSupportInfo { get; set; }
    }
}
