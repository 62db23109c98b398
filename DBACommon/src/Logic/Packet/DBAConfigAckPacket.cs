/*
 * Holds the fields of a configuration acknowledgement packet and the byte offset at which each
 * field sits in its byte form. The constructor sets Type to the ConfigAck value and allocates a
 * nine-byte buffer for the uncollected file name. The UncollectedFile setter fills that buffer in
 * place with zero padding.
 */
using System.Text;
using DBACommon.Logic.Data.Packet;
using DBACommon.Logic.Exception;
using DBACommon.Logic.Helper;

namespace DBACommon.Logic.Packet
{
    public class DBAConfigAckPacket
    {
        private readonly byte[] _uncollectedFile;

        public ushort Type { get; set; }
        public ushort NAddr1 { get; set; }
        public ushort NAddr2 { get; set; }
        public byte DriveLetter { get; set; }
        public ushort DataType { get; set; }

        public byte[] UncollectedFile
        {
            // Returns the internal buffer, not a copy, so writes through it change the packet.
            get { return _uncollectedFile; }
            set
            {
                // A value shorter than nine bytes is accepted. A nine-byte value is accepted only
                // if its last byte is 0, which keeps the field zero terminated, and anything
                // longer throws DbaException. For example, a 5-byte name is copied and bytes 5 to
                // 8 are set to 0.
                if (value.Length >= DbaConstants.MaxFileLength &&
                    (value.Length > DbaConstants.MaxFileLength || value[value.Length - 1] != 0))
                {
                    throw new DbaException("The permissible length(" + DbaConstants.MaxFileLength +
                                           ") of the UncollectedFile exceeded.");
                }
                int i = 0;
                for (; i < value.Length; i++)
                {
                    _uncollectedFile[i] = value[i];
                }
                for (i = value.Length; i < DbaConstants.MaxFileLength; i++)
                {
                    _uncollectedFile[i] = 0;
                }
            }
        }

        public DBAConfigAckPacket()
        {
            Type = (ushort) PacketType.ConfigAck;
            _uncollectedFile = new byte[DbaConstants.MaxFileLength];
        }

        public enum BytesStartIndexes
        {
            /// <summary>
            /// Offsets are type 0, nAddr1 2, nAddr2 4, driveLetter 6, uncollectedFile 7, and
            /// dataType 7 + 9 = 16.
            /// </summary>
            type = 0,
            nAddr1 = (type + 2),
            nAddr2 = (nAddr1 + 2),
            driveLetter = (nAddr2 + 2),
            uncollectedFile = (driveLetter + 1),
            dataType = (uncollectedFile + (int) DbaConstants.MaxLength.MaxFileLength)
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("[ Type=" + Type + "; ");
            sb.Append("DataType=" + DataType + "; ");
            sb.Append("DriveLetter=" + DriveLetter + "; ");
            sb.Append("nAddr1=" + NAddr1 + "; ");
            sb.Append("nAddr2=" + NAddr2 + "; ");
            sb.Append("UncollectedFile=[");
            foreach (byte b in _uncollectedFile)
            {
                sb.Append(b + " ");
            }
            sb.Append("]; ]");
            return sb.ToString();
        }
    }
}
