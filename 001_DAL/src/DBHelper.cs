/*
 * Builds SQL Server connection strings and uses them to probe a server, list its databases and
 * name the local instance. The two BuildConnectionString overloads produce either Windows
 * integrated security or a user ID and password login. OpenConnection picks between them and
 * counts rows in master's sysobjects to decide success. GetDatabaseList works through SQL Server
 * Management Objects, and GetLocalServerName reads a parameterless Server. These three methods
 * turn the errors they catch into false, an empty or partial list, or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.SqlClient;
using System.Data;

using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;



namespace DAL
{
    static class DBHelper
    {
        /// <summary>
        /// A timeout of 0 leaves ConnectTimeout at the builder's default. Any other value, such as
        /// the 30 passed by OpenConnection, is set in seconds.
        /// </summary>
        public static string BuildConnectionString(string server, string initialCatalog, int timeout = 0)
        {
            SqlConnectionStringBuilder info = new SqlConnectionStringBuilder();
            info.InitialCatalog = initialCatalog;
            info.DataSource = server;
            if (timeout != 0)
            {
                info.ConnectTimeout = timeout;
            }
            info.IntegratedSecurity = true;
            return info.ConnectionString;
        }

        /// <summary>
        /// Only the exact empty string for userID short-circuits to string.Empty. The password is
        /// not checked, so an empty pwd still produces a string.
        /// </summary>
        public static string BuildConnectionString(string server, string initialCatalog, string userID, string pwd, int timeout = 0)
        {
            if (userID == "")
            {
                return string.Empty;
            }
            SqlConnectionStringBuilder info = new SqlConnectionStringBuilder();
            info.InitialCatalog = initialCatalog;
            info.DataSource = server;
            info.UserID = userID;
            info.Password = pwd;
            if (timeout != 0)
            {
                info.ConnectTimeout = timeout;
            }
            info.IntegratedSecurity = false;
            return info.ConnectionString;
        }

        /// <summary>
        /// 打开数据库报表连接
        /// </summary>
        /// <param name="sLocalServer">服务器名称</param>
        /// <returns></returns> 
        public static bool OpenConnection(string sLocalServer)
        {
            return OpenConnection(sLocalServer, "", "");
        }

        /// <summary>
        /// 打开数据库报表连接
        /// </summary>
        /// <param name="sLocalServer">服务器名称</param>
        /// <param name="sUserName">登陆帐户</param>
        /// <param name="sPwd">登陆密码</param>
        /// <returns></returns> 
        public static bool OpenConnection(string sLocalServer, string sUserName, string sPwd)
        {
            bool vbOK = false;
            string sLocalCatalog = "master";
            string connectionString = "";
            // Integrated security is used only when both name and password are empty. An empty
            // user with a non-empty password goes to the second overload, which returns
            // string.Empty, so false is returned below.
            if (sUserName == "" && sPwd == "")
            {
                connectionString = DBHelper.BuildConnectionString(sLocalServer, sLocalCatalog, 30);
            }
            else
            {
                connectionString = DBHelper.BuildConnectionString(sLocalServer, sLocalCatalog, sUserName, sPwd, 30);
            }
            // A user ID left empty gives no connection string, so there is nothing to open.
            if (connectionString == string.Empty)
            {
                return false;
            }

            // Only SqlException is caught. Other exceptions raised while opening or querying reach
            // the caller.
            try
            {
                object sqlReturn = null;
                SqlConnection oLocalConnection = new SqlConnection();
                oLocalConnection.ConnectionString = connectionString;
                oLocalConnection.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = oLocalConnection;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "select count(0) from sysobjects";
                sqlReturn = cmd.ExecuteScalar();
                oLocalConnection.Close();

                // A non-null, positive row count counts as success. A zero count gives false, the
                // same result as a failed login.
                if (sqlReturn != null && Convert.ToInt16(sqlReturn) > 0)
                {
                    vbOK = true;
                    return vbOK;
                }
                else
                {
                    return false;
                }
            }
            catch (SqlException)
            {
                return false;

            }
        }

        /// <summary>
        /// 获取数据库列表
        /// </summary>
        /// <param name="sqlConnectionStr">数据库连接字符串</param>
        /// <returns></returns>
        public static List<string> GetDatabaseList(string sqlConnectionStr)
        {
            List<string> dmds = new List<string>();

            using (SqlConnection con = new SqlConnection(sqlConnectionStr))
            {
                try
                {
                    ServerConnection serverConn = new ServerConnection(con);
                    Server srv = new Server(serverConn);
                    foreach (Database db in srv.Databases)
                    {
                        // System databases and the two report server databases are left out by
                        // exact, case-sensitive name comparison.
                        if (!(db.Name == "master" || db.Name == "tempdb" || db.Name == "model" || db.Name == "msdb" || db.Name == "ReportServer" || db.Name == "ReportServerTempDB"))
                        {
                            dmds.Add(db.Name);
                        }
                    }
                    return dmds;
                }
                catch (Exception)
                { return dmds; }
            }

        }

        /// <summary>
        /// 获取本地连接Sql的组合ip或名称
        /// </summary>
        /// <returns></returns>
        public static string GetLocalServerName()
        {
            string serverName = string.Empty;
            try
            {
                // When InstanceName is empty, the result ends in a bare backslash after the server
                // name.
                Server server = new Server();
                // The result is the server name and instance name joined by a backslash. On
                // error an empty string is returned.
                serverName = server.Name + "\\" + server.InstanceName;
                return serverName;
            }
            catch (Exception)
            {
                return serverName;
            }
        }

    }
}
