// Stand-in for the BouncyCastle FIPS API (bc-fips): Org.BouncyCastle.Math, Org.BouncyCastle.Utilities,
// Org.BouncyCastle.Utilities.IO and Org.BouncyCastle.Security as the licensing code of Quaneren.Core calls
// them. Numbers and random bytes come from the served BouncyCastle.Cryptography package (alias BC).
extern alias BC;

using System;
using System.IO;

namespace Org.BouncyCastle.Math
{
    public sealed class BigInteger
    {
        internal BigInteger(BC::Org.BouncyCastle.Math.BigInteger value)
        {
            Value = value;
        }

        internal BC::Org.BouncyCastle.Math.BigInteger Value { get; }

        public static BigInteger ValueOf(long value)
        {
            return new BigInteger(BC::Org.BouncyCastle.Math.BigInteger.ValueOf(value));
        }
    }
}

namespace Org.BouncyCastle.Utilities
{
    using Org.BouncyCastle.Math;

    public static class BigIntegers
    {
        public static byte[] AsUnsignedByteArray(BigInteger n)
        {
            return BC::Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(n.Value);
        }

        public static BigInteger FromUnsignedByteArray(byte[] buf)
        {
            return new BigInteger(BC::Org.BouncyCastle.Utilities.BigIntegers.FromUnsignedByteArray(buf));
        }
    }
}

namespace Org.BouncyCastle.Utilities.IO
{
    /// <summary>
    /// The stream a cipher writes its output to; ToArray hands the bytes back.
    /// </summary>
    public class MemoryOutputStream : MemoryStream
    {
    }
}

namespace Org.BouncyCastle.Security
{
    public class SecureRandom : Random
    {
        public SecureRandom()
            : this(new BC::Org.BouncyCastle.Security.SecureRandom())
        {
        }

        internal SecureRandom(BC::Org.BouncyCastle.Security.SecureRandom generator)
        {
            Generator = generator;
        }

        internal BC::Org.BouncyCastle.Security.SecureRandom Generator { get; }

        public override void NextBytes(byte[] buffer)
        {
            Generator.NextBytes(buffer);
        }
    }
}
