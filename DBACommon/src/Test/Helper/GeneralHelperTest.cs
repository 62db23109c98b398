/*
 * Runs GeneralHelper's address conversion and validation against fixed inputs, checking each
 * returned string or flag.
 */
using NUnit.Framework;

using DBACommon.Logic.Helper;

namespace DBACommon.Test.Helper
{
    [TestFixture]
    class GeneralHelperTest
    {
        [Test]
        public void GetIpAddressStringTestWithValidValues()
        {

            // 49320 is 0xC0A8, which IPAddress prints as 168.192.0.0. The helper swaps the first
            // two parts to get 192.168, and 15508 likewise becomes 60.148.
            long p1 = 49320;
            long p2 = 15508;
            // string should be 192.168.60.148

            Assert.AreEqual("192.168.60.148", GeneralHelper.GetIpAddressString(p1, p2));
        }

        [Test]
        public void GetIpAddressStringTestWithInvalidValues()
        {
            // long.MaxValue is out of IPAddress's range, so the constructor throws and the helper
            // returns "unknown".
            long p1 = long.MaxValue;
            long p2 = long.MinValue + 1;

            Assert.AreEqual("unknown", GeneralHelper.GetIpAddressString(p1, p2));
        }

                [Test]
        public void ValidateIpAddressTest()
        {
            string ip1 = "192.168";
            string ip2 = "192.168.10";
            // Short forms like this can pass TryParse, so the four-part check rejects them.
            string ip3 = "6666";
            string ip4 = "192.168.60.148";
            string ip5 = "266.1.1.4";

            Assert.AreEqual(false, GeneralHelper.ValidateIpAddress(ip1));
            Assert.AreEqual(false, GeneralHelper.ValidateIpAddress(ip2));
            Assert.AreEqual(false, GeneralHelper.ValidateIpAddress(ip3));
            Assert.AreEqual(true, GeneralHelper.ValidateIpAddress(ip4));
            Assert.AreEqual(false, GeneralHelper.ValidateIpAddress(ip5));
        }
    }
}
