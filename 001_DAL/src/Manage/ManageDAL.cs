/*
 * Reads configuration and master data for the POS side from an account database: login users and
 * limits, sysdata values, store and POS tables, store rights, and the retail configuration
 * procedure. Every method opens its own GraspDBHelper built with dbName, except
 * GetPosBingdingInfo, which reads master..GrasPOS through the default helper. GetSysDaya and
 * SetSysData form a read/write pair over sysdata keyed by subName. GetLimitStr turns a missing row
 * into an empty string.
 */
using System.Collections.Generic;
using System.Data;
using DAL.Utils;
namespace DAL.Manage
{
    public class ManageDAL
    {
        /// <summary>
        /// 获取登录用户
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetLoginUser(string dbName)
        {
            // The left join keeps logins with no employee row; for those, efullname and eusercode
            // come back null. The condition where 1 = 1 adds no filter.
            string sql = "select l.*,e.efullname,e.eusercode from loginuser l left join employee e on l.etypeid = e.etypeid where 1 = 1";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取loginlimit表的数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetLoginLimit(string dbName)
        {
            // Returns every LoginLimit row unfiltered; where 1 = 1 is a no-op.
            string sql = "select * from LoginLimit where 1 = 1";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取sysdata表对应参数的数值
        /// </summary>
        /// <param name="subName"></param>
        /// <returns></returns>
        public object GetSysDaya(string dbName, string subName)
        {
            string sql = "select subValue from sysdata where subName = @subname";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@subname", subName);
                DataRow dr = dbHelper.ExecuteFirstRowSQL(sql);
                // A missing subName yields an empty string rather than null. A found row returns
                // subValue as the raw column object, which is DBNull when the column is null.
                return null == dr ? "" : dr["subValue"];
            }
        }
        /// <summary>
        /// 修改sysdata表对应对应参数的数值
        /// </summary>
        /// <param name="subName"></param>
        /// <param name="subValue"></param>
        /// <returns></returns>
        public int SetSysData(string dbName, string subName, string subValue)
        {
            // Only updates. No row is added when subName is absent; all rows sharing that subName
            // receive the value.
            string sql = "update sysdata set subValue = @subvalue where subName = @subname";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@subvalue", subValue);
                dbHelper.AddParameter("@subname", subName);
                return dbHelper.ExecuteNonQuerySQL(sql);
            }
        }
        /// <summary>
        /// 获取参数
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="cmode"></param>
        /// <param name="retailTypeid"></param>
        /// <param name="operatoID"></param>
        /// <returns></returns>
        public Dictionary<string, object> GetRetailConfig(string dbName, string cmode, string retailTypeid, string operatoID)
        {
            // These locals only seed the output parameters. They are passed by value, so they keep
            // these initial values after the call.
            string typeid = "";
            string typeName = "";
            decimal lowLimitDiscount = 0;
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@cmode", cmode);
                dbHelper.AddParameter("@szRETAILTYPEID", retailTypeid);
                dbHelper.AddParameter("@OperatorID", operatoID);
                dbHelper.AddOutputParameter("@szTypeid", typeid);
                dbHelper.AddOutputParameter("@szTypeName", typeName);
                dbHelper.AddOutputParameter("@szLowLimitDiscount", lowLimitDiscount);
                // The procedure's output values come back only in the dictionary that
                // ExecuteProcedureOutPutValue returns.
                return dbHelper.ExecuteProcedureOutPutValue("p_hh_GetRetailConfig");
            }
        }
        /// <summary>
        /// 获取DitDefFomat 参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetDitDefFomat(string dbName)
        {
            string sql = "SELECT DitId,DitDefName,DitDefValue FROM DitDefFomat";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取menInfo表数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetMenInfo(string dbName)
        {
            // Like GetPosInfo, GetAllSysData and GetAllSysCon below, this returns every row of the
            // table unfiltered.
            string sql = "select * from MENINFO where 1 = 1";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取posinfo表数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetPosInfo(string dbName)
        {
            string sql = "select * from POSINFO where 1 = 1";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取获取所有的sysdata表数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetAllSysData(string dbName)
        {
            string sql = "select * from SYSDATA where 1 = 1";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取获取所有的syscon表数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetAllSysCon(string dbName)
        {
            string sql = "select * from SYSCON where 1 = 1";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                return dbHelper.ExecuteDataTable(sql);
            }
        }

        /// <summary>
        /// 获取POS机的绑定信息
        /// </summary>
        /// <param name="posName"></param>
        /// <returns></returns>
        public DataTable GetPosBingdingInfo(string dbName, string posName)
        {
            // GrasPOS lives in master, so the helper is built without dbName. The account name is
            // matched here as a column value.
            string sql = "select * from master..GrasPOS  where DBName = @dbname and POSNAME = @posname";
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                dbHelper.AddParameter("@dbname", dbName);
                dbHelper.AddParameter("@posname", posName);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取门市权限
        /// </summary>
        /// <param name="type"></param>
        /// <param name="menID"></param>
        /// <returns></returns>
        public DataTable GetMDRight(string dbName,string type, string menID)
        {
            // type chooses the table: "p" gives T_MD_PRIGHT, "b" gives T_MD_BRIGHT, and any other
            // value, including null or empty, gives T_MD_ARIGHT. Only these three fixed names can
            // reach the SQL text.
            string table = type == "p" ? "T_MD_PRIGHT" : type == "b" ? "T_MD_BRIGHT" : "T_MD_ARIGHT";
            // Returns the store's rows whose RState is 1 or 2.
            string sql = @"select * from " + table + " where MenID = @menid and RState IN ( 1, 2 )";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@menid", menID);
                return dbHelper.ExecuteDataTable(sql);
            }
        }

        public string GetLimitStr(string dbName, string operatorid)
        {
            string sql = "SELECT loginlimit FROM dbo.LoginLimit where etypeid = @etypeid";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@etypeid", operatorid);
                DataRow dr = dbHelper.ExecuteFirstRowSQL(sql);
                // No row gives an empty string, and a null loginlimit also gives an empty string,
                // because DBNull.ToString returns "".
                if (dr != null)
                {
                    return dr["loginlimit"].ToString();
                }
            }
            return "";
        }
    }
}
