using System.Security.Cryptography;
using System.Text;

namespace BelbeVo.Helpers
{
    public static class MD5Core
    {
        /// <summary>
        /// The MD5 hash of the text's UTF-8 bytes, in lower-case hexadecimal.
        /// </summary>
        public static string GetHashString(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
                {
                    hash.Append(b.ToString("x2"));
                }
                return hash.ToString();
            }
        }
    }
}
