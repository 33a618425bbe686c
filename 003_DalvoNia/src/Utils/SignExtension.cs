/*
 * Checks a request signature by concatenating the timestamp, nonce, token, payload and public_test
 * flag. That string goes through the same sort-then-MD5 step three times, and the result is
 * compared with the supplied signature.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace DalvoNia.Utils
{
    public class SignExtension
    {
        public static bool Validate(string timeStamp, string nonce, string signtoken, string data, int public_test, string signature)
        {
            string signStr = timeStamp + nonce + signtoken + data + public_test.ToString();

            for (int i = 0; i < 3; i++)//加密3次
            {
                signStr = Encrypt(signStr);
            }

            // Ordinal string equality, so the caller's signature must be the 32-character
            // uppercase hex form.
            return signStr == signature;
        }


        private static string Encrypt(string signStr)
        {

            // Characters are sorted by code before hashing in every round, e.g. "cab" becomes
            // "abc"; a client must apply the same step.
            string data = string.Concat(signStr.OrderBy(c => c));

            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(data);

            byte[] md5buffer;
            using (MD5 md5 = MD5.Create())
            {
                md5buffer = md5.ComputeHash(buffer);
            }

            StringBuilder sb = new StringBuilder();
            foreach (var item in md5buffer)
            {
                sb.Append(item.ToString("X2"));
            }

            return sb.ToString().ToUpper();
        }
    }
}
