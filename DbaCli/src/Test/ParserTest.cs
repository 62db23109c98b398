/*
 * Checks DbaCli's Parser.GetOptions. An argument line is a command switch, then address, login and
 * password in order, then NAME=value options whose names and values match regardless of case.
 * Defaults fill the options not given, and an invalid line sets Error with a message naming the
 * token near the fault.
 */
using DbaCli.Logic;
using NUnit.Framework;

namespace DbaCli.Test
{
    [TestFixture]
    internal class ParserTest
    {
        [Test]
        public void PositionalArgumentsAndOptionsFillTheOptions()
        {
            // Names and values appear in mixed case on purpose, and each one still maps to its
            // option.
            var options = Parser.GetOptions(new[] { "-c", "10.0.0.1", "admin", "secret", "ftpname=dba", "FTPPWD=pw",
                                                    "FTPTYPE=secure", "DATATYPE=trf", "RECONNECT=no" });

            Assert.IsFalse(options.Error);
            Assert.AreEqual(Options.Command.Start, options.Action);
            Assert.AreEqual("10.0.0.1", options.CallServerIp);
            Assert.AreEqual("admin", options.Login);
            Assert.AreEqual("secret", options.Password);
            Assert.AreEqual("dba", options.FtpLogin);
            Assert.AreEqual("pw", options.FtpPassword);
            Assert.AreEqual(Options.Secure.SFTP, options.FtpType);
            Assert.AreEqual(Options.InfoType.Traffic, options.Type);
            Assert.IsFalse(options.ReconnectOnStartup);
        }

        [Test]
        public void StopNeedsOnlyTheAddressAndDefaultsFillTheRest()
        {
            // The stop switch needs only the address; login and password are not asked for.
            var options = Parser.GetOptions(new[] { "-R", "10.0.0.1" });

            Assert.IsFalse(options.Error);
            Assert.AreEqual(Options.Command.Stop, options.Action);
            // NT_TM_DBA is the default FTP login when the transfer type is not secure, and
            // reconnect on startup defaults to on.
            Assert.AreEqual("NT_TM_DBA", options.FtpLogin);
            Assert.AreEqual(Options.InfoType.All, options.Type);
            Assert.IsTrue(options.ReconnectOnStartup);
        }

        [Test]
        public void SecureTransferDefaultsToTheSftpUser()
        {
            // A secure transfer type without an FTP login gives the SFTP default instead.
            Assert.AreEqual("NT_S_TM_DBA", Parser.GetOptions(new[] { "-c", "10.0.0.1", "admin", "secret", "FTPTYPE=SECURE" }).FtpLogin);
        }

        /// <summary>
        /// The cases cover an unknown switch, a three-part address, an option in the password's
        /// place, an option without "=", an unknown name reported by its value, a repeated option
        /// reported at its second value, a bad value, a missing password and a missing address.
        /// </summary>
        [TestCase(new[] { "-x", "10.0.0.1", "admin", "secret" }, "Syntax error near \"-x\"")]
        [TestCase(new[] { "-c", "1.2.3", "admin", "secret" }, "Syntax error near \"1.2.3\"")]
        [TestCase(new[] { "-c", "10.0.0.1", "admin", "FTPPWD=pw" }, "Syntax error near \"FTPPWD=pw\"")]
        [TestCase(new[] { "-c", "10.0.0.1", "admin", "secret", "DATATYPE" }, "Syntax error near \"DATATYPE\"")]
        [TestCase(new[] { "-c", "10.0.0.1", "admin", "secret", "COLOR=red" }, "Syntax error near \"red\"")]
        [TestCase(new[] { "-c", "10.0.0.1", "admin", "secret", "DATATYPE=CDR", "DATATYPE=TRF" }, "Duplicated option near \"TRF\"")]
        [TestCase(new[] { "-c", "10.0.0.1", "admin", "secret", "DATATYPE=XYZ" }, "Syntax error near \"XYZ\"")]
        [TestCase(new[] { "-c", "10.0.0.1", "admin" }, "Password is not defined")]
        [TestCase(new[] { "-r" }, "IP address is not defined")]
        public void InvalidCommandLinesAreRefusedWithTheirText(string[] args, string expected)
        {
            var options = Parser.GetOptions(args);

            Assert.IsTrue(options.Error);
            // Contains lets the message carry more text around the expected part.
            StringAssert.Contains(expected, options.ErrorText);
        }
    }
}
