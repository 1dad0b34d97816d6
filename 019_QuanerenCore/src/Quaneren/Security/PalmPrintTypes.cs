using System.Xml.Serialization;

namespace Quaneren.Security
{
    /// <summary>
    /// Version values are even numbers, which leaves bit 0 free for the signature-method flag.
    /// </summary>
    public static class PalmPrintTypes
    {
        /// <summary>
        /// First version of the PalmPrint where its name is PalmDataCore
        /// </summary>
        public const byte PalmPrintV1 = (byte)0x00;
        /// <summary>
        /// Second version of the PalmPrint where the name has been changed to PalmPrint
        /// </summary>
        public const byte PalmPrintV2 = (byte)0x02;
        /// <summary>
        /// Third version of the PalmPrint where the name has been kept the same but we 
        /// added support for device licensing
        /// </summary>
        public const byte PalmPrintV3 = (byte)0x04;
        /// <summary>
        /// Fourth version of the palmprint with no changes that are noticable to outside applications.
        /// </summary>
        public const byte PalmPrintV4 = (byte)0x06;
        /// <summary>
        /// The current version of the PalmPrint
        /// </summary>
        public const byte CurrentPalmPrintVersion = PalmPrintV4;

        /// <summary>
        /// If this bit is set to 1 the PalmPrint signature has been generated using
        /// the RSACryptoServiceProvider. If not, the PalmPrint signature has been 
        /// generated using a Managed Code setup.
        /// </summary>
        public const byte UsingFasterPalmPrintSignatureBit = 0x01;

        #region System Validation
        /// <summary>
        /// Bit flags that can be combined. Zero means validation has never run.
        /// </summary>
        public const byte SsvSystemNotVerified = 0x00;
        public const byte SsvSystemVerified = 0x01;
        public const byte SsvPartOfaDomain = 0x02;
        public const byte SsvCanConnectToDomain = 0x04;
        public const byte SsvCanConnectToDts = 0x08;
        public const byte SsvUnlockSiteReachable = 0x10;
        public const byte SsvLongVerification = 0x20;


        #endregion System Validation

        public static bool IsUsingFasterPalmPrintSignature(this IPalmPrint palmPrint)
        {
            return (palmPrint.PalmPrintVersion & UsingFasterPalmPrintSignatureBit) != 0;
        }

        public static bool IsSystemValidForSubscriptions(this IPalmPrint palmPrint)
        {
            // Needs either the domain or the date-time server to be reachable.
            return ((palmPrint.SystemValidation & SsvCanConnectToDomain) |
                (palmPrint.SystemValidation & SsvCanConnectToDts)) != 0;
        }

        public static bool IsSystemValidForSubscriptions(byte systemValidation)
        {
            return ((systemValidation & SsvCanConnectToDomain) |
                (systemValidation & SsvCanConnectToDts)) != 0;
        }

        public static bool HasSystemBeenValidatedForSubscriptions(this IPalmPrint palmPrint)
        {
            return palmPrint.SystemValidation != SsvSystemNotVerified;
        }

        public static bool HasSystemBeenValidatedForSubscriptions(byte systemValidation)
        {
            return systemValidation != SsvSystemNotVerified;
        }

        public static bool HasLongVerification(this IPalmPrint palmPrint)
        {
            return (palmPrint.SystemValidation & SsvLongVerification) != 0;
        }

        public static bool HasLongVerification(byte systemValidation)
        {
            return (systemValidation & SsvLongVerification) != 0;
        }

        public static bool IsDateTimeServerSiteReachable(this IPalmPrint palmPrint)
        {
            return (palmPrint.SystemValidation & SsvCanConnectToDts) != 0;
        }

        public static bool IsDateTimeServerSiteReachable(byte systemValidation)
        {
            return (systemValidation & SsvCanConnectToDts) != 0;
        }

        public static bool IsUnlockSiteReachable(this IPalmPrint palmPrint)
        {
            return (palmPrint.SystemValidation & SsvUnlockSiteReachable) != 0;
        }

        public static bool IsUnlockSiteReachable(byte systemValidation)
        {
            return (systemValidation & SsvUnlockSiteReachable) != 0;
        }

        public static bool HasInternetAccess(this IPalmPrint palmPrint)
        {
            // True if either the date-time server or the unlock site is reachable. Domain
            // connectivity alone does not count.
            return (palmPrint.SystemValidation & (SsvCanConnectToDts | SsvUnlockSiteReachable)) != 0;
        }

        public static bool HasInternetAccess(byte systemValidation)
        {
            return (systemValidation & (SsvCanConnectToDts | SsvUnlockSiteReachable)) != 0;
        }

        public enum SubscriptionSupport
        {
            NoSubscriptionSupport,
            ApplicationBasedSubscriptions,
            AppAndRightsBasedSubscriptions
        }
    }
}
