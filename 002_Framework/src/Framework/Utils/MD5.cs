/*
 * Hashes text to a lowercase hex MD5 digest. Null is hashed as the empty string, and each of the
 * 16 hash bytes becomes two hex digits, giving 32 characters.
 */
using System.Text;

namespace Framework.Utils
{
    public static class MD5
    {
        /// <summary>
        /// 取字符串 (UTF-8) 的 MD5, 32 位小写十六进制
        /// </summary>
        public static string GetMd5String(string source)
        {
            var bytes = Encoding.UTF8.GetBytes(source ?? "");
            var hash = System.Security.Cryptography.MD5.HashData(bytes);
            var sb = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
