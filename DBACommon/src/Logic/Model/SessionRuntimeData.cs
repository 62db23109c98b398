/*
 * Holds a session's connection state and its last received CDR and TRF time strings, and formats
 * them as one line for logging.
 */
using System.Text;

namespace DBACommon.Logic.Model
{
    public class SessionRuntimeData
    {
        /// <summary>
        /// A new instance reports Disconnected with empty times until callers set values.
        /// </summary>
        public SessionRuntimeData()
        {
            Status = SessionState.Disconnected;
            LastReceivedCdrTime = "";
            LastReceivedTrfTime = "";
        }

        /// <summary>
        /// Values are stored as given; String.Format prints null times as empty text.
        /// </summary>
        public SessionRuntimeData(SessionState status, string lastReceivedCdrTime, string lastReceivedTrfTime)
        {
            Status = status;
            LastReceivedCdrTime = lastReceivedCdrTime;
            LastReceivedTrfTime = lastReceivedTrfTime;
        }

        public SessionState Status { get; set; }
        public string LastReceivedCdrTime { get; set; }
        public string LastReceivedTrfTime { get; set; }

        /// <summary>
        /// Example output: "Status: Connected; Last Received CDR Time: x; Last Received TRF Time:
        /// y".
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            result.AppendFormat("Status: {0}", Status);

            result.AppendFormat("; Last Received CDR Time: {0}", LastReceivedCdrTime);

            result.AppendFormat("; Last Received TRF Time: {0}", LastReceivedTrfTime);

            return result.ToString();
        }
    }
}
