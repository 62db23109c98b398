// Stand-in for a call server, which cannot be had here. It plays the call server's side of the DBA
// protocol, written from the service's side (DbaSession) with DBACommon's packet classes:
//   CallServer.exe ADDRESS [CDR-FILE] [TRF-FILE]
// On UDP port M1ConfigPort at ADDRESS it takes CONFIG (decrypted) and answers CONFIG_ACK (address
// words 0, the data types it serves, an uncollected file name) to the sender; it then sends each line
// of the files as an encrypted DATA packet (CDR = 2, TRF = 1, rising sequence numbers) to the CONFIG's
// data port at the sender's address, and reads each DATA_ACK. It answers PING with PING_ACK.
// It prints what it does on standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DBACommon.Logic.Data.Packet;
using DBACommon.Logic.Helper;
using DBACommon.Logic.Packet;

namespace CallServer
{
    internal class Program
    {
        /// <summary>
        /// Gives the service time to fetch and merge the left-over files, which it does on connect,
        /// before live data comes.
        /// </summary>
        private const int DataStartDelayMs = 5000;

        private static readonly List<KeyValuePair<DataType, string>> Lines = new List<KeyValuePair<DataType, string>>();
        private static IPAddress _address;
        private static int _session;

        private static void Main(string[] args)
        {
            _address = IPAddress.Parse(args[0]);
            ushort served = 0;
            for (int i = 1; i < args.Length; i++)
            {
                var type = i == 1 ? DataType.Cdr : DataType.Trf;
                served |= (ushort) type;
                foreach (var line in File.ReadAllLines(args[i]))
                {
                    Lines.Add(new KeyValuePair<DataType, string>(type, line + "\n"));
                }
            }

            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(_address, DbaConstants.M1ConfigPort));
            Log("listening on {0}:{1}", _address, DbaConstants.M1ConfigPort);

            var buffer = new byte[DbaConstants.MaxPacketSize + DbaConstants.MaxPacketDataSize];
            while (true)
            {
                EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                int length = socket.ReceiveFrom(buffer, ref sender);
                var data = EncryptionHelper.EncryptDecrypt(buffer);
                var packet = new DBADataPacket();
                SerializationHelper.Deserialize(ref packet, data);

                if (packet.Type == (ushort) PacketType.Config)
                {
                    var config = new DBAConfigPacket();
                    SerializationHelper.Deserialize(ref config, data);
                    Log("CONFIG from {0}: login {1}, data port {2}, data type {3}", sender,
                        Encoding.ASCII.GetString(config.Login).TrimEnd('\0'), config.DataPort, config.DataType);

                    var ack = new DBAConfigAckPacket
                    {
                        NAddr1 = 0,
                        NAddr2 = 0,
                        DataType = served,
                        UncollectedFile = SerializationHelper.SerializeUncollectedFileName(DateTime.Now.ToString("MMddHHmm"))
                    };
                    byte[] reply = SerializationHelper.Serialize(ack);
                    socket.SendTo(reply, sender);
                    Log("CONFIG_ACK sent, data types {0}", served);

                    var dataEndPoint = new IPEndPoint(((IPEndPoint) sender).Address, config.DataPort);
                    int session = Interlocked.Increment(ref _session);
                    new Thread(() => SendData(dataEndPoint, session)) { IsBackground = true }.Start();
                }
                else if (packet.Type == (ushort) PacketType.Ping)
                {
                    byte[] reply = SerializationHelper.Serialize(new DBADataPacket { Type = (ushort) PacketType.PingAck });
                    socket.SendTo(reply, sender);
                    Log("PING from {0}, PING_ACK sent", sender);
                }
                else
                {
                    Log("ignored packet of type {0} ({1} bytes) from {2}", packet.Type, length, sender);
                }
            }
        }

        /// <summary>
        /// Sends every line once, waiting for each DATA_ACK; a newer CONFIG ends an older sender.
        /// </summary>
        private static void SendData(IPEndPoint target, int session)
        {
            Thread.Sleep(DataStartDelayMs);
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(_address, 0));
            socket.ReceiveTimeout = 1000;
            var buffer = new byte[DbaConstants.MaxPacketSize + DbaConstants.MaxPacketDataSize];
            ushort sequence = 0;
            foreach (var line in Lines)
            {
                var payload = Encoding.ASCII.GetBytes(line.Value);
                var packet = new DBADataPacket
                {
                    Type = (ushort) PacketType.Data,
                    SequenceNumber = ++sequence,
                    DataType = (ushort) line.Key,
                    DataLength = (ushort) payload.Length,
                    Data = new List<byte>(payload)
                };
                byte[] outPacket = EncryptionHelper.EncryptDecrypt(SerializationHelper.Serialize(packet));
                for (int attempt = 0; session == _session; attempt++)
                {
                    socket.SendTo(outPacket, target);
                    try
                    {
                        EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                        socket.ReceiveFrom(buffer, ref sender);
                        var ack = new DBADataPacket();
                        SerializationHelper.Deserialize(ref ack, buffer);
                        if (ack.Type == (ushort) PacketType.DataAck)
                        {
                            Log("DATA {0} ({1}) acked", sequence, line.Key);
                            break;
                        }
                    }
                    catch (SocketException)
                    {
                        if (attempt == 30)
                        {
                            Log("DATA {0} not acked, sending stopped", sequence);
                            return;
                        }
                    }
                }
            }
            Log("all {0} lines sent to {1}", Lines.Count, target);
            socket.Close();
        }

        private static void Log(string format, params object[] args)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + string.Format(format, args));
        }
    }
}
