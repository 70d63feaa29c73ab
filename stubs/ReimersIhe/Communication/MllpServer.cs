// Stand-in for Reimers.Ihe.Communication.MllpServer: listens for MLLP/TCP connections, parses each message,
// hands it to the middleware and sends back the response it returns. A message that can't be parsed is
// answered with an ACK whose MSA-1 is AR (application reject) and whose MSA-3 tells why.
using NHapi.Base.Model;
using NHapi.Base.Parser;
using NHapi.Model.V25.Message;
using Reimers.Ihe.Abstractions;
using System.Net;
using System.Net.Sockets;

namespace Reimers.Ihe.Communication
{
    public class MllpServer : IDisposable
    {
        private readonly TcpListener mListener;
        private readonly IMessageLog mLog;
        private readonly IHl7MessageMiddleware mMiddleware;
        private readonly PipeParser mParser;
        private readonly CancellationTokenSource mStop = new CancellationTokenSource();

        public MllpServer(IPEndPoint endpoint, IMessageLog log, IHl7MessageMiddleware middleware, PipeParser parser = null)
        {
            mListener = new TcpListener(endpoint);
            mLog = log;
            mMiddleware = middleware;
            mParser = parser ?? new PipeParser();
        }

        /// <summary>
        /// Binds the port (throws when it is taken) and accepts connections in the background.
        /// </summary>
        public void Start()
        {
            mListener.Start();
            _ = AcceptConnections();
        }

        public void Dispose()
        {
            mStop.Cancel();
            mListener.Stop();
        }

        private async Task AcceptConnections()
        {
            while (!mStop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await mListener.AcceptTcpClientAsync(mStop.Token);
                }
                catch
                {
                    return;
                }
                _ = Serve(client);
            }
        }

        private async Task Serve(TcpClient client)
        {
            using (client)
            {
                var remote = client.Client.RemoteEndPoint?.ToString();
                try
                {
                    using var stream = new BufferedStream(client.GetStream());
                    string request;
                    while ((request = await MllpFraming.Read(stream, mStop.Token)) != null)
                    {
                        await Log($"Received from {remote}: {request}");
                        var response = mParser.Encode(await Handle(request, remote));
                        await Log($"Sending to {remote}: {response}");
                        await MllpFraming.Write(stream, response, mStop.Token);
                    }
                }
                catch (Exception ex)
                {
                    await Log($"Connection from {remote} ended: {ex.Message}");
                }
            }
        }

        private async Task<IMessage> Handle(string request, string remote)
        {
            IMessage message;
            try
            {
                message = mParser.Parse(request);
            }
            catch (Exception ex)
            {
                await Log($"Could not parse the message from {remote}: {ex.Message}");
                var ack = new ACK();
                ack.MSH.DateTimeOfMessage.Time.SetLongDate(DateTime.Now);
                ack.MSH.MessageControlID.Value = DateTime.Now.ToString("yyyyMMddHHmmssffff");
                ack.MSA.AcknowledgmentCode.Value = "AR";
                ack.MSA.TextMessage.Value = ex.Message;
                return ack;
            }
            return await mMiddleware.Handle(new Hl7Message(message, remote));
        }

        private Task Log(string text) => mLog?.Write(text) ?? Task.CompletedTask;
    }
}
