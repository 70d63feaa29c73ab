using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using syriRia.eTerminalService.ExternalAPI;
using syriRia.eTerminalService.ExternalAPI.Core;
using syriRia.eTerminalService.ExternalAPI.PVS;
using syriRia.eTerminalService.ExternalAPI.Term;
using Microsoft.Extensions.DependencyInjection;
using syriRia.eTerminalService.ExternalAPI.Services;

namespace DummyPluginTest
{
    /// <summary>
    /// Test implementation of the practice-system data layer: every query returns generated data,
    /// and the patient's initials or names pick the scenario. State is kept per plugin instance in
    /// one session patient, so each lookup overwrites the previous caller's patient.
    /// </summary>
    public class PluginEntry : IPVSDataLayer
    {

        public static readonly Guid PluginIdent = Guid.Parse("9FCD15FD-C14F-440D-A491-8A4F6490A93D");
        public Guid PluginID => PluginIdent;
        public PluginTypeEnum PluginType => PluginTypeEnum.PVS;
        public PluginSubTypeEnum PluginSubType => PluginSubTypeEnum.TVS;
        public string PluginName => "DummyPluginTest";

        /// <summary>
        /// Holds the patient from the most recent lookup or walk-in booking; later calls such as
        /// GetCheckinState and GetAppointmentsByID read their scenario from it.
        /// </summary>
        private SessionPatient _sessionPatient = new SessionPatient ();
        private CardNotificationManager _CardManager = new CardNotificationManager ();

        public bool IsReady
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// <para><code>IBaseLayer</code> interface method: Inititialize the plugin</para>
        /// <para><see cref="IBaseLayer.Init(IPluginLogger, String, IServiceProvider)"/></para>
        /// </summary>
        /// <param name="logger">logger interface supplied by the hosting service</param>
        /// <param name="settingsDir">the plugins settings directory path</param>
        /// <param name="serviceProvider">needed to aboid the deprecated Init(IPluginLogger,string) method it will be removed in the future </param>
        public void Init(IPluginLogger logger, string settingsDir, IServiceProvider serviceProvider = null)
        {
            // GetRequiredService throws when the notification service is not registered, and
            // serviceProvider is dereferenced without a null check, so this Init needs a provider
            // despite the optional parameter.
            var _NotificationService = serviceProvider.GetRequiredService<IClientAPINotificationService>();
            // GetAppointments is passed as a delegate, so the card manager queries the same
            // scenario logic and also resets the shared session patient when it calls it.
            _CardManager.Start(settingsDir, _NotificationService, GetAppointments);
        }


        /// <summary>
        /// <para><code>IBaseLayer</code> interface method: Accepts <see cref="ExternalOptions"/> JSON objects</para>
        /// </summary>
        /// <param name="options">config values received from syriRia. Not used here.</param>
        public bool SendOptions(ExternalOptions options)
        {
            return true;
        }

        public bool SendInfoMessage(IInfoMessage message, string departmentID)
        {
            // A message whose text equals the error scenario name is rejected, letting tests
            // exercise the failure path of info messages.
            if (message.Message == SessionPatient.VISIT_ERROR)
                return false;

            return true;
        }

        /// <summary>
        ///     <para>
        ///         <code>IPVSDataLayer</code> interface method:
        ///         Check-in with an <see cref="Appointment" /> object
        ///     </para>
        ///     <para><see cref="IPVSDataLayer.CheckinToWaitingRoom(string, bool, string)" /></para>
        /// </summary>
        /// <param name="appointmentID">ID of appointment</param>
        /// <param name="displayCardNeededStatus">if true status messages indicates card renewal should be displayed</param>
        /// <param name="departmentID">optional department identificator</param>
        /// <returns><see cref="Appointment" /> object of appointment data with checkin status</returns>
        public IAppointment CheckinToWaitingRoom(string appointmentID, bool displayCardNeededStatus, string departmentID)
        {
            var rng = new Random();
            // Storing the confirmed ID is what makes GetCheckinState report the patient as checked
            // in; until a check-in happens it returns an empty list.
            _sessionPatient.ConfirmedAppointmentID = appointmentID;

            // From and To are drawn independently between 20 minutes before and 54 minutes after
            // midnight today, so To can fall before From.
            var firstAppointment = new Appointment
            {
                FromVisitDatetime = DateTime.Today.AddMinutes(rng.Next(-20, 55)),
                ToVisitDatetime = DateTime.Today.AddMinutes(rng.Next(-20, 55)),
                PatientID = _sessionPatient.Id,
                PatientFirstName = _sessionPatient.FirstName,
                PatientName = _sessionPatient.LastName,
                PatientBirth = new DateTime(1988, 9, 7),
                PatientSex = extSex.male,
                AppointmentNote = "Bitte nüchtern erscheinen",
                ExaminationID = "Blutentnahme_xx",
                Examination = "Blutentnahme_xx",
                WaitingRoomID = "W1",
                WaitingRoomName = "Wartezimmer DummyPlugin",
                SurgeryRoomID = "S1",
                SurgeryRoomName = "Behandlung 1",
                PhysicianID = rng.Next(1000, 1005).ToString(),
                PhysicianName = "Dr.Erwin Müller",
                AppointmentID = appointmentID
            };
            return firstAppointment;

        }

        /// <summary>
        ///     <para>
        ///         <code>IPVSDataLayer</code> interface method:
        ///         Get a collection of single <see cref="Appointment" /> objects
        ///     </para>
        ///     <para>
        ///         <see cref="IPVSDataLayer.GetAppointments(DateTime, DateTime, String, String)" />
        ///     </para>
        /// </summary>
        /// <param name="date">filters the result by date</param>
        /// <param name="patientBirth">filters the result by patient date of birth</param>
        /// <param name="patientInitials">
        ///     filters the result by patient's initials
        ///     <para>
        ///         if <c>patientBirth</c> is <see cref="SessionPatient.BIRTH_AMBIGIOUS" /> multiple patient objects are
        ///         generated
        ///     </para>
        /// </param>
        /// <param name="departmentID">optional department identificator</param>
        /// <returns><see cref="IEnumerable" /> of <see cref="IAppointment" /> objects</returns>
        public IEnumerable<IAppointment> GetAppointments(DateTime date, DateTime patientBirth, string patientInitials, string departmentID)
        {
            // The special test cases are checked before anything else and bypass the session
            // patient entirely, so their inputs never reach the initials scenarios below.
            if (TestCases.ShouldExecute_TestMultiExamIDs(date, patientBirth, patientInitials, departmentID)) 
                return TestCases.TestMultiExamIDs(date, patientBirth, patientInitials, departmentID);
            if (TestCases.ShouldExecute_TestToLateOrNot(date, patientBirth, patientInitials, departmentID))
                return TestCases.TestToLateOrNot(date, patientBirth, patientInitials, departmentID);            
            
            
            //set the examination id and name
            var outRNG = new Random();
            // Next's upper bound is exclusive: outRand is 0 or 1, matching the two entries in
            // examinations.
            int outRand = outRNG.Next(0, 2);
            // Gives 1 or 2, used to build "W1"/"W2" and "S1"/"S2" in the single-visit case.
            int outRand2 = outRNG.Next(1, 3); //outrand2 needs a random number range which is within the amount of the listed waitingrooms. 
            List<string> examinations = new List<string> { "Exam1", "Exam2" };
            string exam = examinations.ElementAt(outRand);
            
            //ignore given date in patient loging simulation
            date = DateTime.Now;
            var rng = new Random();
            
            // Clears any confirmed appointment from an earlier check-in before the new initials
            // are applied.
            _sessionPatient.reset();
            // Null or short initials are padded with underscores, so FirstName is never null after
            // this call.
            _sessionPatient.setInitials(patientInitials);

            // A null initials argument with an ordinary birth date yields exactly one visit. For
            // null initials the session names fall back to the defaults, since "_" matches no
            // scenario letter.
            if (patientInitials == null && patientBirth != SessionPatient.BIRTH_AMBIGIOUS)
            {
                return new List<IAppointment>
                {
                    new Appointment
                    {
                        FromVisitDatetime =  date.AddMinutes(rng.Next(-20, 55)),
                        ToVisitDatetime =  date.AddMinutes(rng.Next(-20, 55)),
                        PatientID = _sessionPatient.Id,
                        PatientFirstName = _sessionPatient.FirstName,
                        PatientName = _sessionPatient.LastName,
                        PatientBirth = patientBirth,
                        PatientSex = extSex.male,
                        AppointmentNote = "Bitte nüchtern erscheinen",
                        ExaminationID = "23",
                        Examination = "Blutentnahme",
                        WaitingRoomID = "W1",
                        WaitingRoomName = "Wartezimmer DummyPlugin",
                        SurgeryRoomID = "S1",
                        SurgeryRoomName = "Behandlung 1",
                        PhysicianID = rng.Next(1000, 1005).ToString(),
                        PhysicianName = "Dr.Erwin Müller",
                        AppointmentID = rng.Next(3000, 4000).ToString()
                    }
                };
            }

            // The ambiguous birth date with no initials produces two visits for different patients
            // sharing that birth date, the second with a random patient ID.
            if (patientInitials == null && patientBirth == SessionPatient.BIRTH_AMBIGIOUS)
            {
                return new List<IAppointment>
                {
                    new Appointment
                    {
                        FromVisitDatetime = date.AddMinutes(rng.Next(-20, 55)),
                        ToVisitDatetime = date.AddMinutes(rng.Next(-20, 55)),
                        PatientID = _sessionPatient.Id,
                        PatientFirstName = _sessionPatient.FirstName,
                        PatientName = _sessionPatient.LastName,
                        PatientBirth = patientBirth,
                        PatientSex = extSex.male,
                        AppointmentNote = "Bitte nüchtern erscheinen",
                        ExaminationID = "23",
                        Examination = "Blutentnahme",
                        WaitingRoomID = "W1",
                        WaitingRoomName = "Wartezimmer DummyPlugin",
                        SurgeryRoomID = "S1",
                        SurgeryRoomName = "Behandlung 1",
                        PhysicianID = rng.Next(1000, 1005).ToString(),
                        PhysicianName = "Dr.Erwin Müller",
                        AppointmentID = rng.Next(3000, 4000).ToString()
                    },
                    new Appointment
                    {
                        FromVisitDatetime = date.AddMinutes(rng.Next(-20, 55)),
                        ToVisitDatetime = date.AddMinutes(rng.Next(-20, 55)),
                        PatientID = rng.Next(1000, 1005).ToString(),
                        PatientFirstName = "Johenn",
                        PatientName = "Sholl",
                        PatientBirth = patientBirth,
                        PatientSex = extSex.male,
                        AppointmentNote = "Bitte nüchtern erscheinen",
                        ExaminationID = "23",
                        Examination = "Blutentnahme",
                        WaitingRoomID = "W1",
                        WaitingRoomName = "Wartezimmer DummyPlugin",
                        SurgeryRoomID = "S1",
                        SurgeryRoomName = "Behandlung 1",
                        PhysicianID = rng.Next(1000, 1005).ToString(),
                        PhysicianName = "Dr.Erwin Müller",
                        AppointmentID = rng.Next(3000, 4000).ToString()
                    }
                };
            }

            // "N" and "E" as first initial both give an empty list; the difference between them
            // only shows up in other calls.
            if (_sessionPatient.FirstName == SessionPatient.VISIT_NONE || _sessionPatient.FirstName == SessionPatient.VISIT_ERROR)
            {
                return new List<IAppointment>();
            }

            // "S", "G" and "H" each return one visit; only G and H also get a last card read date.
            if ((_sessionPatient.FirstName == SessionPatient.VISIT_SINGLE) 
                || _sessionPatient.FirstName == SessionPatient.VISIT_SINGLE_AND_CARD_VALID 
                || _sessionPatient.FirstName == SessionPatient.VISIT_SINGLE_AND_CARD_EXPIRED)
            {
                return new List<IAppointment>
                {
                    new Appointment
                    {
                        FromVisitDatetime = date.AddMinutes(rng.Next(-20, 55)),
                        ToVisitDatetime = date.AddMinutes(rng.Next(-20, 55)),
                        PatientID = _sessionPatient.Id,
                        PatientFirstName = _sessionPatient.FirstName,
                        PatientName = _sessionPatient.LastName,
                        PatientBirth = patientBirth,
                        PatientSex = extSex.male,
                        PatientLastCardReadDate = CreateCardDate(_sessionPatient.FirstName),
                        AppointmentNote = "Bitte nüchtern erscheinen",
                        ExaminationID = exam,
                        Examination = "Blutentnahme_" + exam,
                        WaitingRoomID = "W" + outRand2.ToString(),
                        WaitingRoomName = "Wartezimmer DummyPlugin",
                        SurgeryRoomID = "S" + outRand2.ToString(),
                        SurgeryRoomName = "Behandlung DummyPlugin",
                        PhysicianID = rng.Next(1000, 1005).ToString(),
                        PhysicianName = "Dr.Erwin Müller",
                        AppointmentID = rng.Next(3000, 4000).ToString()
                    }
                };
            }

            if (_sessionPatient.FirstName == SessionPatient.VISIT_APIREQUEST_SEND_RECEPTION)
            {
                // "R" returns five visits flagged AlternativeSendDirection_Reception, all starting 5 to 9 minutes
                // from now.
                return Enumerable.Range(1, 5).Select(index => new Appointment
                {

                    FromVisitDatetime = date.AddMinutes(rng.Next(5, 10)),
                    ToVisitDatetime = date.AddMinutes(rng.Next(-10, 10)),
                    PatientID = _sessionPatient.Id,
                    PatientFirstName = _sessionPatient.FirstName,
                    PatientName = _sessionPatient.LastName,
                    PatientBirth = patientBirth,
                    PatientSex = extSex.male,
                    AppointmentNote = "Bitte nüchtern erscheinen",
                    PatientAPIRequestAction = extPatientAction.AlternativeSendDirection_Reception,
                    ExaminationID = "Blutentnahme_xx",
                    Examination = "Blutentnahme_xx",
                    WaitingRoomID = "W1",
                    WaitingRoomName = "Wartezimmer DummyPlugin",
                    SurgeryRoomID = "S1",
                    SurgeryRoomName = "Behandlung 1",
                    PhysicianID = rng.Next(1000, 1005).ToString(),
                    PhysicianName = "Dr.Erwin Müller",
                    AppointmentID = rng.Next(3000, 4000).ToString()
                }).ToArray();
            }

            if (_sessionPatient.FirstName == SessionPatient.VISIT_CONFLICT)
            {
                // Five visits for the same patient, so the terminal sees overlapping appointments
                // it must choose between.
                return Enumerable.Range(1, 5).Select(index => new Appointment
                {

                    FromVisitDatetime = date.AddMinutes(rng.Next(5, 55)),
                    ToVisitDatetime = date.AddMinutes(rng.Next(-20, 55)),
                    PatientID = _sessionPatient.Id,
                    PatientFirstName = _sessionPatient.FirstName,
                    PatientName = _sessionPatient.LastName,
                    PatientBirth = patientBirth,
                    PatientSex = extSex.male,
                    AppointmentNote = "Bitte nüchtern erscheinen",
                    ExaminationID = "Blutentnahme_xx",
                    Examination = "Blutentnahme_xx",
                    WaitingRoomID = "W1",
                    WaitingRoomName = "Wartezimmer DummyPlugin",
                    SurgeryRoomID = "S1",
                    SurgeryRoomName = "Behandlung 1",
                    PhysicianID = rng.Next(1000, 1005).ToString(),
                    PhysicianName = "Dr.Erwin Müller",
                    AppointmentID = rng.Next(3000, 4000).ToString()
                }).ToArray();
            }
            //ALL ELSE
            {
                // randomId is generated here but not placed in any appointment.
                var randomId = rng.Next(1, 100).ToString();
                var appointmentID = 1;
                // Any other first initial falls through to five visits whose IDs run 2 to 6,
                // because the counter starts at 1 and is incremented before use.
                return Enumerable.Range(1, 5).Select(index => new Appointment
                {

                    FromVisitDatetime = date.AddMinutes(rng.Next(5, 55)),
                    ToVisitDatetime = date.AddMinutes(rng.Next(-20, 55)),
                    PatientID = _sessionPatient.Id,
                    PatientFirstName = _sessionPatient.FirstName,
                    PatientName = _sessionPatient.LastName,
                    PatientBirth = patientBirth,
                    PatientSex = extSex.male,
                    AppointmentNote = "Bitte nüchtern erscheinen",
                    ExaminationID = exam,
                    Examination = "Blutentnahme_" + exam,
                    WaitingRoomID = "W1",
                    WaitingRoomName = "Wartezimmer DummyPlugin",
                    SurgeryRoomID = "S1",
                    SurgeryRoomName = "Behandlung DummyPlugin",
                    PhysicianID = rng.Next(1000, 1005).ToString(),
                    PhysicianName = "Dr.Erwin Müller",
                    AppointmentID = (++appointmentID).ToString()
                }).ToArray();
            }

        }

        /// <summary>
        ///     <para>
        ///         <code>IPVSDataLayer</code> interface method:
        ///         Get a collection of single <see cref="Appointment" /> objects by searching for the code from objective
        ///     </para>
        ///     <para>
        ///         <see cref="IPVSDataLayer.GetAppointmentsByCode(DateTime, String, String)" />
        ///     </para>
        /// </summary>
        /// <param name="date">filters the result by date</param>
        /// <param name="code">syriRia4 Code for Search. Resulting appointments must have their code in their list of codes</param>
        /// <param name="departmentID">optional department identificator</param>
        /// <returns><see cref="IEnumerable" /> of <see cref="IAppointment" /> objects</returns>
        public IEnumerable<IAppointment> GetAppointmentsByCode(DateTime date, string code, string departmentID)
        {
            // Code lookups go to the card manager rather than the initials scenarios.
            return _CardManager.GetAppointmentsByCode(date,code,departmentID);
        }

        /// <summary>
        ///     <para>
        ///         <code>IPVSDataLayer</code> interface method:
        ///         Get a collection of single <see cref="Appointment" /> objects
        ///     </para>
        ///     <para>
        ///         <see cref="IPVSDataLayer.GetAppointmentsByID(string, DateTime, string, long, long)" />
        ///     </para>
        /// </summary>
        /// <param name="patientID">filters the result by patient id</param>
        /// <param name="startDate">filters the result by start date</param>
        /// <param name="departmentID">optional department identificator</param>
        /// <param name="skip">skip the given number of items</param>
        /// <param name="results">maximum number of items</param>
        /// <returns><see cref="IEnumerable" /> of <see cref="IAppointment" /> objects</returns>
        public IEnumerable<IAppointment> GetAppointmentsByID(
            string patientID, DateTime startDate, string departmentID, long skip,
            long results)
        {

            

            var rng = new Random();
            // This branch and the next test LastName, so they follow the second initial of the
            // last lookup, not the first.
            if (_sessionPatient.LastName == SessionPatient.VISIT_NONE)
            {
                return new Appointment[0];
            }

            if (_sessionPatient.LastName == SessionPatient.VISIT_SINGLE)
            {
                // Repeat with a count of 1 yields a single appointment; the values are drawn once
                // when the object is built.
                return Enumerable.Repeat(new Appointment
                {
                    FromVisitDatetime = startDate.AddMinutes(rng.Next(-20, 55)),
                    ToVisitDatetime = startDate.AddMinutes(rng.Next(-20, 55)),
                    PatientID = _sessionPatient.Id,
                    PatientFirstName = _sessionPatient.FirstName,
                    PatientName = _sessionPatient.LastName,
                    PatientBirth = new DateTime(1988, 9, 7),
                    PatientSex = extSex.male,
                    AppointmentNote = "Bitte nüchtern erscheinen",
                    ExaminationID = "Blutentnahme_xx",
                    Examination = "Blutentnahme_xx",
                    WaitingRoomID = "W1",
                    WaitingRoomName = "Wartezimmer DummyPlugin",
                    SurgeryRoomID = "S1",
                    SurgeryRoomName = "Behandlung 1",
                    PhysicianID = rng.Next(1000, 1005).ToString(),
                    PhysicianName = "Dr.Erwin Müller",
                    AppointmentID = rng.Next(3000, 4000).ToString()
                }, 1).ToArray();
            }

            // Yields results minus one items and ignores skip; a results value of 0 gives a count
            // of -1 and Enumerable.Range throws.
            return Enumerable.Range(1, (int)results - 1).Select(index => new Appointment
            {
                FromVisitDatetime = startDate.AddMinutes(rng.Next(-20, 55)),
                ToVisitDatetime = startDate.AddMinutes(rng.Next(-20, 55)),
                PatientID = _sessionPatient.Id,
                PatientFirstName = _sessionPatient.FirstName,
                PatientName = _sessionPatient.LastName,
                PatientBirth = new DateTime(1988, 9, 7),
                PatientSex = extSex.male,
                AppointmentNote = "Bitte nüchtern erscheinen",
                ExaminationID = "Blutentnahme_xx",
                Examination = "Blutentnahme_xx",
                WaitingRoomID = "W1",
                WaitingRoomName = "Wartezimmer DummyPlugin",
                SurgeryRoomID = "S1",
                SurgeryRoomName = "Behandlung 1",
                PhysicianID = rng.Next(1000, 1005).ToString(),
                PhysicianName = "Dr.Erwin Müller",
                AppointmentID = rng.Next(3000, 4000).ToString()
            }).ToArray();
        }

        /// <summary>
        ///     <para>
        ///         <code>IPVSDataLayer</code> interface method:
        ///         Create a <see cref="IAdhocAppointment" /> object like a walk in reservation
        ///     </para>
        ///     <para>
        ///         <see cref="IPVSDataLayer.CreateAdhocAppointment" />
        ///     </para>
        /// </summary>
        /// <param name="patientFirstName">patient first name</param>
        /// <param name="patientName">patient name</param>
        /// <param name="patientBirth">patient date of birth</param>
        /// <param name="patientSex">patient sex</param>
        /// <param name="messageIdentifier">
        ///     a message that will appear in <see cref="IAdhocAppointment.MessageIdentifier" /> property
        /// </param>
        /// <param name="message">
        ///     a message that will appear in <see cref="IAdhocAppointment.Message" /> property
        /// </param>
        /// <param name="departmentID">optional department identificator</param>
        /// <returns><see cref="IAdhocAppointment" /> object</returns>
        /// <example>
        ///     <code>
        ///         var pvsLayer = pluginInstance as IPVSDataLayer;
        ///         if(pvsLayer == null) return;
        /// 
        ///         var adhocApp = await pvsLayer.CreateAdhocAppointment 
        ///             (
        ///                 "Enie", "Test",
        ///                 new DateTime(1919, 11, 11, 0, 0, 0), extSex.male,
        ///                 "Rückenschmerzen", "MSG Report:\nTest\n-\n*Date:111119"
        ///             );
        ///     </code>
        /// </example>
        public IAdhocAppointment CreateAdhocAppointment(string patientFirstName, string patientName, DateTime patientBirth, extSex patientSex, string messageIdentifier, string message, string departmentID)
        {
            // setNames below calls reset itself; both clear the confirmed appointment, so a
            // walk-in booking ends any earlier check-in state.
            _sessionPatient.reset();
            // setNames indexes the first character of both names, so a null or empty name throws
            // here before any scenario check.
            _sessionPatient.setNames(patientFirstName, patientName);

            if (patientFirstName == SessionPatient.VISIT_NONE)
            {
                // First name "None" means the walk-in list is full, reported as HTTP 410 Gone.
                throw new HttpRequestException("NotCreatedByListFull", null, HttpStatusCode.Gone);
            }

            // "notimp" simulates a missing endpoint as HTTP 404.
            if (patientFirstName == "notimp")
            {
                throw new HttpRequestException("NotImplemented", null, HttpStatusCode.NotFound);
            }

            if (patientFirstName == SessionPatient.VISIT_ERROR)
            {
                throw new HttpRequestException("General Error", null, HttpStatusCode.InternalServerError);
            }

            // "exce" throws a plain exception, not an HttpRequestException, to test handling of
            // unexpected failures.
            if (patientFirstName == "exce")
            {
                throw new Exception("unknown error");
            }

            // "notc" returns a booking in NotCalled state; every other name waits for a response.
            if (patientFirstName == "notc")
            {
                return new AdhocAppointment
                {
                    Message = "Rückenschmerzen",
                    MessageIdentifier = messageIdentifier,
                    PatientBirth = patientBirth,
                    PatientSex = patientSex,
                    PatientFirstName = _sessionPatient.FirstName,
                    PatientName = _sessionPatient.LastName,
                    State = AdhocAppointmentState.NotCalled
                };
            }

            return new AdhocAppointment
            {
                Message = "Rückenschmerzen",
                MessageIdentifier = messageIdentifier,
                PatientBirth = patientBirth,
                PatientSex = patientSex,
                PatientFirstName = _sessionPatient.FirstName,
                PatientName = _sessionPatient.LastName,
                State = AdhocAppointmentState.Accepted
            };
        }

        /// <summary>
        ///     <para>
        ///         <code>IPVSDataLayer</code> interface method:
        ///         Get a collection of <see cref="ICheckinRoom" /> objects
        ///     </para>
        ///     <para>
        ///         <see cref="IPVSDataLayer.GetCheckinState(DateTime, DateTime, String, String)" />
        ///     </para>
        /// </summary>
        /// <param name="date">filters the result by date</param>
        /// <param name="patientBirth">filters the result by patient date of birth</param>
        /// <param name="patientInitials">
        ///     filters the result by patient's initials
        ///     <para>
        ///         if <c>patientBirth</c> is <see cref="SessionPatient.BIRTH_AMBIGIOUS" /> multiple patient objects are
        ///         queried
        ///     </para>
        /// </param>
        /// <param name="departmentID">optional department identificator</param>
        /// <returns><see cref="IEnumerable" /> of <see cref="ICheckinRoom" /> objects</returns>
        public IEnumerable<ICheckinRoom> GetCheckinState(DateTime date, DateTime patientBirth,
            string patientInitials, string departmentID)
        {
            // Rejects a query where date, birth date and initials are all unset.
            if (date == DateTime.MinValue && patientBirth == DateTime.MinValue && String.IsNullOrEmpty(patientInitials))
                throw new HttpRequestException("Invalid Data", new Exception(), HttpStatusCode.InternalServerError);

            // Asks for 2 rooms, which yields one room, "W0"/"S0", since the room methods return
            // results minus one items.
            var firstWR = GetWaitingRooms(departmentID, 0, 2).FirstOrDefault();
            var firstSU = GetSurgeryRooms(departmentID, 0, 2).FirstOrDefault();
           
            //if patient not logged in, then simulate as no checkedin patients
            if (_sessionPatient.ConfirmedAppointmentID == null || _sessionPatient.FirstName == SessionPatient.VISIT_NONE)
                return new List<ICheckinRoom>();

            // Returns an unevaluated sequence; the five entries are built each time the caller
            // enumerates it.
            return Enumerable.Range(1, 5).Select(index => new CheckinRoomEntry
            {
                PatientID = _sessionPatient.Id,
                PatientBirth = patientBirth,
                PatientSex = extSex.Divers,
                PatientFirstName = _sessionPatient.FirstName,
                PatientName = _sessionPatient.LastName,
                WaitingRoomID = firstWR.RoomID,
                WaitingRoomName = firstWR.RoomName,
                SurgeryRoomID = firstSU.RoomID,
                SurgeryRoomName = firstSU.RoomName,
            });
        }

        /// <summary>
        ///     <para>
        ///         <code>ITermDataLayer</code> interface method:
        ///         Get a collection of <see cref="IExamination" /> objects
        ///     </para>
        ///     <para>
        ///         <see cref="ITermDataLayer.GetExaminations(string, long, long)" />
        ///     </para>
        /// </summary>
        /// <param name="departmentID">This parameter is reserved for future purpose</param>
        /// <param name="skip">skip the given number of items</param>
        /// <param name="results">maximum number of items</param>
        /// <returns><see cref="IEnumerable" /> of <see cref="IExamination" /> objects</returns>
        /// <example>
        ///     <code>
        ///         var termLayer = pluginInstance as ITermDataLayer;
        ///         if(termLayer == null) return;
        /// 
        ///         var result = await termLayer.GetExaminations(null,0,100);
        ///     </code>
        /// </example>
        public IEnumerable<IExamination> GetExaminations(string departmentID, long skip, long results)
        {
            // Produces results minus one examinations with IDs 1 upward; skip is ignored and
            // results of 0 throws.
            return Enumerable.Range(1, (int)results - 1)
                .Select(index => new Examination
                {
                    ExaminationID = index.ToString(),
                    ExaminationName = "Blutentnahme",
                    ItemIndex = index
                });
        }

        /// <summary>
        ///     <para>
        ///         <code>ITermDataLayer</code> interface method:
        ///         Get a collection of <see cref="IPhysician" /> objects
        ///     </para>
        ///     <para><see cref="ITermDataLayer.GetPhysicians(string, long, long)" /></para>
        /// </summary>
        /// <param name="departmentID">This parameter is reserved for future purpose</param>
        /// <param name="skip">skip the given number of items</param>
        /// <param name="results">maximum number of items</param>
        /// <example>
        ///     <code>
        ///         var termLayer = pluginInstance as ITermDataLayer;
        ///         if(termLayer == null) return;
        /// 
        ///         var result = await termLayer.GetPhysicians(null,0,100);
        ///     </code>
        /// </example>
        public IEnumerable<IPhysician> GetPhysicians(string departmentID, long skip, long results)
        {
            // Same sizing as examinations: results minus one physicians, skip ignored.
            return Enumerable.Range(1, (int)results - 1)
                .Select(index => new Physician
                {
                    PhysicianID = index.ToString(),
                    PhysicianName = $"Dr.Erwin Müller_{index}",
                    ItemIndex = index
                });
        }

        /// <summary>
        ///     <para>
        ///         <code>ITermDataLayer</code> interface method:
        ///         Get a collection of <see cref="IRoom" /> objects
        ///     </para>
        ///     <para><see cref="ITermDataLayer.GetWaitingRooms(string, long, long)" /></para>
        /// </summary>
        /// <param name="departmentID">This parameter is reserved for future purpose</param>
        /// <param name="skip">skip the given number of items</param>
        /// <param name="results">maximum number of items</param>
        /// <example>
        ///     <code>
        ///         var termLayer = pluginInstance as ITermDataLayer;
        ///         if(termLayer == null) return;
        /// 
        ///         var result = await termLayer.GetWaitingRooms(null,0,100);
        ///     </code>
        /// </example>
        public IEnumerable<IRoom> GetWaitingRooms(string departmentID, long skip, long results)
        {
            // Room IDs start at "W0", so results of 2 gives only "W0" and "W1" first appears when
            // results is at least 3.
            var entry = Enumerable.Range(1, (int)results - 1)
                .Select(index => new RoomEntry
                {
                    RoomID = $"W{index - 1}",
                    RoomName = "Wartezimmer DummyPlugin",
                    RoomWalkDescription = new Dictionary<string, string>
                    {
                        {"de-DE", $"Bitte rechts abiegen - {DateTime.Now}"}
                    },
                    ItemIndex = index
                }).ToList();

            // ToList forces the Select so the rename actually runs; it mutates the items in entry,
            // which are returned.
            entry
                .Where(x => x.RoomID == "W1")
                .Select(x =>
                {
                    x.RoomName = "Wartezimmer 1";
                    return x;
                }).ToList();


            return entry;
        }

        /// <summary>
        ///     <para>
        ///         <code>ITermDataLayer</code> interface method:
        ///         Get a collection of <see cref="IRoom" /> objects
        ///     </para>
        ///     <para><see cref="ITermDataLayer.GetSurgeryRooms(string, long, long)" /></para>
        /// </summary>
        /// <param name="departmentID">This parameter is reserved for future purpose</param>
        /// <param name="skip">skip the given number of items</param>
        /// <param name="results">maximum number of items</param>
        /// <example>
        ///     <code>
        ///         var termLayer = pluginInstance as ITermDataLayer;
        ///         if(termLayer == null) return;
        /// 
        ///         var result = await termLayer.GetSurgeryRooms(null,0,100);
        ///     </code>
        /// </example>
        public IEnumerable<IRoom> GetSurgeryRooms(string departmentID, long skip, long results)
        {
            // IDs start at "S0"; each description carries the current time, so it differs per
            // call.
            return Enumerable.Range(1, (int)results - 1)
                .Select(index => new RoomEntry
                {
                    RoomID = $"S{index - 1}",
                    RoomName = "Blutentnahme xxx",
                    RoomWalkDescription = new Dictionary<string, string>
                    {
                        {"de-DE", $"(DE) Bitte links abiegen - {DateTime.Now}"},
                        {"en-EN", $"(EN) Please go left - {DateTime.Now}"},
                    },
                    ItemIndex = index
                }).ToList();
        }

        /// <summary>
        ///     <para>
        ///         <code>ITermDataLayer</code> interface method:
        ///         Get a collection of <see cref="IDepartmentPageable" /> objects
        ///     </para>
        ///     <para><see cref="ITermDataLayer.GetDepartments(long, long)" /></para>
        /// </summary>
        /// <param name="skip">skip the given number of items</param>
        /// <param name="results">maximum number of items</param>
        /// <example>
        ///     <code>
        ///         var termLayer = pluginInstance as ITermDataLayer;
        ///         if(termLayer == null) return;
        /// 
        ///         var result = await termLayer.GetDepartments(0,10);
        ///     </code>
        /// </example>
        public IEnumerable<IDepartmentPageable> GetDepartments(long skip, long results)
        {
            // Department IDs run from "0" to results minus two.
            return Enumerable.Range(1, (int)results - 1)
                .Select(index => new DepartmentEntry
                {
                    DepartmentID = (index - 1).ToString(),
                    Department = $"Department_{index - 1}",
                    ItemIndex = index
                }).ToList();
        }

        /// <summary>
        ///     <para><code>IBaseLayerExt</code> interface method: Check if the plugin supports the given function</para>
        ///     <para><see cref="IBaseLayerExt.IsSupported(String)" /></para>
        /// </summary>
        /// <param name="funcName">the name of the function to check</param>
        /// <returns>true, if the function is supported by the plugin</returns>
        public bool IsSupported(string funcName)
        {
            return true;
        }
        #region "Helper methods"
        /// <summary>
        /// The first branch tests the parameter, the second the session's FirstName; the only
        /// caller passes that same FirstName, so both compare the same value.
        /// </summary>
        private DateTime? CreateCardDate (string patientName) 
        {
            if (patientName == SessionPatient.VISIT_SINGLE_AND_CARD_VALID)
                return DateTime.Now; 
            else if (_sessionPatient.FirstName == SessionPatient.VISIT_SINGLE_AND_CARD_EXPIRED)
                return DateTime.Now.AddMonths(-4);
            else 
                return null;
        }
        #endregion
    }
    
}
