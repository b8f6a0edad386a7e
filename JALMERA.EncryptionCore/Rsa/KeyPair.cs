/*
 * Generates RSA key pairs as PEM text and transforms short strings with PKCS#1 v1.5 padded RSA,
 * applying the private key in Encrypt and the public key in Decrypt. Keys pass between the methods
 * only as PEM strings. GenerateKeyPair writes the private key as a full key pair PEM, which is the
 * form the cast in Encrypt expects to read back.
 */
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace JALMERA.EncryptionCore.Rsa
{
    /// <summary>
    /// A simple class representing a pair of public and private keys
    /// </summary>
    public class KeyPair
    {
        public string PrivateKey { get; set; }
        public string PublicKey { get; set; }
    }
    
    public static class Rsa
    {
        /// <summary>
        /// The input must fit one RSA block, so its UTF-8 bytes may be at most the key size in
        /// bytes minus 11. With a 2048-bit key that is 256 - 11 = 245 bytes, and longer input makes
        /// ProcessBlock throw.
        /// </summary>
        public static string Encrypt(string input, string privateKey)
        {
            var bytes = Encoding.UTF8.GetBytes(input);
            var signature = new Pkcs1Encoding(new RsaEngine());
            using (var reader = new StringReader(privateKey))
            {
                var keyPair = (AsymmetricCipherKeyPair)new PemReader(reader).ReadObject();
                signature.Init(true, keyPair.Private);
            }

            return Convert.ToBase64String(signature.ProcessBlock(bytes, 0, bytes.Length));
        }
        
        public static string Decrypt(string encrypted, string publicKey)
        {
            // Expects Base64 produced by Encrypt, and a PEM holding only the public key, which is
            // read as a single key parameter rather than a pair.
            var bytes = Convert.FromBase64String(encrypted);
            var signature = new Pkcs1Encoding(new RsaEngine());
            using (var reader = new StringReader(publicKey))
            {
                var key = (AsymmetricKeyParameter)new PemReader(reader).ReadObject();
                signature.Init(false, key);
            }

            return Encoding.UTF8.GetString(signature.ProcessBlock(bytes, 0, bytes.Length));
        }
        
        public static KeyPair GenerateKeyPair(int size = 2048)
        {
            // Size is the modulus length in bits, with a default of 2048.
            var keyGenerationParameters =  new KeyGenerationParameters(new SecureRandom(), size);
            var generator = new RsaKeyPairGenerator();
            
            generator.Init(keyGenerationParameters);
            var pair = generator.GenerateKeyPair();
            var privateKeyStringWriter = new StringWriter();
            var privateKeyPemWriter = new PemWriter(privateKeyStringWriter);
            privateKeyPemWriter.WriteObject(pair.Private);
            // Flushing pushes the buffered PEM text into the StringWriter before ToString reads
            // it.
            privateKeyPemWriter.Writer.Flush();
            var privateKeyString = privateKeyStringWriter.ToString();
    
            var publicKeyStringWriter = new StringWriter();
            var publicKeyPemWriter = new PemWriter(publicKeyStringWriter);
            publicKeyPemWriter.WriteObject(pair.Public);
            publicKeyPemWriter.Writer.Flush();
            var publicKeyString = publicKeyStringWriter.ToString();
            
            return new KeyPair {
                PrivateKey = privateKeyString, 
                PublicKey = publicKeyString
            };
        }
    }
}
