/*
 * Saves SQL Server login details to a file in bit-flipped form and reads them back. encrypt builds
 * a SQL-login connection string to master, prefixes an OLE DB provider clause, flips the top bit
 * of every byte and writes the result. Decrypt reverses the flip and strips that prefix, and
 * DecryptSplit turns the recovered text into key/value pairs. Both directions use
 * Encoding.Default, so a file has to be read under the same default encoding it was written with.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace DAL
{
    static public class EncryptHelper
    {
       
        /// <summary>
        /// 加密connstring 存储到当前目录下的指定文件中
        /// </summary>
        /// <param name="destPath"></param>
        /// <param name="sServer"></param>
        /// <param name="sUser"></param>
        /// <param name="sPwd"></param>
        /// <returns></returns>
        static public bool encrypt(string destPath, string sServer, string sUser, string sPwd)
        {
            string sLocalCatalog = "master";
            try
            {
                
                // With an empty sUser this returns string.Empty, so only the provider prefix is
                // written and true is still returned.
                string connString = DBHelper.BuildConnectionString(sServer, sLocalCatalog, sUser, sPwd);
                connString = "Provider=SQLOLEDB.1;" + connString;
                byte[] bytes = Encoding.Default.GetBytes(connString);
                for (var i = 0; i < bytes.Length; i++)
                {
                    var b = bytes[i];
                    // XOR with 0x80 flips the high bit, for example 0x41 becomes 0xC1. Applying it
                    // a second time restores the byte, which Decrypt relies on.
                    bytes[i] =Convert.ToByte(b ^ 0x80);
                }
                // destPath is joined to the current directory by plain concatenation, so it needs
                // a leading separator. FileMode.Create replaces any existing file.
                using (var stream = new FileStream(Path.GetFullPath(Directory.GetCurrentDirectory() + destPath), FileMode.Create))
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 解密存储连接信息的配置文件
        /// </summary>
        /// <param name="datFileFullName"></param>
        /// <returns></returns>
        static public string Decrypt(string datFileFullName)
        {
            if (File.Exists(datFileFullName))
            {
                byte[] bytes;
                using (var stream = new FileStream(Path.GetFullPath(datFileFullName), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    bytes = new byte[stream.Length];
                    stream.Read(bytes, 0, bytes.Length);
                }
                var length = bytes.Length;
                // The scan runs over the still-flipped bytes, so the first stored byte equal to 13
                // ends the data. encrypt writes 13 only for a source byte of 0x8D.
                for (var i = 0; i < bytes.Length; i++)
                {
                    if (bytes[i] == 13)
                    {
                        length = i;
                        break;
                    }
                }
                for (var i = 0; i < length; i++)
                {
                    var b = bytes[i];
                    bytes[i] = Convert.ToByte(b ^ 0x80);
                }
                // The provider clause is removed wherever it appears, leaving the SqlClient-style
                // string that encrypt built.
                return Encoding.Default.GetString(bytes, 0, length).Replace("Provider=SQLOLEDB.1;", "");
            }
            return "";
        }

        /// <summary>
        /// Splits "key=value;" pairs into a dictionary. Segments without '=' are skipped, and a
        /// value keeps any further '='.
        /// </summary>
        static public Dictionary<string, string> DecryptSplit(string connectionString)
        {
            Dictionary<string, string> propertyDic = new Dictionary<string, string>();
            var propertyArray = connectionString.Split(';');
            foreach (var p in propertyArray)
            {
                var resKV = p.Split(new[] { '=' }, 2);
                if (resKV != null && resKV.Length > 1)
                {
                    // Keys keep their original case and spacing. A repeated key such as "a=1;a=2"
                    // makes Dictionary.Add throw an ArgumentException.
                    propertyDic.Add(resKV[0], resKV[1]);
                }
            }
            return propertyDic;
        }
    }
}
