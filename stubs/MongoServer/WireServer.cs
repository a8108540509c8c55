// Stand-in MongoDB server for runs of this project (a small server written for it, no MongoDB code):
// the wire protocol and the commands the MongoDB store sends, over documents held in memory.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoServer
{
    /// <summary>
    /// Serves each client: the message header, OP_QUERY on a database's $cmd (the driver's first
    /// hello) answered with OP_REPLY, and OP_MSG (a body section and document sequences) answered
    /// with OP_MSG.
    /// </summary>
    public sealed class WireServer
    {
        private const int OP_REPLY = 1;
        private const int OP_QUERY = 2004;
        private const int OP_MSG = 2013;
        private const int CHECKSUM_PRESENT = 1;

        private readonly Commands _commands;
        private int _requestId;

        public WireServer(Commands commands)
        {
            _commands = commands;
        }

        public async Task RunAsync(IPEndPoint endPoint, CancellationToken cancellationToken)
        {
            var listener = new TcpListener(endPoint);
            listener.Start();
            using (cancellationToken.Register(listener.Stop))
            {
                try
                {
                    for (;;)
                        _ = ServeAsync(await listener.AcceptTcpClientAsync().ConfigureAwait(false), cancellationToken);
                }
                catch (Exception) when (cancellationToken.IsCancellationRequested)
                {
                }
            }
        }

        private async Task ServeAsync(TcpClient client, CancellationToken cancellationToken)
        {
            using (client)
            {
                var stream = client.GetStream();
                try
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        var header = new byte[16];
                        await stream.ReadExactlyAsync(header, cancellationToken).ConfigureAwait(false);
                        var body = new byte[BitConverter.ToInt32(header, 0) - 16];
                        await stream.ReadExactlyAsync(body, cancellationToken).ConfigureAwait(false);
                        var requestId = BitConverter.ToInt32(header, 4);

                        byte[] reply;
                        switch (BitConverter.ToInt32(header, 12))
                        {
                            case OP_QUERY:
                                reply = Query(body, requestId);
                                break;
                            case OP_MSG:
                                reply = Message(body, requestId);
                                break;
                            default:
                                return;
                        }

                        await stream.WriteAsync(reply, cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (Exception e) when (e is IOException || e is OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// flags, the full collection name ("db.$cmd"), skip, number to return, the command.
        /// </summary>
        private byte[] Query(byte[] body, int requestId)
        {
            var end = Array.IndexOf(body, (byte) 0, 4);
            var collection = Encoding.UTF8.GetString(body, 4, end - 4);
            var command = ReadDocument(body, end + 9);
            var result = _commands.Run(collection.Substring(0, collection.IndexOf('.')), command).ToBson();

            // OP_REPLY: flags, cursor id, starting from, number returned, the documents.
            var reply = new MemoryStream();
            var writer = new BinaryWriter(reply);
            WriteHeader(writer, 36 + result.Length, requestId, OP_REPLY);
            writer.Write(0);
            writer.Write(0L);
            writer.Write(0);
            writer.Write(1);
            writer.Write(result);
            return reply.ToArray();
        }

        /// <summary>
        /// flags, then sections: kind 0 is the command, kind 1 a sequence of documents that joins
        /// the command as an array under its identifier.
        /// </summary>
        private byte[] Message(byte[] body, int requestId)
        {
            var end = body.Length - ((BitConverter.ToInt32(body, 0) & CHECKSUM_PRESENT) != 0 ? 4 : 0);
            BsonDocument command = null;
            var sequences = new BsonDocument();
            for (var position = 4; position < end;)
            {
                if (body[position++] == 0)
                {
                    command = ReadDocument(body, position);
                    position += BitConverter.ToInt32(body, position);
                    continue;
                }

                var sectionEnd = position + BitConverter.ToInt32(body, position);
                var nameEnd = Array.IndexOf(body, (byte) 0, position + 4);
                var documents = new BsonArray();
                for (var at = nameEnd + 1; at < sectionEnd; at += BitConverter.ToInt32(body, at))
                    documents.Add(ReadDocument(body, at));
                sequences[Encoding.UTF8.GetString(body, position + 4, nameEnd - position - 4)] = documents;
                position = sectionEnd;
            }

            command.Merge(sequences);
            var result = _commands.Run(command["$db"].AsString, command).ToBson();

            var reply = new MemoryStream();
            var writer = new BinaryWriter(reply);
            WriteHeader(writer, 21 + result.Length, requestId, OP_MSG);
            writer.Write(0);
            writer.Write((byte) 0);
            writer.Write(result);
            return reply.ToArray();
        }

        private void WriteHeader(BinaryWriter writer, int length, int responseTo, int opCode)
        {
            writer.Write(length);
            writer.Write(Interlocked.Increment(ref _requestId));
            writer.Write(responseTo);
            writer.Write(opCode);
        }

        private static BsonDocument ReadDocument(byte[] buffer, int offset)
        {
            return BsonSerializer.Deserialize<BsonDocument>(buffer.AsSpan(offset, BitConverter.ToInt32(buffer, offset)).ToArray());
        }
    }
}
