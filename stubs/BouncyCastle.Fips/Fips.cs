// Stand-in for the BouncyCastle FIPS API (bc-fips): Org.BouncyCastle.Crypto.Fips as the licensing code of
// Quaneren.Core calls it (HMAC-SHA512 DRBG, AES-CFB128, RSA OAEP key wrapping, RSA PKCS#1 v1.5
// signatures, SHA-512). Each service hands the work on to the served BouncyCastle.Cryptography package
// (alias BC).
extern alias BC;

using System;
using System.IO;
using Org.BouncyCastle.Crypto.Asymmetric;
using Org.BouncyCastle.Crypto.Utilities;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using BcCrypto = BC::Org.BouncyCastle.Crypto;

namespace Org.BouncyCastle.Crypto.Fips
{
    public sealed class FipsAlgorithm
    {
        readonly string _name;

        internal FipsAlgorithm(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public sealed class FipsSecureRandom : SecureRandom
    {
        internal FipsSecureRandom(BC::Org.BouncyCastle.Security.SecureRandom drbg)
            : base(drbg)
        {
        }
    }

    public static class FipsDrbg
    {
        public static readonly Base Sha512HMac =
            new Base(() => new BcCrypto.Macs.HMac(new BcCrypto.Digests.Sha512Digest()));

        public sealed class Base
        {
            readonly Func<BcCrypto.IMac> _createMac;

            internal Base(Func<BcCrypto.IMac> createMac)
            {
                _createMac = createMac;
            }

            internal BcCrypto.IMac CreateMac()
            {
                return _createMac();
            }
        }

        public sealed class Service
        {
            readonly Base _algorithm;

            internal Service(Base algorithm)
            {
                _algorithm = algorithm;
            }

            public IDrbgBuilder<FipsSecureRandom> FromEntropySource(BasicEntropySourceProvider entropySource)
            {
                return new Builder(_algorithm, entropySource);
            }
        }

        sealed class Builder : IDrbgBuilder<FipsSecureRandom>
        {
            readonly Base _algorithm;
            readonly BcCrypto.Prng.SP800SecureRandomBuilder _builder;

            internal Builder(Base algorithm, BasicEntropySourceProvider entropySource)
            {
                _algorithm = algorithm;
                _builder = new BcCrypto.Prng.SP800SecureRandomBuilder(entropySource.Provider);
            }

            public IDrbgBuilder<FipsSecureRandom> SetSecurityStrength(int securityStrength)
            {
                _builder.SetSecurityStrength(securityStrength);
                return this;
            }

            public IDrbgBuilder<FipsSecureRandom> SetEntropyBitsRequired(int entropyBitsRequired)
            {
                _builder.SetEntropyBitsRequired(entropyBitsRequired);
                return this;
            }

            public FipsSecureRandom Build(byte[] nonce, bool predictionResistant)
            {
                return new FipsSecureRandom(_builder.BuildHMac(_algorithm.CreateMac(), nonce, predictionResistant));
            }
        }
    }

    public static class FipsAes
    {
        /// <summary>
        /// Tags the key for the key-generation service; the key length itself comes from the key
        /// bytes (16, 24 or 32).
        /// </summary>
        public static readonly FipsAlgorithm KeyGen256 = new FipsAlgorithm("AES/KeyGen256");

        /// <summary>
        /// CFB with a 128-bit feedback: a stream mode, so the output is as long as the input.
        /// </summary>
        public static readonly ModeParameters Cfb128 =
            new ModeParameters(engine => new BcCrypto.Modes.CfbBlockCipher(engine, 128));

        public sealed class ModeParameters
        {
            readonly Func<BcCrypto.IBlockCipher, BcCrypto.Modes.IBlockCipherMode> _createMode;

            internal ModeParameters(Func<BcCrypto.IBlockCipher, BcCrypto.Modes.IBlockCipherMode> createMode)
            {
                _createMode = createMode;
            }

            public Parameters.ParametersWithIV WithIV(byte[] iv)
            {
                return new Parameters.ParametersWithIV(this, iv);
            }

            internal BcCrypto.Modes.IBlockCipherMode CreateMode(BcCrypto.IBlockCipher engine)
            {
                return _createMode(engine);
            }
        }

        public sealed class Key
        {
            /// <summary>
            /// The algorithm argument is ignored and not stored in this stub, unlike bc-fips, whose
            /// key keeps the algorithm it was made for.
            /// </summary>
            public Key(FipsAlgorithm algorithm, byte[] keyBytes)
            {
                KeyBytes = (byte[])keyBytes.Clone();
            }

            internal byte[] KeyBytes { get; }
        }

        public sealed class Service
        {
            readonly Key _key;

            internal Service(Key key)
            {
                _key = key;
            }

            public CipherBuilder CreateEncryptorBuilder(Parameters.ParametersWithIV parameters)
            {
                return new CipherBuilder(_key, parameters, true);
            }

            public CipherBuilder CreateDecryptorBuilder(Parameters.ParametersWithIV parameters)
            {
                return new CipherBuilder(_key, parameters, false);
            }
        }

        public sealed class CipherBuilder
        {
            readonly Key _key;
            readonly Parameters.ParametersWithIV _parameters;
            readonly bool _forEncryption;

            internal CipherBuilder(Key key, Parameters.ParametersWithIV parameters, bool forEncryption)
            {
                _key = key;
                _parameters = parameters;
                _forEncryption = forEncryption;
            }

            /// <summary>
            /// Data written to the cipher's Stream goes through the cipher into output; disposing the
            /// Stream writes the last bytes and closes output.
            /// </summary>
            public Cipher BuildCipher(Stream output)
            {
                var cipher = new BcCrypto.BufferedBlockCipher(_parameters.Mode.CreateMode(new BcCrypto.Engines.AesEngine()));
                cipher.Init(_forEncryption,
                    new BcCrypto.Parameters.ParametersWithIV(new BcCrypto.Parameters.KeyParameter(_key.KeyBytes), _parameters.IV));
                return new Cipher(new BcCrypto.IO.CipherStream(output, null, cipher));
            }
        }

        public sealed class Cipher
        {
            internal Cipher(Stream stream)
            {
                Stream = stream;
            }

            public Stream Stream { get; }
        }
    }

    public static class FipsRsa
    {
        public static readonly FipsAlgorithm Alg = new FipsAlgorithm("RSA");

        /// <summary>
        /// OAEP with SHA-1 and MGF1/SHA-1, the padding .NET's RSA uses for OAEP (see Rsa.cs for
        /// Unlock4).
        /// </summary>
        public static readonly OaepWrapParameters WrapOaep = new OaepWrapParameters();

        /// <summary>
        /// PKCS#1 v1.5 signatures over a SHA-1 digest, as the Unlock4 signatures in Rsa.cs.
        /// </summary>
        public static readonly Pkcs1v15SignatureParameters Pkcs1v15 = new Pkcs1v15SignatureParameters();

        public sealed class KeyGenerationParameters
        {
            public KeyGenerationParameters(BigInteger publicExponent, int keySize)
            {
                PublicExponent = publicExponent;
                KeySize = keySize;
            }

            internal BigInteger PublicExponent { get; }

            internal int KeySize { get; }
        }

        public sealed class OaepWrapParameters
        {
            internal OaepWrapParameters()
            {
            }

            internal BcCrypto.IAsymmetricBlockCipher CreateCipher()
            {
                return new BcCrypto.Encodings.OaepEncoding(new BcCrypto.Engines.RsaBlindedEngine());
            }
        }

        public sealed class Pkcs1v15SignatureParameters
        {
            internal Pkcs1v15SignatureParameters()
            {
            }

            internal BcCrypto.ISigner CreateSigner()
            {
                return new BcCrypto.Signers.RsaDigestSigner(new BcCrypto.Digests.Sha1Digest());
            }
        }

        public sealed class KeyPairGenerator
        {
            readonly KeyGenerationParameters _parameters;
            readonly SecureRandom _random;

            internal KeyPairGenerator(KeyGenerationParameters parameters, SecureRandom random)
            {
                _parameters = parameters;
                _random = random;
            }

            public AsymmetricKeyPair<AsymmetricRsaPublicKey, AsymmetricRsaPrivateKey> GenerateKeyPair()
            {
                var generator = new BcCrypto.Generators.RsaKeyPairGenerator();
                generator.Init(new BcCrypto.Parameters.RsaKeyGenerationParameters(
                    _parameters.PublicExponent.Value, _random.Generator, _parameters.KeySize, 112));
                var pair = generator.GenerateKeyPair();
                var pub = (BcCrypto.Parameters.RsaKeyParameters)pair.Public;
                var priv = (BcCrypto.Parameters.RsaPrivateCrtKeyParameters)pair.Private;

                return new AsymmetricKeyPair<AsymmetricRsaPublicKey, AsymmetricRsaPrivateKey>(
                    new AsymmetricRsaPublicKey(Alg, new BigInteger(pub.Modulus), new BigInteger(pub.Exponent)),
                    new AsymmetricRsaPrivateKey(Alg, new BigInteger(priv.Modulus), new BigInteger(priv.PublicExponent),
                        new BigInteger(priv.Exponent), new BigInteger(priv.P), new BigInteger(priv.Q),
                        new BigInteger(priv.DP), new BigInteger(priv.DQ), new BigInteger(priv.QInv)));
            }
        }

        public sealed class PublicKeyService : IKeyWrappingService
        {
            readonly AsymmetricRsaPublicKey _key;
            readonly SecureRandom _random;

            internal PublicKeyService(AsymmetricRsaPublicKey key, SecureRandom random)
            {
                _key = key;
                _random = random;
            }

            public KeyWrapper CreateKeyWrapper(OaepWrapParameters parameters)
            {
                var cipher = parameters.CreateCipher();
                cipher.Init(true, WithRandom(_key.ToParameters(), _random));
                return new KeyWrapper(cipher);
            }

            public VerifierFactory CreateVerifierFactory(Pkcs1v15SignatureParameters parameters)
            {
                return new VerifierFactory(parameters, _key);
            }
        }

        public sealed class PrivateKeyService
        {
            readonly AsymmetricRsaPrivateKey _key;
            readonly SecureRandom _random;

            internal PrivateKeyService(AsymmetricRsaPrivateKey key, SecureRandom random)
            {
                _key = key;
                _random = random;
            }

            public KeyUnwrapper CreateKeyUnwrapper(OaepWrapParameters parameters)
            {
                var cipher = parameters.CreateCipher();
                cipher.Init(false, WithRandom(_key.ToParameters(), _random));
                return new KeyUnwrapper(cipher);
            }

            public SignatureFactory CreateSignatureFactory(Pkcs1v15SignatureParameters parameters)
            {
                return new SignatureFactory(parameters, _key, _random);
            }
        }

        public sealed class KeyWrapper
        {
            readonly BcCrypto.IAsymmetricBlockCipher _cipher;

            internal KeyWrapper(BcCrypto.IAsymmetricBlockCipher cipher)
            {
                _cipher = cipher;
            }

            public IBlockResult Wrap(byte[] keyData)
            {
                return new BlockResult(_cipher.ProcessBlock(keyData, 0, keyData.Length));
            }
        }

        public sealed class KeyUnwrapper
        {
            readonly BcCrypto.IAsymmetricBlockCipher _cipher;

            internal KeyUnwrapper(BcCrypto.IAsymmetricBlockCipher cipher)
            {
                _cipher = cipher;
            }

            /// <summary>
            /// Throws when the data was not wrapped for this key.
            /// </summary>
            public IBlockResult Unwrap(byte[] cipherText, int offset, int length)
            {
                return new BlockResult(_cipher.ProcessBlock(cipherText, offset, length));
            }
        }

        public sealed class SignatureFactory
        {
            readonly Pkcs1v15SignatureParameters _parameters;
            readonly AsymmetricRsaPrivateKey _key;
            readonly SecureRandom _random;

            internal SignatureFactory(Pkcs1v15SignatureParameters parameters, AsymmetricRsaPrivateKey key, SecureRandom random)
            {
                _parameters = parameters;
                _key = key;
                _random = random;
            }

            public IStreamCalculator<IBlockResult> CreateCalculator()
            {
                var signer = _parameters.CreateSigner();
                signer.Init(true, WithRandom(_key.ToParameters(), _random));
                return new StreamCalculator<IBlockResult>(new BcCrypto.IO.SignerSink(signer),
                    () => new BlockResult(signer.GenerateSignature()));
            }
        }

        public sealed class VerifierFactory
        {
            readonly Pkcs1v15SignatureParameters _parameters;
            readonly AsymmetricRsaPublicKey _key;

            internal VerifierFactory(Pkcs1v15SignatureParameters parameters, AsymmetricRsaPublicKey key)
            {
                _parameters = parameters;
                _key = key;
            }

            public IStreamCalculator<IVerifier> CreateCalculator()
            {
                var signer = _parameters.CreateSigner();
                signer.Init(false, _key.ToParameters());
                return new StreamCalculator<IVerifier>(new BcCrypto.IO.SignerSink(signer),
                    () => new Verifier(signer));
            }
        }

        sealed class Verifier : IVerifier
        {
            readonly BcCrypto.ISigner _signer;

            internal Verifier(BcCrypto.ISigner signer)
            {
                _signer = signer;
            }

            public bool IsVerified(byte[] data)
            {
                return _signer.VerifySignature(data);
            }
        }

        static BcCrypto.ICipherParameters WithRandom(BcCrypto.ICipherParameters key, SecureRandom random)
        {
            return new BcCrypto.Parameters.ParametersWithRandom(key,
                random?.Generator ?? new BC::Org.BouncyCastle.Security.SecureRandom());
        }
    }

    public static class FipsShs
    {
        public static readonly Parameters Sha512 = new Parameters(() => new BcCrypto.Digests.Sha512Digest());

        public sealed class Parameters
        {
            readonly Func<BcCrypto.IDigest> _createDigest;

            internal Parameters(Func<BcCrypto.IDigest> createDigest)
            {
                _createDigest = createDigest;
            }

            internal BcCrypto.IDigest CreateDigest()
            {
                return _createDigest();
            }
        }

        public sealed class Service
        {
            readonly Parameters _parameters;

            internal Service(Parameters parameters)
            {
                _parameters = parameters;
            }

            public IStreamCalculator<IBlockResult> CreateCalculator()
            {
                var digest = _parameters.CreateDigest();
                return new StreamCalculator<IBlockResult>(new BcCrypto.IO.DigestSink(digest), () =>
                {
                    var result = new byte[digest.GetDigestSize()];
                    digest.DoFinal(result, 0);
                    return new BlockResult(result);
                });
            }
        }
    }
}
