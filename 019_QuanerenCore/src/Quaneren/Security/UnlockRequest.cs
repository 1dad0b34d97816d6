/*
 * Builds the encrypted request file that carries a machine's palm print after system information
 * has been applied to it. The default route, Unlock5, encrypts the payload with the Fips AES
 * helper and wraps its generated key and IV with an RSA public key read from the rights. The
 * Unlock4 route uses Rijndael with RSA-encrypted key and IV, and refuses to run when only FIPS
 * algorithms are allowed. Both routes serialize a concrete PalmPrint as XML and any other
 * IPalmPrint as binary; the file-based overloads write the result through Serialization.Write.
 */
using Org.BouncyCastle.Crypto.Asymmetric;
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Quaneren.Security
{
    /// <summary>
    /// Encrypted Unlock Request. The outer class only contains encrypted data. The inner class contains the unencrypted data.
    /// </summary>
    [DataContract(Name = "UnlockRequest", Namespace = "http://quaneren.com/xml/security")]
    public sealed class UnlockRequest : IExtensibleDataObject
    {
        #region Construtor
        /// <summary>
        /// Private, so instances come only from the factory methods below.
        /// </summary>
        private UnlockRequest(string encryptedKey, string encryptedInitializationVector, string data, UnlockVersion version)
        {
            Key = encryptedKey;
            IV = encryptedInitializationVector;
            Data = data;
            Version = version;
        }
        #endregion

        #region Members

        /// <summary>
        /// Symmetric key encrypted with the RSA public key, as a string.
        /// </summary>
        [DataMember]
        public readonly string Key;

        /// <summary>
        /// Initialization vector encrypted with the RSA public key, as a string.
        /// </summary>
        [DataMember]
        public readonly string IV;

        /// <summary>
        /// Palm print payload encrypted with the symmetric key.
        /// </summary>
        [DataMember]
        public readonly string Data;

        /// <summary>
        /// Serialized as "V", matching the naming used in Unlock.
        /// </summary>
        [DataMember(Name = "V")]
        public readonly UnlockVersion Version;

        /// <summary>
        /// Keeps unknown data-contract members across a read and a later write.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region Serialize
        /// <summary>
        /// The default Create always produces an Unlock5 request.
        /// </summary>
        public static void Create(string fileName, IPalmPrint palmPrint, IRightsManagement rights, SystemInfo sysInfo)
        {
            AsymmetricRsaPublicKey rsaPublicKey = Serialization.ReadUnlock5PublicRsaParameters(rights.Unlock5PublicUnlockParameters);

            UnlockRequest unlockResponse = CreateForUnlock5(palmPrint, rsaPublicKey, sysInfo);
            Serialization.Write(unlockResponse, fileName);
        }

        public static void Create(string fileName, IPalmPrint palmPrint, IRightsManagement rights, TimeoutType systemValidationTimeout)
        {
            // Constructing SystemInfo here runs subscription validation with the given timeout
            // before the file is written.
            Create(fileName, palmPrint, rights, new SystemInfo(systemValidationTimeout));
        }


        private static UnlockRequest CreateForUnlock5(IPalmPrint palmPrint, AsymmetricRsaPublicKey rsaPublicKey, SystemInfo sysInfo)
        {
            // Changes the caller's palm print: system info is applied first so that it is part of
            // the encrypted payload.
            palmPrint.ApplySystemInfo(sysInfo);
            string encryptedData = null;
            Fips.AesKeyParams keyParams;
            if (palmPrint is PalmPrint)
                encryptedData = Fips.EncryptAesToString(Serialization.FlattenToXml(palmPrint, true), out keyParams);
            else
                encryptedData = Fips.EncryptAesToString(Serialization.FlattenToBinary(palmPrint), out keyParams);

            // Only the key and IV go through RSA; the payload itself is AES-encrypted.
            string encryptedKey = Fips.EncryptRsaToString(keyParams.Key, rsaPublicKey);
            string encryptedIV = Fips.EncryptRsaToString(keyParams.Iv, rsaPublicKey);

            return new UnlockRequest(encryptedKey, encryptedIV, encryptedData, UnlockVersion.Unlock5);
        }

        public static void CreateForUnlock4(string fileName, IPalmPrint palmPrint, IRightsManagement rights, SystemInfo sysInfo)
        {
            RSAParameters rsaParameters = Serialization.ReadUnlock4RsaParameters(rights.Unlock4PublicUnlockParameters);
            UnlockRequest unlockResponse = CreateForUnlock4(palmPrint, rsaParameters, sysInfo);
            Serialization.Write(unlockResponse, fileName);
        }

        public static void CreateForUnlock4(string fileName, IPalmPrint palmPrint, byte[] publicUnlockParameters, SystemInfo sysInfo)
        {
            RSAParameters rsaParameters = Serialization.ReadUnlock4RsaParameters(publicUnlockParameters);
            UnlockRequest unlockResponse = CreateForUnlock4(palmPrint, rsaParameters, sysInfo);
            Serialization.Write(unlockResponse, fileName);
        }

        public static void CreateForUnlock4(string fileName, IPalmPrint palmPrint, byte[] publicUnlockParameters, TimeoutType systemValidationTimeout)
        {
           // Same as the overload above, but builds SystemInfo with subscription validation first.
           CreateForUnlock4(fileName, palmPrint, publicUnlockParameters, new SystemInfo(systemValidationTimeout));
        }

        public static UnlockRequest CreateForUnlock4(IPalmPrint palmPrint, RSAParameters parameters, SystemInfo sysInfo)
        {
            // Checked before the palm print is changed or any key is generated.
            if (CryptoConfig.AllowOnlyFipsAlgorithms)
                throw new FipsEnabledException();

            palmPrint.ApplySystemInfo(sysInfo);
            // A fresh random Rijndael key and IV are generated for each request.
            var managed = new RijndaelManaged();
            managed.GenerateKey();
            managed.GenerateIV();

            var encryptionKey = Rsa.Encrypt(managed.Key, parameters);
            var initVector = Rsa.Encrypt(managed.IV, parameters);

            byte[] encryptedData;
            if (palmPrint is PalmPrint)
                encryptedData = Rijndael.Encrypt(Serialization.FlattenToXml(palmPrint, true), managed.Key, managed.IV);
            else
                encryptedData = Rijndael.Encrypt(Serialization.FlattenToBinary(palmPrint), managed.Key, managed.IV);

            // Base64 turns the byte arrays into strings that fit the string data members.
            return new UnlockRequest(Convert.ToBase64String(encryptionKey), Convert.ToBase64String(initVector),
                Convert.ToBase64String(encryptedData), UnlockVersion.Unlock4);
        }
        #endregion
    }
}
