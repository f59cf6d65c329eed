using System;
using System.Security.Cryptography;

namespace Common.Utilities
{
    public static class SHA256Tool
    {
        /// <summary>
        /// The SHA-256 of the data in URL-safe Base64 ('-' and '_' for '+' and '/', no '=' padding).
        /// </summary>
        public static string UrlSafeSHA256(byte[] data)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(data ?? new byte[0]);
                return Convert.ToBase64String(hash).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }
    }
}
