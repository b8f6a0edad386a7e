/*
 * Checks the Aes helpers and the Rsa wrapper through round trips. The cases are text and bytes
 * with an explicit key and with the default key, a wrong key, a file written with a header before
 * its encrypted data, and RSA text encrypted with the private key and decrypted with the public
 * key. The file test uses temporary files and compares their bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JALMERA.EncryptionCore.Rsa;
using Org.BouncyCastle.Crypto;
using Xunit;
using Aes = JALMERA.EncryptionCore.Aes.Aes;

namespace JALMERA.Tests
{
    public class EncryptionTests
    {
        private const string Key = "0123456789abcdef";

        [Fact]
        public void AesRoundTripsTextAndBytesWithAKeyAndWithTheDefaultKey()
        {
            var encrypted = Aes.Encrypt("Timing screen settings", Key);
            Assert.NotEqual("Timing screen settings", encrypted);
            Assert.Equal("Timing screen settings", Aes.Decrypt(encrypted, Key));
            Assert.Equal("Overlay", Aes.DecryptDefault(Aes.EncryptDefault("Overlay")));

            var bytes = Enumerable.Range(0, 40).Select(i => (byte)i).ToArray();
            Assert.Equal(bytes, Aes.Decrypt(Aes.Encrypt(bytes, Key), Key));
        }

        [Fact]
        public void AesWithAWrongKeyDoesNotGiveTheTextBack()
        {
            var encrypted = Aes.Encrypt("Timing screen settings", Key);
            string decrypted = null;
            // Decrypting with a wrong key may throw InvalidCipherTextException or return other
            // text; either way the original must not come back.
            try
            {
                decrypted = Aes.Decrypt(encrypted, "fedcba9876543210");
            }
            catch (InvalidCipherTextException)
            {
            }

            Assert.NotEqual("Timing screen settings", decrypted);
        }

        [Fact]
        public async Task AesFileLargerThanAChunkRoundTripsBehindItsHeader()
        {
            var header = Encoding.ASCII.GetBytes("ATF1");
            var original = new byte[1048576 + 1000];
            // The fixed seed gives the same random content on every run.
            new Random(7).NextBytes(original);
            var plain = Path.GetTempFileName();
            var encrypted = Path.GetTempFileName();
            var decrypted = Path.GetTempFileName();
            File.WriteAllBytes(plain, original);

            await Aes.EncryptFileAsync(plain, encrypted, Key, header);
            // The destination is first filled with more bytes than the output, so the equality
            // check also shows that decryption leaves no old bytes at the end.
            File.WriteAllBytes(decrypted, new byte[original.Length + 100]);
            await Aes.DecryptFileAsync(encrypted, decrypted, Key, header.Length);

            Assert.Equal(header, File.ReadAllBytes(encrypted).Take(header.Length).ToArray());
            Assert.Equal(original, File.ReadAllBytes(decrypted));
        }

        [Fact]
        public void RsaTextEncryptedWithThePrivateKeyComesBackThroughThePublicKey()
        {
            var keyPair = Rsa.GenerateKeyPair(1024);

            var encrypted = Rsa.Encrypt("licence request", keyPair.PrivateKey);

            Assert.Equal("licence request", Rsa.Decrypt(encrypted, keyPair.PublicKey));
        }
    }
}
