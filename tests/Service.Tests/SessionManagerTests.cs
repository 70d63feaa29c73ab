using Jwt;
using Microsoft.Extensions.Logging.Abstractions;
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Exceptions;
using syriRia.eTerminalService.Datalayer;
using syriRia.eTerminalService.Services.ClientSrv;
using Xunit;

namespace Service.Tests
{
    public class SessionManagerTests
    {
        private const string ClientSecret = "client-secret";

        private readonly SessionManager mManager = new SessionManager(
            NullLogger<SessionManager>.Instance,
            Fake<IClientManagerService>.Create(new Dictionary<string, Func<object[], object>>()),
            Fake<IDepartmentsConfigDataLayer>.Create(new Dictionary<string, Func<object[], object>>
            {
                ["GetSecurityConfig"] = a => new eTSecurityConfig { JWTAPISecret = ClientSecret, JWTPublicAPISecret = "public-secret" },
                ["GetEnvironmentIsActive"] = a => (string)a[0] == "env-1",
            }));

        private eTSession OpenDevice(string secret = ClientSecret, string environmentID = "env-1")
        {
            return OpenDevice(out _, secret, environmentID);
        }

        private eTSession OpenDevice(out Exception ex, string secret = ClientSecret, string environmentID = "env-1")
        {
            var jwt = JsonWebToken.Encode(new Dictionary<string, string> { ["DeviceID"] = "terminal-1", ["EnvironmentID"] = environmentID }, secret, JwtHashAlgorithm.HS512);
            return mManager.CreateOrUpdateSession(eTJWTAuthToken.CreateDevice(jwt, eTDeviceClientType.eTerminalClient, null), eTSessionType.Device, out ex);
        }

        private eTSession OpenPatient(eTSession device)
        {
            return mManager.CreateOrUpdateSession(eTJWTAuthToken.CreatePatient(ClientSecret, device.AuthToken, "MD"), eTSessionType.Patient, out _);
        }

        [Fact]
        public void DeviceSession_IsValidOnlyForTheTypeItWasOpenedAs()
        {
            var device = OpenDevice();
            var token = eTAuthToken.CreateDevice(device.AuthToken, eTDeviceClientType.eTerminalClient);

            Assert.Equal("env-1", device.EnvironmentID);
            Assert.True(mManager.IsValidSession(token, eTSessionType.Device));
            Assert.Throws<eTGeneralProgrammException>(() => mManager.IsValidSession(token, eTSessionType.Patient));
            Assert.Null(mManager.CreateOrUpdateSession(eTJWTAuthToken.CreateDevice("x", eTDeviceClientType.eTerminalClient, null), eTSessionType.Patient, out var ex));
            Assert.IsType<eTGeneralProgrammException>(ex);
        }

        [Fact]
        public void DeviceSession_IsRefusedForAnotherSecretOrAnInactiveEnvironment()
        {
            OpenDevice(out var wrongSecret, secret: "other-secret");
            OpenDevice(out var inactive, environmentID: "env-off");

            Assert.IsType<eTSessionException>(wrongSecret);
            Assert.IsType<eTEnvironmentSessionException>(inactive);
        }

        [Fact]
        public void ClosedSession_IsForgotten()
        {
            var token = eTAuthToken.CreateDevice(OpenDevice().AuthToken, eTDeviceClientType.eTerminalClient);

            Assert.True(mManager.CloseSession(token, eTSessionType.Device, out var ex));
            Assert.Null(ex);
            Assert.False(mManager.IsValidSession(token, eTSessionType.Device, false));
        }

        [Fact]
        public void PatientSession_HangsOffItsDeviceSessionAndEndsWhenTheDeviceLogsInAgain()
        {
            var device = OpenDevice();
            var patient = OpenPatient(device);
            var patientToken = eTAuthToken.CreatePatient(patient.AuthToken);

            Assert.Equal(device.EnvironmentID, patient.EnvironmentID);
            Assert.Equal(device.DictionaryKey, patient.ParentDictionaryKey);
            Assert.True(mManager.IsValidSession(patientToken, eTSessionType.Patient));

            Assert.Same(device, OpenDevice());
            Assert.False(mManager.IsValidSession(patientToken, eTSessionType.Patient, false));
        }

        [Fact]
        public void PatientSession_NeedsAnOpenDeviceSession()
        {
            Assert.Null(mManager.CreateOrUpdateSession(eTJWTAuthToken.CreatePatient(ClientSecret, "no-such-device", "MD"), eTSessionType.Patient, out var ex));
            Assert.IsType<eTSessionException>(ex);
        }
    }
}
