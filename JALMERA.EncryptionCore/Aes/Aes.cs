/*
 * Encrypts and decrypts strings, byte arrays and whole files with AES, using a key given as text.
 * Each in-memory overload builds a fresh BlockCipherEngine over AesFastEngine with ASCII encoding
 * and PKCS7 padding, so calls share no state. The file methods stream the input through a
 * BouncyCastle cipher in 1 MiB chunks. On encryption they can write a plain header first, and on
 * decryption they can skip a leading offset. Both return a copy of everything they wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using JALMERA.EncryptionCore.Aes;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace JALMERA.EncryptionCore.Aes
{
    public static class Aes
    {
        /// <summary>
        /// Used as the key by the Default methods. Its ASCII bytes become the AES key, so its
        /// length must be 16, 24 or 32 characters or cipher initialisation throws.
        /// </summary>
        public const string DefaultKey = "DEFAULT_KEY_HERE";
        private const string CipherAlgorithm = "AES/ECB/PKCS7Padding";
        
        public static string EncryptDefault(string value)
        {
            return Encrypt(value, DefaultKey);
        }

        public static string DecryptDefault(string value)
        {
            return Decrypt(value, DefaultKey);
        }
        
        public static byte[] Encrypt(byte[] bytes, string key)
        {
            var blockCipher = new BlockCipherEngine(new AesFastEngine(), Encoding.ASCII);
            blockCipher.SetPadding(new Pkcs7Padding());
            return blockCipher.Encrypt(bytes, key);
        }
        
        /// <summary>
        /// Returns the ciphertext as Base64 text. The plaintext and the key are converted to bytes
        /// as ASCII, so characters outside ASCII do not survive a round trip.
        /// </summary>
        public static string Encrypt(string value, string key)
        {
            var blockCipher = new BlockCipherEngine(new AesFastEngine(), Encoding.ASCII);
            blockCipher.SetPadding(new Pkcs7Padding());
            return blockCipher.Encrypt(value, key);
        }
        
        public static byte[] Decrypt(byte[] bytes, string key)
        {
            var blockCipher = new BlockCipherEngine(new AesFastEngine(), Encoding.ASCII);
            blockCipher.SetPadding(new Pkcs7Padding());
            return blockCipher.Decrypt(bytes, key);
        }
        
        public static string Decrypt(string encrypted, string key)
        {
            var blockCipher = new BlockCipherEngine(new AesFastEngine(), Encoding.ASCII);
            blockCipher.SetPadding(new Pkcs7Padding());
            return blockCipher.Decrypt(encrypted, key);
        }

        public static async Task<byte[]> EncryptFileAsync(string inputPath, string destinationPath, string key, byte[] header = null)
        {
            return await EncryptOrDecryptFileAsync(true, inputPath, destinationPath, key, header);
        }

        /// <summary>
        /// Offset is the number of leading bytes to skip, such as the length of a header written by
        /// EncryptFileAsync. Those bytes are neither written nor returned.
        /// </summary>
        public static async Task<byte[]> DecryptFileAsync(string inputPath, string destinationPath, string key, int offset)
        {
            return await EncryptOrDecryptFileAsync(false, inputPath, destinationPath, key, null, offset);
        }

        private static async Task<byte[]> EncryptOrDecryptFileAsync(
            bool encrypt,
            string inputPath,
            string destinationPath,
            string key,
            byte[] header = null,
            int offset = 0)
        {
            // Collects the header and every output chunk, so the caller gets the same bytes that
            // go to the destination file, held entirely in memory.
            var bytes = new List<byte>();
            
            if (header?.Length > 0)
            {
                bytes.AddRange(header);
            }

            var parameter = Encoding.ASCII.GetBytes(key);
            using (var inputStream = File.OpenRead(inputPath))
            using (var outputStream = File.Create(destinationPath))
            {
                // Reads and discards the first offset bytes so processing starts at the
                // ciphertext. With offset 0 this reads nothing.
                var offsetBytes = new byte[offset];
                inputStream.Read(offsetBytes, 0, offset);
                
                var engine = CipherUtilities.GetCipher(CipherAlgorithm);
                engine.Init(encrypt, new KeyParameter(parameter));

                var size = inputStream.Length;
                var current = inputStream.Position;
                var chunkSize = 1048576L; // 1Mb chunk size.
                var lastChunk = false;

                await Task.Yield();
                
                using (var reader = new BinaryReader(inputStream))
                using (var writer = new BinaryWriter(outputStream))
                {
                    if (header?.Length > 0)
                    {
                        writer.Write(header);
                    }
                    
                    while (current < size)
                    {
                        // For example, a 2.5 MiB input gives two full 1 MiB chunks, and then the
                        // remaining 0.5 MiB is marked last. A remainder exactly equal to the chunk
                        // size is also last.
                        if (size - current <= chunkSize)
                        {
                            chunkSize = size - current;
                            lastChunk = true;
                        }

                        var bytesToProcess = new byte[chunkSize];
                        reader.Read(bytesToProcess, 0, (int)chunkSize);

                        // ProcessBytes can hold back a partial or final block, so a middle chunk's
                        // output may be shorter than the chunk. DoFinal on the last chunk flushes
                        // that block and adds or strips the PKCS7 padding. If no bytes lie past
                        // the offset, the loop never runs and DoFinal is never called.
                        var outputData = !lastChunk ? engine.ProcessBytes(bytesToProcess) : engine.DoFinal(bytesToProcess);
                        
                        writer.Write(outputData);
                        
                        current = inputStream.Position;
                        
                        bytes.AddRange(outputData);

                        await Task.Yield();
                    }

                    await outputStream.FlushAsync();
                }
            }
            
            return bytes.ToArray();
        }
    }
}
