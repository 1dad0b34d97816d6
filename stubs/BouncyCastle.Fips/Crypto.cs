// Stand-in for the BouncyCastle FIPS API (bc-fips): Org.BouncyCastle.Crypto and its Parameters, Utilities
// and Asymmetric namespaces as the licensing code of Quaneren.Core calls them. The services are built
// here; the cryptography itself is done by the served BouncyCastle.Cryptography package (alias BC).
extern alias BC;

using System.IO;
using Org.BouncyCastle.Crypto.Asymmetric;
using Org.BouncyCastle.Crypto.Fips;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace Org.BouncyCastle.Crypto
{
    public interface IBlockResult
    {
        byte[] Collect();
    }

    public interface IVerifier
    {
        bool IsVerified(byte[] data);
    }

    /// <summary>
    /// Data is written to Stream; the stream is closed before GetResult is read.
    /// </summary>
    public interface IStreamCalculator<out TResult>
    {
        Stream Stream { get; }

        TResult GetResult();
    }

    public interface IDrbgBuilder<out TRandom>
    {
        IDrbgBuilder<TRandom> SetSecurityStrength(int securityStrength);

        IDrbgBuilder<TRandom> SetEntropyBitsRequired(int entropyBitsRequired);

        TRandom Build(byte[] nonce, bool predictionResistant);
    }

    public interface IKeyWrappingService
    {
        FipsRsa.KeyWrapper CreateKeyWrapper(FipsRsa.OaepWrapParameters parameters);
    }

    public sealed class AsymmetricKeyPair<TPublicKey, TPrivateKey>
    {
        public AsymmetricKeyPair(TPublicKey publicKey, TPrivateKey privateKey)
        {
            PublicKey = publicKey;
            PrivateKey = privateKey;
        }

        public TPublicKey PublicKey { get; }

        public TPrivateKey PrivateKey { get; }
    }

    public static class CryptoServicesRegistrar
    {
        /// <summary>
        /// Every algorithm this stand-in offers (HMAC DRBG, AES, RSA OAEP and PKCS#1 v1.5, SHA-512) is
        /// an approved one, so approved-only mode leaves nothing to refuse.
        /// </summary>
        public static void SetApprovedOnlyMode(bool approvedOnlyMode)
        {
        }

        public static FipsDrbg.Service CreateService(FipsDrbg.Base algorithm)
        {
            return new FipsDrbg.Service(algorithm);
        }

        public static FipsAes.Service CreateService(FipsAes.Key key)
        {
            return new FipsAes.Service(key);
        }

        public static FipsShs.Service CreateService(FipsShs.Parameters parameters)
        {
            return new FipsShs.Service(parameters);
        }

        public static FipsRsa.PublicKeyService CreateService(AsymmetricRsaPublicKey key, SecureRandom random = null)
        {
            return new FipsRsa.PublicKeyService(key, random);
        }

        public static FipsRsa.PrivateKeyService CreateService(AsymmetricRsaPrivateKey key, SecureRandom random)
        {
            return new FipsRsa.PrivateKeyService(key, random);
        }

        public static FipsRsa.KeyPairGenerator CreateGenerator(FipsRsa.KeyGenerationParameters parameters, SecureRandom random)
        {
            return new FipsRsa.KeyPairGenerator(parameters, random);
        }
    }

    internal sealed class BlockResult : IBlockResult
    {
        readonly byte[] _result;

        internal BlockResult(byte[] result)
        {
            _result = result;
        }

        public byte[] Collect()
        {
            return (byte[])_result.Clone();
        }
    }

    internal sealed class StreamCalculator<TResult> : IStreamCalculator<TResult>
    {
        readonly System.Func<TResult> _getResult;

        internal StreamCalculator(Stream stream, System.Func<TResult> getResult)
        {
            Stream = stream;
            _getResult = getResult;
        }

        public Stream Stream { get; }

        public TResult GetResult()
        {
            return _getResult();
        }
    }
}

namespace Org.BouncyCastle.Crypto.Parameters
{
    /// <summary>
    /// A cipher mode together with its initialization vector (from FipsAes.Cfb128.WithIV).
    /// </summary>
    public sealed class ParametersWithIV
    {
        internal ParametersWithIV(FipsAes.ModeParameters mode, byte[] iv)
        {
            Mode = mode;
            IV = (byte[])iv.Clone();
        }

        internal FipsAes.ModeParameters Mode { get; }

        internal byte[] IV { get; }
    }
}

namespace Org.BouncyCastle.Crypto.Utilities
{
    /// <summary>
    /// Entropy drawn from a SecureRandom, for seeding a DRBG.
    /// </summary>
    public sealed class BasicEntropySourceProvider
    {
        public BasicEntropySourceProvider(SecureRandom random, bool isPredictionResistant)
        {
            Provider = new BC::Org.BouncyCastle.Crypto.Prng.BasicEntropySourceProvider(random.Generator, isPredictionResistant);
        }

        internal BC::Org.BouncyCastle.Crypto.IEntropySourceProvider Provider { get; }
    }
}

namespace Org.BouncyCastle.Crypto.Asymmetric
{
    public sealed class AsymmetricRsaPublicKey
    {
        /// <summary>
        /// This stub ignores the algorithm argument and keeps only the modulus and exponent, unlike
        /// the library's key, which exposes the algorithm it was built with as its Algorithm.
        /// </summary>
        public AsymmetricRsaPublicKey(FipsAlgorithm algorithm, BigInteger modulus, BigInteger publicExponent)
        {
            Modulus = modulus;
            PublicExponent = publicExponent;
        }

        public BigInteger Modulus { get; }

        public BigInteger PublicExponent { get; }

        internal BC::Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters ToParameters()
        {
            return new BC::Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters(false, Modulus.Value, PublicExponent.Value);
        }
    }

    public sealed class AsymmetricRsaPrivateKey
    {
        /// <summary>
        /// As with the public key, this stub drops the algorithm argument and keeps only the
        /// numbers; the library's private key keeps it as its Algorithm.
        /// </summary>
        public AsymmetricRsaPrivateKey(FipsAlgorithm algorithm, BigInteger modulus, BigInteger publicExponent,
            BigInteger privateExponent, BigInteger p, BigInteger q, BigInteger dp, BigInteger dq, BigInteger qInv)
        {
            Modulus = modulus;
            PublicExponent = publicExponent;
            PrivateExponent = privateExponent;
            P = p;
            Q = q;
            DP = dp;
            DQ = dq;
            QInv = qInv;
        }

        public BigInteger Modulus { get; }

        public BigInteger PublicExponent { get; }

        public BigInteger PrivateExponent { get; }

        public BigInteger P { get; }

        public BigInteger Q { get; }

        public BigInteger DP { get; }

        public BigInteger DQ { get; }

        public BigInteger QInv { get; }

        internal BC::Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters ToParameters()
        {
            return new BC::Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters(Modulus.Value, PublicExponent.Value,
                PrivateExponent.Value, P.Value, Q.Value, DP.Value, DQ.Value, QInv.Value);
        }
    }
}
