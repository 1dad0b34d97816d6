using System;
using System.Security.Cryptography;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Crypto.Asymmetric;

namespace Quaneren.Security
{
    /// <summary>
    /// Serialized through DataContract, so this constructor never runs on deserialization; fields
    /// are filled by the serializer, which is why they can stay readonly.
    /// </summary>
    [DataContract(Name = "Authorization", Namespace = "http://vendor.example/xml/security")]
    public sealed class Authorization : IExtensibleDataObject
    {
        /// <summary>
        /// GuID for identifying requests to Quaneren.UnlockApplication.
        /// </summary>
        public static readonly Guid ApplicationRightsId =
            new Guid(0x681eaf00, 0x51db, 0x40a1, 0xad, 0x52, 0x2f, 0x34, 0x3d, 0x07, 0x0a, 0x7c);

        #region Public Constants
        /// Value of UnlockEndTicks when the Authorization has no end date.
        internal const long NoEndDate = 0;

        /// <summary>
        /// Value 0 for the "UnlockType" in the Authorization. Indicates that
        /// the Authorization was created by a purchase.
        /// </summary>
        public const byte FullPurchase = 0;

        /// <summary>
        /// Value 1 for the "UnlockType" in the Authorization. Indicates that
        /// the Authorization was created by a subscription.
        /// </summary>
        public const byte Subscription = 1;

        /// <summary>
        /// Value 2 for the "UnlockType" in the Authorization. Indicates that
        /// the Authorization was created as part of a beta program.
        /// </summary>
        public const byte BetaProgram = 2;

        /// <summary>
        /// Value 3 for the "UnlockType" in the Authorization. Indicates that
        /// the Authorization was created as part of a trial period.
        /// </summary>
        public const byte TrialPeriod = 3;

        /// <summary>
        /// Value 4 for the "UnlockType" in the Authorization. Indicates that
        /// the Authorization was created as part of an academic license.
        /// </summary>
        public const byte Academic = 4;

        /// <summary>
        /// Value 5 for the "UnlockType" in the Authorization. Indicates that
        /// the Authorization was created as part of a manual subscription
        /// license.
        /// </summary>
        public const byte ManualSubscription = 5;

        // After this long down, the application is considered to be fully
        // unlocked.
        public const int MaxInternetDownDays = 4;

        // After unlock validity, this is the grace period before we assume the
        // customer is ready to pay for a renewal. This value is in addition to
        // the three days granted to the Quaneren Applications.
        public const int GraceDays = 14;

        // Subscriptions can be renewed any time after this many days before
        // expiration of the Authorization. The customer is grace unlocked during
        // this entire interval. This value is in addition to the three days
        // granted to the Quaneren Applications.
        public const int SubscriptionRenewDays = 7;

        // After this many days are left in a subscription, a warning
        // is presented on the Configuration screen. Does not affect
        // verification, it's just a UI thing.
        public const int SubscriptionWarningDays = 5;

        /// <summary>
        /// Days of grace allowed when the internet is down.
        /// </summary>
        public const int GraceInternetDownDays = 1;

        #endregion Public Constants

        /// <summary>
        /// <para>A guid used to correlate this Authorization with a particular instance of
        /// an Quaneren Application (including one specific to a particular sensor).</para>
        /// </summary>
        [DataMember]
        public readonly Guid UnlockId;

        /// <summary>
        /// The version of this Authorization.
        /// </summary>
        [DataMember]
        public readonly UnlockVersion Version;

        /// <summary>
        /// This is one of the constant UnlockType values.  The UnlockType determines the various attributes in the three Permission* fields.
        /// </summary>
        [DataMember]
        public readonly byte UnlockType;

        /// <summary>
        /// <para>This is the date past which this Authorization is no longer valid.</para>
        /// <para>It is a ticks value from DateTime.ToFileTimeUtc()</para>
        /// </summary>
        [DataMember]
        readonly long UnlockEndTicks;

        /// <summary>
        /// <para>This is the primary list of permissions in this Authorization.</para>
        /// <para>When validating an Authorization expiration, these permissions are
        /// ignored, since the expiration date for this Authorization covers
        /// this entire set of permissions.</para>
        /// </summary>
        [DataMember]
        internal readonly ReadOnlyCollection<Guid> Permissions;

        /// <summary>
        /// <para>Permissions with their own expiration date should be placed
        /// in this list.</para>
        /// </summary>
        [DataMember]
        internal readonly ReadOnlyCollection<Guid> ExpiringPermissions;

        /// <summary>
        /// <para>This field contains the PalmPrint in serialized form.</para>
        /// <para>It can be a base64 encoded XML document if it is a UTF8 XML
        /// document, or a base64 encoded string.</para>
        /// </summary>
        [DataMember]
        readonly string SerializedPalmPrint;

        /// <summary>
        /// <para>This field contains the Unlock's signature.</para>
        /// </summary>
        [DataMember]
        readonly string PalmPrintSignature;

        /// <summary>
        /// An Authorization with an empty UnlockId is not tied to any application instance.
        /// </summary>
        public bool HasValidUnlockId
        {
            get
            {
                return UnlockId != Guid.Empty;
            }
        }

        public DateTime UnlockEndDate
        {
            get
            {
                // An UnlockEndTicks of zero means no expiry, reported as DateTime.MaxValue; any
                // other value is a file time in UTC.
                return (UnlockEndTicks == NoEndDate) ? DateTime.MaxValue :
                    DateTime.FromFileTimeUtc(UnlockEndTicks);
            }
        }

        public DateTime UnlockEndDateWithGrace
        {
            get
            {
                // Checked again here because adding days to DateTime.MaxValue would throw.
                // Example: an end of March 1 gives March 15.
                return (UnlockEndTicks == NoEndDate) ? DateTime.MaxValue :
                    UnlockEndDate.AddDays(Authorization.GraceDays);
            }
        }

        public DateTime UnlockEndAboutToExpireDate
        {
            get
            {
                // The warning starts SubscriptionWarningDays before the end; for example an end of
                // March 10 gives March 5.
                return (UnlockEndTicks == NoEndDate) ? DateTime.MaxValue :
                    UnlockEndDate.AddDays(-SubscriptionWarningDays);
            }
        }

        public bool HasEndDate
        {
            get
            {
                return UnlockEndTicks != NoEndDate;
            }
        }

        public IPalmPrint GetPalmPrint()
        {
            return PalmUtils.InflatePalmPrint(SerializedPalmPrint);
        }

        /// <summary>
        /// Indicates if this authorization is for an application that requires
        /// a subscription. This will only return true the the Authorization
        /// has an expiration date and the module has either no expiring
        /// permissions or includes the UnlockApplication.ApplicationRightsGuid.
        /// </summary>
        public bool IsApplicationSubscription
        {
            get
            {
                // Authorizations with no end date are never treated as subscriptions.
                if (!HasEndDate)
                {
                    return false;
                }
                // When there are no expiring permissions, the end date covers the whole
                // application, so it counts as a subscription.
                if (ExpiringPermissions == null || !ExpiringPermissions.Any())
                {
                    return true;
                }
                return ExpiringPermissions.Contains(Authorization.ApplicationRightsId);
            }
        }

        /// <summary>
        /// Creating an Authorization object through the default constructor is 
        /// not supported.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Creating an Authorization through the default constructor is not
        /// supported. Please create an Authorization through a 
        /// "Create" overload that supplies the required parameters.
        /// </exception>
        Authorization()
            : base()
        {
            // Private and always throws; instances come only from deserialization, which skips
            // constructors.
            throw new InvalidOperationException("Creating an Authorization is not supported in this mode.");
        }

        public bool IsPalmPrintBinary()
        {
            return Serialization.IsBinaryData(SerializedPalmPrint);
        }

        /// <summary>
        /// Indicates if this authorization has the specified permission
        /// </summary>
        /// <param name="permissionGuid"> The permission Guid</param>
        /// <returns></returns>
        public bool HasPermission(Guid permissionGuid)
        {
            // Permissions is used without a null check, so it must never be null;
            // ExpiringPermissions may be null.
            if (Permissions.Contains(permissionGuid))
                return true;
            else
                return ExpiringPermissions != null && ExpiringPermissions.Contains(permissionGuid);
        }

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }

        #region Verification
        /// <summary>
        /// <para>Verifies that this Authorization has a valid signature for
        /// the specified IRightsManagement.</para>
        /// </summary>
        /// <param name="rights"></param>
        /// <returns></returns>
        public bool VerifySignature(IRightsManagement rights)
        {
            // Picks the key and algorithm by format version. Any version other than 4 or 5 falls
            // through to the exception.
            switch (this.Version)
            {
                case UnlockVersion.Unlock4:
                    RSAParameters unlock4Key =
                        Serialization.ReadUnlock4RsaParameters(
                            rights.Unlock4PublicUnlockParameters);
                    return VerifyUnlock4Signature(unlock4Key);
                case UnlockVersion.Unlock5:
                    AsymmetricRsaPublicKey unlock5Key =
                        Serialization.ReadUnlock5PublicRsaParameters(
                            rights.Unlock5PublicSigningParameters);
                    return VerifyUnlock5Signature(unlock5Key);
            }

            throw new NotImplementedException(
                string.Format(
                    "Verifying the signature of Unlocks of version {0} is not supported.",
                    this.Version));
        }

        /// <summary>
        /// <para>This method verifies the signature of an Authorization Blob of version
        /// Unlock4's format, which is limited to use the RSACryptoServiceProvider
        /// encryption algorithm.</para>
        /// </summary>
        /// <param name="signingParameters"></param>
        /// <returns></returns>
        bool VerifyUnlock4Signature(RSAParameters signingParameters)
        {
            if (this.Version != UnlockVersion.Unlock4)
            {
                throw new InvalidOperationException(
                    string.Format(
                        "Authorization of version {0} cannot be verified with this method. "
                        + "This method is only for Authorizations of version {1}.",
                        this.Version, UnlockVersion.Unlock4));
            }

            // Unlock4 verification uses non-approved framework RSA, so it refuses to run when the
            // OS enforces FIPS-only algorithms.
            if (CryptoConfig.AllowOnlyFipsAlgorithms)
            {
                throw new FipsEnabledException();
            }

            // Binary palm prints are base64 and get decoded before verifying. Text palm prints are
            // passed as strings, so their byte encoding must match the one used when signing.
            if (Serialization.IsBinaryData(this.SerializedPalmPrint))
            {
                return Rsa.Verify(
                            Convert.FromBase64String(this.SerializedPalmPrint),
                            Convert.FromBase64String(this.PalmPrintSignature),
                            signingParameters);
            }
            else
            {
                return Rsa.Verify(this.SerializedPalmPrint,
                            this.PalmPrintSignature, signingParameters);
            }
        }

        /// <summary>
        /// <para>This method verifies the signature of an Authorization Blob of version
        /// Unlock5's format, which uses the BouncyCastle FIPS assembly to perform
        /// RSA encryption.</para>
        /// </summary>
        /// <param name="signingKey"></param>
        /// <returns></returns>
        bool VerifyUnlock5Signature(AsymmetricRsaPublicKey signingKey)
        {
            if (this.Version != UnlockVersion.Unlock5)
            {
                throw new InvalidOperationException(
                    string.Format(
                        "Authorization of version {0} cannot be verified with this method. "
                        + "This method is only for Authorizations of version {1}.",
                        this.Version, UnlockVersion.Unlock5));
            }

            // Same split as Unlock4. The string overload hashes UTF-16 bytes, so the signer must
            // have used the same encoding.
            if (Serialization.IsBinaryData(this.SerializedPalmPrint))
            {
                return Fips.VerifyRsaSignature(
                            Convert.FromBase64String(this.SerializedPalmPrint),
                            Convert.FromBase64String(this.PalmPrintSignature),
                            signingKey);
            }
            else
            {
                return Fips.VerifyRsaSignature(this.SerializedPalmPrint,
                            this.PalmPrintSignature, signingKey);
            }
        }
        #endregion Verification
    }
}
