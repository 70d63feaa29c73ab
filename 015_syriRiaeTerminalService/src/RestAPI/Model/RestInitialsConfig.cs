using System;
using System.Collections.Generic;
using RestInitialsControlType = syriRia.eTerminalService.Core.Model.eTInitialsControlType;

namespace syriRia.eTerminalService.RestAPI.Model
{
    /// <summary>
    /// Represents a rest model for the configuration of the iniitialsinput.
    /// </summary>
    public class RestInitialsConfig
    {
        /// <summary>
        /// Gets or sets the input type of the initials control.
        /// </summary>
        public RestInitialsControlType InputType { get; set; }
        /// <summary>
        /// Gets or sets the input type specific configuration.
        /// </summary>
        public RestInitialsBaseConfig InputTypeSpecificConfig { get; set; }
    }

    /// <summary>
    /// Represents a rest model for the base configuration of the iniitialsinput.
    /// </summary>
    public class RestInitialsBaseConfig
    {
        /// <summary>
        /// Gets or sets the regular expression pattern for allowed initials.
        /// </summary>
        public string AllowedInitialsRegex { get; set; }
        /// <summary>
        /// Gets or sets the count of supported initials.
        /// </summary>
        public int SupportedInitialsCount { get; set; }
        /// <summary>
        /// Gets or sets the initials header translation key.
        /// </summary>
        public string InitialsHeaderTranslationKey { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether only birth date should be used for login.
        /// </summary>
        public bool LoginUsesBirthOnly { get; set; }
        /// <summary>
        /// Gets or sets the default date for the birth date picker.
        /// </summary>
        public DateTime BirthPickerDefaultDate { get; set; }
        /// <summary>
        /// Gets or sets the collection of example initials.
        /// </summary>
        public IEnumerable<string> Examples { get; set; }
    }
}
