// Stand-in for the SQL Server holding the WMS procedures, which can't run here: speaks as much TDS
// as System.Data.SqlClient needs to log in and call a stored procedure. Every procedure answers one
// row, one NVARCHAR(MAX) column per parameter it was given, holding the value as text.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public record Call(string Procedure, IReadOnlyDictionary<string, string> Parameters);

    public class TdsServer : IDisposable
    {
        // SQL_Latin1_General_CP1_CI_AS: code page 1252
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly Encoding Ansi = CodePagesEncodingProvider.Instance.GetEncoding(1252);

        private readonly TcpListener _listener;

        public TdsServer(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = AcceptAsync();
        }

        public int Port { get; }

        public ConcurrentQueue<Call> Calls { get; } = new();

        public void Dispose() => _listener.Stop();

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = ServeAsync(client);
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var packetSize = 4096;
                try
                {
                    while (true)
                    {
                        var (type, payload) = await ReadMessageAsync(stream);
                        if (payload == null)
                        {
                            return;
                        }
                        byte[] reply;
                        switch (type)
                        {
                            case 0x12: // PRELOGIN: ENCRYPTION 0x02 (not supported), MARS 0x00
                                reply = new byte[] { 0x01, 0, 11, 0, 1, 0x04, 0, 12, 0, 1, 0xFF, 0x02, 0x00 };
                                break;
                            case 0x10: // LOGIN7: any login
                                // Credentials are never checked here, unlike SQL Server, which
                                // rejects a wrong user name or password with a login error.
                                packetSize = BinaryPrimitives.ReadInt32LittleEndian(payload.AsSpan(8));
                                reply = LoginReply(packetSize);
                                break;
                            case 0x03: // RPC
                                reply = RpcReply(payload);
                                break;
                            case 0x06: // ATTENTION
                                reply = Tokens(w => WriteDone(w, 0xFD, 0x0020, 0, 0));
                                break;
                            default:
                                // A SQL batch or any other request gets this error, whereas SQL
                                // Server runs ad hoc batches as well as procedures.
                                reply = Error($"The SQL Server stand-in only runs stored procedures (message type 0x{type:X2}).");
                                break;
                        }
                        await WriteMessageAsync(stream, reply, packetSize);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static async Task<(byte type, byte[] payload)> ReadMessageAsync(Stream stream)
        {
            var payload = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (await stream.ReadAtLeastAsync(header, 8, false) < 8)
                {
                    return (0, null);
                }
                var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
                if (await stream.ReadAtLeastAsync(body, body.Length, false) < body.Length)
                {
                    return (0, null);
                }
                payload.Write(body);
            } while ((header[1] & 0x01) == 0);
            return (header[0], payload.ToArray());
        }

        private static async Task WriteMessageAsync(Stream stream, byte[] payload, int packetSize)
        {
            var offset = 0;
            byte id = 1;
            do
            {
                var length = Math.Min(packetSize - 8, payload.Length - offset);
                var packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + length == payload.Length ? 0x01 : 0x00);
                BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
                packet[6] = id++;
                payload.AsSpan(offset, length).CopyTo(packet.AsSpan(8));
                await stream.WriteAsync(packet);
                offset += length;
            } while (offset < payload.Length);
        }

        private static byte[] LoginReply(int packetSize) => Tokens(w =>
        {
            // ENVCHANGE 7: the SQL collation, without which the client can't send VarChar/NVarChar
            w.Write(new byte[] { 0xE3, 0x08, 0x00, 0x07, 0x05 });
            w.Write(Collation);
            w.Write((byte)0);
            // LOGINACK: TDS 7.4
            const string program = "SQL Server stand-in";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            w.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
            WriteBVarChar(w, program);
            w.Write(new byte[] { 16, 0, 0, 0 });
            // ENVCHANGE 4: the packet size the client asked for
            var size = packetSize.ToString();
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + 1 + size.Length * 2 + 1));
            w.Write((byte)0x04);
            WriteBVarChar(w, size);
            w.Write((byte)0);
            WriteDone(w, 0xFD, 0, 0, 0);
        });

        private byte[] RpcReply(byte[] payload)
        {
            var r = new BinaryReader(new MemoryStream(payload));
            string procedure;
            var parameters = new Dictionary<string, string>();
            try
            {
                r.BaseStream.Position = r.ReadUInt32(); // ALL_HEADERS
                procedure = Encoding.Unicode.GetString(r.ReadBytes(r.ReadUInt16() * 2));
                r.ReadUInt16(); // option flags
                while (r.BaseStream.Position < payload.Length)
                {
                    var name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                    r.ReadByte(); // status
                    parameters[name] = ReadValue(r);
                }
            }
            catch (Exception ex) when (ex is EndOfStreamException || ex is NotSupportedException)
            {
                return Error(ex.Message);
            }

            Calls.Enqueue(new Call(procedure, parameters));
            Console.WriteLine($"EXEC {procedure} " + string.Join(", ",
                parameters.Select(p => $"{p.Key}={(p.Value == null ? "NULL" : $"'{p.Value}'")}")));

            // Nothing is looked up or executed: any procedure name, even one that does not exist,
            // returns a single row echoing the parameters, whereas SQL Server runs the procedure's
            // own statements and raises an error for an unknown name.
            return Tokens(w =>
            {
                if (parameters.Count > 0) // a result set has at least one column
                {
                    WriteRow(w, parameters);
                }
                w.Write((byte)0x79); // RETURNSTATUS
                // The return status is always 0 here; SQL Server reports the value given by the
                // procedure's RETURN statement.
                w.Write(0);
                WriteDone(w, 0xFE, 0, 0x00E0, 0);
            });
        }

        private static void WriteRow(BinaryWriter w, Dictionary<string, string> parameters)
        {
            w.Write((byte)0x81); // COLMETADATA
            w.Write((ushort)parameters.Count);
            foreach (var name in parameters.Keys)
            {
                w.Write(0u); // user type
                w.Write((ushort)0x0001); // nullable
                w.Write((byte)0xE7);
                w.Write((ushort)0xFFFF);
                w.Write(Collation);
                WriteBVarChar(w, name.TrimStart('@'));
            }
            w.Write((byte)0xD1); // ROW: each value PLP
            foreach (var value in parameters.Values)
            {
                if (value == null)
                {
                    w.Write(ulong.MaxValue);
                    continue;
                }
                var bytes = Encoding.Unicode.GetBytes(value);
                w.Write((ulong)bytes.Length);
                if (bytes.Length > 0)
                {
                    w.Write((uint)bytes.Length);
                    w.Write(bytes);
                }
                w.Write(0u);
            }
            WriteDone(w, 0xFF, 0x0011, 0x00C1, 1);
        }

        private static string ReadValue(BinaryReader r)
        {
            var type = r.ReadByte();
            switch (type)
            {
                case 0x26: // INTN: Int, BigInt
                    r.ReadByte();
                    return r.ReadByte() switch
                    {
                        0 => null,
                        4 => r.ReadInt32().ToString(),
                        _ => r.ReadInt64().ToString()
                    };
                case 0xA7: // VarChar
                    return ReadText(r, Ansi);
                case 0xE7: // NVarChar
                    return ReadText(r, Encoding.Unicode);
                default:
                    // Only INTN, VarChar and NVarChar parameters are read; any other type, such as
                    // a date or a decimal, fails the call with an error, where SQL Server would
                    // accept it.
                    throw new NotSupportedException($"The SQL Server stand-in reads no parameter of type 0x{type:X2}.");
            }
        }

        private static string ReadText(BinaryReader r, Encoding encoding)
        {
            var max = r.ReadUInt16();
            r.ReadBytes(Collation.Length);
            if (max != 0xFFFF)
            {
                var length = r.ReadUInt16();
                return length == 0xFFFF ? null : encoding.GetString(r.ReadBytes(length));
            }
            if (r.ReadUInt64() == ulong.MaxValue) // PLP: total length, chunks, 0
            {
                return null;
            }
            var bytes = new MemoryStream();
            for (var chunk = r.ReadUInt32(); chunk != 0; chunk = r.ReadUInt32())
            {
                bytes.Write(r.ReadBytes((int)chunk));
            }
            return encoding.GetString(bytes.ToArray());
        }

        private static byte[] Error(string message) => Tokens(w =>
        {
            const string server = "SqlServerStandIn";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            w.Write(50000); // number
            w.Write((byte)1); // state
            w.Write((byte)16); // class
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            WriteBVarChar(w, server);
            w.Write((byte)0); // procedure
            w.Write(0); // line
            WriteDone(w, 0xFE, 0x0002, 0, 0);
        });

        private static byte[] Tokens(Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            write(new BinaryWriter(stream));
            return stream.ToArray();
        }

        private static void WriteBVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        private static void WriteDone(BinaryWriter w, byte token, ushort status, ushort command, ulong rows)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
        }
    }
}
