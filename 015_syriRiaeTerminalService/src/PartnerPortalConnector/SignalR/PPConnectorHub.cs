/*
 * A SignalR hub through which a client registers with a device session token. InitializeAsync
 * checks the token with SessionManager. If the token is valid, the connection joins a group named
 * by the token and the caller gets "connected". If the token is blank or invalid, or if that step
 * throws, the caller gets "disconnected".
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Datalayer;

namespace syriRia.eTerminalService.PartnerPortalConnector.SignalR
{
    public class PPConnectorHub : Hub
    {
        public const string Pattern = "/chathub";
        private readonly ILogger<PPConnectorHub> _logger;
        private readonly SessionManager _SessionManager;
        
        public PPConnectorHub(ILogger<PPConnectorHub> logger, SessionManager sessionManager)
        {
            _logger = logger;
            _SessionManager = sessionManager;
        }
        
        /// <summary>
        /// Checked Token: only the token of an open device session joins its group.
        /// Wird aufgerufen beim connecten
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task InitializeAsync(string token)
        {
            // The blank check runs first, so an empty or whitespace token never reaches
            // eTAuthToken.Create or the session lookup.
            if (string.IsNullOrWhiteSpace(token) || !_SessionManager.IsValidSession(eTAuthToken.Create(token, eTSessionType.Device), eTSessionType.Device, false))
            {
                await DisconnectAsync();
                return;
            }
            try
            {
                // The group name is the raw token, so a send to that group reaches every
                // connection initialized with the same token.
                await Groups.AddToGroupAsync(Context.ConnectionId, token);
                await ConnectAsync(); 
            } catch (Exception ex)
            {
                // The group join may already have succeeded before the failure.
                _logger.LogError(ex, "PPConnectorHubInitializeAsync connecting for token - exception - disconnecting");
                await DisconnectAsync(); 
            }
        }     

        /// <summary>
        /// Only forwards to the base; joining happens later, in InitializeAsync.
        /// </summary>
        public async override Task OnConnectedAsync()
        {
            await base.OnConnectedAsync();
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            await base.OnDisconnectedAsync(exception);
        }

        private async Task ConnectAsync()
        {
            // Addresses only the calling connection, not the token group.
            await Clients.Client(Context.ConnectionId).SendAsync("connected");
        }

        private async Task DisconnectAsync()
        {
            await Clients.Client(Context.ConnectionId).SendAsync("disconnected");
        }
    }
}
