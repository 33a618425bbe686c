/*
 * Encrypts and decrypts UTF-8 text with RSA using PKCS#1 v1.5 padding, carrying the ciphertext as
 * Base64. Input longer than one RSA operation allows is cut into chunks, each chunk is processed
 * on its own, and the results are joined. Both methods default to the same embedded key XML, so
 * one can undo the other. Each call builds and disposes its own provider, and no state is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace APIService.Com
{
    public class RSADelphi
    {
        //最终私钥
        private const string rsaKeyPriv = "YOUR_RSA_PRIVATE_KEY_XML";

        /// <summary>
        /// Cuts the Base64-decoded ciphertext into key-sized blocks, decrypts each one and joins
        /// the plaintext bytes in order before decoding them as UTF-8.
        /// </summary>
        public static string Decrypt(string str, string rsaKey = rsaKeyPriv)
        {
            CspParameters param = new CspParameters();
            // The key container is opened in the machine key store rather than in the calling
            // user's profile.
            param.Flags = CspProviderFlags.UseMachineKeyStore;
            using (var rsa = new RSACryptoServiceProvider(param))
            {
                rsa.FromXmlString(rsaKey);

                //密文转数组
                byte[] encryptedBytes = Convert.FromBase64String(str);

                //解密块大小
                int blockSize = rsa.KeySize / 8;

                // Each ciphertext block is exactly KeySize/8 bytes. With a 1024-bit key, 256 bytes
                // of ciphertext gives ceil(256/128) = 2 blocks. An empty string gives 0 blocks and
                // returns an empty string.
                int blocksCnt = Convert.ToInt32(Math.Ceiling(encryptedBytes.Length * 1.0 / blockSize));

                List<byte> deBytes = new List<byte>();
                for (int i = 0; i < blocksCnt; i++)
                {
                    int byteCnt = Math.Min(encryptedBytes.Length - blockSize * i, blockSize);
                    byte[] tempByte = new byte[byteCnt];

                    Array.Copy(encryptedBytes, i * blockSize, tempByte, 0, byteCnt);

                    deBytes.AddRange(rsa.Decrypt(tempByte, false));//false:PKCS#1,true:OAEP
                }

                return new UTF8Encoding().GetString(deBytes.ToArray());
            }
        }

        /// <summary>
        /// Mirrors Decrypt: it cuts the UTF-8 bytes into chunks small enough for one padded RSA
        /// block, encrypts each chunk and Base64-encodes the joined ciphertext.
        /// </summary>
        public static string Encrypt(string str, string rsaKey = rsaKeyPriv)
        {
            byte[] encryptingSourceBytes = System.Text.Encoding.UTF8.GetBytes(str);
            CspParameters param = new CspParameters();
            param.Flags = CspProviderFlags.UseMachineKeyStore;
            using (var rsa = new RSACryptoServiceProvider(param))
            {
                rsa.FromXmlString(rsaKey);
                // PKCS#1 v1.5 padding uses 11 bytes of each block. A 1024-bit key therefore takes
                // at most 128 - 11 = 117 plaintext bytes per block. 300 bytes become ceil(300/117)
                // = 3 blocks, which is 384 ciphertext bytes.
                int encryptBlockLength = rsa.KeySize / 8 - 11;    //加密块大小 
                int blocksCnt = Convert.ToInt32(Math.Ceiling(encryptingSourceBytes.Length * 1.0 / encryptBlockLength));

                List<byte> enBytes = new List<byte>();
                for (int i = 0; i < blocksCnt; i++)
                {
                    // Only the last chunk can be short. For 300 bytes, chunk 2 copies 300 - 2 ×
                    // 117 = 66 bytes.
                    int byteCnt = Math.Min(encryptingSourceBytes.Length - encryptBlockLength * i, encryptBlockLength);
                    byte[] toByte = new byte[byteCnt];
                    Array.Copy(encryptingSourceBytes, i * encryptBlockLength, toByte, 0, byteCnt);

                    enBytes.AddRange(rsa.Encrypt(toByte, false));
                }

                return Convert.ToBase64String(enBytes.ToArray());
            }
        }
    }
}
