/*
 * Wraps any BouncyCastle block cipher so that a byte array or a string can be encrypted or
 * decrypted in one call. The key text and string payloads are converted through the encoding given
 * at construction, and strings carry their ciphertext as Base64.
 */
using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace JALMERA.EncryptionCore.Aes
{
    public class BlockCipherEngine
    {
        private readonly Encoding _encoding;
        private readonly IBlockCipher _blockCipher;
        private PaddedBufferedBlockCipher _cipher;
        private IBlockCipherPadding _padding;

        public BlockCipherEngine(IBlockCipher blockCipher, Encoding encoding)
        {
            _blockCipher = blockCipher;
            _encoding = encoding;
        }

        public void SetPadding(IBlockCipherPadding padding)
        {
            // A null padding is ignored and the earlier choice is kept. If no padding was ever
            // set, PaddedBufferedBlockCipher falls back to its PKCS7 default.
            if (padding != null)
            {
                _padding = padding;
            }
        }

        public byte[] Encrypt(byte[] bytes, string key)
        {
            return BouncyCastleCrypto(true, bytes, key);
        }

        public string Encrypt(string plain, string key)
        {
            byte[] plainBytes = _encoding.GetBytes(plain);
            return Convert.ToBase64String(BouncyCastleCrypto(true, plainBytes, key));
        }

        public byte[] Decrypt(byte[] bytes, string key)
        {
            return BouncyCastleCrypto(false, bytes, key);
        }

        public string Decrypt(string cipher, string key)
        {
            var inputBytes = Convert.FromBase64String(cipher);
            var bytes = BouncyCastleCrypto(false, inputBytes, key);
            return _encoding.GetString(bytes);
        }

        private byte[] BouncyCastleCrypto(bool forEncrypt, byte[] input, string key)
        {
            // A new buffered cipher is built on every call, so each call processes its whole input
            // with one DoFinal. Because it is stored in a shared field, calls on the same instance
            // must not overlap.
            _cipher = _padding == null
                ? new PaddedBufferedBlockCipher(_blockCipher)
                : new PaddedBufferedBlockCipher(_blockCipher, _padding);

            byte[] keyMaterial = _encoding.GetBytes(key);
            var parameters = new KeyParameter(keyMaterial);

            _cipher.Init(forEncrypt, parameters);

            return _cipher.DoFinal(input);
        }
    }
}
