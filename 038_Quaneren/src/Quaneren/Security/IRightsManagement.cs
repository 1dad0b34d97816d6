namespace Quaneren.Security
{
    /// <summary>
    /// Supplies per-product key material and the unlock location. Unlock4 and Unlock5 each have
    /// separate parameters, and only Unlock5 has signing parameters.
    /// </summary>
    public interface IRightsManagement
    {
        byte[] Unlock4ObfuscationParameters
        {
            get;
        }

        /// <summary>
        /// Exponent and modulus for RSA decryption of Unlock4 message.
        /// </summary>
        byte[] Unlock4PublicUnlockParameters
        {
            get;
        }

        byte[] Unlock5ObfuscationParameters
        {
            get;
        }

        /// <summary>
        /// Exponent and modulus for RSA decryption of Unlock5 block.
        /// </summary>
        byte[] Unlock5PublicUnlockParameters
        {
            get;
        }

        /// <summary>
        /// Exponent and modulus for RSA validation of digital signature in Unlock5.
        /// </summary>
        byte[] Unlock5PublicSigningParameters
        {
            get;
        }

        /// <summary>
        /// Path and product ID identify which unlock this set of parameters applies to.
        /// </summary>
        string UnlockPath
        {
            get;
        }

        string UnlockProductId
        {
            get;
        }
    }
}
