/*
 * Provides RSA encryption, decryption and signing, with static methods that take a key XML and
 * instance wrappers that supply keys from an instance. The instance keys come from a
 * password-protected Cert\server.pfx in the application folder, which is loaded lazily. Embedded
 * fallback keys are used when that certificate is missing, unreadable or expired. Ciphertext is
 * exchanged as lowercase hex and signatures as Base64. Most failures are written to the log and
 * turned into an empty string or false rather than thrown. RSACreateCertificate runs openssl
 * commands through a helper process in the certificate folder and then reads the issuer back
 * through the Certificate property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using Carpa.Web.Script;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Web.Script.Serialization;

namespace CarpaServerCommon
{
    /// <summary>
    /// RSA加密解密，支持私钥加密，公钥解密，公钥加密，私钥解密
    /// </summary>
    public class RSAUtils
    {
        /// <summary>
        /// This is the application base directory plus "Cert\", and it ends with a backslash so
        /// that file names can be appended directly. It is set only by the two-argument
        /// constructor.
        /// </summary>
        private string certDirectPath;
        /// <summary>
        /// Supplies "dogno", which forms part of the pfx password, and "offlinedays", which is used
        /// in the certificate subject. It is null after the parameterless constructor.
        /// </summary>
        private IHashObject sysInfo;
        /// <summary>
        /// Caches the loaded certificate. It stays null until a load succeeds.
        /// </summary>
        private X509Certificate2 certificate;
        /// <summary>
        /// These hold the first key text each property returns, cached for the life of the
        /// instance.
        /// </summary>
        private string publicKey;
        private string privateKey;

        /// <summary>
        /// Leaves sysInfo and certDirectPath unset, so only the static methods and the hex helpers
        /// are usable from an instance made this way.
        /// </summary>
        public RSAUtils()
        { 
        }

        /// <summary>
        /// 构造函数 
        /// </summary>
        /// <param name="sysinfo">参数中必须包含dogno:狗号和offlinedays:总脱机执勤天数</param>
        /// <param name="initFlag">True:需重新生成证书</param>
        public RSAUtils(IHashObject sysinfo, bool initFlag)
        {
            sysInfo = sysinfo;
            certDirectPath = AppDomain.CurrentDomain.BaseDirectory + @"Cert\";
            // With initFlag set, any existing server.pfx is deleted so that the next Certificate
            // read finds nothing to load until a new file is written.
            if (initFlag)
            {
                string certFilePath = certDirectPath + "server.pfx";
                if (File.Exists(certFilePath))
                {
                    File.Delete(certFilePath);
                }
                this.certificate = null;
            }
        }

        /// <summary>
        /// 获取证书
        /// </summary>
        public X509Certificate2 Certificate
        {
            get
            {
                // A load is tried only while nothing is cached. If the file is missing or fails to
                // load, every later read retries from disk.
                if (this.certificate == null)
                {
                    string certFilePath = certDirectPath + "server.pfx";
                    if (File.Exists(certFilePath))
                    {
                        try
                        {
                            // The password is a decoded fixed prefix followed by the dogno value.
                            // Exportable is what later lets PrivateKey export the private
                            // parameters as XML.
                            this.certificate = new X509Certificate2(certFilePath, DLL.Utils.AppUtils.TalteLioDecrypt("oy9imqjTSLQ=") + sysInfo.GetValue<string>("dogno", string.Empty), X509KeyStorageFlags.Exportable);
                        }
                        catch (Exception ex)
                        {
                            // A failed load returns null, and the error is logged instead of
                            // thrown.
                            this.certificate = null;
                            DLL.Utils.LoggerHelper.WriteLog(typeof(RSAUtils), "加载指定加密证书失败！" + ex.Message, true);
                        }
                    }
                }
                return this.certificate;
            }
        }

        /// <summary>
        /// 获取公钥
        /// </summary>
        public string PublicKey
        {
            get
            {
                // The fallback key is assigned first, so a non-empty key is always returned.
                // Because the result is cached, a certificate that appears or expires later does
                // not change it for this instance.
                if (string.IsNullOrEmpty(publicKey))
                {
                    publicKey = @"<RSAKeyValue><Modulus>1pJQcLRuoSgiH2qM6olFQfNum6goJXumSwGWnrrw0bRYc8C8zmu4fhfZVXLDfTtVJ0PD0Vpuo/Mn9K8ep8Z85yCyPAqsvmnp5R7kqYntuufA3X9ZlDeVbXy2Hky9sX4i8lWxIzdu4qDtzcf/6aHWXtZi2Mcea/SZQ/p85/YEJuc=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
                    if (this.CertVerify())
                    {
                        publicKey = this.Certificate.PublicKey.Key.ToXmlString(false);
                    }
                }
                return publicKey;
            }
        }

        /// <summary>
        ///  获取私钥 
        /// </summary>
        public string PrivateKey
        {
            get
            {
                // This follows the same lazy fallback-then-certificate pattern as PublicKey.
                // ToXmlString(true) includes the private parameters.
                if (string.IsNullOrEmpty(privateKey))
                {
                    privateKey = @"YOUR_RSA_PRIVATE_KEY_XML";
                    if (this.CertVerify())
                    {
                        privateKey = this.Certificate.PrivateKey.ToXmlString(true);
                    }
                }
                return privateKey;
            }
        }

        /// <summary>
        /// 验证证书是否过期
        /// </summary>
        /// <returns></returns>
        private bool CertVerify()
        {
            try
            {
                if (this.Certificate.NotAfter.CompareTo(DateTime.Now) < 0)
                {
                    DLL.Utils.LoggerHelper.WriteLog(typeof(RSAUtils), "加密证书已过期！请管理员尽快更新证书！", false);
                    return false;
                }
            }
            catch (Exception ex)
            {
                DLL.Utils.LoggerHelper.WriteLog(typeof(RSAUtils), "获取证书过期时间！" + ex.Message, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 公钥加密
        /// </summary>
        /// <param name="publicKey"></param>
        /// <param name="encryptingSource">待加密字符串</param>
        /// <returns>Hex字符串</returns>
        public static string RSAEncrypt(string publicKey, string encryptingSource)
        {
            // Null or empty input returns an empty string. Failures also return an empty string,
            // so a caller cannot tell the two apart from the result.
            if (string.IsNullOrEmpty(encryptingSource))
            {
                return string.Empty;
            }
            try
            {
                CspParameters param = new CspParameters();
                param.Flags = CspProviderFlags.UseMachineKeyStore;
                using (RSACryptoServiceProvider client = new RSACryptoServiceProvider(param))
                {
                    client.FromXmlString(publicKey);
                    //转化为字节数组再加密
                    byte[] encryptingSourceBytes = Encoding.UTF8.GetBytes(encryptingSource);
                    // The chunking is the same as in RSADelphi.Encrypt: KeySize/8 - 11 plaintext
                    // bytes per block. The output is hex instead of Base64, so each ciphertext
                    // byte becomes two characters.
                    int encryptBlockLength = client.KeySize / 8 - 11;    //加密块大小 
                    int blocksCnt = Convert.ToInt32(Math.Ceiling(encryptingSourceBytes.Length * 1.0 / encryptBlockLength));

                    List<byte> enBytes = new List<byte>();
                    for (int i = 0; i < blocksCnt; i++)
                    {
                        int byteCnt = Math.Min(encryptingSourceBytes.Length - encryptBlockLength * i, encryptBlockLength);
                        byte[] toByte = new byte[byteCnt];
                        Array.Copy(encryptingSourceBytes, i * encryptBlockLength, toByte, 0, byteCnt);

                        enBytes.AddRange(client.Encrypt(toByte, false));
                    }
                    return ByteArrayToHex(enBytes.ToArray());
                }
            }
            catch (Exception ex)
            {
                DLL.Utils.LoggerHelper.WriteLog(typeof(RSAUtils), DLL.Utils.AppUtils.TalteLioDecrypt("EgrDOanlz7w6IQFOO6mzWA==") + ex.Message, true);
                return string.Empty;
            }
        }

        /// <summary>
        /// 公钥加密
        /// </summary>
        /// <param name="encryptingSource"></param>
        /// <returns>Hex字符串</returns>
        public string RSAEncrypt(string encryptingSource)
        {
            // Encrypts with the certificate's public key when CertVerify passes, and with the
            // embedded fallback key otherwise.
            return RSAEncrypt(PublicKey, encryptingSource);
        }

        /// <summary>
        /// 私钥解密
        /// </summary>
        /// <param name="privateKey"></param>
        /// <param name="encryptedSource">Hex字符串</param>
        /// <returns></returns>
        public static string RSADecrypt(string privateKey, string encryptedSource)
        {
            if (string.IsNullOrEmpty(encryptedSource))
            {
                return string.Empty;
            }
            try
            {
                CspParameters param = new CspParameters();
                param.Flags = CspProviderFlags.UseMachineKeyStore;

                using (RSACryptoServiceProvider server = new RSACryptoServiceProvider(param))
                {
                    server.FromXmlString(privateKey);
                    // The hex is parsed into bytes, including any hex the decode cannot handle.
                    // Non-hex text throws FormatException, which the catch logs before returning
                    // an empty string.
                    byte[] arrayBytes = HexToByteArray(encryptedSource);
                    // Blocks are KeySize/8 bytes; a 1024-bit key gives 128 bytes, which is 256 hex
                    // characters per block.
                    int decryptBlockLength = server.KeySize / 8;    //解密块大小  
                    int blocksCnt = Convert.ToInt32(Math.Ceiling(arrayBytes.Length * 1.0 / decryptBlockLength));
                    List<byte> deBytes = new List<byte>();
                    for (int i = 0; i < blocksCnt; i++)
                    {
                        int byteCnt = Math.Min(arrayBytes.Length - decryptBlockLength * i, decryptBlockLength);
                        byte[] toByte = new byte[byteCnt];
                        Array.Copy(arrayBytes, i * decryptBlockLength, toByte, 0, byteCnt);

                        deBytes.AddRange(server.Decrypt(toByte, false));
                    }

                    return new UTF8Encoding().GetString(deBytes.ToArray());
                }
            }
            catch (Exception ex)
            {
                DLL.Utils.LoggerHelper.WriteLog(typeof(RSAUtils), "私钥解密失败！" + ex.Message, true);
                return string.Empty;
            }
        }


        /// <summary>
        /// 私钥解密
        /// </summary>
        /// <param name="encryptedSource">Hex字符串</param>
        /// <returns></returns>
        public string RSADecrypt(string encryptedSource)
        {
            return RSADecrypt(PrivateKey, encryptedSource);
        }

        /// <summary>
        /// 私钥签名
        /// </summary>
        /// <param name="privateKey"></param>
        /// <param name="strSource"></param>用MD5进行Hash后再签名
        /// <returns></returns>
        public static string RSASignature(string privateKey, string strSource)
        {
            try
            {
                // The MD5 digest goes through a Base64 round trip, which returns the same 16
                // bytes, and that digest is what gets signed.
                string strHash = Convert.ToBase64String(HashAlgorithm.Create("MD5").ComputeHash(Encoding.UTF8.GetBytes(strSource)));
                CspParameters param = new CspParameters();
                param.Flags = CspProviderFlags.UseMachineKeyStore;

                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(param))
                {
                    rsa.FromXmlString(privateKey);

                    //创建RSAPKCS1SignatureFormatter对象  
                    RSAPKCS1SignatureFormatter deformatter = new RSAPKCS1SignatureFormatter(rsa);
                    // The hash algorithm set here must match the one the verifier sets, because
                    // PKCS#1 signatures embed the algorithm identifier.
                    deformatter.SetHashAlgorithm("MD5");
                    // The signature is returned as Base64. Any failure returns an empty string.
                    return Convert.ToBase64String(deformatter.CreateSignature(Convert.FromBase64String(strHash)));
                }
            }
            catch (Exception ex)
            {
                DLL.Utils.LoggerHelper.WriteLog(typeof(RSAUtils), "私钥签名失败！" + ex.Message, true);
                return string.Empty;
            }
        }

        /// <summary>
        /// 私钥签名
        /// </summary>
        /// <param name="strSource"></param>
        /// <returns></returns>
        public string RSASignature(string strSource)
        {
            return RSASignature(PrivateKey, strSource);
        }

        /// <summary>
        /// 公钥验证签名
        /// </summary>
        /// <param name="publicKey"></param>
        /// <param name="strSource"></param>
        /// <param name="decryptedDeformatter"></param>
        /// <returns></returns>
        public static bool RSAVerifySignature(string publicKey, string strSource, string decryptedDeformatter)
        {
            try
            {
                // The digest is rebuilt from strSource in the same way RSASignature builds it, so
                // the check passes only when the text and the key pair both match.
                string strHash = Convert.ToBase64String(HashAlgorithm.Create("MD5").ComputeHash(Encoding.UTF8.GetBytes(strSource)));
                CspParameters param = new CspParameters();
                param.Flags = CspProviderFlags.UseMachineKeyStore;
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(param))
                {

                    rsa.FromXmlString(publicKey);

                    //创建RSAPKCS1SignatureDeformatter对象  
                    RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(rsa);
                    deformatter.SetHashAlgorithm("MD5");
                    //验证签名  
                    return deformatter.VerifySignature(Convert.FromBase64String(strHash), Convert.FromBase64String(decryptedDeformatter));
                }
            }
            catch (Exception ex)
            {
                DLL.Utils.LoggerHelper.WriteLog(typeof(RSAUtils), "公钥签名验证失败！" + ex.Message, true);
                return false;
            }
        }

        /// <summary>
        /// 公钥验证签名
        /// </summary>
        /// <param name="strSource"></param>
        /// <param name="decryptedDeformatter"></param>
        /// <returns></returns>
        public bool RSAVerifySignature(string strSource, string decryptedDeformatter)
        {
            return RSAVerifySignature(PublicKey, strSource, decryptedDeformatter);
        }

        /// <summary>
        /// 根据指定的狗号生成证书
        /// </summary>
        /// <returns></returns>
        public bool RSACreateCertificate(ref string issuer)
        {
            // The folder is created first because each command writes its output files into it.
            if (!Directory.Exists(certDirectPath))
            {
                Directory.CreateDirectory(certDirectPath);
            }
            try
            {
                //创建CA根证书
                openssl(certDirectPath, string.Format(@"genrsa -des3 -out {0}ca.key -passout pass:taltelio", certDirectPath));
                //根据根证书创建并签署服务器端证书请求
                openssl(certDirectPath, string.Format(@"req -new -key {0}ca.key -out {0}ca_request.csr -passin pass:taltelio -config {0}ca.cfg -subj /CN={1}/OU=TalteLioDOGNO/O=TalteLioSOFT/ST=Guangzhou/L=Guangzhou/C=CN", certDirectPath, sysInfo.GetValue<int>("offlinedays", 0)));
                string dogNo = DLL.Utils.AppUtils.TalteLioDecrypt("oy9imqjTSLQ=") + sysInfo.GetValue<string>("dogno", string.Empty);
                openssl(certDirectPath, string.Format(@"x509 -req -in {0}ca_request.csr -days 3650 -CA {0}ca.crt -CAkey {0}ca.key -passin pass:taltelio -set_serial 01 -out {0}client_ca.crt -extensions v3_req -extfile {0}ca.cfg", certDirectPath, dogNo));
            }
            catch (Exception ex)
            {
                // openssl catches its own exceptions, so this branch is reached only when an
                // exception is raised here before or between the openssl calls.
                DLL.Utils.LoggerHelper.WriteLog(typeof(RSAUtils), "创建证书出错！" + ex.Message, true);
                return false;
            }
            try
            {
                // Leftover working files are removed after generation, and a file that is not
                // there is skipped.
                string txtPath = certDirectPath + "client_ca.txt";
                if (File.Exists(txtPath))
                {
                    File.Delete(txtPath);
                }
                string tempFilePath = certDirectPath + DLL.Utils.AppUtils.TalteLioDecrypt("Ssqdo+KVGBsukQ9FBKp9fw==");
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
                // If no certificate is cached and none can be loaded, Certificate is null and this
                // throws, so the method logs the error and returns false.
                issuer = this.Certificate.Issuer;
                return true;
            }
            catch (Exception ex)
            {
                DLL.Utils.LoggerHelper.WriteLog(typeof(RSAUtils), DLL.Utils.AppUtils.TalteLioDecrypt("t4LZYkVVSu9I9KMa925VhwDcentvdR+y") + ex.Message, true);
                return false;
            }
        }

        /// <summary>
        /// 执行CMD命令
        /// </summary>
        /// <param name="certPath"></param>
        /// <param name="CommandLine"></param>
        public static void openssl(string certPath, string CommandLine)
        {
            Process Proc = new Process();
            Proc.StartInfo.FileName = certPath + DLL.Utils.AppUtils.TalteLioDecrypt("S4wxy4JnpFuXlnuuCilOYA==");
            Proc.StartInfo.UseShellExecute = false;
            Proc.StartInfo.RedirectStandardInput = true;
            Proc.StartInfo.RedirectStandardOutput = true;
            Proc.StartInfo.RedirectStandardError = true;
            Proc.StartInfo.CreateNoWindow = true;
            try
            {
                Proc.Start();
                //执行生成，并传参数
                Proc.StandardInput.WriteLine(CommandLine);
                Proc.StandardInput.WriteLine("exit");
                //读取执行完毕后的输出
                string info = Proc.StandardOutput.ReadToEnd();
                //等待执行完毕退出
                Proc.WaitForExit();
                Proc.Close();
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
        }

        /// <summary>
        /// 字节数组到Hex字符串的转换
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ByteArrayToHex(byte[] bytes)
        {
            var hexString = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                hexString.Append(bytes[i].ToString("x2"));
            }
            return hexString.ToString();
        }
        /// <summary>
        /// Hex字符串到字节数组的转换
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static byte[] HexToByteArray(string hex)
        {
            var bytesCount = hex.Length / 2;
            byte[] bytes = new byte[bytesCount];
            for (int x = 0; x < bytesCount; ++x)
            {
                bytes[x] = byte.Parse(hex.Substring(x * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }
            return bytes;
        }
    }
}
