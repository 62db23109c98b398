using NLog;
using System;


namespace DBAService.Test
{
    /// <summary>
    /// Holds connection settings for tests that need a reachable call server; the values must be
    /// edited to match the test machine before use.
    /// </summary>
    class TestEnvironment
    {
        // Type static IP address of test machine here
        public static readonly string CsIpAddress = "192.168.28.252";
        // Type login here
        public static readonly string CsLogin = "testuser";
        // Type password here
        public static readonly string CsPassword = "<password>";
        // Ftp login credentials
        public static readonly string CsFtpLogin = "testuser";
        // Ftp password
        public static readonly string CsFtpPassword = "<password>";
    }
}
