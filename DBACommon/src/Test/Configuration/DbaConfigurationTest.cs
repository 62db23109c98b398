/*
 * NUnit test that the loaded DbaConfiguration singleton reports the expected config and data port
 * ranges.
 */
using NUnit.Framework;
using DBACommon.Logic.Configuration;

namespace DBACommon.Test.Configuration
{
    [TestFixture]
    class DbaConfigurationTest
    {
        [Test]
        public void ConfigurationLoadTest()
        {
            Assert.AreEqual(2000, DbaConfiguration.Instance.MinConfigPort);
            Assert.AreEqual(2100, DbaConfiguration.Instance.MaxConfigPort);
            // The data range starts at 2101, one past the config maximum of 2100, so the two
            // ranges do not overlap.
            Assert.AreEqual(2101, DbaConfiguration.Instance.MinDataPort);
            Assert.AreEqual(2201, DbaConfiguration.Instance.MaxDataPort);
        }
    }
}
