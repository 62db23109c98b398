/*
 * Holds one data-channel packet: an 8-byte header of four 16-bit fields followed by the payload.
 * BytesStartIndexes gives the byte offset of each part in the wire form that SerializationHelper
 * writes and reads.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DBACommon.Logic.Packet
{
    public class DBADataPacket
    {
        /// <summary>
        /// Each header field takes two bytes, so the offsets step by 2 and the payload starts at
        /// byte 8.
        /// </summary>
        public enum BytesStartIndexes
        {
            type = 0,
            sequenceNumber = 2,
            dataType = 4,
            dataLength = 6,
            data = 8
        }

        public UInt16 Type { get; set; }

        public UInt16 SequenceNumber { get; set; }

        public UInt16 DataType { get; set; }

        public UInt16 DataLength { get; set; }
        
        public List<byte> Data { get; set; }

        public DBADataPacket()
        {
            Data = new List<byte>();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("[ Type=" + Type + "; ");

            // Appending the list prints its type name, not its bytes.
            builder.Append("Data=" + Data + "; ");

            builder.Append("DataLength=" + DataLength + "; ");

            builder.Append("DataType=" + DataType + "; ");

            builder.Append("SequenceNumber=" + SequenceNumber + "; ]");

            return builder.ToString();
        }
    }
}
