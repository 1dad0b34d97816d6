/*
 * Turns an integer salt and a password into an uppercase hexadecimal MD5 digest.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Quaneren.Common.UI.Security
{
    public static class PasswordUtilities
    {
        public static string HashPassword(Int32 salt, string password)
        {
            // The salt's decimal text is prefixed to the password, so salt 42 with "abc" hashes
            // "42abc".
            var bytes = Encoding.ASCII.GetBytes(salt + password);
            var hash = new MD5CryptoServiceProvider().ComputeHash(bytes);

            var buffer = new StringBuilder(hash.Length * 2);
            foreach (var item in hash)
            {
                // "X2" gives two uppercase hex digits per byte, so the 16-byte digest becomes 32
                // characters.
                buffer.Append(item.ToString("X2"));
            }

            return buffer.ToString();
        }
    }
}
