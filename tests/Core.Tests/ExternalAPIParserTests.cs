using syriRia.eTerminalService.Core.Model.PublicAPI;
using Xunit;

namespace Core.Tests
{
    public class ExternalAPIParserTests
    {
        [Fact]
        public void Parse_ReadsTheBodyTheWaitingRoomHelperPosts()
        {
            var body = new Dictionary<string, string>
            {
                ["patientBirth"] = "1975-11-18",
                ["patientInitials"] = "MD",
                ["appointmentID"] = "1922",
                ["allowPVSDataRequest"] = "True",
            };

            var entry = ExternalAPIParser.Parse(body);

            Assert.Equal(new DateTime(1975, 11, 18), entry.Patient.Birth);
            Assert.Equal("MD", entry.Patient.Initials);
            Assert.Equal("1922", entry.AppointmentID);
            Assert.True(entry.AllowPVSDataRequest);
        }

        [Theory]
        [InlineData("patientBirth", "18.11.1975")]
        [InlineData("appointmentFromVisitDatetime", "2024-03-07 14:30:00")]
        [InlineData("allowPVSDataRequest", "yes")]
        public void Parse_RefusesAMalformedValue(string key, string value)
        {
            Assert.Throws<FormatException>(() => ExternalAPIParser.Parse(new Dictionary<string, string> { [key] = value }));
        }

        [Fact]
        public void ParseToPatientPushNotification_ReadsPushTextsBesideThePatient()
        {
            var push = ExternalAPIParser.ParseToPatientPushNotification(new Dictionary<string, string>
            {
                ["patientID"] = "PAT77", ["pnTitle"] = "Hallo", ["pnContent"] = "Bitte Raum 3", ["pnUrgent"] = "true", ["pnMSGIcon"] = "1",
            }, out var patient);

            Assert.Equal("PAT77", patient.ID);
            Assert.Equal("Hallo", push.MessageHeader);
            Assert.Equal("Bitte Raum 3", push.MessageContent);
            Assert.True(push.IsUrgent);
            Assert.Equal(1, push.MessageIconTypeId);
        }
    }
}
