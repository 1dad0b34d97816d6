/*
 * Wraps RijndaelManaged to encrypt strings or byte arrays and to decrypt bytes or Base64 text, all
 * with a key and IV the caller supplies. Each public entry first refuses to run when the machine
 * allows only FIPS algorithms, then rejects null or empty inputs, then builds a fresh algorithm
 * object per call. Decrypt always returns raw bytes, so text encrypted by the string overload must
 * be decoded by the caller as UTF-16.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Quaneren.Security
{
    public class Rijndael
    {
        public static byte[] Encrypt(string plainText, byte[] key, byte[] initializationVector)
        {
			// Under FIPS-only policy RijndaelManaged cannot be used, so the check throws
			// FipsEnabledException before any input is validated.
			if(CryptoConfig.AllowOnlyFipsAlgorithms)
			{
				throw new FipsEnabledException();
			}

			// An empty string is rejected here with ArgumentNullException, the same as null.
			if (plainText == null || plainText.Length <= 0)
            {
				throw new ArgumentNullException(nameof(plainText));
			}
            if (key == null || key.Length == 0)
            {
				throw new ArgumentNullException(nameof(key));
			}
            if (initializationVector == null || initializationVector.Length == 0)
            {
				throw new ArgumentNullException(nameof(initializationVector));
			}
            // Library defaults apply: 128-bit block, CBC mode and PKCS7 padding. The Key setter
            // throws for lengths other than 16, 24 or 32 bytes, and the IV must be 16 bytes.
            var aesAlg = new RijndaelManaged();
            aesAlg.Key = key;
            aesAlg.IV = initializationVector;

            var encryptor = aesAlg.CreateEncryptor();

            using (var msEncrypt = new MemoryStream())
            {
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // Encoding.Unicode makes each character two bytes, and the writer may also
                    // emit the byte-order mark first, so decrypted output can begin with it.
                    using (var swEncrypt = new StreamWriter(csEncrypt, Encoding.Unicode))
                    {
                        swEncrypt.Write(plainText);
                    }

                    // This runs after the writer is disposed, which flushes the final padded block
                    // into msEncrypt; reading it earlier would drop the last block.
                    return msEncrypt.ToArray();
                }
            }
        }

        public static byte[] Encrypt(byte[] data, byte[] key, byte[] initializationVector)
        {
			if (CryptoConfig.AllowOnlyFipsAlgorithms)
			{
				throw new FipsEnabledException();
			}

			if (data == null || data.Length == 0)
            {
				throw new ArgumentNullException(nameof(data));
			}
            if (key == null || key.Length == 0)
            {
				throw new ArgumentNullException(nameof(key));
			}
            if (initializationVector == null || initializationVector.Length == 0)
            {
				throw new ArgumentNullException(nameof(initializationVector));
			}

            var aesAlg = new RijndaelManaged();
            aesAlg.Key = key;
            aesAlg.IV = initializationVector;

            var encryptor = aesAlg.CreateEncryptor();

            using (var msEncrypt = new MemoryStream())
            {
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    csEncrypt.Write(data, 0, data.Length);
                }
                // Same ordering: disposing csEncrypt writes the final padded block before the
                // buffer is copied.
                return msEncrypt.ToArray();
            }
        }

        public static byte[] Decrypt(string cipherText, byte[] key, byte[] initializationVector)
        {
            // A string that is not valid Base64 throws FormatException before decryption starts.
            return Decrypt(Convert.FromBase64String(cipherText), key, initializationVector);
        }

        public static byte[] Decrypt(byte[] cipherText, byte[] key, byte[] initializationVector)
        {
			if (CryptoConfig.AllowOnlyFipsAlgorithms)
			{
				throw new FipsEnabledException();
			}

			if (cipherText == null || cipherText.Length == 0)
            {
				throw new ArgumentNullException(nameof(cipherText));
			}
            if (key == null || key.Length == 0)
            {
				throw new ArgumentNullException(nameof(key));
			}

            if (initializationVector == null || initializationVector.Length == 0)
            {
				throw new ArgumentNullException(nameof(initializationVector));
			}

            // Create an Aes object with the specified key and IV.
            var aesAlg = new RijndaelManaged();
            aesAlg.Key = key;
            aesAlg.IV = initializationVector;

            // Create a new Aes decryptor.
            ICryptoTransform decryptor = aesAlg.CreateDecryptor();

            // Create the streams used for decryption. 
            using (var msDecrypt = new MemoryStream(cipherText))
            {

                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (var msDecrypt2 = new MemoryStream())
                    {

                        // Reading through the CryptoStream removes the padding; a wrong key or IV
                        // usually shows up here as a CryptographicException.
                        csDecrypt.CopyTo(msDecrypt2);

                        return msDecrypt2.ToArray();
                    }
                }
            }
        }

    }
}
