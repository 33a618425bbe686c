/*
 * Serves report data by calling a shared ReportDAL and wrapping the results in IHashObject
 * replies. Each reply carries an "errorcode" of 0 on success, 500 with the exception message on
 * failure, or 10007 when the cashier report's limit is exceeded. The data reports hand their
 * DataTable to TablePagerData.GetPagerTable, which applies the page and limit values.
 * CashierDayColumnSet builds the column list for the cashier day report from two account queries.
 * Two of the reports shift the end date forward one day before querying.
 */
using System;
using System.Data;
using DAL.Report;
using Carpa.Web.Script;

namespace DLL
{
    /// <summary>
    /// 报表
    /// </summary>
    public class ReportDLL
    {
        /// <summary>
        /// This single static instance is shared by every report call.
        /// </summary>
        static ReportDAL reportDAL = new ReportDAL();

        /// <summary>
        /// 获取收款柜员列列头
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public static IHashObject CashierDayColumnSet(string dbName)
        {
            IHashObject backdata = new HashObject();
            try
            {                 
                IHashObjectList backitems = new HashObjectList();
                DataTable dtBank = reportDAL.CashierDayColumnSet(dbName, "0000100003");
                DataTable dtIncome = reportDAL.CashierDayColumnSet(dbName, "0000100004");

                foreach (DataRow drBank in dtBank.Rows)
                {
                    string atypeid = drBank["atypeid"].ToString();
                    IHashObject backrow = new HashObject();
                    backrow["atypeid"] = atypeid;
                    backrow["afullname"] = drBank["aFullName"].ToString();
                    // The column id is a letter prefix plus the account id from the 11th character
                    // on; for example, "000000000012345" becomes "x12345". An id shorter than 10
                    // characters throws, and the call then returns errorcode 500.
                    backrow["id"] = "x" + atypeid.Substring(10);
                    backitems.Add(backrow);
                }

                foreach (DataRow drIncome in dtIncome.Rows)
                {
                    string atypeid =  drIncome["atypeid"].ToString();
                    IHashObject backrow = new HashObject();
                    backrow["atypeid"] = atypeid;
                    backrow["afullname"] = drIncome["aFullName"].ToString();
                    // The entries from the second query take the "v" prefix, so their ids stay
                    // distinct from the "x" ids even when the tails are equal.
                    backrow["id"] = "v" + atypeid.Substring(10);
                    backitems.Add(backrow);
                }
                
                backdata["errorcode"] = 0;
                backdata["errormsg"] = "";
                backdata["lists"] = backitems;
                return backdata;
            }
            catch (Exception ex)
            {
                backdata["errorcode"] = 500;
                backdata["errormsg"] = ex.Message;
                return backdata;
            }
        }

        /// <summary>
        /// 收款柜员日结表
        /// </summary>
        /// <param name="dbName">连接字符串</param>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="syEId">操作柜员</param>
        /// <param name="menid">门店</param>
        /// <param name="topmode">前N名,0:全部显示;1:按当天收款统计从大往小排;2:按总收款统计从大往小排</param>
        /// <param name="operatorid">调用人ID</param>
        /// <param name="page">当前页</param>
        /// <param name="limit">每页显示行数</param>
        /// <returns></returns>
        public static IHashObject GetCashierDay(string dbName, string beginDate, string endDate, string syEId, string menid, int topmode, string operatorid, int page, int limit)
        {
            IHashObject data = new HashObject();
            try
            {
                // The report is refused with errorcode 10007 when CashMaxCount is above 150.
                // Exactly 150 is still allowed.
                if (reportDAL.CashMaxCount(dbName) > 150)
                {
                    data["errorcode"] = 10007;
                    data["errormsg"] = "银行科目超过最大限制150个，报表只能显示少于150个银行科目！";
                    return data;
                }
                
                // The paged reply comes straight from GetPagerTable, so on success this method
                // adds no errorcode of its own.
                return DLL.Utils.TablePagerData.GetPagerTable(reportDAL.GetCashierDay(dbName, beginDate, endDate, syEId, menid, topmode, operatorid), page, limit);
            }
            catch (Exception ex)
            {
                data["errorcode"] = 500;
                data["errormsg"] = ex.Message;
                return data;
            }
        }
             
        /// <summary>
        /// 营业概要统计表
        /// </summary>
        /// <param name="dbName">连接字符串</param>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="syEId">收银柜员ID</param>
        /// <param name="yyEId">营业员ID</param>
        /// <param name="number">单号</param>
        /// <param name="ptypeid">商品类型</param>
        /// <param name="vchtype">单据类型</param>
        /// <param name="menid">门店ID</param>
        /// <param name="operatorid">调用人ID</param>
        /// <param name="page">当前页</param>
        /// <param name="limit">每页显示行数</param>
        /// <returns></returns>
        public static IHashObject GetTurnover(string dbName, string beginDate, string endDate, string syEId, string yyEId, string number, string ptypeid, string vchtype, string menid, string operatorid, int page, int limit)
        {
            IHashObject data = new HashObject();
            try
            {
                try
                {
                    // A parsable end date is moved forward one day and rewritten as yyyy-MM-dd
                    // before the query. A value that cannot be parsed is passed on unchanged,
                    // because the inner catch ignores the error.
                    DateTime eDate = Convert.ToDateTime(endDate);
                    eDate = eDate.AddDays(1);
                    endDate = eDate.ToString("yyyy-MM-dd");
                }
                catch (Exception)
                {
                }
                return DLL.Utils.TablePagerData.GetPagerTable(reportDAL.GetTurnover(dbName, beginDate, endDate, syEId, yyEId, number, ptypeid, vchtype, menid, operatorid), page, limit);
            }
            catch (Exception ex)
            {
                data["errorcode"] = 500;
                data["errormsg"] = ex.Message;
                return data;
            }
        }

        /// <summary>
        /// Returns the paged consumption detail for a VIP card, filtered by date range, product,
        /// store and staff. Any exception is returned as errorcode 500.
        /// </summary>
        public static IHashObject GetPOSVipCardConsumesDetail(string dbName, int cardid, string begindate, string enddate, string operatorid, string ptypeid, string menid, string etypeid, int page, int limit)
        {
            IHashObject data = new HashObject();
            try
            {
                try
                {
                    // The end date is handled as in GetTurnover: it is advanced one day and
                    // formatted as yyyy-MM-dd when it parses, and left as given otherwise.
                    DateTime eDate = Convert.ToDateTime(enddate);
                    eDate = eDate.AddDays(1);
                    enddate = eDate.ToString("yyyy-MM-dd");
                }
                catch (Exception)
                {
                }
                return DLL.Utils.TablePagerData.GetPagerTable(reportDAL.GetPOSVipCardConsumesDetail(dbName, cardid, begindate, enddate, operatorid, ptypeid, menid, etypeid), page, limit);
            }
            catch (Exception ex)
            {
                data["errorcode"] = 500;
                data["errormsg"] = ex.Message;
                return data;
            }
        }
      
        /// <summary>
        /// 非条码商品进销存报表
        /// </summary>
        /// <param name="dbName">编码</param>
        /// <param name="page">当前页</param>
        /// <param name="limit">每页显示行数</param>
        /// <returns></returns>
        public static IHashObject GetStock(string dbName, int page, int limit)
        {
            IHashObject data = new HashObject();
            try
            {
                // This report takes no filters beyond the database, and the whole result is paged
                // by GetPagerTable.
                return DLL.Utils.TablePagerData.GetPagerTable(reportDAL.GetStock(dbName), page, limit);
            }
            catch (Exception ex)
            {
                data["errorcode"] = 500;
                data["errormsg"] = ex.Message;
                return data;
            }
        }
    }
}
