// SQL Server stand-in, not SQL Server: a small TDS 7.4 server on 127.0.0.1 that lets
// System.Data.SqlClient log in, call stored procedures and read their results. The procedures
// themselves are served by Database from in-memory tables.
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public sealed class TdsServer
    {
        /// <summary>
        /// Replies are always split at this size, whatever packet size the client asked for at
        /// login, and no packet-size ENVCHANGE is sent. SQL Server confirms the agreed size that
        /// way.
        /// </summary>
        private const int PacketSize = 4096;
        private readonly TcpListener listener;
        private readonly Database database;

        /// <param name="port">The TCP port on 127.0.0.1; 0 takes a free one.</param>
        /// <param name="seedPath">A DataSet XML file with the tables that no job writes.</param>
        public TdsServer(int port, string seedPath = null)
        {
            // Listens on the loopback address only. SQL Server can accept connections from other
            // machines; this server never can.
            listener = new TcpListener(IPAddress.Loopback, port);
            database = new Database(seedPath);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            _ = AcceptAsync();
        }

        public void Stop() => listener.Stop();

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                // Each connection is served on its own: the name and code checks open a second
                // one while a DbContext holds its own.
                _ = Task.Run(() => ServeAsync(client));
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        (byte type, byte[] message) = await ReadMessageAsync(stream);
                        // The login message is never read, so any user, password or database is
                        // acknowledged, where SQL Server checks them. A SQL batch executes nothing
                        // and gets only an empty DONE, where SQL Server runs it.
                        byte[] reply = type switch
                        {
                            0x12 => PreLoginReply(),
                            0x10 => LoginReply(),
                            0x03 => RpcReply(message),
                            0x06 => Done(0xFD, 0x0020, 0), // attention: acknowledged
                            _ => Done(0xFD, 0, 0),         // SQL batch and the rest: done
                        };
                        await WriteMessageAsync(stream, reply);
                    }
                }
                catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException)
                {
                    // the client went away
                }
            }
        }

        #region packets
        private static async Task<(byte, byte[])> ReadMessageAsync(Stream stream)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                await stream.ReadExactlyAsync(header);
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                await stream.ReadExactlyAsync(body);
                message.Write(body);
                if ((header[1] & 0x01) != 0)
                    return (header[0], message.ToArray());
            }
        }

        private static async Task WriteMessageAsync(Stream stream, byte[] message)
        {
            byte packetId = 1;
            for (int offset = 0; ; offset += PacketSize - 8)
            {
                int size = Math.Min(PacketSize - 8, message.Length - offset);
                bool last = offset + size == message.Length;
                var packet = new byte[size + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                packet[6] = packetId++;
                Array.Copy(message, offset, packet, 8, size);
                await stream.WriteAsync(packet);
                if (last)
                    return;
            }
        }
        #endregion

        #region login
        private static byte[] PreLoginReply()
        {
            (byte Token, byte[] Data)[] options =
            {
                (0x00, new byte[] { 16, 0, 0, 0, 0, 0 }), // VERSION
                (0x01, new byte[] { 0x02 }),              // ENCRYPTION: not supported
                (0x02, new byte[] { 0 }),                 // INSTOPT
                (0x03, new byte[4]),                      // THREADID
                (0x04, new byte[] { 0 }),                 // MARS off
            };
            var reply = new MemoryStream();
            int offset = options.Length * 5 + 1;
            foreach ((byte token, byte[] data) in options)
            {
                reply.Write(new[] { token, (byte)(offset >> 8), (byte)offset, (byte)0, (byte)data.Length });
                offset += data.Length;
            }
            reply.WriteByte(0xFF);
            foreach ((_, byte[] data) in options)
                reply.Write(data);
            return reply.ToArray();
        }

        private static byte[] LoginReply()
        {
            var w = new TokenWriter();
            // ENVCHANGE: the SQL collation, without which SqlClient sends no string parameter.
            w.Write((byte)0xE3);
            w.Write((ushort)8);
            w.Write(new byte[] { 7, 5 });
            w.Write(TokenWriter.Collation);
            w.Write((byte)0);

            const string program = "SQL Server stand-in";
            w.Write((byte)0xAD); // LOGINACK
            w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            w.Write(new byte[] { 1, 0x74, 0x00, 0x00, 0x04 });
            w.BVarchar(program);
            w.Write(new byte[] { 16, 0, 0, 0 });

            w.Done(0xFD, 0, 0);
            return w.ToArray();
        }
        #endregion

        #region rpc
        private byte[] RpcReply(byte[] message)
        {
            var r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            r.BaseStream.Position = r.ReadInt32(); // ALL_HEADERS
            string procedure = Encoding.Unicode.GetString(r.ReadBytes(r.ReadUInt16() * 2));
            r.ReadUInt16(); // option flags

            var parameters = new List<(string, object)>();
            while (r.BaseStream.Position < message.Length)
            {
                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                // Only the default bit of the status is used. Output parameters get no RETURNVALUE
                // token, whereas SQL Server sends their values back.
                byte status = r.ReadByte();
                object value = ReadValue(r);
                // 0x02: a default value, that is a C# null: treated as not sent.
                if ((status & 0x02) == 0)
                    parameters.Add((name, value));
            }

            var w = new TokenWriter();
            try
            {
                Result result = database.Execute(procedure, parameters);
                // At most one result set goes back per call, while a SQL Server procedure can
                // return several.
                if (result.Rows != null && result.Rows.Columns.Count > 0)
                    w.ResultSet(result.Rows);
                w.Write((byte)0x79); // RETURNSTATUS
                w.Write(result.Status);
                w.Done(0xFE, 0, 0);
            }
            catch (ProcedureException e)
            {
                // State, class, line and server name are fixed here, while SQL Server reports each
                // error's own values.
                w.Error(e.Number, e.Message, procedure);
                w.Done(0xFE, 0x0002, 0);
            }
            return w.ToArray();
        }

        /// <summary>
        /// Reads a parameter's TYPE_INFO and value, for the types that SqlClient sends for the
        /// repository's values; NULL comes back as null.
        /// </summary>
        private static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x24: // GUIDN
                case 0x6F: // DATETIMN
                    r.ReadByte();
                    int length = r.ReadByte();
                    if (length == 0)
                        return null;
                    return type switch
                    {
                        0x26 when length == 8 => r.ReadInt64(),
                        0x26 => r.ReadInt32(),
                        0x68 => r.ReadByte() != 0,
                        0x24 => new Guid(r.ReadBytes(16)),
                        _ => new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddMilliseconds(r.ReadUInt32() * 10 / 3.0),
                    };
                case 0x6A: // NUMERICN
                case 0x6C: // DECIMALN
                    r.ReadByte();
                    r.ReadByte(); // precision
                    byte scale = r.ReadByte();
                    int size = r.ReadByte();
                    if (size == 0)
                        return null;
                    bool positive = r.ReadByte() == 1;
                    var magnitude = new byte[16];
                    r.ReadBytes(size - 1).CopyTo(magnitude, 0);
                    return new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), !positive, scale);
                case 0xE7: // NVARCHAR
                case 0xA7: // VARCHAR
                    ushort maxLength = r.ReadUInt16();
                    r.ReadBytes(5); // collation
                    byte[] bytes = maxLength == 0xFFFF ? ReadPlp(r) : ReadUShortBytes(r);
                    if (bytes == null)
                        return null;
                    return type == 0xE7 ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                default:
                    // A parameter of any other type throws out of ServeAsync, which catches only
                    // stream errors, so the connection closes. SQL Server accepts every type.
                    throw new NotSupportedException($"TDS type 0x{type:X2}");
            }
        }

        private static byte[] ReadUShortBytes(BinaryReader r)
        {
            ushort length = r.ReadUInt16();
            return length == 0xFFFF ? null : r.ReadBytes(length);
        }

        private static byte[] ReadPlp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue)
                return null;
            var bytes = new MemoryStream();
            for (uint chunk = r.ReadUInt32(); chunk != 0; chunk = r.ReadUInt32())
                bytes.Write(r.ReadBytes((int)chunk));
            return bytes.ToArray();
        }
        #endregion

        private static byte[] Done(byte token, ushort status, long rowCount)
        {
            var w = new TokenWriter();
            w.Done(token, status, rowCount);
            return w.ToArray();
        }

        /// <summary>
        /// Writes the tokens of a reply, little-endian.
        /// </summary>
        private sealed class TokenWriter : BinaryWriter
        {
            public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

            public TokenWriter() : base(new MemoryStream(), Encoding.Unicode) { }

            public byte[] ToArray() => ((MemoryStream)BaseStream).ToArray();

            public void BVarchar(string text)
            {
                Write((byte)text.Length);
                Write(Encoding.Unicode.GetBytes(text));
            }

            public void Done(byte token, ushort status, long rowCount)
            {
                Write(token);
                Write(status);
                Write((ushort)0xC1);
                Write(rowCount);
            }

            public void Error(int number, string message, string procedure)
            {
                var body = new TokenWriter();
                body.Write(number);
                body.Write((byte)1);  // state
                body.Write((byte)16); // class
                body.Write((ushort)message.Length);
                body.Write(Encoding.Unicode.GetBytes(message));
                body.BVarchar("stand-in");
                body.BVarchar(procedure);
                body.Write(1); // line number
                byte[] bytes = body.ToArray();
                Write((byte)0xAA);
                Write((ushort)bytes.Length);
                Write(bytes);
            }

            /// <summary>
            /// COLMETADATA, a ROW per row and DONEINPROC. Each column's type is the one its values
            /// share; a column of mixed or no values goes as nvarchar(max).
            /// </summary>
            public void ResultSet(DataTable table)
            {
                var types = new Type[table.Columns.Count];
                var scales = new byte[table.Columns.Count];
                Write((byte)0x81);
                Write((ushort)table.Columns.Count);
                foreach (DataColumn column in table.Columns)
                {
                    var values = table.Rows.Cast<DataRow>().Select(row => row[column]).Where(v => v is not DBNull).ToList();
                    List<Type> valueTypes = values.Select(v => v.GetType()).Distinct().ToList();
                    // Column types come from the values, not from DataColumn.DataType. SQL Server
                    // describes each column by its declared type.
                    Type type = valueTypes.Count == 1 ? valueTypes[0] : typeof(string);
                    types[column.Ordinal] = type;
                    Write(0u);          // user type
                    Write((ushort)1);   // nullable
                    if (type == typeof(int))
                        Write(new byte[] { 0x26, 4 });
                    else if (type == typeof(long))
                        Write(new byte[] { 0x26, 8 });
                    else if (type == typeof(bool))
                        Write(new byte[] { 0x68, 1 });
                    else if (type == typeof(Guid))
                        Write(new byte[] { 0x24, 16 });
                    else if (type == typeof(DateTime))
                        Write(new byte[] { 0x6F, 8 });
                    else if (type == typeof(decimal))
                    {
                        // Precision is always 38 and the scale is the largest among the values,
                        // where SQL Server sends the declared precision and scale.
                        scales[column.Ordinal] = values.Select(v => (byte)((decimal)v).Scale).Max();
                        Write(new byte[] { 0x6C, 17, 38, scales[column.Ordinal] });
                    }
                    else
                    {
                        types[column.Ordinal] = typeof(string);
                        Write(new byte[] { 0xE7, 0xFF, 0xFF });
                        Write(Collation);
                    }
                    BVarchar(column.ColumnName);
                }

                foreach (DataRow row in table.Rows)
                {
                    Write((byte)0xD1);
                    foreach (DataColumn column in table.Columns)
                        Value(types[column.Ordinal], scales[column.Ordinal], row[column]);
                }
                Done(0xFF, 0x0011, table.Rows.Count);
            }

            private void Value(Type type, byte scale, object value)
            {
                if (value is DBNull)
                {
                    if (type == typeof(string))
                        Write(ulong.MaxValue);
                    else
                        Write((byte)0);
                }
                else if (type == typeof(int))
                {
                    Write((byte)4);
                    Write((int)value);
                }
                else if (type == typeof(long))
                {
                    Write((byte)8);
                    Write((long)value);
                }
                else if (type == typeof(bool))
                {
                    Write((byte)1);
                    Write((bool)value);
                }
                else if (type == typeof(Guid))
                {
                    Write((byte)16);
                    Write(((Guid)value).ToByteArray());
                }
                else if (type == typeof(DateTime))
                {
                    var time = (DateTime)value;
                    Write((byte)8);
                    Write((time.Date - new DateTime(1900, 1, 1)).Days);
                    Write((uint)(time.TimeOfDay.Ticks * 3 / TimeSpan.TicksPerMillisecond / 10));
                }
                else if (type == typeof(decimal))
                {
                    var number = new SqlDecimal((decimal)value);
                    number = SqlDecimal.AdjustScale(number, scale - number.Scale, false);
                    Write((byte)17);
                    Write((byte)(number.IsPositive ? 1 : 0));
                    foreach (int part in number.Data)
                        Write(part);
                }
                else
                {
                    byte[] bytes = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    Write((ulong)bytes.Length);
                    if (bytes.Length > 0)
                    {
                        Write((uint)bytes.Length);
                        Write(bytes);
                    }
                    Write(0u);
                }
            }
        }
    }
}
