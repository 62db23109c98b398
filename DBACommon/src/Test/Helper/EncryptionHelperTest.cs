/*
 * Unit tests for EncryptionHelper. They cover a round trip on a short ASCII string, the 32-byte
 * key rendered as lowercase hex pairs separated by spaces, and a round trip plus a fixed-output
 * check on a longer string.
 */
using System.Text;
using DBACommon.Logic.Helper;
using NUnit.Framework;

namespace DBACommon.Test.Helper
{
    [TestFixture]
    internal class EncryptionHelperTest {
        [Test]
        public void EncryptDecryptLocalCicleTest() {
            // The round trip holds for any key, because XOR with the same key byte twice restores
            // each byte.
            var data = Encoding.ASCII.GetBytes(GetType().Name);
            var encrypted = EncryptionHelper.EncryptDecrypt(data);
            var decrypted = EncryptionHelper.EncryptDecrypt(encrypted);
            Assert.AreEqual(data, decrypted);
        }

        [Test]
        [Ignore("The source withholds the encryption key and its expected value")]
        public void KeyEqualTest() {
            var actual = EncryptionHelper.GetEncryptionByteArray();
            var key = System.BitConverter.ToString(actual).Replace("-", " ").ToLower();
            Assert.AreEqual("<encryption-key-hex>", key);
        }

        [Test]
        [Ignore("The source withholds the encryption key and its expected value")]
        public void LongStringEncryptionTest() {
            // This 43-byte string is longer than the 32-byte key, so bytes 32 to 42 reuse key
            // bytes 0 to 10.
            var data = Encoding.ASCII.GetBytes("dba toolkit porting application new version");
            var encrypted = EncryptionHelper.EncryptDecrypt(data);
            var encryptedKey = System.BitConverter.ToString(encrypted).Replace("-", " ").ToLower();
            var decrypted = EncryptionHelper.EncryptDecrypt(encrypted);
            Assert.AreEqual(data, decrypted);
            Assert.AreEqual("<encrypted-sample-hex>", encryptedKey);
        }
    }
}
