/*
 * Creates and checks salted string hashes. New hashes always come from the FIPS SHA-512 path,
 * while older MD5 hashes are still accepted during validation. ValidateHash picks the algorithm
 * from the length of the stored hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Quaneren.Security
{
    public static class HashUtilities
    {
        /// <summary>
        /// These are the lengths of the hex strings; ValidateHash relies on the two values
        /// differing.
        /// </summary>
        const int Md5HashLength = 32; // 128 bits / 8 bits per byte * 2 hexadecimal chars per byte = 32
        const int Sha512HashLength = 128; // 512 bits / 8 bits per byte * 2 hexadecimal chars per byte = 128

        public static string GenerateHash(int salt, string stringToHash)
        {
            return Fips.GenerateHash(salt, stringToHash);
        }

        static string GenerateHashNonFips(int salt, string stringToHash)
        {
            byte[] bytesToHash = Encoding.ASCII.GetBytes(salt + stringToHash);
            return Fips.BytesToHexadecimalString(new MD5CryptoServiceProvider().ComputeHash(bytesToHash));
        }

        public static bool ValidateHash(int salt, string stringToHash, string hashToCompare)
        {
            string computedHash;
            // A 32-character hash means MD5, which is refused when only FIPS algorithms are
            // allowed; 128 characters means SHA-512, and any other length fails. The final
            // comparison is ordinal, so a lowercase stored hash never matches.
            switch (hashToCompare.Length)
            {
                case HashUtilities.Md5HashLength:
                    if (CryptoConfig.AllowOnlyFipsAlgorithms)
                        throw new FipsEnabledException();
                    computedHash = GenerateHashNonFips(salt, stringToHash);
                    break;
                case HashUtilities.Sha512HashLength:
                    computedHash = GenerateHash(salt, stringToHash);
                    break;
                default:
                    return false;
            }
            return computedHash == hashToCompare;
        }

        /// <summary>
        /// Checks only the length, so any string longer than 32 characters counts, not just
        /// 128-character ones.
        /// </summary>
        public static bool IsHashFipsCompatible(string hash)
        {
            return hash.Length > Md5HashLength;
        }

        public static string GenerateHash<T>(T obj, params Expression<Func<T, object>>[] excludeProperties) where T : class
        {
            if (obj == null)
                return string.Empty;

            var excludedNames = new HashSet<string>();
            // Exclusions are matched by member name only. A value-type property arrives wrapped in
            // a conversion, which the UnaryExpression case handles; other expression shapes are
            // ignored.
            foreach (var ep in excludeProperties)
            {
                var body = ep.Body;
                switch (body)
                {
                    case MemberExpression m:
                        excludedNames.Add(m.Member.Name);
                        continue;
                    case UnaryExpression u when u.Operand is MemberExpression m:
                        excludedNames.Add(m.Member.Name);
                        break;
                }
            }


            // Sorting by name keeps the text independent of reflection order: B=2 and A=1 give
            // "A:1;B:2", which is then hashed with salt 0 as "0A:1;B:2".
            var propertyNamesAndValues = from p in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                         where p.CanRead && !excludedNames.Contains(p.Name)
                                         orderby p.Name
                                         select string.Format("{0}:{1}", p.Name, p.GetValue(obj));

            var objectAsString = string.Join(";", propertyNamesAndValues);

            return GenerateHash(0, objectAsString);
        }
    }
}
