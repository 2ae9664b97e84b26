/*
 * Hashes text with MD5 and returns the 16-byte digest as 32 uppercase hex characters. The text is
 * encoded as ASCII, so every non-ASCII character hashes as '?'.
 */
using System.Security.Cryptography;
using System.Text;

namespace IxdeRio.Core.Cryptography
{
    public static class Md5
    {
        public static string EncryptMd5(string text)
        {
            MD5 md5 = MD5.Create();

            byte[] textBytes = Encoding.ASCII.GetBytes(text);

            byte[] hash = md5.ComputeHash(textBytes);

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                // X2 writes each byte as two uppercase digits, so 10 becomes 0A.
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }
    }
}
