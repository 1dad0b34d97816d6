/*
 * Wraps the BouncyCastle FIPS provider for AES, RSA and SHA-512 work, and switches the provider to
 * approved-only mode in the static constructor before any member runs. Every operation that needs
 * randomness builds its own HMAC SHA-512 DRBG through CreateFipsSecureRandom instead of sharing
 * one generator. String inputs become bytes through UTF-16 for encryption and signing, and byte
 * results become strings through base64. Data encrypted or signed through a string overload must
 * therefore be read back through the matching string overload. Hashing works on ASCII input and
 * returns uppercase hexadecimal.
 */
using System;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Asymmetric;
using Org.BouncyCastle.Crypto.Fips;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Utilities;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.IO;

namespace Quaneren.Security
{
    /// <summary>
    /// A wrapper around the BouncyCastle Fips assembly that hides the weirdness
    /// involved in their initialization. It helps prevent us from messing up
    /// and using non-approved algorithms.
    /// 
    /// It also replaces the primary C# cryptographic encryption methods to make
    /// it easier to port Quaneren to other OSs. The BC code also happens to be
    /// cleaner.
    /// </summary>
    internal static class Fips
    {
        /// <summary>
        /// Pairs an AES key with its IV. EncryptAes hands one back to the caller, who must keep
        /// both values to call DecryptAes later.
        /// </summary>
        internal sealed class AesKeyParams
        {
            public AesKeyParams(byte[] key, byte[] iv)
            {
                this.Key = key;
                this.Iv = iv;
            }

            public byte[] Key { get; }
            public byte[] Iv { get; }
        }

        #region Approved Only Mode
        /// <summary>
        /// Runs before the first use of any Fips member, so every service created below is made
        /// with approved-only mode already set.
        /// </summary>
        static Fips()
        {
            SetApprovedOnlyMode();
        }

        public static void SetApprovedOnlyMode()
        {
            CryptoServicesRegistrar.SetApprovedOnlyMode(true);
        }
        #endregion Approved Only Mode

        #region Random Number Generation
        /// <summary>
        /// Builds a new HMAC SHA-512 deterministic random bit generator on each call. Nothing is
        /// cached, so each caller gets its own separately seeded instance.
        /// </summary>
        static FipsSecureRandom CreateFipsSecureRandom()
        {
            SecureRandom rng = new SecureRandom();
            // The 16-byte nonce comes from an ordinary SecureRandom and is mixed into the DRBG
            // when it is built.
            byte[] nonce = new byte[16];

            rng.NextBytes(nonce);

            // Seeding entropy comes from a second SecureRandom; the true argument marks this
            // source as prediction resistant.
            BasicEntropySourceProvider entProvider =
                new BasicEntropySourceProvider(new SecureRandom(), true);

            Org.BouncyCastle.Crypto.IDrbgBuilder<FipsSecureRandom> drbgBulder =
                CryptoServicesRegistrar.CreateService(FipsDrbg.Sha512HMac)
                .FromEntropySource(entProvider);

            // Requests 256-bit security strength and 256 bits of entropy for seeding.
            drbgBulder.SetSecurityStrength(256);
            drbgBulder.SetEntropyBitsRequired(256);

            // The false argument builds the generator without prediction resistance.
            return drbgBulder.Build(nonce, false);
        }
        #endregion Random Number Generation

        #region AES Encryption
        /// <summary>
        /// UTF-16 little-endian: each char becomes two bytes, so "ab" becomes 4 bytes before
        /// encryption or signing.
        /// </summary>
        static byte[] GetBytes(string str)
        {
            return Encoding.Unicode.GetBytes(str);
        }

        /// <summary>
        /// Draws a new random 16-byte key and 16-byte IV from a fresh DRBG, so each EncryptAes call
        /// gets its own key material.
        /// </summary>
        static AesKeyParams CreateAesKeyParams()
        {
            byte[] key = new byte[16];
            byte[] iv = new byte[16];
            Random rnd = CreateFipsSecureRandom();

            rnd.NextBytes(key);
            rnd.NextBytes(iv);

            return new AesKeyParams(key, iv);
        }

        /// <summary>
        /// Generates a new key and IV on every call and returns them through aesKeyParams. The
        /// ciphertext alone cannot be decrypted; the caller must keep these values and pass them to
        /// DecryptAes.
        /// </summary>
        public static byte[] EncryptAes(byte[] dataToEncrypt, out AesKeyParams aesKeyParams)
        {
            aesKeyParams = CreateAesKeyParams();

            // CFB-128 runs AES as a stream mode, so no padding is added and the output is as long
            // as the input: 10 bytes in give 10 bytes out.
            var encryptKeyInfo =
                CryptoServicesRegistrar.CreateService(new FipsAes.Key(FipsAes.KeyGen256, aesKeyParams.Key))
                    .CreateEncryptorBuilder(FipsAes.Cfb128.WithIV(aesKeyParams.Iv));

            MemoryOutputStream memoryStream = new MemoryOutputStream();

            // Disposing the cipher stream flushes the last partial block into memoryStream, so
            // ToArray is read only after the using block ends.
            using (var cipherStream = encryptKeyInfo.BuildCipher(memoryStream).Stream)
            {
                cipherStream.Write(dataToEncrypt, 0, dataToEncrypt.Length);
            }

            return memoryStream.ToArray();
        }

        public static byte[] EncryptAes(string dataToEncrypt,
            out AesKeyParams aesKeyParams)
        {
            return EncryptAes(GetBytes(dataToEncrypt), out aesKeyParams);
        }

        /// <summary>
        /// Base64 output is the form that DecryptAes(string, ...) expects back.
        /// </summary>
        public static string EncryptAesToString(string dataToEncrypt, out AesKeyParams aesKeyParams)
        {
            byte[] temp = EncryptAes(dataToEncrypt, out aesKeyParams);
            string base64 = Convert.ToBase64String(temp);
            return base64;
        }

        public static string EncryptAesToString(byte[] dataToEncrypt, out AesKeyParams aesKeyParams)
        {
            byte[] temp = EncryptAes(dataToEncrypt, out aesKeyParams);
            string base64 = Convert.ToBase64String(temp);
            return base64;
        }

        /// <summary>
        /// Takes base64 text as produced by EncryptAesToString. The result is raw bytes, so text
        /// encrypted through a string overload must be decoded with Encoding.Unicode to recover the
        /// original string.
        /// </summary>
        public static byte[] DecryptAes(string encryptedData, byte[] key, byte[] iv)
        {
            return DecryptAes(Convert.FromBase64String(encryptedData), key, iv);
        }

        public static byte[] DecryptAes(byte[] encryptedData, byte[] key, byte[] iv)
        {
            return DecryptAes(encryptedData, new AesKeyParams(key, iv));
        }

        /// <summary>
        /// Uses the same cipher mode as EncryptAes. A wrong key or IV does not throw here, because
        /// CFB has no padding to check; it simply yields different bytes.
        /// </summary>
        public static byte[] DecryptAes(byte[] encryptedData, AesKeyParams aesKeyParams)
        {
            var decryptKeyInfo =
                CryptoServicesRegistrar.CreateService(new FipsAes.Key(FipsAes.KeyGen256, aesKeyParams.Key))
                    .CreateDecryptorBuilder(FipsAes.Cfb128.WithIV(aesKeyParams.Iv));

            MemoryOutputStream memoryStream = new MemoryOutputStream();

            using (var cipherStream = decryptKeyInfo.BuildCipher(memoryStream).Stream)
            {
                cipherStream.Write(encryptedData, 0, encryptedData.Length);
            }

            return memoryStream.ToArray();
        }

        #endregion AES Encryption

        #region RSA Encryption
        /// <summary>
        /// Generates a 2048-bit RSA key pair with public exponent 65537, drawing randomness from
        /// its own DRBG.
        /// </summary>
        public static AsymmetricKeyPair<AsymmetricRsaPublicKey, AsymmetricRsaPrivateKey> CreateRsaKeys()
        {
            FipsSecureRandom rnd = CreateFipsSecureRandom();

            BigInteger publicExponent = BigInteger.ValueOf(65537);
            var generator =
                CryptoServicesRegistrar.CreateGenerator(
                    new FipsRsa.KeyGenerationParameters(publicExponent, 2048),
                    rnd);

            return generator.GenerateKeyPair();
        }

        public static string EncryptRsaToString(byte[] dataToEncrypt,
            AsymmetricRsaPublicKey publicKey)
        {
            return Convert.ToBase64String(EncryptRsa(dataToEncrypt, publicKey));
        }

        /// <summary>
        /// Wraps the data under the public key with OAEP. OAEP is randomised, so encrypting the
        /// same bytes twice gives different output. One call wraps a single block, so the input
        /// must be shorter than the key's modulus.
        /// </summary>
        public static byte[] EncryptRsa(byte[] dataToEncrypt, AsymmetricRsaPublicKey publicKey)
        {
            FipsSecureRandom rnd = CreateFipsSecureRandom();
            IKeyWrappingService service =
                CryptoServicesRegistrar.CreateService(publicKey, rnd);

            var keyWrapper = service.CreateKeyWrapper(FipsRsa.WrapOaep);
            IBlockResult wrapped = keyWrapper.Wrap(dataToEncrypt);
            return wrapped.Collect();
        }

        public static byte[] DecryptRsa(
            string encryptedData,
            AsymmetricRsaPrivateKey privateKey)
        {
            return DecryptRsa(Convert.FromBase64String(encryptedData), privateKey);
        }

        /// <summary>
        /// Reverses EncryptRsa with the matching private key; base64 text goes through the string
        /// overload above.
        /// </summary>
        public static byte[] DecryptRsa(
            byte[] encryptedData,
            AsymmetricRsaPrivateKey privateKey)
        {
            var service = CryptoServicesRegistrar.CreateService(privateKey, CreateFipsSecureRandom());
            var wrapper = service.CreateKeyUnwrapper(FipsRsa.WrapOaep);
            return wrapper.Unwrap(encryptedData, 0, encryptedData.Length).Collect();
        }
        #endregion RSA Encryption

        #region RSA Signature Generation
        /// <summary>
        /// Signs the UTF-16 bytes of the string and returns base64, which
        /// VerifyRsaSignature(string, string, ...) decodes the same way.
        /// </summary>
        public static string GenerateRsaSignature(string dataToSign, AsymmetricRsaPrivateKey privateKey)
        {
            return Convert.ToBase64String(
                    GenerateRsaSignature(Encoding.Unicode.GetBytes(dataToSign), privateKey));
        }

        public static byte[] GenerateRsaSignature(byte[] dataToSign,
            AsymmetricRsaPrivateKey privateKey)
        {
            var service = CryptoServicesRegistrar.CreateService(
                privateKey, CreateFipsSecureRandom());
            // PKCS#1 v1.5 signing is deterministic, so the same data and key always give the same
            // signature.
            var signatureFactory = service.CreateSignatureFactory(FipsRsa.Pkcs1v15);
            var calc = signatureFactory.CreateCalculator();
            var stream = calc.Stream;
            stream.Write(dataToSign, 0, dataToSign.Length);
            // Closing the stream ends the input, and the signature is read from GetResult only
            // after that.
            stream.Close();
            return calc.GetResult().Collect();
        }
        #endregion RSA Signature Generation

        #region RSA Signature Verification

        /// <summary>
        /// Encodes data as UTF-16 and decodes the signature from base64, matching
        /// GenerateRsaSignature(string, ...). Malformed base64 makes Convert.FromBase64String throw
        /// FormatException instead of returning false.
        /// </summary>
        public static bool VerifyRsaSignature(string data, string signature,
            AsymmetricRsaPublicKey publicKey)
        {
            byte[] dataToVerify = Encoding.Unicode.GetBytes(data);
            byte[] signatureToVerify = Convert.FromBase64String(signature);

            return VerifyRsaSignature(dataToVerify, signatureToVerify, publicKey);
        }

        /// <summary>
        /// Uses the same PKCS#1 v1.5 scheme as GenerateRsaSignature. It must receive exactly the
        /// bytes that were signed, and it returns false on a mismatch.
        /// </summary>
        public static bool VerifyRsaSignature(byte[] data, byte[] signatureToVerify,
            AsymmetricRsaPublicKey publicKey)
        {
            var service = CryptoServicesRegistrar.CreateService(publicKey);
            var verifierFactory = service.CreateVerifierFactory(FipsRsa.Pkcs1v15);
            var calc = verifierFactory.CreateCalculator();
            var stream = calc.Stream;
            stream.Write(data, 0, data.Length);
            stream.Close();
            return calc.GetResult().IsVerified(signatureToVerify);
        }
        #endregion RSA Signature Verification

        #region Hash Generation
        /// <summary>
        /// Computes SHA-512 over the ASCII bytes of the salt's decimal text followed by the string.
        /// For example, salt 5 and "abc" hash "5abc", and salt -5 hashes "-5abc". The 64-byte
        /// digest comes back as 128 hex characters, a length HashUtilities uses to tell these
        /// hashes apart from 32-character MD5 hashes.
        /// </summary>
        public static string GenerateHash(int salt, string stringToHash)
        {
            byte[] bytesToHash = Encoding.ASCII.GetBytes(salt + stringToHash);

            var service = CryptoServicesRegistrar.CreateService(FipsShs.Sha512);
            var calc = service.CreateCalculator();
            var stream = calc.Stream;
            stream.Write(bytesToHash, 0, bytesToHash.Length);
            stream.Close();
            return BytesToHexadecimalString(calc.GetResult().Collect());
        }

        /// <summary>
        /// Converts an array of bytes into a hexadecimal string.
        /// </summary>
        /// <param name="bytes">The array of bytes to convert.</param>
        /// <returns>
        /// 	A hexadecimal string from the provided array of bytes.
        /// </returns>
        internal static string BytesToHexadecimalString(byte[] bytes)
        {
            // Writes two uppercase hex digits per byte, zero-padded by X2, so 0x0A becomes "0A"
            // and the result is always twice as long as the input.
            StringBuilder stringBuilder = new StringBuilder(bytes.Length * 2);

            foreach (byte byteValue in bytes)
            {
                stringBuilder.Append(byteValue.ToString("X2"));
            }

            return stringBuilder.ToString();
        }
        #endregion Hash Generation

    }

    /// <summary>
    /// Thrown in this namespace when CryptoConfig.AllowOnlyFipsAlgorithms is set and the requested
    /// path needs a non-approved algorithm, such as MD5 hash validation or an Unlock4 signature
    /// check.
    /// </summary>
    public class FipsEnabledException : Exception
    {
        public FipsEnabledException()
            : base()
        {
        }
    }
}
