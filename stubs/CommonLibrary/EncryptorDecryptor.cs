// Stand-in for CommonLibrary.EncryptorDecryptor, the maker's unpublished cipher: a plain reversible transform
// (UTF-8 text as Base64), written from the calls the GroundSchool library makes. It holds no key of the maker's.
using System;
using System.Text;

namespace CommonLibrary.EncryptorDecryptor
{
    public static class DSEncryptorDecryptor
    {
        public static string Encrypt(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));

        /// <summary>The inverse of Encrypt; the flag some callers pass changes nothing here.</summary>
        public static string Decrypt(string text, bool flag = false) => Encoding.UTF8.GetString(Convert.FromBase64String(text ?? string.Empty));
    }
}
