/*
 * Wraps a static account data-access object and the PosDog helpers so that each public method
 * returns a hash object with Numeric.ERROR_CODE and Numeric.ERROR_MSG. Most methods that call the
 * database or PosDog catch exceptions and turn them into Numeric.NUM3 with the exception text.
 * Binding first reads the account set's TRADEVERSION parameter through ManageDLL.GetSysDaya and
 * runs CheckVer. It then hands the request to PosDog.Bind and creates the token table when that
 * call reports code 0. Login requires the POS to still be bound, then settles on one employee row
 * for the requested store. Tokens are read into Utils.Token objects and written back through the
 * same data layer.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Script;
using System.Data;
using System.Security.Cryptography;
using DLL.Utils;

namespace DLL.Manage
{
    public class AccountDLL
    {
        /// <summary>
        /// One static instance, created when the class is first used; every method below reaches
        /// the database through it.
        /// </summary>
        private static DAL.Manage.AccountDAL dal = new DAL.Manage.AccountDAL();

        /// <summary>
        /// 获取账套
        /// </summary>
        /// <returns></returns>
        public static IHashObject GetZt(string dogNo)
        {
            // On success the rows go under "lists" with code NUM0. An empty result also gets NUM0
            // but carries a not-found message and no "lists" key, so callers must check the
            // message or the key, not only the code.
            IHashObject ret = new HashObject();
            DataTable dt = new DataTable();
            try
            {
                bool isFail = false;
                // isFail is set by the data layer through ref and is tested before any row checks,
                // because a failed dog-number lookup has its own error code.
                dt = dal.GetZt(dogNo, ref isFail);
                if (isFail)
                {
                    // ERROR_BIND_DOG_NO tells the client to enter the back-office dog number,
                    // separate from the not-found case below.
                    ret[Numeric.ERROR_CODE] = Numeric.ERROR_BIND_DOG_NO;
                    ret[Numeric.ERROR_MSG] = "请输入后台软件狗号！";
                    return ret;
                }
            }
            catch (Exception e)
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = e.Message;
                return ret;
            }
            if (dt == null)
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "未查询到账套信息！";
                return ret;
            }
            // A table with zero rows is treated like a null table: code NUM0, not-found message,
            // no "lists".
            if (dt == null || dt.Rows.Count == (int)Numeric.NUM0)
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "未查询到账套信息！";
                return ret;
            }
            ret[Numeric.ERROR_CODE] = (int)Numeric.NUM0;
            ret[Numeric.ERROR_MSG] = "";
            ret["lists"] = dt;
            return ret;
        }


        /// <summary>
        /// 版本信息
        /// </summary>
        /// <returns></returns>
        public static IHashObject GetVer()
        {
            HashObject ret = new HashObject();
           
            // CheckVer compares the last seven characters of Ver_Detail against the account set's
            // "versionno" parameter.
            ret["appver"] = Utils.AppUtils.Ver_App;
            ret["serverver"] = Utils.AppUtils.Ver_Detail;

            return ret;
        }

        /// <summary>
        /// 获取门店信息
        /// </summary>
        /// <returns></returns>
        public static IHashObject GetMen(string dbName)
        {
            IHashObject ret = new HashObject();
            DataTable dt = new DataTable();
            try
            {
                dt = dal.GetMen(dbName);
            }
            catch (Exception e)
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = e.Message;
                return ret;
            }
            if (dt == null)
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "未查询到门店信息！";
                return ret;
            }
            if (dt == null || dt.Rows.Count == (int)Numeric.NUM0)
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "未查询到门店信息！";
                return ret;
            }
            ret[Numeric.ERROR_CODE] = (int)Numeric.NUM0;
            ret[Numeric.ERROR_MSG] = "";
            ret["lists"] = dt;
            return ret;
        }
        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="posInfo"></param>
        /// <returns></returns>
        public static IHashObject Bingding(IHashObject posInfo)
        {
            IHashObject ret = new HashObject();
            // The account set must report TRADEVERSION 0. If GetSysDaya failed and set no
            // "subvalue", the default 0 lets this check pass.
            if (ManageDLL.GetSysDaya(posInfo.GetValue<string>("dbname"), "TRADEVERSION").GetValue<int>("subvalue", 0) != Numeric.Const_0)
            {
                ret[Numeric.ERROR_CODE] = 10006;
                ret[Numeric.ERROR_MSG] = "对不起，管家婆辉煌移动POS暂不支持连接轻行业版本！";
                return ret;
            }
            // A nonzero "errorcode" from CheckVer is returned unchanged, so its version message
            // reaches the caller directly.
            IHashObject versionCheckResult = CheckVer(posInfo.GetValue<string>("dbname"));
            if (versionCheckResult.GetValue<int>("errorcode") != Numeric.Const_0)
                return versionCheckResult;


            // ret is replaced by PosDog.Bind's own hash, which carries "code" and "msg"; the
            // fields set below are added to that object.
            ret = DLL.Utils.PosDog.Bind(posInfo);
            if (ret.GetValue<int>("code") == Numeric.Const_0)
            {
                // The token table is created only when Bind returns code 0.
                dal.CreateTokenTable();
            }
            // Maps PosDog codes: any positive code becomes NUM0, and zero or negative codes pass
            // through. For example, code 5 becomes NUM0 and code -2 stays -2.
            ret[Numeric.ERROR_CODE] = ret.GetValue<int>("code", 0) > 0 ? (int)Numeric.NUM0 : ret.GetValue<int>("code", 0);
            ret[Numeric.ERROR_MSG] = ret.GetValue<string>("msg", "");
            // The text moves from "msg" into ERROR_MSG and "msg" is removed; "code" stays in the
            // result.
            ret.Remove("msg");
            // Set to false on every path that gets this far.
            ret["isyanshi"] = false;

           


            return ret;
        }

        /// <summary>
        /// 解除绑定
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="posName"></param>
        /// <param name="menid"></param>
        /// <returns></returns>
        public static IHashObject UnBingding(string dbName,string posName,int menid)
        {
            IHashObject ret = new HashObject();
            // Uses the same code mapping as Bingding. No TRADEVERSION or version check is made
            // before unbinding.
            ret = DLL.Utils.PosDog.UnBind(dbName, posName, menid);

            ret[Numeric.ERROR_CODE] = ret.GetValue<int>("code", 0) > (int)Numeric.NUM0 ? (int)Numeric.NUM0 : ret.GetValue<int>("code", 0);
            ret[Numeric.ERROR_MSG] = ret.GetValue<string>("msg", "");
            ret.Remove("msg");
            
            return ret;
        }
        /// <summary>
        /// 版本校验
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public static IHashObject CheckVer(string dbName)
        {
            IHashObject ret = new HashObject();
            // Both parameters are read as strings with an empty default. A failed lookup leaves
            // verNo empty, so it fails the first prefix test.
            IHashObject verNoHo = ManageDLL.GetSysDaya(dbName, "versionno");
            IHashObject dbVerHo = ManageDLL.GetSysDaya(dbName, "DBVersion");
            string verNo = verNoHo.GetValue<string>("subvalue", "");
            string dbVer = dbVerHo.GetValue<string>("subvalue", "");
            // Checks go from broad to narrow: the "GRASP" prefix, then "GRASP2HH", then the
            // version suffix. Each has its own message, but all use code 10006.
            if (!verNo.StartsWith("GRASP"))
            {
                ret[Numeric.ERROR_CODE] = 10006;
                ret[Numeric.ERROR_MSG] = "您连接的不是辉煌系列的数据库！";
                return ret;
            }
            if (!verNo.StartsWith("GRASP2HH"))
            {
                ret[Numeric.ERROR_CODE] = 10006;
                ret[Numeric.ERROR_MSG] = "对不起，只能登录管家婆辉煌ⅡTOP系列的账套！";
                return ret;
            }
            // Substring needs Ver_Detail to be at least seven characters long, and any exception
            // here is not caught. For example, if Ver_Detail ended in "1234567", verNo must also
            // end in "1234567".
            string ver = DLL.Utils.AppUtils.Ver_Detail.Substring(DLL.Utils.AppUtils.Ver_Detail.Length - 7);
            if ((!verNo.EndsWith(ver)) && (!verNo.EndsWith(ver)))
            {
                ret[Numeric.ERROR_CODE] = 10006;
                ret[Numeric.ERROR_MSG] = "不能连接该版本账套，请先升级账套！";
                return ret;
            }

            ret[Numeric.ERROR_CODE] = (int)Numeric.NUM0;
            ret[Numeric.ERROR_MSG] = "";
            return ret;
        }
        /// <summary>
        /// 正常登录检测
        /// </summary>
        /// <returns></returns>
        public static IHashObject PosCheck(IHashObject posInfo)
        {
            IHashObject ret = new HashObject();

            // Positive PosDog codes become NUM0 and others pass through, as in Bingding; the text
            // moves from "msg" to ERROR_MSG.
            ret = DLL.Utils.PosDog.Check(posInfo);
            ret[Numeric.ERROR_CODE] = ret.GetValue<int>("code", 0) > (int)Numeric.NUM0 ? (int)Numeric.NUM0 : ret.GetValue<int>("code", 0);
            ret[Numeric.ERROR_MSG] = ret.GetValue<string>("msg", "");
            ret.Remove("msg");
            ret.Remove("msg");
            return ret;
        }

        /// <summary>
        /// 保存POSDOG
        /// </summary>
        /// <returns></returns>
        public static IHashObject SavePosDog(string dogNo)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Any exception from PosDog.SavePosDog becomes NUM3 with its message; on success
                // the code is Numeric.Const_0.
                Utils.PosDog.SavePosDog(dogNo);
                ret[Numeric.ERROR_CODE] = Numeric.Const_0;
                ret[Numeric.ERROR_MSG] = "";
                return ret;
            }
            catch (Exception e)
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = e.Message;
                return ret;
            }
        }
        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="menid"></param>
        /// <param name="menName"></param>
        /// <param name="posName"></param>
        /// <param name="dogno"></param>
        /// <param name="uniqKey"></param>
        /// <returns></returns>
        [Obsolete]
        public static IHashObject Bingding(string dbName, int menid, string menName, string posName, string dogno, string uniqKey)
        {
            IHashObject ret = new HashObject();
            // A null or empty dbName returns NUM2 before any database call.
            if (string.IsNullOrEmpty(dbName) || string.IsNullOrEmpty(dbName) || string.IsNullOrEmpty(dbName) || string.IsNullOrEmpty(dbName) || string.IsNullOrEmpty(dbName) || string.IsNullOrEmpty(dbName))
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM2;
                ret[Numeric.ERROR_MSG] = "请求参数错误!";
                return ret;
            }
            // c stays 0 unless dal.Bingding runs. Only -1 counts as a SQL failure (NUM500), so any
            // other value, including 0, is reported as success.
            int c = 0;
            try
            {
                if (ManageDLL.GetSysDaya(dbName, "TRADEVERSION").GetValue<int>("subvalue", 0) != Numeric.Const_0)
                {
                    ret[Numeric.ERROR_CODE] = 10006;
                    ret[Numeric.ERROR_MSG] = "目前只支持辉煌版！";
                    return ret;
                }
                // A POS name already present for this account set is refused with 10001 before any
                // insert.
                if (CheckPosExsist(dbName, posName))
                {
                    ret[Numeric.ERROR_CODE] = 10001;
                    ret[Numeric.ERROR_MSG] = "the posname is already binding!";
                    return ret;
                }
                c = dal.Bingding(dbName, menid, menName, posName, dogno, uniqKey);
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
            if (c == -1)
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM500;
                ret[Numeric.ERROR_MSG] = "sql excute error";
                return ret;
            }
            ret[Numeric.ERROR_CODE] = (int)Numeric.NUM0;
            ret[Numeric.ERROR_MSG] = "";
            return ret;
        }


        /// <summary>
        /// 是否已经绑定
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="posName"></param>
        /// <returns></returns>
        public static bool CheckPosExsist(string dbName, string posName)
        {
            // Existence depends only on whether the data layer returns null; any non-null result
            // counts as bound.
            if (dal.CheckPosExsist(dbName, posName) == null)
                return false;
            return true;
        }
        /// <summary>
        /// 账套是否存在
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public static bool CheckZtExsist(string dbName)
        {
            // Same null test as CheckPosExsist, applied to the account set itself.
            if (dal.CheckZtExsist(dbName) == null)
                return false;
            return true;
        }
        /// <summary>
        /// 是否过期
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public static bool CheckOutDate(string dbName)
        {
            // Returns true when no row comes back or when "cnt" is at most Numeric.NUM300; it
            // returns false only when "cnt" is greater.
            DataRow dr = dal.CheckOutDate(dbName);
            if (dr == null)
                return true;
            if (Convert.ToInt32(dr["cnt"]) > (int)Numeric.NUM300)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 登录校验
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="etypeid"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static IHashObject Login(string dbName, string etypeid, string password, string posName,string savemenid)
        {
            IHashObject ret = new HashObject();
            // Only dbName and etypeid are required; an empty password is passed on to the data
            // layer.
            if (string.IsNullOrEmpty(dbName) || string.IsNullOrEmpty(etypeid) )
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM2;
                ret[Numeric.ERROR_MSG] = "请输入用户名！";
                return ret;
            }
            // Code -909 separates an unbound POS from a credential failure (NUM4), and it is
            // checked before any login query.
            if (!CheckPosExsist(dbName, posName))
            {
                ret[Numeric.ERROR_CODE] = -909;
                ret[Numeric.ERROR_MSG] = "POS已经解绑，请重新配置！";
                return ret;
            }
            
            DataTable dt = null;
            int n = 0;
            try
            {
                dt = dal.Login(dbName, etypeid, password, savemenid);
                if (dt == null || dt.Rows.Count == (int)Numeric.NUM0)
                {
                    ret[Numeric.ERROR_CODE] = (int)Numeric.NUM4;
                    ret[Numeric.ERROR_MSG] = "用户名或密码不正确！";
                    return ret;
                }
                // When several rows come back, the last row whose "savemenid" equals the requested
                // store id is chosen, and more than one match returns NUM6. For example, with rows
                // for stores "2" and "5" and savemenid "5", n is 1, nn is 1, and login goes on
                // with row 1.
                if (dt.Rows.Count > 1)
                {
                    int nn = 0;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i]["savemenid"].ToString() == savemenid)
                        {
                            n = i;
                            nn++;
                            
                        }
                    }
                    if (nn > 1)
                    {
                        ret[Numeric.ERROR_CODE] = (int)Numeric.NUM6;
                        ret[Numeric.ERROR_MSG] = "该名称包含多个职员，请使用编号登录！";
                        return ret;
                    }

                }
                // Also covers the single-row case and the case where no row matched: n is still 0,
                // so row 0 must belong to the requested store or the result is 10008.
                if (dt.Rows[n]["savemenid"].ToString() != savemenid)
                {
                    ret[Numeric.ERROR_CODE] = 10008;
                    ret[Numeric.ERROR_MSG] = "该职员不属于当前门店，不能登录！";
                    return ret;
                }
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = (int)Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
            ret[Numeric.ERROR_CODE] = (int)Numeric.NUM0;
            ret[Numeric.ERROR_MSG] = "";
            // dt is non-null here, because every path that left it null or empty has already
            // returned.
            ret["etypeid"] = dt.Rows[n]["etypeid"].ToString();
            
            return ret;
        }


        /// <summary>
        /// 获取Token
        /// </summary>
        /// <param name="signToken"></param>
        /// <returns></returns>
        public static Utils.Token GetToken(string signToken)
        {
            // Returns null when no row matches signToken. There is no try here, so
            // Convert.ToDateTime on "expiretime" throws to the caller if the value cannot be
            // converted.
            DataRow dr = dal.GetToken(signToken);
            if (dr == null)
                return null;
            Utils.Token model = new Utils.Token();
            model.Etypeid = dr["etypeid"].ToString();
            model.SignToken = dr["signtoken"].ToString();
            model.ExpireTime = Convert.ToDateTime(dr["expiretime"]);
            model.DbName = dr["dbname"].ToString();
            model.MenID = dr["menid"].ToString();
            model.PosName = dr["posname"].ToString();
            return model;
        }

        /// <summary>
        /// 更新Token
        /// </summary>
        public static void UpdateToken(string signtoken, string oldSignToken, string etypeid, string expiretime, string dbName, string menID, string posName)
        {
            // Values go straight to the data layer with no try, so database exceptions reach the
            // caller; expiretime stays a string at this level.
            dal.UpdateToken(signtoken, oldSignToken, etypeid, expiretime, dbName, menID, posName);
        }
    }
}
