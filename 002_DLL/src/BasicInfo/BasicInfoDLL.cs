/*
 * Wraps a shared BasicInfoDAL instance and turns each result table into an IHashObject reply with
 * errorcode and errormsg keys. Every public method forwards its arguments to the matching DAL
 * method. Any exception becomes errorcode 3 with the exception message, and a null table becomes
 * errorcode 0 with "result empty". Five methods (GetBaseInfo outside four cMode values, and the
 * four GetPtype methods) first ask the DAL for a total count, trim or reject the page against it,
 * and reply with lists, totalcount and hasnext. GetPosList and GetGoodsStocks page a fully loaded
 * table in memory through TablePagerData.GetPagerTable; the remaining methods return the table as
 * lists.
 */
using System;
using System.Data;
using Carpa.Web.Script;
using DLL.Utils;

namespace DLL.BasicInfo
{
    /// <summary>
    /// 基础信息
    /// </summary>
    public class BasicInfoDLL
    {
        /// <summary>
        /// Static, so one DAL instance serves every method and every caller of this class; nothing
        /// here replaces it.
        /// </summary>
        private static DAL.BasicInfo.BasicInfoDAL dal = new DAL.BasicInfo.BasicInfoDAL();

        /// <summary>
        /// Quotes a column name for a DataView RowFilter expression by wrapping it in square
        /// brackets and escaping backslash and closing bracket with a backslash. Backslash is
        /// escaped first so the added escapes are not doubled; for example, a]b becomes [a\]b].
        /// </summary>
        private static string FilterColumn(string name)
        {
            return "[" + name.Replace("\\", "\\\\").Replace("]", "\\]") + "]";
        }

        public static IHashObject GetBaseInfo(string dbName, string cMode, int nUpdateTag, int page, int limit)
        {
            IHashObject qry = new HashObject();
            DataTable dt = new DataTable();
            int totalCount = 0;
          
            // This is the end of the requested zero-based page, not its start: page 2 with limit
            // 50 gives 150, meaning rows 101 to 150; this end index is what the DAL receives.
            int startindex = (page + 1) * limit;
            try
            {
                // The four listed modes skip the count and the bounds check, so totalCount stays 0
                // for them and their table is paged by GetPagerTable below.
                if (cMode != "XJJLIST" && cMode != "XJJP" && cMode != "XJJM" && cMode != "MD")
                {
                    totalCount = dal.GetBaseInfoToalCount(dbName, cMode, nUpdateTag);
                    // Worked case with totalCount 120 and limit 50: page 2 gives startindex 150,
                    // 30 past the end, so limit shrinks to 120 - 100 = 20 for the last partial
                    // page. Page 3 gives 200, 80 past the end and more than a whole page, so the
                    // reply is errorcode 0, "result empty", without lists or totalcount.
                    if (startindex > totalCount)
                    {
                        if (startindex - totalCount > limit)
                        {
                            qry["errorcode"] = 0;
                            qry["errormsg"] = "result empty";
                            return qry;
                        }
                        else
                        {
                            limit = totalCount - page * limit;
                        }
                    }
                    dt = dal.GetBaseInfo(dbName, cMode, nUpdateTag, startindex, limit);
                }
                else
                {
                    dt = dal.GetBaseInfo(dbName, cMode, nUpdateTag, startindex, limit);
                }
            }
            catch (Exception ex)
            {
                // A failure in the count or the query lands here as errorcode 3 with the exception
                // text and no lists.
                qry["errorcode"] = 3;
                qry["errormsg"] = ex.Message;
                return qry;
            }
            // A null table is not treated as an error: errorcode stays 0 and callers tell it apart
            // by "result empty" and the absence of lists.
            if (dt == null)
            {
                qry["errorcode"] = 0;
                qry["errormsg"] = "result empty";
                return qry;
            }
            // These modes were fetched without a count, so the reply shape comes from
            // GetPagerTable instead of the keys below.
            if (cMode == "XJJLIST" || cMode == "XJJP" || cMode == "XJJM" || cMode == "MD")
            {
                return TablePagerData.GetPagerTable(dt, page, limit);
            }
            qry["errorcode"] = 0;
            qry["errormsg"] = "";
            qry["lists"] = dt;
            qry["totalcount"] = totalCount;
            // True only while rows remain beyond this page: totalCount 120 gives true on page 1
            // (startindex 100) and false on page 2 (150), and an exact fit such as totalCount 100
            // on page 1 gives false.
            qry["hasnext"] = startindex < totalCount;
            return qry;
        }


        /// <summary>
        /// Same count, trim and reply steps as GetBaseInfo without the mode branch, over
        /// GetPtypeUnitToalCount and GetPtypeUnit.
        /// </summary>
        public static IHashObject GetPtypeUnit(string dbName, int nUpdateTag, int page, int limit)
        {
            IHashObject qry = new HashObject();
            DataTable dt = new DataTable();
            int totalCount = 0;
            int startindex = (page + 1) * limit;
            try
            {
                totalCount = dal.GetPtypeUnitToalCount(dbName, nUpdateTag);
                if (startindex > totalCount)
                {
                    if (startindex - totalCount > limit)
                    {
                        qry["errorcode"] = 0;
                        qry["errormsg"] = "result empty";
                        return qry;
                    }
                    else
                    {
                        limit = totalCount - page * limit;
                    }
                }
                dt = dal.GetPtypeUnit(dbName, nUpdateTag, startindex, limit);
            }
            catch (Exception ex)
            {
                qry["errorcode"] = 3;
                qry["errormsg"] = ex.Message;
                return qry;
            }
            if (dt == null)
            {
                qry["errorcode"] = 0;
                qry["errormsg"] = "result empty";
                return qry;
            }
            qry["errorcode"] = 0;
            qry["errormsg"] = "";
            qry["lists"] = dt;
            qry["totalcount"] = totalCount;
            qry["hasnext"] = startindex < totalCount;
            return qry;
        }

        /// <summary>
        /// Same paging steps as GetBaseInfo, over GetPtypeBarCodeToalCount and GetPtypeBarCode.
        /// </summary>
        public static IHashObject GetPtypeBarCode(string dbName, int nUpdateTag, int page, int limit)
        {
            IHashObject qry = new HashObject();
            DataTable dt = new DataTable();
            int totalCount = 0;
            int startindex = (page + 1) * limit;
          
            try
            {
                totalCount = dal.GetPtypeBarCodeToalCount(dbName, nUpdateTag);
                if (startindex > totalCount)
                {
                    if (startindex - totalCount > limit)
                    {
                        qry["errorcode"] = 0;
                        qry["errormsg"] = "result empty";
                        return qry;
                    }
                    else
                    {
                        limit = totalCount - page * limit;
                    }
                }
                dt = dal.GetPtypeBarCode(dbName, nUpdateTag, startindex, limit);
            }
            catch (Exception ex)
            {
                qry["errorcode"] = 3;
                qry["errormsg"] = ex.Message;
                return qry;
            }
            if (dt == null)
            {
                qry["errorcode"] = 0;
                qry["errormsg"] = "result empty";
                return qry;
            }
            qry["errorcode"] = 0;
            qry["errormsg"] = "";
            qry["lists"] = dt;
            qry["totalcount"] = totalCount;
            qry["hasnext"] = startindex < totalCount;
            return qry;
        }


        /// <summary>
        /// Same paging steps as GetBaseInfo, over GetPtypePriceToalCount and GetPtypePrice.
        /// </summary>
        public static IHashObject GetPtypePrice(string dbName, int nUpdateTag, int page, int limit)
        {
            IHashObject qry = new HashObject();
            DataTable dt = new DataTable();
            int totalCount = 0;
            int startindex = (page + 1) * limit;

            try
            {
                totalCount = dal.GetPtypePriceToalCount(dbName, nUpdateTag);
                if (startindex > totalCount)
                {
                    if (startindex - totalCount > limit)
                    {
                        qry["errorcode"] = 0;
                        qry["errormsg"] = "result empty";
                        return qry;
                    }
                    else
                    {
                        limit = totalCount - page * limit;
                    }
                }
                dt = dal.GetPtypePrice(dbName, nUpdateTag, startindex, limit);
            }
            catch (Exception ex)
            {
                qry["errorcode"] = 3;
                qry["errormsg"] = ex.Message;
                return qry;
            }
            if (dt == null)
            {
                qry["errorcode"] = 0;
                qry["errormsg"] = "result empty";
                return qry;
            }
            qry["errorcode"] = 0;
            qry["errormsg"] = "";
            qry["lists"] = dt;
            qry["totalcount"] = totalCount;
            qry["hasnext"] = startindex < totalCount;
            return qry;
        }

        /// <summary>
        /// Same paging steps as GetBaseInfo, over GetPtypeKPriceToalCount and GetPtypeKPrice.
        /// </summary>
        public static IHashObject GetPtypeKPrice(string dbName, int nUpdateTag, int page, int limit)
        {
            IHashObject qry = new HashObject();
            DataTable dt = new DataTable();
            int totalCount = 0;
            int startindex = (page + 1) * limit;
            try
            {
                totalCount = dal.GetPtypeKPriceToalCount(dbName, nUpdateTag);
                if (startindex > totalCount)
                {
                    if (startindex - totalCount > limit)
                    {
                        qry["errorcode"] = 0;
                        qry["errormsg"] = "result empty";
                        return qry;
                    }
                    else
                    {
                        limit = totalCount - page * limit;
                    }
                }
                dt = dal.GetPtypeKPrice(dbName, nUpdateTag, startindex, limit);
            }
            catch (Exception ex)
            {
                qry["errorcode"] = 3;
                qry["errormsg"] = ex.Message;
                return qry;
            }
            if (dt == null)
            {
                qry["errorcode"] = 0;
                qry["errormsg"] = "result empty";
                return qry;
            }
            qry["errorcode"] = 0;
            qry["errormsg"] = "";
            qry["lists"] = dt;
            qry["totalcount"] = totalCount;
            qry["hasnext"] = startindex < totalCount;
            return qry;
        }

        /// <summary>
        /// 获取基础信息表
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="cMOde">读取类别</param>
        /// <param name="nUpdateTag">客户端的下载标签</param>
        /// <returns></returns>
        public static IHashObject GetBasicData(string dbName, string cMOde, string nUpdateTag, string etypeid)
        {
            IHashObject qry = new HashObject();
            DataTable dt = new DataTable();
            int serverUpdateTag = 0;
            try
            {
                // serverUpdateTag is filled by the DAL through the out parameter and handed back
                // to the client as updatetag.
                dt = dal.GetBasicData(dbName, cMOde, nUpdateTag, etypeid, out serverUpdateTag);
                //返回报表用data.table.defaultview；
                DataView view = dt.DefaultView;
                // Keeps rows whose cMOde-prefixed typeid does not start with 99999 and whose
                // haveright column equals 1; for cMOde p the filter reads [ptypeid] not like
                // '99999%' and [phaveright] = 1. If the table has no such columns, this assignment
                // throws and the reply is errorcode 3.
                view.RowFilter = FilterColumn(cMOde + "typeid") + " not like '99999%' and " + FilterColumn(cMOde + "haveright") + " = 1";
                // ToTable copies only the rows visible through the filter into a new table, which
                // replaces dt in the reply.
                dt = view.ToTable();
            }
            catch (Exception ex)
            {
                qry["errorcode"] = 3;
                qry["errormsg"] = ex.Message;
                return qry;
            }
            if (dt == null)
            {
                qry["errorcode"] = 0;
                qry["errormsg"] = "result empty";
                return qry;
            }
            qry["errorcode"] = 0;
            qry["errormsg"] = "";
            qry["updatetag"] = serverUpdateTag;
            qry["lists"] = dt;
            return qry;
        }

        /// <summary>
        /// 加载基本信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="lttype">类型</param>
        /// <param name="mode">1收入;2退出</param>
        /// <param name="qty">读取数量</param>
        /// <param name="ktypeid">仓位</param>
        /// <param name="operatorid">当前操作员</param>
        /// <returns></returns>
        public static IHashObject LoadbaseInfo(string dbName, string lttype, string mode, string qty, string ktypeid, string operatorid, string menid="", string date="", int vipcardid = 0)
        {
            IHashObject qry = new HashObject();
            DataTable dt = new DataTable();
            try
            {
                // The optional menid, date and vipcardid reach the DAL as given, including their
                // defaults of empty strings and 0.
                dt = dal.LoadbaseInfo(dbName, lttype, mode, qty, ktypeid, operatorid, menid, date, vipcardid);
            }
            catch (Exception ex)
            {
                qry["errorcode"] = 3;
                qry["errormsg"] = ex.Message;
                return qry;
            }
            if (dt == null)
            {
                qry["errorcode"] = 0;
                qry["errormsg"] = "result empty";
                return qry;
            }
            qry["errorcode"] = 0;
            qry["errormsg"] = "";
            qry["lists"] = dt;
            return qry;
        }


        /// <summary>
        /// 获取基础信息表
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public static IHashObject GetOnePriceValue(string dbName, string ptypeid, string ktypeid, string date, int ucode)
        {
            IHashObject qry = new HashObject();
            DataTable dt = new DataTable();
            try
            {
                // The table is returned under lists as the DAL built it, with no paging or
                // filtering here.
                dt = dal.GetOnePriceValue(dbName, ptypeid, ktypeid, date, ucode);
            }
            catch (Exception ex)
            {
                qry["errorcode"] = 3;
                qry["errormsg"] = ex.Message;
                return qry;
            }
            if (dt == null)
            {
                qry["errorcode"] = 0;
                qry["errormsg"] = "result empty";
                return qry;
            }
            qry["errorcode"] = 0;
            qry["errormsg"] = "";
            qry["lists"] = dt;
            return qry;
        }

        /// <summary>
        /// Loads the whole list from the DAL with a condition text built from cusMode, then pages
        /// it in memory; page and limit never reach the DAL.
        /// </summary>
        public static IHashObject GetPosList(string dbName, string sztypeid, string operatorid, string menid, int cusMode, int leveal, string ktypeid, int page, int limit)
        {
            // An empty or null sztypeid becomes the SQL wildcard % before it goes to the DAL and
            // into the mode 2 condition.
            if (string.IsNullOrEmpty(sztypeid))
            {
                sztypeid = "%";
            }
            IHashObject qry = new HashObject();
            DataTable dt = new DataTable();
            try
            {
                string cusModeSql = "";
                // cusMode 1 keeps only leaf rows (psonnum 0). Mode 2 also restricts them to the
                // parent sztypeid (like, so the wildcard "%" keeps every parent), with single
                // quotes doubled so the value stays inside the SQL literal. Mode 3 keeps only
                // parent rows at the given level. Any other value adds no condition.
                if (cusMode == 1)
                {
                    cusModeSql = " and P.psonnum = 0 ";
                }
                if (cusMode == 2)
                {
                    cusModeSql = " and P.psonnum = 0 and P.ParId like '" + (sztypeid ?? string.Empty).Replace("'", "''") + "' ";
                }
                if (cusMode == 3)
                {

                    // leveal is an int, so the appended text is only its digits and sign and needs
                    // no quoting.
                    cusModeSql = " and P.psonnum > 0 and P.leveal = " + leveal;
                }
                dt = dal.GetPosList(dbName, sztypeid, operatorid, menid, cusModeSql, ktypeid);
            }
            catch (Exception ex)
            {
                qry["errorcode"] = 3;
                qry["errormsg"] = ex.Message;
                return qry;
            }
            if (dt == null)
            {
                qry["errorcode"] = 0;
                qry["errormsg"] = "result empty";
                return qry;
            }
            return TablePagerData.GetPagerTable(dt, page, limit);
        }
        /// <summary>
        /// Fetches every stock row for ptypeid and ktypeid, then pages them in memory with
        /// GetPagerTable; errorcode 3 and "result empty" replies are returned before any paging.
        /// </summary>
        public static IHashObject GetGoodsStocks(string dbName, string ptypeid, string ktypeid, int page, int limit)
        {
            IHashObject qry = new HashObject();
            DataTable dt = new DataTable();
            try
            {

                dt = dal.GetGoodsStocks(dbName, ptypeid, ktypeid);
            }
            catch (Exception ex)
            {
                qry["errorcode"] = 3;
                qry["errormsg"] = ex.Message;
                return qry;
            }
            if (dt == null)
            {
                qry["errorcode"] = 0;
                qry["errormsg"] = "result empty";
                return qry;
            }
            return TablePagerData.GetPagerTable(dt, page, limit);
        }

    }
}
