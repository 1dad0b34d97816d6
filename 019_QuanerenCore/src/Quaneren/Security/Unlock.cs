/*
 * Holds an RSA-wrapped symmetric key, an IV and an encrypted payload that decrypt to an
 * Authorization, and turns an unlock file into a permission status. An Unlock can carry nested
 * variants, and DecryptAuthorization tries those first, highest version first, before falling back
 * to its own Version. That version picks the path: RSA plus Rijndael for Unlock4, or the Fips
 * helpers for Unlock5. The loading methods read the file, decrypt it, verify the signature against
 * the rights, then compare palm prints, product id and, for dated authorizations, subscription
 * status. Most failures are logged and mapped to PermissionStatus values instead of being thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Serialization;

namespace Quaneren.Security
{
    /// <summary>
    /// Encrypted Authorization. The outer class only contains encrypted data. The inner class contains the unencrypted data.
    /// </summary>
    [DataContract(Name = "Unlock", Namespace = "http://quaneren.com/xml/security")]
    public sealed class Unlock : IExtensibleDataObject
    {
        #region Construtor
        /// <summary>
        /// Stores the already encrypted strings as given; all four fields are readonly and are set
        /// only here or by deserialization.
        /// </summary>
        internal Unlock(string encryptedKey, string encryptedInitializationVector, string data, UnlockVersion version)
        {
            Key = encryptedKey;
            IV = encryptedInitializationVector;
            Data = data;
            Version = version;
        }
        #endregion

        #region Members

        /// <summary>
        /// Symmetric key in RSA-encrypted string form, unwrapped by Rsa.Decrypt or Fips.DecryptRsa
        /// depending on Version.
        /// </summary>
        [DataMember] 
        public readonly string Key;

        /// <summary>
        /// Initialization vector, RSA-encrypted in the same way as Key.
        /// </summary>
        [DataMember]
        public readonly string IV;

        /// <summary>
        /// Payload encrypted with the symmetric key; once decrypted it is inflated into an
        /// Authorization.
        /// </summary>
        [DataMember]
        public readonly string Data;

        /// <summary>
        /// Serialized under the short name "V"; it decides which decryption path
        /// DecryptAuthorization takes.
        /// </summary>
        [DataMember(Name = "V")]
        public readonly UnlockVersion Version;

        /// <summary>
        /// Omitted from output when null, so an unlock without variants serializes without this
        /// element; after deserialization it can be null, which the Variants getter covers.
        /// </summary>
        [DataMember(Name = "Variants", EmitDefaultValue = false)]
        private Unlock[] _variants;

        /// <summary>
        /// Never returns null: a missing backing array reads as an empty one.
        /// </summary>
        [IgnoreDataMember]
        public Unlock[] Variants { get => _variants ?? Array.Empty<Unlock>(); private set => _variants = value; }

        internal void AddVariant(Unlock unlock)
        {
            // Builds a new array with the variant appended rather than changing the existing one,
            // so insertion order is kept.
            Variants = Variants.Concat(new[] { unlock }).ToArray();
        }

        /// <summary>
        /// Holds unknown data-contract members so they survive a read and a later write.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion

        [IgnoreDataMember]
        public UnlockVersion[] SupportedVersions
        {
            // Recurses through nested variants and ends with this instance's own Version, with
            // duplicates removed; for example an Unlock4 holding one Unlock5 variant gives Unlock5
            // then Unlock4.
            get => Variants.SelectMany(o => o.SupportedVersions).Concat(new[] { Version }).Distinct().ToList().ToArray();
        }

        #region Serialize
        public Authorization DecryptAuthorization(IRightsManagement rights)
        {
            try
            {
                if(Variants.Any())
                {
                    // The first variant that yields a non-null Authorization wins. A variant that
                    // throws is skipped silently, so the outer version still gets its turn.
                    foreach(Unlock unlock in Variants.OrderByDescending(o => o.Version))
                    {
                        try
                        {
                            Authorization auth = unlock.DecryptAuthorization(rights);
                            if (auth != null)
                                return auth;
                        }
                        catch (Exception) { }
                    }
                }

                // Fallback to this instance's own version; an unsupported version throws a
                // SecurityException, which is logged below.
                switch (Version)
                {
                    case UnlockVersion.Unlock4:
                        {
                            RSAParameters parameters = Serialization.ReadUnlock4RsaParameters(rights.Unlock4ObfuscationParameters);
                            return DecryptUnlock4Authorization(parameters);
                        }
                    case UnlockVersion.Unlock5:
                        {
                            var privateKey = Serialization.ReadUnlock5PrivateRsaParameters(rights.Unlock5ObfuscationParameters);
                            return DecryptUnlock5Authorization(privateKey);
                        }
                    default:
                        throw new SecurityException($"Decryption of Unlocks of version {Version} is not supported.");
                }

            }
            catch (Exception ex)
            {
                // Logs and rethrows with the original stack, so callers such as LoadUnlock still
                // see the exception and map it to a status.
                ApplicationLogger.LogException(ex);
                throw;
            }

        }

        Authorization DecryptUnlock4Authorization(RSAParameters parameters)
        {
            // Guards against decrypting with the wrong scheme when called directly.
            if (Version != UnlockVersion.Unlock4)
                throw new SecurityException($"Authorization of version {Version} cannot be decrypted with this method. This method is only for Authorizations of version {UnlockVersion.Unlock4}.");
            // The Rijndael path is refused when the platform allows only FIPS algorithms; callers
            // turn FipsEnabledException into FipsEnabledDecryptionError.
            if (CryptoConfig.AllowOnlyFipsAlgorithms)
                throw new FipsEnabledException();
            // Key and IV must be unwrapped first because both feed the Rijndael decryption of
            // Data.
            var decryptionKey = Rsa.Decrypt(Key, parameters);
            var initVector = Rsa.Decrypt(IV, parameters);
            var xml = Rijndael.Decrypt(Data, decryptionKey, initVector);
            return Serialization.Inflate<Authorization>(xml);
        }

        Authorization DecryptUnlock5Authorization(Org.BouncyCastle.Crypto.Asymmetric.AsymmetricRsaPrivateKey privateKey)
        {
            if (Version != UnlockVersion.Unlock5)
                throw new SecurityException($"Authorization of version {Version} cannot be decrypted with this method. This method is only for Authorizations of version {UnlockVersion.Unlock5}.");
            // Same order as Unlock4, but through the Fips RSA and AES helpers and without the
            // FIPS-only check.
            var decryptionKey = Fips.DecryptRsa(Key, privateKey);
            var initVector = Fips.DecryptRsa(IV, privateKey);
            var xml = Fips.DecryptAes(Data, decryptionKey, initVector);
            return Serialization.Inflate<Authorization>(xml);
        }

        /// <summary>
        /// Loads an updated unlock.  This method also checks the signature of the returned Authorization object.
        /// </summary>
        /// <param name="unlockPath"></param>
        /// <param name="rights"></param>
        /// <returns></returns>
        public static Authorization LoadUnlock(string unlockPath, IRightsManagement rights, out PermissionStatus status)
        {
            // A missing file is reported as UnableToLoad without throwing.
            if (!File.Exists(unlockPath))
            {
                status = PermissionStatus.UnableToLoad;
                return null;
            }

            try
            {
                Unlock unlock = Serialization.Read<Unlock>(unlockPath);
                Authorization authorization = unlock.DecryptAuthorization(rights);
                // A bad signature is reported as InvalidComputer instead of as an exception.
                if (!authorization.VerifySignature(rights))
                {
                    status = PermissionStatus.InvalidComputer;
                    return null;
                }

                status = PermissionStatus.Unlocked;
                return authorization;
            }
            catch (FipsEnabledException ex)
            {
                // This handler sits before the general Exception handler because it is more
                // specific; otherwise FIPS failures would be reported as DecryptionError.
                ApplicationLogger.LogException(ex);
                status = PermissionStatus.FipsEnabledDecryptionError;
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogException(ex);
                status = PermissionStatus.DecryptionError;
                return null;
            }

        }

        public static UnlockStatus LoadUnlock(string unlockPath, IRightsManagement rights, IPalmPrint palmPrint, 
            TimeoutType validationTimeout, System.Threading.CancellationToken? cancelToken = default)
        {
            // A null or empty palm print is rejected before the file is touched.
            if(palmPrint == null || !palmPrint.Any())
                return new UnlockStatus(PermissionStatus.UnableToLoad);
            if (!File.Exists(unlockPath))
                return new UnlockStatus(PermissionStatus.UnableToLoad);
            try
            {
                Unlock unlock = Serialization.Read<Unlock>(unlockPath);
                // The instance method decrypts, verifies the signature, then checks machine,
                // product and subscription.
                return unlock.GetUnlockStatus(unlockPath, rights, palmPrint, validationTimeout, cancelToken);
            }
            catch (FipsEnabledException ex)
            {
                ApplicationLogger.LogException(ex);
                return new UnlockStatus(PermissionStatus.FipsEnabledDecryptionError);
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogException(ex);
                return new UnlockStatus(PermissionStatus.DecryptionError);
            }
        }

        /// <summary>
        /// Works on an Authorization that has already been decrypted; it does not check the
        /// signature itself.
        /// </summary>
        public static UnlockStatus GetUnlockStatus(string unlockPath, Authorization authorization, IPalmPrint palmPrint,
            TimeoutType validationTimeout, System.Threading.CancellationToken? cancelToken = default)
        {
            if (palmPrint == null || !palmPrint.Any())
                return new UnlockStatus(PermissionStatus.UnableToLoad);
            try
            {
                IPalmPrint authPalmPrint = authorization.GetPalmPrint();
                // On a mismatch only the unlock id is carried back, not the authorization.
                if (!palmPrint.Match(authPalmPrint, 3))
                    return new UnlockStatus(PermissionStatus.InvalidComputer, authorization.UnlockId);


                // A product mismatch still returns the authorization, so callers can see what it
                // grants.
                if (authPalmPrint.ProductId != palmPrint.ProductId)
                    return new UnlockStatus(PermissionStatus.WrongProductVersion, authorization);


                // Only authorizations with an end date go through the subscription check.
                // Cancellation is tested before that call and reported as UnableToLoad.
                if (authorization.HasEndDate)
                {
                    if(cancelToken.HasValue && cancelToken.Value.IsCancellationRequested)
                        return new UnlockStatus(PermissionStatus.UnableToLoad);

                    return SubscriptionSupport.GetSubscriptionStatus(unlockPath, authorization, validationTimeout, cancelToken);
                }

                // Without an end date, a matching machine and product are enough to unlock.
                return new UnlockStatus(PermissionStatus.Unlocked, authorization);
            }
            catch (FipsEnabledException ex)
            {
                ApplicationLogger.LogException(ex);
                return new UnlockStatus(PermissionStatus.FipsEnabledDecryptionError);
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogException(ex);
                return new UnlockStatus(PermissionStatus.DecryptionError);
            }
        }

        public UnlockStatus GetUnlockStatus(string unlockPath, IRightsManagement rights, IPalmPrint palmPrint,
            TimeoutType validationTimeout, System.Threading.CancellationToken? cancelToken = default)
        {
            try
            {
                // Any decryption exception lands in the handlers below; a failed signature gives
                // InvalidComputer.
                Authorization authorization = this.DecryptAuthorization(rights);

                if (!authorization.VerifySignature(rights))
                    return new UnlockStatus(PermissionStatus.InvalidComputer);

                return GetUnlockStatus(unlockPath, authorization, palmPrint, validationTimeout, cancelToken);
            }
            catch (FipsEnabledException ex)
            {
                ApplicationLogger.LogException(ex);
                return new UnlockStatus(PermissionStatus.FipsEnabledDecryptionError);
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogException(ex);
                return new UnlockStatus(PermissionStatus.DecryptionError);
            }
        }
        #endregion
    }
}
