/*
 * Builds database connections from an encrypted settings file. Each constructor calls
 * GetDBConnStr, which decrypts the file, takes the server, user and password from it, and adds the
 * database name it was given. The parameterless constructor targets master, and GetDbHelper
 * returns an account-set connection as the base DbHelper type. The remaining methods rename
 * base-class calls or reshape their results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Carpa.Web.Script;

namespace DAL.Utils
{
    /// <summary>
    /// 账套数据库的DbHelper：服务器和登录信息取自连接配置文件（EncryptHelper.encrypt写入）。
    /// 无参构造连接服务器的master库，带账套名的构造连接该账套库。
    /// </summary>
    public class GraspDBHelper : DbHelper
    {
        /// <summary>
        /// 连接配置文件
        /// </summary>
        public static string SettingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DBConfig.dat");

        public GraspDBHelper()
            : base(GetDBConnStr("master"))
        {
        }

        public GraspDBHelper(string dbName)
            : base(GetDBConnStr(dbName))
        {
        }

        /// <summary>
        /// 账套库的连接字符串
        /// </summary>
        /// <param name="dbName">账套库名</param>
        /// <returns></returns>
        public static string GetDBConnStr(string dbName)
        {
            // The settings file is read and decrypted on every construction, so a changed file
            // applies to the next connection without a restart.
            Dictionary<string, string> settings = EncryptHelper.DecryptSplit(EncryptHelper.Decrypt(SettingsFile));
            string server, user, pwd;
            settings.TryGetValue("Data Source", out server);
            settings.TryGetValue("User ID", out user);
            settings.TryGetValue("Password", out pwd);
            // A missing key leaves its value null, and it is sent on as an empty string rather
            // than null.
            return DBHelper.BuildConnectionString(server ?? "", dbName, user ?? "", pwd ?? "");
        }

        public static DbHelper GetDbHelper(string dbName)
        {
            return new GraspDBHelper(dbName);
        }

        public DataTable ExecuteDataTable(string sql)
        {
            return ExecuteSQL(sql);
        }

        /// <summary>
        /// 执行存储过程，返回结果集和返回值
        /// </summary>
        public DataTable ExecuteProcedureReturnValueAndResult(string procName, out int returnValue)
        {
            return ExecuteProcedureAndReturnValue(procName, out returnValue);
        }

        /// <summary>
        /// 执行存储过程，返回各输出参数的值（以不带@的参数名为键）
        /// </summary>
        public Dictionary<string, object> ExecuteProcedureOutPutValue(string procName)
        {
            IHashObject outputValues;
            ExecuteOutputParameterProcedureAndReturnValue(procName, out outputValues);
            // Keys compare case-insensitively, so "@nLevel" from a procedure can be read as
            // "nlevel".
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, object> output in outputValues)
            {
                // TrimStart removes every leading @. If two names trim to the same key, the later
                // one overwrites the earlier one.
                values[output.Key.TrimStart('@')] = output.Value;
            }
            return values;
        }
    }
}
