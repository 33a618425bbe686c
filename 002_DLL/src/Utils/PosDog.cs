/*
 * Links POS registration between the dongle licensing service and the master database. Bind and
 * Check forward to DogService and report its code and message as code and msg, where 0 or more
 * means success. Bind also records the binding through AccountDAL once the service agrees. UnBind
 * and SavePosDog work directly on master tables through a parameterless GraspDBHelper. Only UnBind
 * catches exceptions; the other methods let them reach the caller.
 */
using System;
using Carpa.Web.Script;
using DAL.Manage;
using DAL.Utils;
using PosDogService;

namespace DLL.Utils
{
    /// <summary>
    /// POS与加密狗授权；结果含code（大于等于0为成功）和msg
    /// </summary>
    public static class PosDog
    {
        /// <summary>
        /// Shared by all calls, and used only by Bind.
        /// </summary>
        private static AccountDAL dal = new AccountDAL();

        /// <summary>
        /// 绑定POS：先向加密狗申请授权，授权后才写入绑定
        /// </summary>
        /// <param name="posInfo">dbname、menid、menname、posname、dogno、guid等</param>
        /// <returns></returns>
        public static IHashObject Bind(IHashObject posInfo)
        {
            IHashObject ret = new HashObject();
            string msg;
            int code = DogService.Bind(posInfo.GetValue<string>("dogno"), posInfo.GetValue<string>("dbname"),
                posInfo.GetValue<string>("posname"), posInfo.GetValue<string>("guid"), out msg);
            // The local binding is written only when the service returns a non-negative code. A
            // refused licence therefore writes nothing here, and the service's code and message
            // are returned either way.
            if (code >= 0)
            {
                dal.Bingding(posInfo.GetValue<string>("dbname"), posInfo.GetValue<int>("menid"), posInfo.GetValue<string>("menname"),
                    posInfo.GetValue<string>("posname"), posInfo.GetValue<string>("dogno"), posInfo.GetValue<string>("guid"));
            }
            ret["code"] = code;
            ret["msg"] = msg;
            return ret;
        }

        /// <summary>
        /// 解除绑定：删除master..GrasPOS中的绑定
        /// </summary>
        /// <param name="dbName">账套名</param>
        /// <param name="posName">POS机名称</param>
        /// <param name="menid">门店id</param>
        /// <returns></returns>
        public static IHashObject UnBind(string dbName, string posName, int menid)
        {
            IHashObject ret = new HashObject();
            // All three values are bound as parameters. A row is removed only when database, POS
            // name and store id all match.
            string sql = "DELETE FROM master..GrasPOS WHERE DBName = @dbname AND POSNAME = @posname AND MenID = @menid";
            try
            {
                using (GraspDBHelper dbHelper = new GraspDBHelper())
                {
                    dbHelper.AddParameter("@dbname", dbName);
                    dbHelper.AddParameter("@posname", posName);
                    dbHelper.AddParameter("@menid", menid);
                    // On success code holds ExecuteNonQuerySQL's return value, and on failure
                    // -500. Negative codes mark errors just as in Bind and Check.
                    ret["code"] = dbHelper.ExecuteNonQuerySQL(sql);
                    ret["msg"] = "";
                }
            }
            catch (Exception ex)
            {
                ret["code"] = -Numeric.NUM500;
                ret["msg"] = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// 正常登录检测：检查POS的加密狗授权
        /// </summary>
        /// <param name="posInfo">dbname、posname、dogno、guid等</param>
        /// <returns></returns>
        public static IHashObject Check(IHashObject posInfo)
        {
            IHashObject ret = new HashObject();
            string msg;
            // No try here: a service exception goes straight to the caller.
            ret["code"] = DogService.Check(posInfo.GetValue<string>("dogno"), posInfo.GetValue<string>("dbname"),
                posInfo.GetValue<string>("posname"), posInfo.GetValue<string>("guid"), out msg);
            ret["msg"] = msg;
            return ret;
        }

        /// <summary>
        /// 保存后台软件狗号到master..GraspDog
        /// </summary>
        /// <param name="dogNo">狗号</param>
        public static void SavePosDog(string dogNo)
        {
            // The existence check means repeated calls with the same number insert it only once.
            string sql = "IF NOT EXISTS (SELECT 1 FROM master..GraspDog WHERE DogNo = @dogno) INSERT INTO master..GraspDog(DogNo) VALUES(@dogno)";
            // The parameterless GraspDBHelper connects to master.
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                dbHelper.AddParameter("@dogno", dogNo);
                dbHelper.ExecuteNonQuerySQL(sql);
            }
        }
    }
}
