using System;
using System.Text;
using NLog;
using System.Net;

namespace DBACommon.Logic.Helper
{
    /// <summary>
    /// Helper class for different operations.
    /// </summary>
    public class GeneralHelper
    {
        /// <summary>
        /// Failures here are logged only at Debug level and are never rethrown.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Converts ip address from struct "long1 long2" to "ip1.ip2.ip3.ip4" string.
        /// </summary>
        public static string GetIpAddressString(long part1, long part2)
        {
            // Returned when the conversion throws, for example when a value is outside the 0 to
            // 0xFFFFFFFF range that IPAddress(long) accepts.
            string ipAddress = "unknown";

            try
            {
                string part1String = new IPAddress(part1).ToString();
                string part2String = new IPAddress(part2).ToString();

                if (part1String.Length != 0 && part2String.Length != 0)
                {
                    // Only the first two dotted parts of each value are used, and the upper 16
                    // bits of each long are dropped.
                    var addressPart1Split = part1String.Split('.');
                    var addressPart2Split = part2String.Split('.');

                    // First two dot parts of part1 followed by first two dot parts of part2, each pair reversed.
                    ipAddress = new StringBuilder()
                        .AppendFormat("{0}.{1}.{2}.{3}",
                                addressPart1Split[1],
                                addressPart1Split[0],
                                addressPart2Split[1],
                                addressPart2Split[0])
                        .ToString();
                }
            }
            catch (System.Exception ex)
            {
                // Log the exception.
                Log.DebugException("Failed to parse ip address", ex);
            }

            return ipAddress;
        }

        /// <summary>
        /// Validates ip address string.
        /// </summary>
        public static bool ValidateIpAddress(string ipAddress)
        {
            bool valid = true;

            // Check for ip address validity.
            try
            {
                // String.Split throws on null input, and the catch block below turns that into
                // false.
                var items = ipAddress.Split('.');
                IPAddress parsedAddress;
                // IPAddress.TryParse accepts short forms such as "6666" or "192.168", so the part
                // count check that follows is also needed.
                if (!IPAddress.TryParse(ipAddress, out parsedAddress))
                {
                    // Log the information.
                    Log.Debug("IP address validation failed: can't be parsed");

                    valid = false;
                }
                else if (items.Length != 4)
                {
                    // Log the information.
                    Log.Debug("IP address validation failed: not enough");

                    // Requiring exactly four dotted parts rejects the short forms that TryParse
                    // would otherwise accept.
                    valid = false;
                }
            }
            catch (System.Exception ex)
            {
                // Log the exception.
                Log.DebugException("Failed to validate ip address", ex);

                valid = false;
            }

            return valid;
        }
    }
}
