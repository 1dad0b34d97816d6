using System;
using System.Security.Cryptography;
using System.Text;

namespace Quaneren.Security
{
	public static class Rsa
	{
		/// <summary>
		/// True selects OAEP padding for RSACryptoServiceProvider.Encrypt and Decrypt.
		/// </summary>
		private const bool OptimalAsymmetricEncryptionPadding = true;

		/// <summary>
		/// Text is converted as UTF-16 (Encoding.Unicode) and the result returned as Base64, the
		/// form Decrypt(string) expects.
		/// </summary>
		public static string Encrypt(string text, RSAParameters parameters)
		{
			return Convert.ToBase64String(Encrypt(Encoding.Unicode.GetBytes(text), parameters));
		}

		// Encrypt the passed in data
		public static byte[] Encrypt(byte[] data, RSAParameters parameters)
		{
			if (CryptoConfig.AllowOnlyFipsAlgorithms)
			{
				throw new FipsEnabledException();
			}

			if (data == null || data.Length == 0)
			{
				throw new ArgumentException("Data array is empty.", nameof(data));
			}
			// The key size in bits comes from the modulus byte length, e.g. 256 bytes gives 2048
			// bits.
			int maxDataLength = GetMaxDataLength(parameters.Modulus.Length * 8);
			if (data.Length > maxDataLength)
			{
				throw new ArgumentException("Maximum data length is " + maxDataLength, nameof(data));
			}

            if (!IsKeySizeValid(parameters.Modulus.Length * 8))
            {
                throw new ArgumentException("Key size is not valid", nameof(parameters));
            }

            var rsaSvcProvider = new RSACryptoServiceProvider();
			rsaSvcProvider.ImportParameters(parameters);
			return rsaSvcProvider.Encrypt(data, OptimalAsymmetricEncryptionPadding);
		}

		// Decrypt the passed in text
		public static byte[] Decrypt(string text, RSAParameters parameters)
		{
			return Decrypt(Convert.FromBase64String(text), parameters);
		}

		// Decrypt the passed in data
		public static byte[] Decrypt(byte[] data, RSAParameters parameters)
		{
			if (CryptoConfig.AllowOnlyFipsAlgorithms)
			{
				throw new FipsEnabledException();
			}

			if (data == null || data.Length == 0)
			{
				throw new ArgumentException("Data array is empty.", nameof(data));
			}
			var rsaSvcProvider = new RSACryptoServiceProvider();
			rsaSvcProvider.ImportParameters(parameters);
			return rsaSvcProvider.Decrypt(data, OptimalAsymmetricEncryptionPadding);
		}

		// Sign the passed in data with the private key
		public static string Sign(string text, RSAParameters parameters)
		{
			return Convert.ToBase64String(Sign(Encoding.Unicode.GetBytes(text), parameters));
		}

		// Sign the passed in data with the private key
		public static byte[] Sign(byte[] data, RSAParameters parameters)
		{
			if (CryptoConfig.AllowOnlyFipsAlgorithms)
			{
				throw new FipsEnabledException();
			}

            var rsaSvcProvider = new RSACryptoServiceProvider();
			rsaSvcProvider.ImportParameters(parameters);
			// Signatures use SHA-1, and Verify must use the same hash.
			return rsaSvcProvider.SignData(data, new SHA1CryptoServiceProvider());
		}

		// Verify the passed in data and signature with the given key
		public static bool Verify(string data, string signature, RSAParameters parameters)
		{
			return Verify(Encoding.Unicode.GetBytes(data), Convert.FromBase64String(signature), parameters);
		}

		// Verify the passed in data and signature with the given key
		public static bool Verify(byte[] data, byte[] signature, RSAParameters parameters)
		{
			if (CryptoConfig.AllowOnlyFipsAlgorithms)
			{
				throw new FipsEnabledException();
			}

            var rsaSvcProvider = new RSACryptoServiceProvider();
			rsaSvcProvider.ImportParameters(parameters);
			// Returns false on a mismatched signature rather than throwing.
			return rsaSvcProvider.VerifyData(data, new SHA1CryptoServiceProvider(), signature);
		}

		// Compute the max length of data that can be encrypted with a key of the specified size
		public static int GetMaxDataLength(int keySize)
		{
			// For a 2048-bit key: (2048 - 384) / 8 + 7 = 215 bytes; for 1024 bits: 87.
			return ((keySize - 384) / 8) + 7;
		}

		public static bool IsKeySizeValid(int keySize)
		{
			// Accepts 384 to 16384 bits in steps of 8.
			return (keySize >= 384 && keySize <= 16384 && keySize % 8 == 0);
		}
	}
}
