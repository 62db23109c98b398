/*
 * Uppercase keyword tokens and small checks used by the parser and the validator. Input is
 * upper-cased before it is compared with these tokens, so matching ignores case.
 */
using System.Collections.Generic;

namespace DbaCli.Logic
{
    internal class Utils
    {
        public static string Cdr = "CDR", Trf = "TRF", All = "ALL",
            Help = "HELP", Secure = "SECURE", Simple = "SIMPLE", Reconnect = "RECONNECT",
            FtpName = "FTPNAME", FtpPwd = "FTPPWD", FtpType = "FTPTYPE",
            Type = "DATATYPE", Yes = "YES", No = "NO";

        public static bool IsIpAddress(string data)
        {
            if (!data.Contains(".")) return false;

            string[] ipParts = data.Split('.');

            if (ipParts.Length != 4) return false;

            try
            {
                for (var i = 0; i < 4; i++)
                {
                    var n = int.Parse(ipParts[i]);
                    if (n < 0 || n > 255)
                        return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts list entries that share the Name, the given one included, and stops at the
        /// second, so a name present once returns false.
        /// </summary>
        public static bool IsParameterDuplicated(IEnumerable<Parameter> parameters, Parameter parameter)
        {
            var count = 0;

            foreach (var param in parameters)
            {
                if (param.Name != parameter.Name) continue;

                count++;

                if (count >= 2) return true;
            }

            return false;
        }

        public static bool IsSftpOptionCorrect(Parameter parameter)
        {
            return parameter.Value.ToUpper().Equals(Simple) || parameter.Value.ToUpper().Equals(Secure);
        }

        public static bool IsDatatypeCorrect(Parameter parameter)
        {
            return parameter.Value.ToUpper().Equals(Cdr) || parameter.Value.ToUpper().Equals(Trf)
                || parameter.Value.ToUpper().Equals(All);
        }

        public static bool IsReconnectOnStartupCorrect(Parameter parameter)
        {
            return parameter.Value.ToUpper().Equals(Yes) || parameter.Value.ToUpper().Equals(No);
        }
    }
}
