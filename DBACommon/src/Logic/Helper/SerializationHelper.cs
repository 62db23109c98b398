/*
 * Converts config, config-acknowledge and data packets to and from byte arrays, writing every
 * 16-bit field in network (big-endian) order and copying fixed-size byte fields unchanged. Each
 * Serialize appends fields in wire order to a growing byte list. Each Deserialize reads them back
 * at the offsets in the packet class's BytesStartIndexes, so the append order and those offsets
 * have to agree. Data packets get length checks, and two helpers turn an uncollected file name
 * into a zero-padded ASCII field of MaxFileLength bytes and back.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using DBACommon.Logic.Data.Packet;
using DBACommon.Logic.Packet;
using NLog;

namespace DBACommon.Logic.Helper
{
    public class SerializationHelper
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// HostToNetworkOrder works on a 4-byte int, so a 16-bit value ends up in bytes 2 and 3 of
        /// the GetBytes array. On a little-endian host, Type 1 becomes 0x01000000, GetBytes gives
        /// 00 00 00 01, ToUInt16 at index 2 gives 0x0100, and writing that yields 00 01, which is
        /// big-endian 1.
        /// </summary>
        private const int StartConvertIndex = 2;

        /// <summary>
        /// Writes Type, DataType and DataPort as big-endian byte pairs, then Login, Password and
        /// UncollectedFile at whatever length they have. Deserialize reads these back at fixed
        /// sizes, so the arrays need to be MaxLoginLength, MaxPasswordLength and MaxFileLength long
        /// for the offsets to line up.
        /// </summary>
        public static byte[] Serialize(DBAConfigPacket packet)
        {
            List<byte> packetData = new List<byte>();

            UInt16 type = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int) packet.Type)),
                                                StartConvertIndex);
            packetData.AddRange(BitConverter.GetBytes(type));

            UInt16 dataType =
                BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int) packet.DataType)),
                                      StartConvertIndex);
            packetData.AddRange(BitConverter.GetBytes(dataType));

            UInt16 dataPort =
                BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int) packet.DataPort)),
                                      StartConvertIndex);
            packetData.AddRange(BitConverter.GetBytes(dataPort));

            packetData.AddRange(packet.Login);
            packetData.AddRange(packet.Password);
            packetData.AddRange(packet.UncollectedFile);

            return packetData.ToArray();
        }

        /// <summary>
        /// Order is Type, NAddr1, NAddr2, the drive letter, the file bytes, and DataType last, so
        /// the offset of DataType depends on the length of UncollectedFile.
        /// </summary>
        public static byte[] Serialize(DBAConfigAckPacket packet)
        {
            List<byte> packetData = new List<byte>();

            UInt16 type = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int) packet.Type)),
                                                StartConvertIndex);
            packetData.AddRange(BitConverter.GetBytes(type));

            UInt16 nAddr1 =
                BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int) packet.NAddr1)),
                                      StartConvertIndex);
            packetData.AddRange(BitConverter.GetBytes(nAddr1));

            UInt16 nAddr2 =
                BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int) packet.NAddr2)),
                                      StartConvertIndex);
            packetData.AddRange(BitConverter.GetBytes(nAddr2));

            // The drive letter is a single byte at offset 6, as Deserialize reads it back.
            packetData.Add(packet.DriveLetter);
            packetData.AddRange(packet.UncollectedFile);
            
            UInt16 dataType =
                BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)packet.DataType)),
                                      StartConvertIndex);
            packetData.AddRange(BitConverter.GetBytes(dataType));

            return packetData.ToArray();
        }

        /// <summary>
        /// Writes the 8-byte header (Type, SequenceNumber, DataType, DataLength) at the offsets in
        /// DBADataPacket.BytesStartIndexes, then the payload. DataLength is written as the property
        /// holds it, independent of Data.Count.
        /// </summary>
        public static byte[] Serialize(DBADataPacket packet)
        {
            List<byte> packetData = new List<byte>();

            UInt16 type = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int) packet.Type)),
                                                StartConvertIndex);
            packetData.AddRange(BitConverter.GetBytes(type));

            UInt16 sequenceNumber =
                BitConverter.ToUInt16(
                    BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int) packet.SequenceNumber)),
                    StartConvertIndex);
            packetData.AddRange(BitConverter.GetBytes(sequenceNumber));

            UInt16 dataType =
                BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int) packet.DataType)),
                                      StartConvertIndex);
            packetData.AddRange(BitConverter.GetBytes(dataType));

            UInt16 dataLength =
                BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int) packet.DataLength)),
                                      StartConvertIndex);
            packetData.AddRange(BitConverter.GetBytes(dataLength));

            packetData.AddRange(packet.Data);

            return packetData.ToArray();
        }

        /// <summary>
        /// Fills an existing packet. Login, Password and UncollectedFile must already be arrays of
        /// at least their maximum lengths, because the copies write into them. An input array that
        /// is too short makes BitConverter or CopyTo throw.
        /// </summary>
        public static void Deserialize(ref DBAConfigPacket packet, byte[] data)
        {
            List<byte> dataList = new List<byte>(data);

            packet.Type = BitConverter.ToUInt16(data, 0);
            // Each field is read in host order and then swapped. Wire bytes 00 01 read as 256 on a
            // little-endian host; NetworkToHostOrder gives 0x00010000, GetBytes gives 00 00 01 00,
            // and index 2 reads back 1.
            packet.Type = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int) packet.Type)), StartConvertIndex);
            packet.DataType = BitConverter.ToUInt16(data, (int) DBAConfigPacket.BytesStartIndexes.dataType);
            packet.DataType = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int) packet.DataType)), StartConvertIndex);
            packet.DataPort = BitConverter.ToUInt16(data, (int) DBAConfigPacket.BytesStartIndexes.dataPort);
            packet.DataPort = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int) packet.DataPort)), StartConvertIndex);
            dataList.CopyTo((int) DBAConfigPacket.BytesStartIndexes.login, packet.Login, 0, DbaConstants.MaxLoginLength);
            dataList.CopyTo((int) DBAConfigPacket.BytesStartIndexes.password, packet.Password, 0, DbaConstants.MaxPasswordLength);
            dataList.CopyTo((int) DBAConfigPacket.BytesStartIndexes.uncollectedFile, packet.UncollectedFile, 0, DbaConstants.MaxFileLength);
        }

        public static void Deserialize(ref DBAConfigAckPacket packet, byte[] data)
        {
            List<byte> dataList = new List<byte>(data);

            packet.Type = BitConverter.ToUInt16(data, 0);
            packet.Type = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int) packet.Type)), StartConvertIndex);
            packet.NAddr1 = BitConverter.ToUInt16(data, (int) DBAConfigAckPacket.BytesStartIndexes.nAddr1);
            packet.NAddr1 = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int) packet.NAddr1)), StartConvertIndex);
            packet.NAddr2 = BitConverter.ToUInt16(data, (int) DBAConfigAckPacket.BytesStartIndexes.nAddr2);
            packet.NAddr2 = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int) packet.NAddr2)), StartConvertIndex);
            // The drive letter is one raw byte, so it needs no byte-order swap.
            packet.DriveLetter = data[(int) DBAConfigAckPacket.BytesStartIndexes.driveLetter];
            dataList.CopyTo((int) DBAConfigAckPacket.BytesStartIndexes.uncollectedFile, packet.UncollectedFile, 0, DbaConstants.MaxFileLength);
            packet.DataType = BitConverter.ToUInt16(data, (int) DBAConfigAckPacket.BytesStartIndexes.dataType);
            packet.DataType = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int) packet.DataType)), StartConvertIndex);
        }

        public static void Deserialize(ref DBADataPacket packet, byte[] data)
        {
            List<byte> dataList = new List<byte>(data);

            packet.Type = BitConverter.ToUInt16(data, 0);
            packet.Type = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int) packet.Type)), StartConvertIndex);

            // Only Data packets carry more than the type. Any other type, such as Ping or DataAck,
            // leaves the other fields zero and the payload empty, so such packets need only their
            // first two bytes.
            if (packet.Type != (ushort) PacketType.Data)
            {
                packet.SequenceNumber = 0;
                packet.DataType = 0;
                packet.DataLength = 0;
                packet.Data = new List<byte>(0);
                return;
            }

            // Reading the three remaining header fields needs at least 8 bytes; a shorter Data
            // packet throws here.
            packet.SequenceNumber = BitConverter.ToUInt16(data, (int) DBADataPacket.BytesStartIndexes.sequenceNumber);
            packet.SequenceNumber =
                BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int) packet.SequenceNumber)), StartConvertIndex);

            packet.DataType = BitConverter.ToUInt16(data, (int) DBADataPacket.BytesStartIndexes.dataType);
            packet.DataType = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int) packet.DataType)), StartConvertIndex);

            packet.DataLength = BitConverter.ToUInt16(data, (int) DBADataPacket.BytesStartIndexes.dataLength);
           
            packet.DataLength = BitConverter.ToUInt16(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int) packet.DataLength)), StartConvertIndex);
            // DataLength is unsigned, so the <= 0 test catches only zero. A zero or oversized
            // length becomes MaxPacketDataSize and is then cut to the bytes actually received.
            if (packet.DataLength > DbaConstants.MaxPacketDataSize || packet.DataLength <= 0)
            {
                Log.Warn(String.Format("Bad packet length: {0}", packet.DataLength));
                packet.DataLength = (UInt16) DbaConstants.MaxPacketDataSize;
            }
            // Example: a 108-byte buffer leaves 100 payload bytes after the 8-byte header, so a
            // declared length of 150 that is within the maximum is cut to 100.
            int availableLength = Math.Max(data.Length - (int) DBADataPacket.BytesStartIndexes.data, 0);
            if (packet.DataLength > availableLength)
            {
                Log.Warn(String.Format("Packet length {0} exceeds received data length: {1}", packet.DataLength, availableLength));
                packet.DataLength = (UInt16) availableLength;
            }
            // The payload goes into a new array, so the packet does not share storage with the
            // input buffer.
            byte[] encodedData = new byte[packet.DataLength];
            dataList.CopyTo((int) DBADataPacket.BytesStartIndexes.data, encodedData, 0, packet.DataLength);
            packet.Data = new List<byte>(encodedData);
        }

        /// <summary>
        /// Always returns exactly MaxFileLength bytes. A null or empty name, or one of
        /// MaxFileLength characters or more, gives all zeros. Otherwise the ASCII bytes come first,
        /// with any non-ASCII character written as '?', and the rest stays zero, so the last byte
        /// is always a zero terminator.
        /// </summary>
        public static byte[] SerializeUncollectedFileName(string uncollectedFile)
        {
            byte[] encodedUncollectedFile;

            if (uncollectedFile == null || String.Empty.Equals(uncollectedFile) ||
                uncollectedFile.Length > DbaConstants.MaxFileLength - 1)
            {
                encodedUncollectedFile = new byte[DbaConstants.MaxFileLength];
            }
            else
            {
                encodedUncollectedFile = new byte[DbaConstants.MaxFileLength];

                Encoding.ASCII.GetBytes(uncollectedFile).CopyTo(encodedUncollectedFile, 0);
                encodedUncollectedFile[DbaConstants.MaxFileLength - 1] = 0;
            }

            return encodedUncollectedFile;
        }

        /// <summary>
        /// Decodes the first MaxFileLength - 1 bytes as ASCII and skips the terminator slot. Zero
        /// padding is kept as '\0' characters in the returned string. An input shorter than
        /// MaxFileLength - 1 bytes throws IndexOutOfRangeException.
        /// </summary>
        public static string DeserializeUncollectedFileName(byte[] uncollectedFile)
        {
            byte[] trimmedFileName = new byte[DbaConstants.MaxFileLength - 1];
            for (int i = 0; i < trimmedFileName.Length; i++)
            {
                trimmedFileName[i] = uncollectedFile[i];
            }

            return Encoding.ASCII.GetString(trimmedFileName);
        }
    }
}
