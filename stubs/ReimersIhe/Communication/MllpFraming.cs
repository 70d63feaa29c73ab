// Stand-in for Reimers.Ihe.Communication's transport: MLLP framing, a message sent as
// <VT 0x0B> message <FS 0x1C><CR 0x0D>, in UTF-8.
using System.Text;

namespace Reimers.Ihe.Communication
{
    internal static class MllpFraming
    {
        private const byte StartBlock = 0x0B;
        private const byte EndBlock = 0x1C;
        private const byte CarriageReturn = 0x0D;

        public static async Task Write(Stream stream, string message, CancellationToken token)
        {
            var body = Encoding.UTF8.GetBytes(message);
            var frame = new byte[body.Length + 3];
            frame[0] = StartBlock;
            body.CopyTo(frame, 1);
            frame[frame.Length - 2] = EndBlock;
            frame[frame.Length - 1] = CarriageReturn;
            await stream.WriteAsync(frame, token);
            await stream.FlushAsync(token);
        }

        /// <summary>
        /// Reads the next frame; bytes before a start block are skipped. Null when the peer closed the
        /// connection before a whole frame.
        /// </summary>
        public static async Task<string> Read(Stream stream, CancellationToken token)
        {
            var body = new MemoryStream();
            var started = false;
            var buffer = new byte[1];
            while (await stream.ReadAsync(buffer, token) == 1)
            {
                var b = buffer[0];
                if (!started)
                {
                    started = b == StartBlock;
                }
                else if (b == EndBlock)
                {
                    if (await stream.ReadAsync(buffer, token) == 1 && buffer[0] == CarriageReturn)
                    {
                        return Encoding.UTF8.GetString(body.ToArray());
                    }
                    body.WriteByte(EndBlock);
                    body.WriteByte(buffer[0]);
                }
                else
                {
                    body.WriteByte(b);
                }
            }
            return null;
        }
    }
}
