/*
 * Carries RSA public or private key numbers as unsigned byte arrays in a data contract, so they
 * can be stored and turned back into library key objects. Both classes share one contract name and
 * namespace, so a file written from either can be read as the other: members it lacks stay null,
 * and members the class does not declare go into ExtensionData.
 */
namespace Quaneren.Security
{
    using System;
    using System.Runtime.Serialization;

    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Asymmetric;
    using Org.BouncyCastle.Crypto.Fips;
    using Org.BouncyCastle.Utilities;
    
    [DataContract(Name = "RSAParameters", Namespace = "http://licensing.example/xml/security")]
    public sealed class SerializableRsaPublicParameters : IExtensibleDataObject
    {
        [DataMember]
        public byte[] Exponent { get; set; }

        [DataMember]
        public byte[] Modulus { get; set; }

        /// <summary>
        /// Stored under the short element name V and records which unlock format produced the key.
        /// </summary>
        [DataMember(Name = "V")]
        public UnlockVersion Version { get; set; }

        /// <summary>
        /// Filled by the serializer with members this class does not declare, such as private
        /// numbers when a private-key file is read as public, so writing the object again keeps
        /// them.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        // DON'T USE reserved for serialization.
        SerializableRsaPublicParameters()
        {
        }

        public SerializableRsaPublicParameters(AsymmetricRsaPublicKey publicKey, UnlockVersion version)
        {
            // Each number becomes its magnitude as a big-endian array with no sign byte;
            // ToPublicKey reverses this with FromUnsignedByteArray.
            Exponent = BigIntegers.AsUnsignedByteArray(publicKey.PublicExponent);
            Modulus = BigIntegers.AsUnsignedByteArray(publicKey.Modulus);
            Version = version;
        }

        public AsymmetricRsaPublicKey ToPublicKey()
        {
            Fips.SetApprovedOnlyMode();
            // Approved-only mode is set before the key is built; the constructor takes the modulus
            // before the exponent.
            return new AsymmetricRsaPublicKey(FipsRsa.Alg, BigIntegers.FromUnsignedByteArray(Modulus), BigIntegers.FromUnsignedByteArray(Exponent));
        }
    }

    [DataContract(Name = "RSAParameters", Namespace = "http://licensing.example/xml/security")]
    public sealed class SerializableRsaPrivateParameters : IExtensibleDataObject
    {
        [DataMember]
        public byte[] Exponent { get; set; }

        [DataMember]
        public byte[] Modulus { get; set; }

        [DataMember]
        public byte[] P { get; set; }

        [DataMember]
        public byte[] Q { get; set; }

        [DataMember]
        public byte[] DP { get; set; }

        [DataMember]
        public byte[] DQ { get; set; }

        [DataMember]
        public byte[] InverseQ { get; set; }

        [DataMember]
        public byte[] D { get; set; }

        [DataMember(Name = "V")]
        public UnlockVersion Version { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }

        // DON'T USE reserved for serialization.
        SerializableRsaPrivateParameters()
        {
        }

        public SerializableRsaPrivateParameters(AsymmetricRsaPrivateKey privateKey, UnlockVersion version)
        {
            // Exponent holds the public exponent and D the private one, matching the framework
            // RSAParameters naming.
            Exponent = BigIntegers.AsUnsignedByteArray(privateKey.PublicExponent);
            Modulus = BigIntegers.AsUnsignedByteArray(privateKey.Modulus);
            P = BigIntegers.AsUnsignedByteArray(privateKey.P);
            Q = BigIntegers.AsUnsignedByteArray(privateKey.Q);
            DP = BigIntegers.AsUnsignedByteArray(privateKey.DP);
            DQ = BigIntegers.AsUnsignedByteArray(privateKey.DQ);
            InverseQ = BigIntegers.AsUnsignedByteArray(privateKey.QInv);
            D = BigIntegers.AsUnsignedByteArray(privateKey.PrivateExponent);
            Version = version;
        }

        /// <summary>
        /// Fills only Exponent and Modulus; D and the other private members stay null, so
        /// ToPrivateKey on this object throws NotSupportedException.
        /// </summary>
        public SerializableRsaPrivateParameters(AsymmetricRsaPublicKey publicKey, UnlockVersion version)
        {
            Exponent = BigIntegers.AsUnsignedByteArray(publicKey.PublicExponent);
            Modulus = BigIntegers.AsUnsignedByteArray(publicKey.Modulus);
            Version = version;
        }

        public AsymmetricRsaPrivateKey ToPrivateKey()
        {
            // Only D is checked, and an empty array counts as missing just like null.
            if (D == null || D.Length == 0)
            {
                throw new NotSupportedException("The parameters do not contain private key information");
            }
            Fips.SetApprovedOnlyMode();
            // The argument order is modulus, public exponent, private exponent, then P, Q, DP, DQ
            // and InverseQ, which differs from the member declaration order.
            return new AsymmetricRsaPrivateKey(
                FipsRsa.Alg,
                BigIntegers.FromUnsignedByteArray(Modulus),
                BigIntegers.FromUnsignedByteArray(Exponent),
                BigIntegers.FromUnsignedByteArray(D),
                BigIntegers.FromUnsignedByteArray(P),
                BigIntegers.FromUnsignedByteArray(Q),
                BigIntegers.FromUnsignedByteArray(DP),
                BigIntegers.FromUnsignedByteArray(DQ),
                BigIntegers.FromUnsignedByteArray(InverseQ));
        }
    }
}
