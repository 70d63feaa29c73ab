/*
 * Builds fake appointment lists for test patients, picked by the patient's birth date or initials.
 * Each ShouldExecute_ predicate takes the same four arguments as the generator with the matching
 * suffix and returns true for the inputs that generator handles specially. Each generator returns
 * at most one appointment with fixed patient and room text, random physician and appointment IDs,
 * and times set relative to the given date or to the current clock.
 */
using syriRia.eTerminalService.ExternalAPI.Core;
using syriRia.eTerminalService.ExternalAPI.Term;

namespace DummyPluginTest;

internal static class TestCases
{
    /// <summary>
    /// True only for birth dates of 1, 2 or 3 January 2000, the three dates TestMultiExamIDs maps
    /// explicitly; the non-short-circuit | gives the same result as || here.
    /// </summary>
    public static bool ShouldExecute_TestMultiExamIDs(DateTime date, DateTime patientBirth, string patientInitials, string departmentID)
    {
        return patientBirth == new DateTime(2000, 1, 1) | patientBirth == new DateTime(2000, 1, 2) | patientBirth == new DateTime(2000, 1, 3);
    }
    /// <summary>
    /// True only for the initials "NB" or "NL", the two cases for which TestToLateOrNot returns an
    /// appointment.
    /// </summary>
    public static bool ShouldExecute_TestToLateOrNot(DateTime date, DateTime patientBirth, string patientInitials, string departmentID)
    {
        return patientInitials == "NB" | patientInitials == "NL";
    }

    public static IEnumerable<IAppointment?> TestMultiExamIDs(DateTime date, DateTime patientBirth, string patientInitials, string departmentID)
    {
        string roomSuffix = "";
        string examSuffix = "";
        // Maps the birth date to an exam and room pair: 1 Jan gives Exam1 in room 1, 2 Jan gives
        // Exam2 in room 2, 3 Jan gives Exam1 in room 2, and any other date gives Exam2 in room 1.
        if (patientBirth == new DateTime(2000, 1, 1))
        {
            examSuffix = "Exam1";
            roomSuffix = "1";
        }
        else if (patientBirth == new DateTime(2000, 1, 2))
        {
            examSuffix = "Exam2";
            roomSuffix = "2";
        }
        else if (patientBirth == new DateTime(2000, 1, 3))
        {
            examSuffix = "Exam1";
            roomSuffix = "2";
        }
        else
        {
            examSuffix = "Exam2";
            roomSuffix = "1";
        }

        Random rand = new Random();
        return new List<IAppointment?>{
            new Appointment() {
                // Both times are drawn separately from -20 to 54 minutes around date, since Next's
                // upper bound is exclusive.
                FromVisitDatetime = date.AddMinutes( rand.Next(-20, 55) ) ,
                ToVisitDatetime = date.AddMinutes( rand.Next(-20, 55) ) ,
                PatientID = "3510x" ,
                PatientFirstName =patientInitials??"" ,
                PatientName="TestMultiExamIDs"  ,
                PatientBirth = patientBirth ,
                PatientSex = extSex.male ,
                PatientLastCardReadDate = DateTime.Now ,
                AppointmentNote = "Bitte nüchtern erscheinen"  ,
                ExaminationID =  examSuffix,
                Examination ="Blutentnahme_"+examSuffix ,
                WaitingRoomID = "W"+roomSuffix ,
                WaitingRoomName ="Wartezimmer DummyPlugin"  ,
                SurgeryRoomID="S"+ roomSuffix  ,
                SurgeryRoomName = "Behandlung DummyPlugin" ,
                PhysicianID = rand.Next(1000, 1005).ToString() ,
                PhysicianName = "Dr.Max Mustermann" ,
                AppointmentID = rand.Next(3000, 4000).ToString() ,
            }
        };
    }

    public static IEnumerable<IAppointment?> TestToLateOrNot(DateTime date, DateTime patientBirth, string patientInitials, string departmentID)
    {
        string roomSuffix = "1";
        string examSuffix = "Exam1";
        // The day of the birth date, 1 to 31, is used as the appointment's distance in minutes
        // from now.
        double offset = patientBirth.Day;
        Random rand = new Random();
        var r = new List<IAppointment?>();
        // "NB" puts a 30-minute slot offset minutes in the future. For example, a birth day of 15
        // starts 15 minutes from now and ends 45 minutes from now. Unlike TestMultiExamIDs, this
        // uses DateTime.Now and ignores date.
        if (patientInitials == "NB")
        {
            r = new List<IAppointment?>{
                new Appointment() {
                    FromVisitDatetime = DateTime.Now.AddMinutes(offset ) ,
                    ToVisitDatetime = DateTime.Now.AddMinutes(offset).AddMinutes( 30 ) ,
                    PatientID = "3510x" ,
                    PatientFirstName =patientInitials??"" ,
                    PatientName="TestToLateOrNot"  ,
                    PatientBirth = patientBirth ,
                    PatientSex = extSex.male ,
                    PatientLastCardReadDate = DateTime.Now ,
                    AppointmentNote = "Bitte nüchtern erscheinen"  ,
                    ExaminationID =  examSuffix,
                    Examination ="Blutentnahme_"+examSuffix ,
                    WaitingRoomID = "W"+roomSuffix ,
                    WaitingRoomName ="Wartezimmer DummyPlugin"  ,
                    SurgeryRoomID="S"+ roomSuffix  ,
                    SurgeryRoomName = "Behandlung DummyPlugin" ,
                    PhysicianID = rand.Next(1000, 1005).ToString() ,
                    PhysicianName = "Dr.Max Mustermann" ,
                    AppointmentID = rand.Next(3000, 4000).ToString() ,
                }
             };
        }
        else if (patientInitials == "NL")
        {
            r = new List<IAppointment?>{
                new Appointment() {
                    // "NL" moves the start into the past. With offset 15, the slot began 15
                    // minutes ago and ends 15 minutes from now.
                    FromVisitDatetime = DateTime.Now.AddMinutes(-offset ) ,
                    ToVisitDatetime = DateTime.Now.AddMinutes(-offset).AddMinutes( 30 ) ,
                    PatientID = "3510x" ,
                    PatientFirstName =patientInitials??"" ,
                    PatientName="TestToLateOrNot"  ,
                    PatientBirth = patientBirth ,
                    PatientSex = extSex.male ,
                    PatientLastCardReadDate = DateTime.Now ,
                    AppointmentNote = "Bitte nüchtern erscheinen"  ,
                    ExaminationID =  examSuffix,
                    Examination ="Blutentnahme_"+examSuffix ,
                    WaitingRoomID = "W"+roomSuffix ,
                    WaitingRoomName ="Wartezimmer DummyPlugin"  ,
                    SurgeryRoomID="S"+ roomSuffix  ,
                    SurgeryRoomName = "Behandlung DummyPlugin" ,
                    PhysicianID = rand.Next(1000, 1005).ToString() ,
                    PhysicianName = "Dr.Max Mustermann" ,
                    AppointmentID = rand.Next(3000, 4000).ToString() ,
                }
             };
        }
        // For any other initials this is the empty list created above, not null.
        return r;
    }
}
