/*
 * Round-trips a config-ack packet through SerializationHelper. It serializes the packet,
 * deserializes the bytes into a fresh packet and checks the array length and the fields read back.
 * The uncollected file name goes through its own serialize and deserialize pair on each side.
 */
using DBACommon.Logic.Helper;
using DBACommon.Logic.Packet;
using NUnit.Framework;

namespace DBACommon.Test.Helper
{
    [TestFixture]
    internal class SerializationHelperTest
    {
        [Test]
        public void ConfigAckReadsBackWhatWasWritten()
        {
            var packet = new DBAConfigAckPacket
            {
                NAddr1 = 1,
                NAddr2 = 2,
                DriveLetter = 3,
                DataType = 3,
                UncollectedFile = SerializationHelper.SerializeUncollectedFileName("12140647")
            };
            byte[] data = SerializationHelper.Serialize(packet);

            var result = new DBAConfigAckPacket();
            SerializationHelper.Deserialize(ref result, data);

            // The array ends two bytes after the dataType start index, so DataType is the last
            // field written and spans those two bytes.
            Assert.AreEqual((int) DBAConfigAckPacket.BytesStartIndexes.dataType + 2, data.Length);
            Assert.AreEqual(3, result.DriveLetter);
            Assert.AreEqual("12140647", SerializationHelper.DeserializeUncollectedFileName(result.UncollectedFile));
            Assert.AreEqual(3, result.DataType);
        }
    }
}
