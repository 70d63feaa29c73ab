/*
 * Converts between the REST-layer models (the Rest* types) and the core and external transfer
 * objects (the eT* and ext* types), in both directions, as extension methods. Incoming request
 * data passes through ToDTO or ToTranslatedDTO before it reaches the core services. Results going
 * back out pass through ToRestModel or ToRestResponseModel. Nested members are converted by
 * chaining sibling methods: an appointment result converts each appointment, which converts its
 * patient's sex. Most enum mappings are explicit switches that send unlisted values to an unknown
 * or undefined member, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.News;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using syriRia.eTerminalService.ExternalAPI.Core;
using syriRia.eTerminalService.RestAPI.Controllers;
using syriRia.eTerminalService.RestAPI.Model.AdminToolModels;
using syriRia.eTerminalService.RestAPI.Model.SystemModels;
using syriRia.eTerminalService.Services.PatientNotificationService.Model;
using Microsoft.Extensions.Logging;

namespace syriRia.eTerminalService.RestAPI.Model
{
    /// <summary>
    /// Declares no fields; each method returns a new object built from its arguments, so nested
    /// parts are handled by calling the matching sibling extension method.
    /// </summary>
    public static class Converter
    {
        #region Model to DTO

        /// <summary>
        /// Produces a news entry already resolved to one language, so the result carries plain text
        /// instead of translation keys. The header, every topic name and every news text are read
        /// by indexing their translation maps with langCode, so each map must contain that code.
        /// </summary>
        public static eTNewsEntry ToTranslatedDTO(this RestAdminNewsPageEntry newsEntry, string envID, string langCode)
        {
            // The returned object is eTTranslatedPraxisNews, exposed through its base type
            // eTNewsEntry.
            return new eTTranslatedPraxisNews
            {
                EnvironmentID = envID,
                NewsDate = newsEntry.InfoBoxDate,
                NewsHeader = newsEntry.InfoBoxTranslations[langCode],
                NewsHexColorCode = newsEntry.InfoBoxBackgroundColor,
                Topics = newsEntry.Topics.Select(x =>
                    {
                        return new eTTranslatedNewsTopic
                        {
                            NewsTopic = x.TopicGroupTranslations[langCode],
                            News = x.News.Select(xN => new eTTranslatedNews()
                            {
                                EnvironmentID = envID,
                                Icon = "icon-info",
                                Topic = xN.TopicTranslations[langCode],
                                News = xN.NewsTranslations[langCode]
                            }).ToList()
                        };
                    })
                    .ToList()
            };
        }

        /// <summary>
        /// Maps the three known login modes one-to-one. ToRestModel on extLoginCodeMode is the
        /// reverse mapping, so these three values round-trip unchanged.
        /// </summary>
        public static extLoginCodeMode ToDTO(this RestLoginCodeKind codeKind)
        {
            switch (codeKind)
            {
                case RestLoginCodeKind.Plugin:
                    return extLoginCodeMode.Plugin;
                case RestLoginCodeKind.QRCode:
                    return extLoginCodeMode.QRCode;
                case RestLoginCodeKind.InitialsAndBirth:
                    return extLoginCodeMode.InitialsAndBirth;
                // Any other value, including an integer cast outside the enum, becomes
                // extLoginCodeMode.undefined.
                default:
                    return extLoginCodeMode.undefined;
            }
        }

        /// <summary>
        /// The timestamp is taken from the server's local clock at conversion time, not from the
        /// incoming message. Converting the same message twice gives two different times.
        /// </summary>
        public static eTFeedbackMessage ToDTO(this RestFeedbackMessage message)
        {
            return new eTFeedbackMessage()
            {
                Choice = message.Choice,
                Message = message.Message,
                DateTime = DateTime.Now,
            };
        }

        public static eTMessage ToDTO(this RestMessage message)
        {
            return new eTMessage()
            {
                Message = message.Message,
                TranslationKey = message.TranslationKey,
                MessageIdentifier = message.MessageIdentifier
            };
        }

        /// <summary>
        /// Delegates to the RestAppointment overload of ToDTO. Because that is an extension method,
        /// a null Appointment reaches it and fails when its first property is read.
        /// </summary>
        public static eTCheckinMessage ToDTO(this RestCheckinMessage message, string environmentID)
        {
            return new eTCheckinMessage()
            {
                Appointment = message.Appointment.ToDTO(environmentID)
            };
        }

        public static eTInteruptionReason ToDTO(this RestInteruptionReason reason)
        {
            // Several reasons collapse into one target value. Both server errors and timeouts
            // become GeneralServerError, so this mapping cannot be reversed.
            switch (reason)
            {
                case RestInteruptionReason.GeneralServerError:
                    return eTInteruptionReason.GeneralServerError;
                case RestInteruptionReason.RequestTimeout:
                    return eTInteruptionReason.GeneralServerError;
                case RestInteruptionReason.UserInputTimeout:
                    return eTInteruptionReason.UserInputTimeout;
                case RestInteruptionReason.CancelledByUser:
                    return eTInteruptionReason.CancelledByUser;
                // Default means the flow ended normally, so it maps to unknown.
                case RestInteruptionReason.Default:
                    return eTInteruptionReason.unknown;
                // Values not named above, such as an integer cast outside the enum, also become
                // unknown.
                default:
                    return eTInteruptionReason.unknown;
            }
        }

        /// <summary>
        /// Scope is always Full, whatever the token kind. Only the token string and its kind come
        /// from the input, and the kind goes through the RestAuthTokenKind mapping.
        /// </summary>
        public static eTAuthToken ToDTO(this RestAuthToken authToken)
        {
            return new eTAuthToken
            {
                AuthToken = authToken.AuthToken,
                Type = authToken.Kind.ToDTO(), //Patient, Device or API
                Scope = eTAPIScope.Full,
            };
        }

        /// <summary>
        /// Unlisted kinds become eTSessionType.unknown. Example: RestAuthTokenKind.Device gives
        /// eTSessionType.Device.
        /// </summary>
        public static eTSessionType ToDTO(this RestAuthTokenKind authTokenkind)
        {
            switch (authTokenkind)
            {
                case RestAuthTokenKind.PublicAPI:
                    return eTSessionType.PublicAPI;
                case RestAuthTokenKind.Device:
                    return eTSessionType.Device;
                case RestAuthTokenKind.Patient:
                    return eTSessionType.Patient;
                default:
                    return eTSessionType.unknown;
            }
        }

        /// <summary>
        /// Rebuilds a nested patient from the flat Patient* fields of the REST message. The issuer
        /// is fixed to "eTerminal", and the inner message goes through the RestMessage overload of
        /// ToDTO.
        /// </summary>
        public static eTInfoMessage ToDTO(this RestInfoMessage message)
        {
            return new eTInfoMessage
            {                
                AppointmentID = message.AppointmentID,
                ExternalDepartmentID = message.ExternalDepartmentID,
                Message = message.Message.ToDTO(),
                Issuer = "eTerminal",
                Patient = new eTPatient()
                {
                    ID = message.PatientID,
                    FirstName = message.PatientFirstName,
                    Name = message.PatientName,
                    Birth = message.PatientBirth,
                    Sex = message.PatientSex.ToDTO(),
                }
            };
        }

        public static eTSex ToDTO(this RestSex sex)
        {
            switch (sex)
            {
                case RestSex.Diverse:
                    return eTSex.Diverse;
                case RestSex.Male:
                    return eTSex.Male;
                case RestSex.Female:
                    return eTSex.Female;
                // An unknown sex and any value not listed both map to unknown.
                case RestSex.unknown:
                default:
                    return eTSex.unknown;
            }
        }

        /// <summary>
        /// Unlisted device kinds fall to the enum member spelled undefiend.
        /// </summary>
        public static eTDeviceClientType ToDTO(this RestAuthDeviceKind kind)
        {
            switch (kind)
            {
                case RestAuthDeviceKind.eTerminalClient:
                    return eTDeviceClientType.eTerminalClient;
                case RestAuthDeviceKind.AdminTool:
                    return eTDeviceClientType.AdminTool;
                case RestAuthDeviceKind.SmartTV:
                    return eTDeviceClientType.SmartTV;
                default:
                    return eTDeviceClientType.undefiend;
            }
        }

        /// <summary>
        /// Rebuilds the nested patient from the flat Patient* fields and stamps the appointment
        /// with the caller's environmentID. The sex goes through the RestSex mapping.
        /// </summary>
        public static eTAppointment ToDTO(this RestAppointment appointment, string environmentID)
        {
            return new eTAppointment
            {
                EnvironmentID = environmentID,
                ExternalDepartmentID = appointment.ExternalDepartmentID,
                Patient = new eTPatient
                {
                    ID = appointment.PatientID,
                    FirstName = appointment.PatientFirstName,
                    Name = appointment.PatientName,
                    Birth = appointment.PatientBirth,
                    Sex = appointment.PatientSex.ToDTO(),
                    LastCardReadDate = appointment.PatientLastCardReadDate,
                },
                AppointmentID = appointment.AppointmentID,
                AppointmentNote = appointment.AppointmentNote,                            
                PhysicianID = appointment.PhysicianID,
                PhysicianName = appointment.PhysicianName,               
                ExaminationID = appointment.ExaminationID,
                Examination = appointment.Examination,                
                FromVisitDatetime = appointment.FromVisitDatetime,
                ToVisitDatetime = appointment.ToVisitDatetime,
                                
                SurgeryRoomID = null,
                SurgeryRoomName = null,
                SurgeryRoomDescriptionTranslationKey = null,

                WaitingRoomID = appointment.WaitingRoomID,
                WaitingRoomName = appointment.WaitingRoomName,
                WaitingRoomDescriptionTranslationKey = null
            };
        }

        #endregion

        #region DTO to Model

        /// <summary>
        /// Reverses the RestLoginCodeKind mapping. Unlisted values become
        /// RestLoginCodeKind.undefiend.
        /// </summary>
        public static RestLoginCodeKind ToRestModel(this extLoginCodeMode codeMode)
        {
            switch (codeMode)
            {
                case extLoginCodeMode.Plugin:
                    return RestLoginCodeKind.Plugin;
                case extLoginCodeMode.QRCode:
                    return RestLoginCodeKind.QRCode;
                case extLoginCodeMode.InitialsAndBirth:
                    return RestLoginCodeKind.InitialsAndBirth;
                default:
                    return RestLoginCodeKind.undefiend;
            }
        }

        /// <summary>
        /// All the work happens in the RestAdminToolSettings constructor. This wrapper only lets
        /// the conversion be written in the same extension style as the others.
        /// </summary>
        public static RestAdminToolSettings ToRestModel(this eTFullServerConfig serverConfig, string configStateID, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            return new RestAdminToolSettings(serverConfig, configStateID, getTranslations, eTPluginMetaInfos);
        }

        /// <summary>
        /// A null session gives null instead of a token. Otherwise the token is always tagged as a
        /// Device token.
        /// </summary>
        public static RestSessionToken ToRestDeviceModel(this eTSession session)
        {
            if (session == null)
                return null;
            return new RestSessionToken
            {
                Kind = RestAuthTokenKind.Device,
                AuthToken = session.AuthToken
            };
        }

        /// <summary>
        /// Same shape as the device variant, but tagged Patient. There is no null check here, so
        /// the caller must pass a session.
        /// </summary>
        public static RestSessionToken ToRestPatientModel(this eTSession session)
        {
            return new RestSessionToken
            {
                Kind = RestAuthTokenKind.Patient,
                AuthToken = session.AuthToken
            };
        }

        /// <summary>
        /// DefaultLanguage is the code of the first language flagged IsDefault, or null when none
        /// is flagged. Example: languages [de (default), en] give "de"; with two flagged, the
        /// earlier one wins.
        /// </summary>
        public static RestCustomerInfo ToRestModel(this eTCustomerInfo info)
        {
            return new RestCustomerInfo()
            {
                CustomerLogoURL = info.CustomerLogoURL,
                CustomerName = info.CustomerName,
                DefaultLanguage = info.SupportedLanguages.Where(x => x.IsDefault == true).Select(x => x.LanguageCode).FirstOrDefault(),                
                SupportedLanguages = info.SupportedLanguages.Select(x => x.ToRestModel()),                
            };
        }

        public static RestSex ToRestModel(this eTSex sex)
        {
            switch (sex)
            {
                case eTSex.Diverse:
                    return RestSex.Diverse;
                case eTSex.Male:
                    return RestSex.Male;
                case eTSex.Female:
                    return RestSex.Female;
                // The reverse mapping sends both unknown and any unlisted value to unknown.
                case eTSex.unknown:
                default:
                    return RestSex.unknown;
            }
        }

        public static RestInfoMessageResponse ToRestModel(this eTInfoMessageResult messageResult)
        {
            return new RestInfoMessageResponse()
            {
                HeaderTranslationKey = messageResult.HeaderTranslationKey,
                InfoTranslationKey = messageResult.InfoTranslationKey,                
                WasSuccessfull = messageResult.WasSuccessfull,
                AllowMoreMessages = messageResult.AllowMoreMessages,
            };
        }

        /// <summary>
        /// The source property LogoURl is exposed to clients as LanguageLogoURL.
        /// </summary>
        public static RestLanguage ToRestModel(this eTLanguage language)
        {
            return new RestLanguage
            {
                LanguageCode = language.LanguageCode,
                TranslationKey = language.TranslationKey,
                LanguageLogoURL = language.LogoURl
            };
        }

        /// <summary>
        /// Flattens the UI configuration for the client. LoginConfig, its InitialsConfig and
        /// DSGVOUIConfig are dereferenced directly, so all three must be non-null. Only
        /// InputTypeSpecificConfig is allowed to be null.
        /// </summary>
        public static RestUIConfig ToRestModel(this eTUIConfig info)
        {
            // Read once into a local so that the nested DSGVO block below can use it repeatedly.
            var dsgvoUIConfig = info.DSGVOUIConfig;
            // EnableEForms is always sent as false, regardless of the source config.
            var uiResult =  new RestUIConfig
            {
                EnableNewsTicker = info.EnableNewsTicker,               
                ShowCustomerFeedbackPage = info.ShowCustomerFeedbackPage,
                ShowNewsTab = info.ShowNewsTab,
                EnableEForms = false,
                CustomerQuestionOptions = info.CustomerQuestionOptions.Select(x => new RestRadioOption()
                { TranslationKey = x.TranslationKey, MessageIdentifier = x.MessageIdentifier }),
                ExtendedSupportInfo = info.ExtendedSupportInfoLines == null || info.ExtendedSupportInfoLines.Count() <= 0 ? "No Server infos found" : string.Join(Environment.NewLine, info.ExtendedSupportInfoLines),
                LoginConfig = new RestLoginConfig()
                {
                    ShowLoginByInitials = info.LoginConfig.AllowInitialsMode,
                    ShowLoginByQRCode = info.LoginConfig.AllowQRCodeMode,
                    ShowLoginByCardReader = info.LoginConfig.AllowExternalCardReaderMode,
                    InitialsConfig = new RestInitialsConfig()
                    {
                        InputType = info.LoginConfig.InitialsConfig.InputType,
                        InputTypeSpecificConfig = info.LoginConfig.InitialsConfig.InputTypeSpecificConfig?.ToRestModel()
                    }
                },
                ShowAppointmentNote = info.ShowAppointmentNote,
                ShowCreateAdhocAppointmentPage = info.ShowCreateAdhocAppointmentPage,
                ExternalAppointmentiFrameURL = info.ExternalAppointmentiFrameURL,
                OpenExternalAppointmentiFrameShowOnHomeScreenAsTab = info.OpenExternalAppointmentiFrameShowOnHomeScreenAsTab,
                ExternalAppointmentiFrameShowOptions = info.ExternalAppointmentiFrameShowOptions,
                HideSexForAdhocAppointment = info.HideSexForAdhocAppointment,
                MaxAllowedUserInfoMessagesPerPatientSession = info.MaxAllowedUserInfoMessagesPerPatientSession,
                MaxInfoMessageLength = info.MaxInfoMessageLenght,
                MaxInfoMessageLengthInfoTranslationKey = info.MaxInfoMessageLengthInfoTranslationKey,
                UseLargeFontAsDefault = info.UseLargeFontAsDefault,
                DSGVOUIConfig = new RestDSGVOUIConfig()
                {                     
                    DisplayDSGVO_Client = dsgvoUIConfig.DisplayDSGVO_Client,
                    OpenDSGVOInExtraTab = dsgvoUIConfig.OpenDSGVOInExtraTab,
                    HyperlinkTranslationKey = dsgvoUIConfig.HyperlinkTranslationKey,
                    ExternalDSGVOPDFiFrameURL = dsgvoUIConfig.ExternalDSGVOPDFiFrameURL,
                    DSGVOMarkdownText = string.IsNullOrEmpty(dsgvoUIConfig.ExternalDSGVOPDFiFrameURL) ? dsgvoUIConfig.DSGVOMarkdownText : null
                }
            };
            
            return uiResult;
        }

        /// <summary>
        /// Only the state's Key is exposed, as ID.
        /// </summary>
        public static RestSettingsState ToRestModel(this eTUIConfigState state)
        {
            return new RestSettingsState
            {
                ID = state.Key,
            };
        }       

        public static RestInitialsBaseConfig ToRestModel(this eTInitialsBaseConfig config)
        {
            return new RestInitialsBaseConfig
            {
                AllowedInitialsRegex = config.AllowedInitialsRegex,
                SupportedInitialsCount = config.SupportedInitialsCount,
                BirthPickerDefaultDate = config.BirthPickerDefaultDate,
                LoginUsesBirthOnly = config.LoginUsesBirthOnly,
                InitialsHeaderTranslationKey = config.InitialsHeaderTranslationKey,
                Examples = config.Examples,
            };
        }

        public static RestLocalisation ToRestModel(this eTLanguageTranslation lang)
        {
            return new RestLocalisation()
            {
                LangCode = lang.LanguageCode,
                Translations = lang.Translations
            };
        }

        /// <summary>
        /// Checks the NewsType string against the class name eTPraxisNews before casting. Any other
        /// type yields an object whose fields are all null, not a null result. The explicit cast
        /// depends on NewsType matching the runtime type; otherwise it throws InvalidCastException.
        /// </summary>
        public static RestPraxisNews ToRestModel(this eTNewsEntry news)
        {
            eTPraxisNews praxisNews = news.NewsType == nameof(eTPraxisNews) ? (eTPraxisNews)news : null;


            return new RestPraxisNews
            {
                NewsDate = praxisNews?.NewsDate,
                NewsHeaderTranslationKey = praxisNews?.NewsHeaderTranslationKey,
                NewsHexColorCode = praxisNews?.NewsHexColorCode,
                Topics = praxisNews != null ?  praxisNews.Topics.Select(x => x.ToRestModel()) : null
            };
        }

        /// <summary>
        /// News is a lazy projection, so each item is converted whenever the sequence is
        /// enumerated.
        /// </summary>
        public static RestTopicNews ToRestModel(this eTNewsTopic newsTopic)
        {
            return new RestTopicNews
            {
                NewsTopicTranslationKey = newsTopic.NewsTopicTranslationKey,
                News = newsTopic.News.Select(x => x.ToRestModel())
            };
        }

        public static RestPhysican ToRestModel(this eTPhysican physican)
        {
            return new RestPhysican
            {
                PhysicianID = physican.PhysicianID,
                PhysicianName = physican.PhysicianName,
            };
        }
        
        public static RestRoom ToRestModel(this eTRoomEntry roomEntry)
        {
            return new RestRoom
            {
                RoomID = roomEntry.RoomID,
                RoomName = roomEntry.RoomName,
                RoomWalkDescription = roomEntry.RoomWalkDescription
            };
        }

        public static RestNews ToRestModel(this eTNews news)
        {
            return new RestNews
            {
                Icon = news.Icon,
                TopicTranslationKey = news.TopicTranslationKey,
                NewsTranslationKey = news.NewsTranslationKey
            };
        }

        /// <summary>
        /// The description translation key is renamed to WaitingRoomTranslationKey on the REST
        /// side.
        /// </summary>
        public static RestWaitingRoom ToRestModel(this eTEnvironmentRoomEntry room)
        {
            return new RestWaitingRoom()
            {
                WaitingRoomID = room.WaitingRoomID,
                WaitingRoomName = room.WaitingRoomName,
                WaitingRoomTranslationKey = room.WaitingRoomDescriptionTranslationKey
            };
        }

        /// <summary>
        /// The appointment body is always converted, even when creation failed, so Patient and
        /// Message must be non-null in every state. WasSuccessfull is true only for state Created.
        /// </summary>
        public static RestAdhocAppointmentResponse ToRestResponseModel(this eTAdhocAppointment appointmentResult)
        {
            return new RestAdhocAppointmentResponse
            {
                AdhocAppointment = appointmentResult.ToRestModel(),

                HeaderTranslationKey = appointmentResult.HeaderTranslationKey,
                InfoTranslationKey = appointmentResult.InfoTranslationKey,
                WasSuccessfull = appointmentResult.State == eTAdhocAppointmentState.Created,
            };
        }

        /// <summary>
        /// Flattens the nested patient and message into flat REST fields. The sex is mapped back
        /// through the eTSex overload.
        /// </summary>
        public static RestAdhocAppointment ToRestModel(this eTAdhocAppointment appointment)
        {
            return new RestAdhocAppointment()
            {
                ExternalDepartmentID = appointment.ExternalDepartmentID,
                PatientFirstName = appointment.Patient.FirstName,
                PatientName = appointment.Patient.Name,
                PatientBirth = appointment.Patient.Birth,
                PatientSex = appointment.Patient.Sex.ToRestModel(),
                CurrentActiveGreetingsTranslationKey = appointment.Patient.CurrentActiveGreetingsTranslationKey,
                MessageIdentifier = appointment.Message.MessageIdentifier,
                MessageTranslationKey = appointment.Message.TranslationKey,
                Message = appointment.Message.Message,
                WaitingRoomName = appointment.WaitingRoomName,
                WaitingRoomDescriptionTranslationKey = appointment.WaitingRoomDescriptionTranslationKey,
            };
        }

        /// <summary>
        /// The appointment is converted with the logger, which the physician avatar URL builder
        /// needs. A SmartTV register info object is always produced, even when the result has no
        /// SmartTVCallInfo.
        /// </summary>
        public static RestCheckinResponse ToRestModel(this eTCheckinResult result, ILogger logger)
        {
            return new RestCheckinResponse
            {
                Appointment = result.Appointment.ToRestModel(logger),
                 
                ResponseTranslationKey  = result.ResponseTranslationKey,
                WasSuccessfull = result.WasSuccessfull,
                SmartTVCallRegisterInfo = result.SmartTVCallInfo.ToRestModel(result.SmartTVWebPushRegisterCodeUrl)
            };
        }

        /// <summary>
        /// Always returns a new object despite the nullable return type. With a null input,
        /// CallDisplayText is null but WebPushImageUrl is still set from webPushUrl.
        /// </summary>
        public static RestSmartTVCallRegisterInfo? ToRestModel(this eTSmartTVCallRegisterInfo? result, string webPushUrl)
        {
            return new RestSmartTVCallRegisterInfo()
            {
                CallDisplayText = result?.Combined,
                WebPushImageUrl = webPushUrl
            };
        }

        /// <summary>
        /// appointmentResult is read before the conditional, so it must be non-null. A failed
        /// result gives an empty list rather than null. A successful one needs a non-null
        /// Appointments, which is converted eagerly with ToList.
        /// </summary>
        public static RestAppointmentResponse ToRestResponseModel(this eTAppointmentResult appointmentResult, ILogger logger)
        {
            return new RestAppointmentResponse
            {
                Appointments = appointmentResult.WasSuccessfull ? appointmentResult?.Appointments.Select(x => x.ToRestModel(logger)).ToList() : new List<RestAppointment>(),
                SuggestedAction = appointmentResult.SuggestedAction,

                HeaderTranslationKey = appointmentResult.HeaderTranslationKey,
                InfoTranslationKey = appointmentResult.InfoTranslationKey,                
                InfoA = appointmentResult.InfoA,
                WasSuccessfull = appointmentResult.WasSuccessfull,
            };
        }

        /// <summary>
        /// A null result or a null SendResults both give a null SendResults dictionary. The keys
        /// are kept as they are.
        /// </summary>
        public static RestLoginNotificationResponse ToRestResponseModel(this eTPatientNotificationResult notificationResult, ILogger logger)
        {
            var result = new RestLoginNotificationResponse()
            {
                SendResults = notificationResult?.SendResults?.ToDictionary(x => x.Key, x => new RestPatientNotificationStatus()
                {
                    Status = (RestPatientNotificationSendStatus)x.Value.Status,
                    StatusDetails = x.Value.StatusDetails
                })
            };
            return result;
        }

        /// <summary>
        /// Flattens the nested patient. Patient must be non-null, and the sex is mapped through the
        /// eTSex overload.
        /// </summary>
        public static RestAppointment ToRestModel(this eTAppointment appointment, ILogger logger)
        {
            return new RestAppointment
            {
                PatientID = appointment.Patient.ID,
                PatientFirstName = appointment.Patient.FirstName,
                PatientName = appointment.Patient.Name,                
                PatientBirth = appointment.Patient.Birth,
                PatientSex = appointment.Patient.Sex.ToRestModel(),
                PatientLastCardReadDate = appointment.Patient.LastCardReadDate,
                ShowPatientCardInformation =  appointment.Patient.ShouldDisplayCardInformation && appointment.Patient.PVSNeedsCard,
                ShowPatientCardExpiredAnimation = appointment.Patient.ShowPatientCardExpiredAnimation && appointment.Patient.PVSNeedsCard,                
                PatientCardInformationTranslationKey = appointment.Patient.CardDisplayInformationTranslationKey,
                CurrentActiveGreetingsTranslationKey = appointment.Patient.CurrentActiveGreetingsTranslationKey,
                ExaminationID = appointment.ExaminationID,
                Examination = appointment.Examination,
                PhysicianID = appointment.PhysicianID,
                PhysicianName = appointment.PhysicianName,
                PhysicanAvatarURL = ImageCenterController.TryCreatePhysicanAvatarURL(appointment.EnvironmentID, appointment.PhysicianID, appointment.PhysicianName, logger),
                FromVisitDatetime = appointment.FromVisitDatetime,
                ToVisitDatetime = appointment.ToVisitDatetime,
                AppointmentID = appointment.AppointmentID,
                ExternalDepartmentID = appointment.ExternalDepartmentID,
                AppointmentNote = appointment.AppointmentNote,
                WaitingRoomID = appointment.WaitingRoomID,
                WaitingRoomName = appointment.WaitingRoomName,
                WaitingRoomDescriptionTranslationKey = appointment.WaitingRoomDescriptionTranslationKey
            };
        }

        /// <summary>
        /// An extension method can be invoked on a null sequence, which is why the null check is
        /// needed. The list is filled only when environment mode is on and entries exist. Example:
        /// isEnvMode false with three entries gives an empty list, not null.
        /// </summary>
        public static RestEnvironmentResponse ToRestResponseModel(this IEnumerable<eTEnvironmentEntry> environmentEntries, bool isEnvMode)
        {
            return new RestEnvironmentResponse
            {
                EnvironmentModeEnabled = isEnvMode,
                Environments = isEnvMode && environmentEntries != null ? environmentEntries.Select(x => x.ToRestModel()).ToList() : new List<RestEnvironmentEntry>()
            };
        }

        /// <summary>
        /// Copies the three identifying fields one-to-one; no other environment data reaches the
        /// client.
        /// </summary>
        public static RestEnvironmentEntry ToRestModel(this eTEnvironmentEntry environment)
        {
            return new RestEnvironmentEntry()
            {
                EnvironmentID = environment.EnvironmentID,
                DepartmentID = environment.DepartmentID,
                DepartmentDisplayName = environment.DepartmentDisplayName
            };
        }

        #endregion
    }
}
