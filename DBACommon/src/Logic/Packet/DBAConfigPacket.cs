/*
 * Holds the fields of a configuration packet and the byte offset at which each field sits in its
 * byte form. Login, password and uncollected file name live in fixed-size buffers of 11, 16 and 9
 * bytes, taken from DbaConstants.MaxLength and allocated by the constructor. Each setter checks
 * the length, copies the bytes in place and zero-fills the rest, so a shorter value fully replaces
 * a longer one. The getters return the buffers themselves rather than copies.
 */
using System.Text;
using DBACommon.Logic.Data.Packet;
using DBACommon.Logic.Exception;
using DBACommon.Logic.Helper;

namespace DBACommon.Logic.Packet
{
    public class DBAConfigPacket
    {
        private readonly byte[] _password;
        private readonly byte[] _login;
        private readonly byte[] _uncollectedFile;


        public ushort Type { get; set; }
        public ushort DataType { get; set; }
        public ushort DataPort { get; set; }
        public byte[] Login
        {
            get { return _login; }
            set
            {
                // Up to eleven bytes are accepted with no terminator required, so an eleven-byte
                // login fills the field completely. For example, a 3-byte login is copied to bytes
                // 0 to 2 and bytes 3 to 10 become 0. A null value throws NullReferenceException
                // when Length is read.
                if (value.Length > DbaConstants.MaxLoginLength)
                {
                    throw new DbaException(string.Format("The permissible length ({0}) of the Login exceeded.",
                                                         DbaConstants.MaxLoginLength));
                }
                int i = 0;
                for (; i < value.Length; i++)
                {
                    _login[i] = value[i];
                }

                for (i = value.Length; i < DbaConstants.MaxLoginLength; i++)
                {
                    _login[i] = 0;
                }
            }
        }

        public byte[] Password
        {
            get { return _password; }
            set
            {
                // Same rule as Login with a limit of sixteen bytes, so a sixteen-byte password is
                // accepted without a trailing zero.
                if (value.Length > DbaConstants.MaxPasswordLength)
                {
                    throw new DbaException(string.Format("The permissible length ({0}) of the Password exceeded.",
                                                         DbaConstants.MaxPasswordLength));
                }
                int i = 0;
                for (; i < value.Length; i++)
                {
                    _password[i] = value[i];
                }

                for (i = value.Length; i < DbaConstants.MaxPasswordLength; i++)
                {
                    _password[i] = 0;
                }
            }
        }

        public byte[] UncollectedFile
        {
            get { return _uncollectedFile; }
            set
            {
                // Stricter than Login and Password: nine bytes are accepted only when the last one
                // is 0, and eight or fewer are zero-padded. The stored name therefore always ends
                // in a zero byte.
                if (value.Length >= DbaConstants.MaxFileLength &&
                    (value.Length > DbaConstants.MaxFileLength || value[value.Length - 1] != 0))
                {
                    throw new DbaException(string.Format("The permissible length ({0}) of the UncollectedFile exceeded.",
                                                         DbaConstants.MaxFileLength));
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

        public DBAConfigPacket()
        {
            Type = (ushort) PacketType.Config;
            _login = new byte[DbaConstants.MaxLoginLength];
            _password = new byte[DbaConstants.MaxPasswordLength];
            _uncollectedFile = new byte[DbaConstants.MaxFileLength];
        }

        public enum BytesStartIndexes
        {
            /// <summary>
            /// Offsets are type 0, dataType 2, dataPort 4, login 6, password 6 + 11 = 17, and
            /// uncollectedFile 17 + 16 = 33, so the nine file bytes end at offset 42. Changing a
            /// MaxLength value shifts every later offset.
            /// </summary>
            type = 0,
            dataType = (type + 2),
            dataPort = (dataType + 2),
            login = (dataPort + 2),
            password = (login + (int)DbaConstants.MaxLength.MaxLoginLength),
            uncollectedFile = (password + (int)DbaConstants.MaxLength.MaxPasswordLength)
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("[ Type=" + Type + "; ");
            sb.Append("DataType=" + DataType + "; ");
            sb.Append("DataPort=" + DataPort + "; ");
            sb.Append("Login=[");
            foreach (byte b in _login)
            {
                sb.Append(b + " ");
            }
            sb.Append("];");
            sb.Append("Password=[");
            foreach (byte b in _password)
            {
                sb.Append(b + " ");
            }
            sb.Append("];");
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
