/*
 * Reads and writes store-side configuration for one account set, named by dbName, through a static
 * ManageDAL. Every method wraps its data-layer calls in try/catch and returns a hash object
 * carrying Numeric.ERROR_CODE and Numeric.ERROR_MSG. Failures return NUM3 with the exception text,
 * and success returns NUM0 with an empty message. Results go back under fixed keys such as
 * "lists", "sysdata", "subvalue" and "config". AccountDLL uses GetSysDaya to read TRADEVERSION,
 * versionno and DBVersion before binding, and CheckLimit hands permission decisions to LimitUtils.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Script;
using System.Data;
using DLL.Utils;

namespace DLL.Manage
{
    public class ManageDLL
    {
        /// <summary>
        /// Every method below reaches the database through this one static instance.
        /// </summary>
        private static DAL.Manage.ManageDAL dal = new DAL.Manage.ManageDAL();


        /// <summary>
        /// 获取收银员信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public static IHashObject GetLoginUser(string dbName)
        {
            IHashObject ret = new HashObject();
            try
            {
                // These are two separate queries. If the second throws, the first table is dropped
                // and only the error is returned.
                DataTable dt = dal.GetLoginUser(dbName);
                DataTable dtLimit = dal.GetLoginLimit(dbName);
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["loginuser"] = dt;
                ret["loginlimit"] = dtLimit;
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }


        /// <summary>
        /// 取参数
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="subName"></param>
        /// <returns></returns>
        public static IHashObject GetSysDaya(string dbName, string subName)
        {
            IHashObject ret = new HashObject();
            // Starts as an empty string but is overwritten by whatever object the data layer
            // returns. That value is stored unchanged under "subvalue", and callers convert it
            // with GetValue and a default.
            object dt = "";
            try
            {
                dt = dal.GetSysDaya(dbName, subName);
            }
            catch (Exception ex)
            {
                // On failure "subvalue" is never set, so readers such as AccountDLL.CheckVer fall
                // back to their defaults; for example, the version string becomes empty.
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
            
            ret[Numeric.ERROR_CODE] = Numeric.NUM0;
            ret[Numeric.ERROR_MSG] = "";
            ret["subvalue"] = dt;
            return ret;
        }

        /// <summary>
        /// 修改参数
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="subName"></param>
        /// <returns></returns>
        public static IHashObject SetSysData(string dbName, string subName, string subValue)
        {
            IHashObject ret = new HashObject();
            int c = 0;
            try
            {
                // Only -1 from the data layer is a SQL failure (NUM500); any other count,
                // including 0 rows changed, is reported as success.
                c = dal.SetSysData(dbName, subName, subValue);
            }
            catch (Exception ex) 
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
            if (c == -1)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM500;
                ret[Numeric.ERROR_MSG] = "sql excute error";
                return ret;
            }
            ret[Numeric.ERROR_CODE] = Numeric.NUM0;
            ret[Numeric.ERROR_MSG] = "";
            return ret;
        }


        /// <summary>
        /// 获取零售配置信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="cmode"></param>
        /// <param name="retailTypeid"></param>
        /// <returns></returns>
        public static IHashObject GetRetailConfig(string dbName, string cmode, string retailTypeid, string operatoID)
        {
            IHashObject ret = new HashObject();
            Dictionary<string, object> htable = new Dictionary<string, object>();
            try
            {
                // The data layer returns settings keyed by names such as "szTypeid". Only three of
                // them are copied out below, as strings under shorter keys.
                htable = dal.GetRetailConfig(dbName, cmode, retailTypeid, operatoID);
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
            
            ret[Numeric.ERROR_CODE] = Numeric.NUM0;
            ret[Numeric.ERROR_MSG] = "";
            IHashObject cfgHo = new HashObject();
            // Reading htable throws KeyNotFoundException if a key is missing, and that happens
            // outside the try.
            cfgHo["typeid"] = htable["szTypeid"].ToString();
            cfgHo["typename"] = htable["szTypeName"].ToString();
            cfgHo["lowlimitdiscount"] = htable["szLowLimitDiscount"].ToString();
            // The three values sit in a nested hash under "config", not at the top level of the
            // result.
            ret["config"] = cfgHo;
            return ret;
        }


        /// <summary>
        /// 获取系统档案配置信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public static IHashObject GetDitDefFomat(string dbName)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Whatever table the data layer returns, even an empty one, goes under "lists"
                // with code NUM0; no not-found message is produced, unlike in AccountDLL.GetMen.
                DataTable dt = dal.GetDitDefFomat(dbName);
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["lists"] = dt;
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }


        /// <summary>
        /// 获取门店信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public static IHashObject GetMenInfo(string dbName)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Same pattern as GetDitDefFomat: one query, with the table returned under "lists"
                // as is.
                DataTable dt = dal.GetMenInfo(dbName);
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["lists"] = dt;
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 绑定的POS列表
        /// </summary>
        /// <returns></returns>
        public static IHashObject GetPosInfo(string dbName)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Returns the whole list of bound POS entries. AccountDLL.CheckPosExsist tests a
                // single name through its own data-layer call instead.
                DataTable dt = dal.GetPosInfo(dbName);
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["lists"] = dt;
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        ///获取所有参数
        /// </summary>
        /// <returns></returns>
        public static IHashObject GetAllSysData(string dbName)
        {
            IHashObject ret = new HashObject();
            try
            {
                // The full parameter table goes under "sysdata"; single parameters are read
                // through GetSysDaya instead.
                DataTable dt = dal.GetAllSysData(dbName);
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["sysdata"] = dt;
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }


        /// <summary>
        ///获取所有参数
        /// </summary>
        /// <returns></returns>
        public static IHashObject GetAllSysCon(string dbName)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Uses the same "sysdata" key as GetAllSysData but a different data-layer query
                // (GetAllSysCon).
                DataTable dt = dal.GetAllSysCon(dbName);
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["sysdata"] = dt;
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 获取POS的绑定门店信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="posName"></param>
        /// <returns></returns>
        public static IHashObject GetPosBingdingInfo(string dbName, string posName)
        {
            IHashObject ret = new HashObject();
            try
            {
                // posName narrows the query to one POS. If nothing matches, the data layer's
                // result is still returned with code NUM0.
                DataTable dt = dal.GetPosBingdingInfo(dbName,posName);
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["lists"] = dt;
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }


        /// <summary>
        /// 门店权限
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="menID"></param>
        /// <returns></returns>
        public static IHashObject GetMDRight(string dbName, string menID)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Three queries on the same store, told apart by the literal kinds "p", "b" and
                // "a". Each table goes under its own md_ key, and if any one query throws, all
                // three are dropped.
                DataTable dtPright = dal.GetMDRight(dbName, "p",menID);
                DataTable dtBright = dal.GetMDRight(dbName, "b", menID);
                DataTable dtAright = dal.GetMDRight(dbName, "a", menID);
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["md_pright"] = dtPright;
                ret["md_bright"] = dtBright;
                ret["md_aright"] = dtAright;
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 收银员权限检查
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="operatorid"></param>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static IHashObject CheckLimit(string dbName,string operatorid,int vchtype)
        {
            IHashObject ret = new HashObject();
            try
            {
                // LimitUtils.GetInstance gets the operator id and the permission string read for
                // that operator, and CheckMenuLimit decides for vchtype. A false result returns
                // 10008, while an exception anywhere, including the lookup, returns NUM3.
                if (!LimitUtils.GetInstance(operatorid, dal.GetLimitStr(dbName, operatorid)).CheckMenuLimit(vchtype))
                {
                    ret[Numeric.ERROR_CODE] = 10008;
                    ret[Numeric.ERROR_MSG] = "没有该功能的权限";
                    return ret;
                }
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }
    }
}
