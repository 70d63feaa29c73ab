// Stand-in for the web-push portal that the service's AzureWebPushService talks to; the real portal can't be had here.
// On http://127.0.0.1:{port}/api/ it is the SignalR hub the practice connects to and the REST API it calls:
// POST RegisterPractice binds the practice to its hub connection, POST RegisterPatient registers a patient for that
// practice, GET GetPatientAgreementPage?PatientId= is the page the patient opens to agree (the portal then sends
// "PatientSubscribed" to the practice's connection), POST BroadcastToPatient keeps a message for a subscribed patient.
// GET /stub/state shows practices, patients and messages.
// Start: dotnet run --project stubs/WebPushPortal -- --port 5095, then the service with
// --WebPushOptions:ServerApiUrl=http://127.0.0.1:5095/api/
using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR;

namespace WebPushPortal
{
    public class PortalHub : Hub
    {
    }

    public record RegisterPracticeDto(string ConnectionId, Guid MedicalPracticeInternalId, string MedicalPracticeName, string MedicalPracticeLogo);
    public record RegisterPatientDto(Guid PatientId, Guid MedicalPracticeInternalId);
    public record BroadcastToPatientDto(Guid PatientId, string MessageHeader, string MessageBody, string MessageFooter, bool IsUrgent, int MessageIconTypeId);
    public record Patient(Guid MedicalPracticeInternalId, bool Subscribed);

    public static class StandInPortal
    {
        public static void Main(string[] args) => Create(args).Run();

        /// <summary>Builds the portal on 127.0.0.1 and the port given by --port (default 5095).</summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration["port"] ?? "5095"}");
            builder.Services.AddSignalR();
            var app = builder.Build();

            var practices = new ConcurrentDictionary<Guid, RegisterPracticeDto>();
            var patients = new ConcurrentDictionary<Guid, Patient>();
            var messages = new ConcurrentQueue<BroadcastToPatientDto>();

            app.MapHub<PortalHub>("/api");
            app.MapPost("/api/RegisterPractice", (RegisterPracticeDto dto) =>
            {
                if (string.IsNullOrEmpty(dto.ConnectionId) || dto.MedicalPracticeInternalId == Guid.Empty)
                {
                    return Results.BadRequest();
                }
                practices[dto.MedicalPracticeInternalId] = dto;
                return Results.Ok();
            });
            app.MapPost("/api/RegisterPatient", (RegisterPatientDto dto) =>
            {
                if (!practices.ContainsKey(dto.MedicalPracticeInternalId))
                {
                    return Results.NotFound();
                }
                patients[dto.PatientId] = new Patient(dto.MedicalPracticeInternalId, false);
                return Results.Ok();
            });
            app.MapGet("/api/GetPatientAgreementPage", async (Guid patientId, IHubContext<PortalHub> hub) =>
            {
                if (!patients.TryGetValue(patientId, out var patient))
                {
                    return Results.NotFound();
                }
                patients[patientId] = patient with { Subscribed = true };
                await hub.Clients.Client(practices[patient.MedicalPracticeInternalId].ConnectionId).SendAsync("PatientSubscribed", patientId);
                return Results.Content($"<html><body>{practices[patient.MedicalPracticeInternalId].MedicalPracticeName}: subscribed</body></html>", "text/html");
            });
            app.MapPost("/api/BroadcastToPatient", (BroadcastToPatientDto dto) =>
            {
                if (!patients.TryGetValue(dto.PatientId, out var patient) || !patient.Subscribed)
                {
                    return Results.NotFound();
                }
                messages.Enqueue(dto);
                return Results.Ok();
            });
            app.MapGet("/stub/state", () => Results.Json(new { Practices = practices.Values, Patients = patients, Messages = messages }));
            return app;
        }
    }
}
