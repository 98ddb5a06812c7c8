using System;
using System.Security.Cryptography;
using System.Text;

namespace Library.Utils
{
    /// <summary>
    /// Derives fixed identifiers from text, so every program that knows the text (for example
    /// "*RS Butler generated user id 1") arrives at the same Guid.
    /// </summary>
    public static class GUIDHelper
    {
        public static Guid GetGUIDFromString(string text)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
