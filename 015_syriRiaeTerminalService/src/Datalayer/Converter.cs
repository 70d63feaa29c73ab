/*
 * Maps between the external appointment-system interfaces and the internal eT models that the
 * terminal shows, and maps back for outgoing calls. Most converters are extension methods that
 * copy fields. Appointment and room conversions instead pass IDs and names through the caller's
 * resolveTranslations delegate, so room names and description keys come from that delegate rather
 * than from the source. The appointment-list converter also reads the environment UI config and
 * login settings to pick a suggested screen and message texts. Ad hoc conversions finish in
 * ResolveAdditonalStates, which adds the default ad hoc room texts, the message translation key
 * and header and info keys chosen by state.
 */
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.PublicAPI;
using syriRia.eTerminalService.ExternalAPI.Core;
using syriRia.eTerminalService.ExternalAPI.PVS;
using syriRia.eTerminalService.ExternalAPI.Term;
using System;
using System.Collections.Generic;
using System.Linq;

namespace syriRia.eTerminalService.Datalayer
{
    /// <summary>
    /// Holds only static extension and helper methods and keeps no state of its own; each call
    /// reads what it needs from its arguments and from the config layer passed in.
    /// </summary>
    public static class Converter
    {
        #region Int To Int

        /// <summary>
        /// Wraps a check-in result as a waiting-room entry, copying the appointment's room,
        /// physician and examination fields. result.Appointment is read without a null check, so it
        /// must be set. Department name and all three descriptions start empty.
        /// </summary>
        public static eTWaitingRoomPatientEntry ToWrEntry(this eTCheckinResult result, string departmentID)
        {
            return new eTWaitingRoomPatientEntry()
            {
                MetaData = result,
                AppointmentID = result.Appointment.AppointmentID,
                DepartmentID = departmentID,
                DepartmentName = "",
                ExaminationID = result.Appointment.ExaminationID,
                Examination = result.Appointment.Examination,
                Patient = result.Appointment.Patient,
                PhysicianID = result.Appointment.PhysicianID,
                PhysicianName = result.Appointment.PhysicianName,
                SurgeryRoomID = result.Appointment.SurgeryRoomID,
                SurgeryRoomName = result.Appointment.SurgeryRoomName,
                SurgeryRoomDescription = "",
                WaitingRoomID = result.Appointment.WaitingRoomID,
                WaitingRoomName = result.Appointment.WaitingRoomName,
                WaitingRoomDescription = "",
            };
        }

        /// <summary>
        /// Builds a waiting-room entry for an ad hoc appointment from the first configured ad hoc
        /// room; the appointment itself supplies only the patient. With no room config, every room,
        /// physician and examination field is null.
        /// </summary>
        public static eTWaitingRoomPatientEntry ToWrEntry(this eTAdhocAppointment result, string departmentID, IEnumerable<eTEnvironmentRoomEntry> adhocRoomConfigs, Func<IEnumerable<IRoom>> getExternalRooms)
        {
            // Only the first ad hoc room config is used; any later entries are ignored.
            var adhocRoom = adhocRoomConfigs.FirstOrDefault();
            if (adhocRoom != null)
            {
                // A room without a waiting-room ID is matched against the external rooms, and
                // getExternalRooms is called only in this case.
                if (String.IsNullOrEmpty (adhocRoom?.WaitingRoomID))
                {
                    var rooms = getExternalRooms()?.ToList();
                    // Prefers the external room whose name equals the configured waiting-room
                    // name, then falls back to the first external room. Example: config name "WR
                    // 2" with rooms "WR 1" and "WR 2" picks "WR 2"; with rooms "A" and "B" it
                    // picks "A"; with no rooms or a null list the ID stays null.
                    var room = rooms?.Where(x => x.RoomName == adhocRoom.WaitingRoomName).FirstOrDefault() ?? rooms?.FirstOrDefault();
                    // Writes the found ID into the config entry object itself, so if the same
                    // entry instance is passed again the lookup is skipped.
                    adhocRoom.WaitingRoomID = room?.RoomID;
                }
            }

            // The appointment ID is the current local time as text, in the current culture's
            // format. PhysicianName and DepartmentName are left at their defaults.
            return new eTWaitingRoomPatientEntry()
            {
                MetaData = result,
                AppointmentID = DateTime.Now.ToString(),
                DepartmentID = departmentID,
                ExaminationID = adhocRoom?.ExaminationID,
                Patient = result.Patient,
                PhysicianID = adhocRoom?.PhysicianID,
                SurgeryRoomID = adhocRoom?.SurgeryRoomID,
                SurgeryRoomName = adhocRoom?.SurgeryRoomName,
                SurgeryRoomDescription = "",
                WaitingRoomID = adhocRoom?.WaitingRoomID,
                WaitingRoomName = adhocRoom?.WaitingRoomName,
                WaitingRoomDescription = "",
            };
        }
        #endregion

        #region Int | Ext To Int
        /// <summary>
        /// Turns a check-in message into a check-in result. Success means only that the message
        /// carries an appointment. In that case the response key is the appointment's waiting-room
        /// description key; otherwise it is the environment's default error message key.
        /// </summary>
        public static eTCheckinResult ToIntResultModel(
            this eTCheckinMessage message,
            string environmentID,
            IDepartmentsConfigDataLayer config,
            IEnumerable<eTPhysican> configPhysicans,
            Func<eTTranslationHelper, eTTranslationHelperResult> resolveTranslations
        )
        {
            // The UI config is needed only for the error key used when the appointment is null.
            var uiConf = config.GetEnvUIConfig(environmentID);
            var appoinment = message.Appointment;

            var result = new eTCheckinResult()
            {
                Appointment = appoinment,
                ResponseTranslationKey = appoinment != null ? appoinment.WaitingRoomDescriptionTranslationKey : uiConf.DefaultErrorMessageTranslationKey,
                WasSuccessfull = appoinment != null
            };

            return result;
        }

        /// <summary>
        /// Converts a single external appointment and wraps it the same way as the message
        /// overload: success and the choice of response key depend only on whether the appointment
        /// is null.
        /// </summary>
        public static eTCheckinResult ToIntResultModel(
            this IAppointment appointment,
            string environmentID,
            IDepartmentsConfigDataLayer config,
            IEnumerable<eTPhysican> configPhysicans,
            Func<eTTranslationHelper, eTTranslationHelperResult> resolveTranslations
        )
        {
            var uiConf = config.GetEnvUIConfig(environmentID);
            // A null appointment skips the conversion and is handled by the null checks below.
            var appoinment = appointment?.ToIntModel(environmentID, uiConf, configPhysicans, resolveTranslations);

            var result = new eTCheckinResult()
            {
                Appointment = appoinment,
                ResponseTranslationKey = appointment != null ? appoinment.WaitingRoomDescriptionTranslationKey : uiConf.DefaultErrorMessageTranslationKey,
                WasSuccessfull = appointment != null
            };

            return result;
        }

        /// <summary>
        /// Turns a search result of external appointments into the terminal's screen state: the
        /// converted appointments, a suggested next screen, header and info translation keys, an
        /// optional time text and a success flag. The login check uses only the entry closest to
        /// now, while uniqueness looks at all entries grouped by patient.
        /// </summary>
        public static eTAppointmentResult ToIntResultModel(
            this IEnumerable<IAppointment> appointments, 
            string environmentID, 
            IDepartmentsConfigDataLayer config, 
            IEnumerable<eTPhysican> configPhysicans, 
            string initials, 
            Func<eTTranslationHelper, eTTranslationHelperResult> resolveTranslations
        )
        {
            var uiConfig = config.GetEnvUIConfig(environmentID);
            var loginConfig = uiConfig.LoginConfig;

            // A null list counts as empty. Example: two entries of patient 7 give haveAppointments
            // true and isUniqueResult true; entries for patients 7 and 9 make isUniqueResult
            // false; an empty list gives zero groups and so also false.
            var haveAppointments = appointments != null && appointments.Count() > 0;
            var isUniqueResult = appointments != null ? appointments.GroupBy(x => x.PatientID).Count() == 1 : false;

            // The login settings are checked for one entry only. If no entry is found,
            // mostProbabilEntry is null and null is passed for the card date, visit time and
            // examination.
            var mostProbabilEntry = Utility.FindClosestStartEntryToNow(appointments);
            var isPatientAllowedToLoginStatus = config.GetEnvIsPatientLoginAllowedBySettings(environmentID, mostProbabilEntry?.PatientLastCardReadDate, mostProbabilEntry?.FromVisitDatetime, mostProbabilEntry?.ExaminationID);

            var isAllowedTologin = isPatientAllowedToLoginStatus.Status == eTLoginVerificationStatus.Valid;
            // None counts neither as allowed nor as blocked. It keeps the default texts and still
            // prevents success, because success needs Valid.
            var isNotAllowedTologin = isPatientAllowedToLoginStatus.Status != eTLoginVerificationStatus.Valid && isPatientAllowedToLoginStatus.Status != eTLoginVerificationStatus.None;

            // The patient action is taken from the first appointment in list order, not from the
            // closest entry. An empty or null list gives None.
            var patientApiRequestAction = appointments != null && appointments.Count() > 0 ? appointments.First().PatientAPIRequestAction : extPatientAction.None;

            // Only appointments of a single patient, with at least one entry and a login status of
            // Valid, can go on to examination selection; every other case starts from the info page
            // and may be overridden below. The trailing "&& true" does not change the result.
            var isStillAllowedTologin = haveAppointments && isUniqueResult && isAllowedTologin && true;

            // Default is kept when any of the three conditions fails.
            var suggest = isStillAllowedTologin ? eTSuggestedAction.ShowDetailPatientDataFlowPage : eTSuggestedAction.Default;

            // All screen overrides, including the patient action, apply only when initials mode is
            // on; otherwise suggest stays as set above.
            if (loginConfig.AllowInitialsMode)
            {
                // Asks for initials when login uses the birth date alone, the result does not
                // point to one patient and no initials were sent. This check comes first, so an
                // empty result in birth-only mode without initials goes to the initials page even
                // when the ad hoc page is enabled for no result.
                if (loginConfig.InitialsConfig.InputTypeSpecificConfig.LoginUsesBirthOnly && !isUniqueResult && String.IsNullOrEmpty(initials))
                {
                    suggest = eTSuggestedAction.ShowInitialsLoginPage;
                }
                else if (uiConfig.ShowAdhocCreatePageWhenNoResult && !haveAppointments)
                {
                    // Reached for an empty list only when the initials case did not apply, for
                    // example because initials were given or birth-only login is off.
                    suggest = eTSuggestedAction.ShowAdhocFlowPage;
                }
                else if (uiConfig.ShowAdhocCreatePageWhenNotUniqueResult && haveAppointments && !isUniqueResult)
                {
                    // Several patients matched, and the config sends that case to ad hoc creation.
                    suggest = eTSuggestedAction.ShowAdhocFlowPage;
                }

                // A patient action from the first appointment can only replace
                // ShowDetailPatientDataFlowPage, so a blocked or non-unique login is never turned into a
                // reception redirect.
                if (suggest == eTSuggestedAction.ShowDetailPatientDataFlowPage && patientApiRequestAction != extPatientAction.None)
                {
                    // Convert changes only AlternativeSendDirection_Reception; any other patient
                    // action leaves ShowDetailPatientDataFlowPage as it is.
                    suggest = Convert(suggest, patientApiRequestAction);
                }
            }

            // Texts are computed for every status but used only when the login is blocked; for
            // Valid and None the UI defaults and an empty InfoA apply. Example: Error_ToLate with
            // Latest at 17:30 gives the not-later key, the time header key and InfoA "17:30".
            var statusResult = GetTextsByPatientAllowedStatus(uiConfig, isPatientAllowedToLoginStatus);
            var headerTranslationKey = isNotAllowedTologin ? statusResult.DefaultErrorMessageHeaderTranslationKey : uiConfig.DefaultErrorMessageHeaderTranslationKey;
            var infoTranslationKey = isNotAllowedTologin ? statusResult.DefaultErrorMessageTranslationKey : uiConfig.DefaultErrorMessageTranslationKey;
            var infoA = isNotAllowedTologin ? statusResult.InfoA : String.Empty;

            // A reception redirect replaces both keys with the reception texts. This branch is
            // reached only for Valid logins, so InfoA is already empty here.
            if (suggest == eTSuggestedAction.FullFlowWithSendToReception)
            {
                headerTranslationKey = uiConfig.PatientAPIRequestAction_AlternativeSendDirection_Reception_HeaderTranslationKey;
                infoTranslationKey = uiConfig.PatientAPIRequestAction_AlternativeSendDirection_Reception_MessageTranslationKey;
            }

            // Appointments is a deferred Select, so ToIntModel and resolveTranslations run each
            // time the sequence is enumerated, not here.
            var result = new eTAppointmentResult()
            {
                Appointments = (appointments ?? Enumerable.Empty<IAppointment>()).Select(x => x.ToIntModel(environmentID, uiConfig, configPhysicans, resolveTranslations)),
                SuggestedAction = suggest,
                HeaderTranslationKey = headerTranslationKey,
                InfoTranslationKey = infoTranslationKey,
                InfoA = infoA,
                WasSuccessfull = isStillAllowedTologin
            };

            // WasSuccessfull stays false whenever the login is not unique and allowed, even when
            // an override has picked a screen such as ShowInitialsLoginPage or ShowAdhocFlowPage.
            return result;
        }

        /// <summary>
        /// Maps the patient action onto the suggested screen. Only
        /// AlternativeSendDirection_Reception changes it, to FullFlowWithSendToReception; every
        /// other action returns the input unchanged.
        /// </summary>
        private static eTSuggestedAction Convert(eTSuggestedAction suggestedAction, extPatientAction action)
        {
            if (action == extPatientAction.AlternativeSendDirection_Reception) return eTSuggestedAction.FullFlowWithSendToReception;
            return suggestedAction;
        }

        /// <summary>
        /// Carries the three texts picked by GetTextsByPatientAllowedStatus back to the list
        /// converter.
        /// </summary>
        private class PatientAllowedStatusResultHelper
        {
            public string InfoA { get; set; }
            public string DefaultErrorMessageHeaderTranslationKey { get; set; }
            public string DefaultErrorMessageTranslationKey { get; set; }
        }

        /// <summary>
        /// Turns a blocking login status into a message key plus a time value. For example,
        /// Error_ToEarly with Earliest at 08:45 gives the not-before key with InfoA "08:45". Every
        /// status shares the same header key, and any other status gives empty texts.
        /// </summary>
        private static PatientAllowedStatusResultHelper GetTextsByPatientAllowedStatus(eTUIConfig config, eTLoginVerificationResult status)
        {
            var defaultErrorMessageTranslationKey = "";
            var infoA = "";

            if (status.Status == eTLoginVerificationStatus.Error_ToEarly)
            {
                defaultErrorMessageTranslationKey = config.PatientCheckinTimeNotBeforeMessageTranslationKey;
                // The time is formatted as 24-hour hours and minutes. Without an Earliest value
                // InfoA stays empty, while the message key is still set.
                infoA = status.Earliest.HasValue ? $"{status.Earliest.Value:HH:mm}" : "";
            }
            else if (status.Status == eTLoginVerificationStatus.Error_ToLate)
            {
                defaultErrorMessageTranslationKey = config.PatientCheckinTimeNotLaterMessageTranslationKey;
                // Same as above, using Latest and the not-later key.
                infoA = status.Latest.HasValue ? $"{status.Latest.Value:HH:mm}" : "";
            }
            else if (status.Status == eTLoginVerificationStatus.Error_AppointmentOutOfQuartal)
            {
                // An appointment outside the quarter uses the expired-card key and no time value.
                defaultErrorMessageTranslationKey = config.BlockLoginWhenPatientCardExpiredTranslationKey;
            }

            return new PatientAllowedStatusResultHelper()
            {
                DefaultErrorMessageHeaderTranslationKey = config.PatientCheckinTimeHeaderTranslationKey,
                DefaultErrorMessageTranslationKey = defaultErrorMessageTranslationKey,
                InfoA = infoA
            };
        }

        /// <summary>
        /// Converts one external appointment into the internal model. Room IDs, room names and
        /// description keys come from resolveTranslations. The physician name comes from the
        /// physician config when a matching entry with a non-empty name exists. Patient and
        /// appointment IDs are turned into strings.
        /// </summary>
        public static eTAppointment ToIntModel(
            this IAppointment appointment, 
            string environmentID, 
            eTUIConfig uiConfig, 
            IEnumerable<eTPhysican> configPhysicans, 
            Func<eTTranslationHelper, eTTranslationHelperResult> resolveTranslations
        )
        {
            var physUiConfig = uiConfig.PhysiciansUIConfig;
            var roundAppointmentTimeToFull5Mins = uiConfig.RoundAppointmentTimeToFull5Mins;

            // resolveTranslations is called once per appointment with all physician, examination
            // and room fields. Only its room fields and card information reach the result.
            var translateResult = resolveTranslations(new eTTranslationHelper()
            {
                EnvironmentID = environmentID,
                PhysicianID = appointment.PhysicianID,
                PhysicianName = appointment.PhysicianName,
                ExaminationID = appointment.ExaminationID,
                ExaminationName = appointment.Examination,
                SurgeryRoomID = appointment.SurgeryRoomID,
                SurgeryRoomName = appointment.SurgeryRoomName,
                WaitingRoomID = appointment.WaitingRoomID,
                WaitingRoomName = appointment.WaitingRoomName,
                PatientCardInformationTranslationKey = uiConfig.PatientCardInformationTranslationKey,
            });

            // The default physician is the first entry flagged IsDefault, and the mapped physician
            // is the first entry whose ID equals the appointment's. A null list leaves both null.
            var configPhysican = configPhysicans?.Where(x => x.IsDefault).FirstOrDefault();
            var configPhysicianByID = configPhysicans?.Where(x => x.PhysicianID == appointment.PhysicianID).FirstOrDefault();
            // With OverwriteAllMissingMappingsWithDefault set, an unmapped physician takes the
            // default entry. Example: physician "P9" missing from the config and a default named
            // "Team" gives PhysicianName "Team"; without the flag the external name is kept.
            if (physUiConfig.OverwriteAllMissingMappingsWithDefault && configPhysicianByID == null) { configPhysicianByID = configPhysican; }

            // PhysicianName falls back to the external name whenever the chosen config entry is
            // missing or its name is empty. Both visit times pass through RoundToNearest with a
            // five-minute span only when RoundAppointmentTimeToFull5Mins is set.
            var result = new eTAppointment()
            {
                EnvironmentID = environmentID,
                ExternalDepartmentID = appointment.DepartmentID,
                Patient = new eTPatient()
                {
                    ID = appointment.PatientID.ToString(),
                    FirstName = appointment.PatientFirstName,
                    Name = appointment.PatientName,
                    Birth = appointment.PatientBirth,
                    Sex = Convert(appointment.PatientSex),
                    LastCardReadDate = appointment.PatientLastCardReadDate,
                    Email = appointment.PatientEmail,
                    Phone = appointment.PatientPhone,
                    Mobil = appointment.PatientMobil,
                    ShouldDisplayCardInformation = uiConfig.ShowPatientCardInformation,
                    ShowPatientCardExpiredAnimation = uiConfig.ShowPatientCardExpiredAnimation,
                    CurrentActiveGreetingsTranslationKey = uiConfig.CurrentGreetingOptionsTranslationKey,
                    CardDisplayInformationTranslationKey = translateResult.PatientCardInformationTranslationKey,
                    CardDisplayTranslationInformations = translateResult.PatientCardInformationTranslations,
                },
                AppointmentID = appointment.AppointmentID.ToString(),
                AppointmentNote = appointment.AppointmentNote,
                PhysicianID = appointment.PhysicianID,
                PhysicianName = !String.IsNullOrEmpty(configPhysicianByID?.PhysicianName) ? configPhysicianByID?.PhysicianName : appointment.PhysicianName,
                ExaminationID = appointment.ExaminationID,
                Examination = appointment.Examination,
                FromVisitDatetime = roundAppointmentTimeToFull5Mins ? appointment.FromVisitDatetime.RoundToNearest(TimeSpan.FromMinutes(5)) : appointment.FromVisitDatetime,
                ToVisitDatetime = roundAppointmentTimeToFull5Mins ? appointment.ToVisitDatetime.RoundToNearest(TimeSpan.FromMinutes(5)) : appointment.ToVisitDatetime,
                SurgeryRoomID = translateResult.SurgeryRoomID,
                SurgeryRoomName = translateResult.SurgeryRoomName,
                SurgeryRoomDescriptionTranslationKey = translateResult.SurgeryRoomDescriptionTranslationKey,
                WaitingRoomID = translateResult.WaitingRoomID,
                WaitingRoomName = translateResult.WaitingRoomName,
                WaitingRoomDescriptionTranslationKey = translateResult.WaitingRoomDescriptionTranslationKey
            };

            return result;
        }
        #endregion

        #region Ext | Int To Ext
        /// <summary>
        /// Maps the external sex enum to the internal one. Unknown and any unlisted value fall to
        /// unknown because default shares that case.
        /// </summary>
        public static eTSex Convert(extSex sex)
        {
            switch (sex)
            {
                case extSex.Divers:
                    return eTSex.Diverse;
                case extSex.male:
                    return eTSex.Male;
                case extSex.FEMALE:
                    return eTSex.Female;
                case extSex.Other:
                    return eTSex.Indefinite;
                default:
                case extSex.Unknown:
                    return eTSex.unknown;
            }
        }
        #endregion

        #region Ext To Int
        /// <summary>
        /// Builds an ad hoc appointment from an info message sent by the terminal. Every message
        /// field is read through ?., so a null message or patient gives null names and default
        /// birth and sex values. The state comes from the caller and defaults to unknown, which
        /// later yields the default error info key.
        /// </summary>
        public static eTAdhocAppointment ToIntAdhocModel(
            this eTInfoMessage message, 
            IDepartmentsConfigDataLayer config, 
            eTUIConfig uiConfig, 
            string environmentID, 
            string departmentID, 
            Func<eTTranslationHelper, eTTranslationHelperResult> resolveTranslations,
            eTAdhocAppointmentState state = eTAdhocAppointmentState.unknown
        )
        {
            // Only the card information key is sent for translation here; rooms are resolved
            // afterwards in ResolveAdditonalStates.
            var cardInformations = resolveTranslations(new eTTranslationHelper()
            {
                EnvironmentID = environmentID,
                PatientCardInformationTranslationKey = uiConfig.PatientCardInformationTranslationKey
            });

            var result = new eTAdhocAppointment()
            {
                ExternalDepartmentID = departmentID,
                Message = new eTMessage()
                {
                    Message = message?.Message?.Message,
                    MessageIdentifier = message?.Message?.MessageIdentifier,
                },
                Patient = new eTPatient()
                {
                    FirstName = message?.Patient?.FirstName,
                    Name = message?.Patient?.Name,
                    Birth = message?.Patient?.Birth ?? default,
                    Sex = message?.Patient?.Sex ?? default,
                    LastCardReadDate = null,
                    Initials = message?.Patient?.Initials,
                    ShouldDisplayCardInformation = uiConfig.ShowPatientCardInformation,
                    ShowPatientCardExpiredAnimation = uiConfig.ShowPatientCardExpiredAnimation,
                    CurrentActiveGreetingsTranslationKey = uiConfig.CurrentGreetingOptionsTranslationKey,
                    CardDisplayInformationTranslationKey = cardInformations.PatientCardInformationTranslationKey,
                    CardDisplayTranslationInformations = cardInformations.PatientCardInformationTranslations
                },
                State = state
            };

            // Room texts, the message key and the header and info keys are filled in afterwards on
            // this same object, which is then returned.
            return ResolveAdditonalStates(config, environmentID, result, resolveTranslations);
        }

        /// <summary>
        /// Works like ToIntAdhocModel, but the source is an external ad hoc appointment: the
        /// department comes from the appointment and the state is cast from the external enum.
        /// </summary>
        public static eTAdhocAppointment ToIntModel(
            this IAdhocAppointment appointment, 
            IDepartmentsConfigDataLayer config, 
            eTUIConfig uiConfig, 
            string environmentID, 
            Func<eTTranslationHelper, eTTranslationHelperResult> resolveTranslations
        )
        {
            var cardInformations = resolveTranslations(new eTTranslationHelper()
            {
                EnvironmentID = environmentID,
                PatientCardInformationTranslationKey = uiConfig.PatientCardInformationTranslationKey
            });

            var result = new eTAdhocAppointment()
            {
                ExternalDepartmentID = appointment.DepartmentID,
                Message = new eTMessage()
                {
                    Message = appointment.Message,
                    MessageIdentifier = appointment.MessageIdentifier,
                },
                Patient = new eTPatient()
                {
                    FirstName = appointment.PatientFirstName,
                    Name = appointment.PatientName,
                    Birth = appointment.PatientBirth,
                    Sex = Convert(appointment.PatientSex),
                    LastCardReadDate = null,
                    ShouldDisplayCardInformation = uiConfig.ShowPatientCardInformation,
                    ShowPatientCardExpiredAnimation = uiConfig.ShowPatientCardExpiredAnimation,
                    CurrentActiveGreetingsTranslationKey = uiConfig.CurrentGreetingOptionsTranslationKey,
                    CardDisplayInformationTranslationKey = cardInformations.PatientCardInformationTranslationKey,
                    CardDisplayTranslationInformations = cardInformations.PatientCardInformationTranslations
                },
                State = appointment.State.ToIntModel()
            };

            return ResolveAdditonalStates(config, environmentID, result, resolveTranslations);
        }

        /// <summary>
        /// Completes an ad hoc appointment in place and returns it. It takes the first room in the
        /// environment's Default_ADHOC scope, translates it, sets the message translation key and
        /// picks the header and info keys by state. The UI config is fetched again from config
        /// here, so the callers' uiConfig argument plays no part in these keys.
        /// </summary>
        private static eTAdhocAppointment ResolveAdditonalStates(IDepartmentsConfigDataLayer config, string environmentID, eTAdhocAppointment adhocAppointment, Func<eTTranslationHelper, eTTranslationHelperResult> resolveTranslations)
        {
            var roomForAdhoc = config.GetEnvRoomsFromConfig(environmentID, eTRoomScope.Default_ADHOC).FirstOrDefault();
            var uiConfig = config.GetEnvUIConfig(environmentID);
            var additionalRoomsConfig = uiConfig.AdhocAppointmentFeedbackConfig;


            // Of this translation, only WaitingRoomName and the waiting-room description key are
            // stored; the surgery room values are not kept.
            var roomResult = resolveTranslations(new eTTranslationHelper()
            {
                EnvironmentID = environmentID,
                IsAdhoc = true,
                SurgeryRoomID = roomForAdhoc.SurgeryRoomID,
                SurgeryRoomName = roomForAdhoc.SurgeryRoomName,
                WaitingRoomID = roomForAdhoc.WaitingRoomID,
                WaitingRoomName = roomForAdhoc.WaitingRoomName,
                PatientCardInformationTranslationKey = uiConfig.PatientCardInformationTranslationKey,
            });

            // The overload below fills TranslationKey on the eTMessage and returns the same
            // object.
            adhocAppointment.Message = ResolveAdditonalStates(config, environmentID, adhocAppointment.Message);

            adhocAppointment.WaitingRoomName = roomResult?.WaitingRoomName;
            adhocAppointment.WaitingRoomDescriptionTranslationKey = roomResult?.WaitingRoomDescriptionTranslationKey;

            // Each known state sets both keys from AdhocAppointmentFeedbackConfig.
            switch (adhocAppointment.State)
            {
                case eTAdhocAppointmentState.Created:
                    adhocAppointment.HeaderTranslationKey = additionalRoomsConfig.HeaderSuccessTranslationKey;
                    adhocAppointment.InfoTranslationKey = additionalRoomsConfig.InfoSuccessTranslationKey;
                    break;
                case eTAdhocAppointmentState.NotCreatedByListFull:
                    adhocAppointment.HeaderTranslationKey = additionalRoomsConfig.HeaderFailedByListFullTranslationKey;
                    adhocAppointment.InfoTranslationKey = additionalRoomsConfig.InfoFailedByListFullTranslationKey;
                    break;
                case eTAdhocAppointmentState.NotCreatedByError:
                    adhocAppointment.HeaderTranslationKey = additionalRoomsConfig.HeaderFailedByErrorTranslationKey;
                    adhocAppointment.InfoTranslationKey = additionalRoomsConfig.InfoFailedByErrorTranslationKey;
                    break;
                // unknown and any unlisted state reuse the success header but show the default
                // error message.
                default:
                case eTAdhocAppointmentState.unknown:
                    adhocAppointment.HeaderTranslationKey = additionalRoomsConfig.HeaderSuccessTranslationKey;
                    adhocAppointment.InfoTranslationKey = uiConfig.DefaultErrorMessageTranslationKey;
                    break;
            }

            return adhocAppointment;
        }

        /// <summary>
        /// Looks up the translation key of the first customer question option whose
        /// MessageIdentifier equals the message's. With no match, TranslationKey becomes null.
        /// </summary>
        private static eTMessage ResolveAdditonalStates(IDepartmentsConfigDataLayer config, string environmentID, eTMessage message)
        {
            var uiConfig = config.GetEnvUIConfig(environmentID);
            message.TranslationKey = uiConfig.CustomerQuestionOptions.Where(x => x.MessageIdentifier == message.MessageIdentifier).Select(x => x.TranslationKey).FirstOrDefault();
            return message;
        }

        /// <summary>
        /// Casts by underlying number, so each external state maps to the internal state with the
        /// same value; the two enums must keep matching values.
        /// </summary>
        public static eTAdhocAppointmentState ToIntModel(this AdhocAppointmentState appointmentState)
        {
            return (eTAdhocAppointmentState)appointmentState;
        }

        #endregion

        #region Ext To Int Room Assignments
        /// <summary>
        /// Converts a check-in room assignment. Both room IDs and names are replaced by the values
        /// from resolveTranslations, while department ID and name are copied as they are.
        /// </summary>
        public static eTEnvironmentRoomEntry ToIntModel(this ICheckinRoom checkinRoom, string environmentID, Func<eTTranslationHelper, eTTranslationHelperResult> resolveTranslations)
        {
            var translationResult = resolveTranslations(new eTTranslationHelper()
            {
                EnvironmentID = environmentID,
                SurgeryRoomID = checkinRoom.SurgeryRoomID,
                SurgeryRoomName = checkinRoom.SurgeryRoomName,
                WaitingRoomID = checkinRoom.WaitingRoomID,
                WaitingRoomName = checkinRoom.WaitingRoomName,
            });


            var obj = new eTEnvironmentRoomEntry()
            {
                DepartmentID = checkinRoom.DepartmentID,
                DepartmentName = checkinRoom.Department,
                SurgeryRoomID = translationResult.SurgeryRoomID,
                SurgeryRoomName = translationResult.SurgeryRoomName,
                SurgeryRoomDescriptionTranslationKey = translationResult.SurgeryRoomDescriptionTranslationKey,
                WaitingRoomID = translationResult.WaitingRoomID,
                WaitingRoomName = translationResult.WaitingRoomName,
                WaitingRoomDescriptionTranslationKey = translationResult.WaitingRoomDescriptionTranslationKey,
            };

            return obj;
        }
        #endregion

        #region Ext To Int Exaninations
        /// <summary>
        /// The Select is deferred, so each element is converted only when the result is enumerated;
        /// the same holds for the other list converters below.
        /// </summary>
        public static IEnumerable<eTExamination> ToIntModel(this IEnumerable<IExamination> examinations)
        {
            return examinations.Select(x => x.ToIntModel());
        }

        public static eTExamination ToIntModel(this IExamination examination)
        {
            var obj = new eTExamination()
            {
                ExternalDepartmentID = examination.DepartmentID,
                DepartmentName = examination.Department,
                ExaminationID = examination.ExaminationID,
                ExaminationName = examination.ExaminationName,
            };

            return obj;
        }
        #endregion

        #region Ext To Int Physicians
        public static IEnumerable<eTPhysican> ToIntModel(this IEnumerable<IPhysician> physicians)
        {
            return physicians.Select(x => x.ToIntModel());
        }

        /// <summary>
        /// External physicians are never marked as default and get no image path.
        /// </summary>
        public static eTPhysican ToIntModel(this IPhysician physician)
        {
            var obj = new eTPhysican()
            {
                IsDefault = false,
                ExternalDepartmentID = physician.DepartmentID,
                DepartmentName = physician.Department,
                PhysicianID = physician.PhysicianID,
                PhysicianName = physician.PhysicianName,
                PhysicianImageFilePath = null,
            };

            return obj;
        }
        #endregion

        #region Ext To Int Surgery Rooms
        public static IEnumerable<eTRoomEntry> ToIntModel(this IEnumerable<IRoom> rooms)
        {
            return rooms.Select(x => x.ToIntModel());
        }

        /// <summary>
        /// Copies the room fields one to one, including the walk description.
        /// </summary>
        public static eTRoomEntry ToIntModel(this IRoom room)
        {
            var obj = new eTRoomEntry()
            {
                ExternalDepartmentID = room.DepartmentID,
                DepartmentName = room.Department,
                RoomID = room.RoomID,
                RoomName = room.RoomName,
                RoomWalkDescription = room.RoomWalkDescription,
            };

            return obj;
        }
        #endregion

        #region Ext To Int Departments
        public static IEnumerable<eTDepartment> ToIntModel(this IEnumerable<IDepartment> departments, string environmentID)
        {
            return departments.Select(x => x.ToIntModel(environmentID));
        }

        /// <summary>
        /// The external department has no environment, so the caller supplies the environment ID.
        /// </summary>
        public static eTDepartment ToIntModel(this IDepartment department, string environmentID)
        {
            var obj = new eTDepartment()
            {
                EnvironmentID = environmentID,
                ExternalDepartmentID = department.DepartmentID,
                DepartmentName = department.Department,
            };

            return obj;
        }

        #endregion

        #region Ext To Int & Int To Ext External Parameter 
        /// <summary>
        /// Builds the external REST parameters for four notification targets from the matching
        /// option blocks, with the SmartTV options becoming the WaitingRoom target. Header
        /// parameters copy Value, content parameters copy Format instead, and each parameter list
        /// is materialized with ToList.
        /// </summary>
        public static ExternalOptions ToExtModel(this eTExternalAPIOptions options)
        {
            return new ExternalOptions()
            {
                WaitingRoom = new RestAPIParams()
                {
                    BaseURL = options.SmartTVOptions.BaseURL,
                    RequestType = options.SmartTVOptions.RequestType,
                    HeaderParameter = options.SmartTVOptions.HeaderParameter.Select(x => new ExternalAPI.Core.HeaderParameter()
                    {
                        Field = x.Field,
                        IsRequired = x.IsRequired,
                        Type = x.Type,
                        Value = x.Value
                    }).ToList(),
                    ContentParameter = options.SmartTVOptions.ContentParameter.Select(x => new ExternalAPI.Core.ContentParameter()
                    {
                        Field = x.Field,
                        Format = x.Format,
                        IsRequired = x.IsRequired,
                        Type = x.Type
                    }).ToList(),
                },
                PushLoginNotificationOptions = new RestAPIParams()
                {
                    BaseURL = options.PushLoginNotificationOptions.BaseURL,
                    RequestType = options.PushLoginNotificationOptions.RequestType,
                    HeaderParameter = options.PushLoginNotificationOptions.HeaderParameter.Select(x => new ExternalAPI.Core.HeaderParameter()
                    {
                        Field = x.Field,
                        IsRequired = x.IsRequired,
                        Type = x.Type,
                        Value = x.Value
                    }).ToList(),
                    ContentParameter = options.PushLoginNotificationOptions.ContentParameter.Select(x => new ExternalAPI.Core.ContentParameter()
                    {
                        Field = x.Field,
                        Format = x.Format,
                        IsRequired = x.IsRequired,
                        Type = x.Type
                    }).ToList(),
                },
                DeviceEventNotificationOptions = new RestAPIParams()
                {
                    BaseURL = options.DeviceEventNotificationOptions.BaseURL,
                    RequestType = options.DeviceEventNotificationOptions.RequestType,
                    HeaderParameter = options.DeviceEventNotificationOptions.HeaderParameter.Select(x => new ExternalAPI.Core.HeaderParameter()
                    {
                        Field = x.Field,
                        IsRequired = x.IsRequired,
                        Type = x.Type,
                        Value = x.Value
                    }).ToList(),
                    ContentParameter = options.DeviceEventNotificationOptions.ContentParameter.Select(x => new ExternalAPI.Core.ContentParameter()
                    {
                        Field = x.Field,
                        Format = x.Format,
                        IsRequired = x.IsRequired,
                        Type = x.Type
                    }).ToList(),
                },
                PatientWebPushNotificationOptions = new RestAPIParams()
                {
                    BaseURL = options.PatientWebPushNotificationOptions.BaseURL,
                    RequestType = options.PatientWebPushNotificationOptions.RequestType,
                    HeaderParameter = options.PatientWebPushNotificationOptions.HeaderParameter.Select(x => new ExternalAPI.Core.HeaderParameter()
                    {
                        Field = x.Field,
                        IsRequired = x.IsRequired,
                        Type = x.Type,
                        Value = x.Value
                    }).ToList(),
                    ContentParameter = options.PatientWebPushNotificationOptions.ContentParameter.Select(x => new ExternalAPI.Core.ContentParameter()
                    {
                        Field = x.Field,
                        Format = x.Format,
                        IsRequired = x.IsRequired,
                        Type = x.Type
                    }).ToList(),
                },
            };
        }

        /// <summary>
        /// Inverse of Convert(extSex): the four named values map back one to one, and unknown or
        /// any other value gives Unknown.
        /// </summary>
        public static ExternalAPI.Core.extSex ToExtModel(this eTSex sex)
        {
            switch (sex)
            {
                case eTSex.Diverse:
                    return ExternalAPI.Core.extSex.Divers;
                case eTSex.Male:
                    return ExternalAPI.Core.extSex.male;
                case eTSex.Female:
                    return ExternalAPI.Core.extSex.FEMALE;
                case eTSex.Indefinite:
                    return ExternalAPI.Core.extSex.Other;
                default:
                case eTSex.unknown:
                    return ExternalAPI.Core.extSex.Unknown;
            }
        }

        /// <summary>
        /// Flattens an internal info message into the external IInfoMessage shape through
        /// DummyInfoMessage. Patient and Message are read without null checks, so both must be set.
        /// Sex is converted with ToExtModel.
        /// </summary>
        public static IInfoMessage ToExtModel(this eTInfoMessage message)
        {
            return new DummyInfoMessage()
            {
                AppointmentID = message.AppointmentID,
                DepartmentID = message.ExternalDepartmentID,
                PatientID = message.Patient.ID,
                PatientFirstName = message.Patient.FirstName,
                PatientName = message.Patient.Name,
                PatientBirth = message.Patient.Birth,
                PatientSex = message.Patient.Sex.ToExtModel(),
                Issuer = message.Issuer,
                Message = message.Message.Message,
                MessageIdentifier = message.Message.MessageIdentifier
            };
        }
        #endregion

        #region Ext To Int Externals Converter Class Declarations
        /// <summary>
        /// Plain property bag implementing IInfoMessage, used only as the return object of
        /// ToExtModel(eTInfoMessage).
        /// </summary>
        private class DummyInfoMessage : IInfoMessage
        {
            public string AppointmentID { get; set; }

            public string PatientID { get; set; }
            public string PatientName { get; set; }
            public string PatientFirstName { get; set; }
            public DateTime PatientBirth { get; set; }
            public extSex PatientSex { get; set; }

            public string MessageIdentifier { get; set; }
            public string Message { get; set; }

            public string Issuer { get; set; }

            public string DepartmentID { get; set; }
        }
        #endregion
    }
}
