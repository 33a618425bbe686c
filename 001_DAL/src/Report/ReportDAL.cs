/*
 * Reads report data for one named database. Each method opens its own GraspDBHelper for dbName in
 * a using block, binds its inputs as named parameters, and returns a DataTable or a count. The
 * column set, the leaf count and the retail stock are inline SQL against atype and GoodsStocks.
 * The cashier day report, the turnover query and member card consumption detail are handed to
 * stored procedures, and their result sets are returned unchanged. No state is kept between calls,
 * so the methods can run in any order.
 */
using System;
using System.Linq;
using DAL.Utils;

namespace DAL.Report
{
    /// <summary>
    /// Stateless: every method creates and disposes its own database helper, so one instance can
    /// serve any number of calls.
    /// </summary>
    public class ReportDAL
    {
        /// <summary>
        /// 收银日报、统计列集
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="sType"></param>
        /// <returns></returns>
        public System.Data.DataTable CashierDayColumnSet(string dbName, string sType)
        {
            // Selects only leaf rows (asonnum = 0) that are not deleted and whose atypeid starts
            // with sType; ordering by atypeid keeps the column order stable from call to call.
            string sql = @"Select a.atypeid,a.aFullName from atype a where a.atypeid like @sType and a.asonnum = 0 and a.deleted = 0 order by a.atypeid";

            using (GraspDBHelper dbm = new GraspDBHelper(dbName))
            {
                // The wildcard is appended in C# so the prefix match works with a bound parameter:
                // an sType of "00001" becomes the pattern "00001%", and a null sType concatenates
                // to just "%", matching any leaf row with a non-null atypeid.
                dbm.AddParameter("@sType", sType + "%");
                // The table is returned from inside the using block, so the helper is disposed
                // only after ExecuteDataTable has finished.
                return dbm.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 收银日报最大收银机ID
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public int CashMaxCount(string dbName)
        {
            // Uses the same leaf and not-deleted filters as CashierDayColumnSet, but the prefix is
            // fixed in the SQL text, so no parameter is bound.
            string sql = @"select COUNT(*) as cnt  from  atype a where a.atypeid like '0000100004%' and a.asonnum = 0 and a.deleted = 0";

            using (GraspDBHelper dbm = new GraspDBHelper(dbName))
            {
                // If no first row comes back, the null check makes the method return 0 instead of
                // failing on the indexer.
                System.Data.DataRow row = dbm.ExecuteFirstRowSQL(sql);
                if (row != null)
                {
                    // The count is converted through its string form, so a cell holding 12 becomes
                    // "12" and then the int 12.
                    return Convert.ToInt32(row["cnt"].ToString());
                }
                return 0;
            }
        }
        /// <summary>
        /// 收银日报
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public System.Data.DataTable GetCashierDay(string dbName,
            string beginDate,
            string endDate,
           string syEId,
            string menid,
            int topmode,
            string operatorid)
        {
            // All inputs go straight to P_HH_CashierDayReport; dates stay as strings, so the
            // procedure must be able to read whatever format the caller sends.
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                db.AddParameter("@OperatorID", operatorid);
                db.AddParameter("@BeginDate", beginDate);
                db.AddParameter("@EndDate", endDate);
                db.AddParameter("@syEId", syEId);
                db.AddParameter("@MenId", menid);
                // topmode is the only value bound as an int; the rest are strings.
                db.AddParameter("@Topmode", topmode);
                return db.ExecuteProcedure("P_HH_CashierDayReport");
            }
        }
        /// <summary>
        /// 营业额 按照反现金类型
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="syEId"></param>
        /// <param name="yyEId"></param>
        /// <param name="number"></param>
        /// <param name="ptypeid"></param>
        /// <param name="vchtype"></param>
        /// <param name="menid"></param>
        /// <param name="operatorid"></param>
        /// <returns></returns>
        public System.Data.DataTable GetTurnover(string dbName,
            string beginDate,
            string endDate,
            string syEId,
            string yyEId,
            string number,
            string ptypeid,
            string vchtype,
            string menid,
            string operatorid)
        {
            // Same pattern as GetCashierDay, with nine parameters passed to P_HH_POSLiuShuiQuery
            // and its result set returned as is.
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                db.AddParameter("@OperatorID", operatorid);
                db.AddParameter("@BeginDate", beginDate);
                db.AddParameter("@EndDate", endDate);
                db.AddParameter("@syEId", syEId);
                db.AddParameter("@yyEId", yyEId);
                db.AddParameter("@number", number);
                db.AddParameter("@PtypeId", ptypeid);
                db.AddParameter("@vchtype", vchtype);
                db.AddParameter("@MenID", menid);
                return db.ExecuteProcedure("P_HH_POSLiuShuiQuery");
            }
        }
        /// <summary>
        /// 会员卡消费明细查询
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="cardid"></param>
        /// <param name="begindate"></param>
        /// <param name="enddate"></param>
        /// <param name="operatorid"></param>
        /// <param name="ptypeid"></param>
        /// <param name="menid"></param>
        /// <param name="etypeid"></param>
        /// <returns></returns>
        public System.Data.DataTable GetPOSVipCardConsumesDetail(string dbName, int cardid, string begindate, 
            string enddate, string operatorid,
            string ptypeid, string menid, string etypeid)
        {
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                // cardid is bound as an int, while the dates go under the @sz-prefixed names used
                // by this procedure.
                db.AddParameter("@cardid", cardid);
                db.AddParameter("@szBeginDate", begindate);
                db.AddParameter("@szEndDate", enddate);
                db.AddParameter("@OperatorID", operatorid);
                db.AddParameter("@PtypeId", ptypeid);
                db.AddParameter("@MenID", menid);
                db.AddParameter("@EtypeId", etypeid);
                return db.ExecuteProcedure("p_hh_GetPOSVipCardConsumesDetail");
            }
        }
        /// <summary>
        /// 零售库存
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public System.Data.DataTable GetStock(string dbName)
        {
            // Sums quantity per warehouse and product, dropping rows whose quantity is zero before
            // grouping.
            string sql = "SELECT gs.ktypeid, gs.ptypeid, SUM(Qty) AS qty "
                    + " FROM GoodsStocks AS gs "
                    + " WHERE gs.Qty <> 0 ";
            // Restricts to warehouses whose Stock.usesl is 0; this fragment ends without a space,
            // so the leading spaces of the GROUP BY clause that follows keep the SQL valid.
            sql += "AND gs.KtypeId IN ( SELECT ktypeid FROM Stock AS s WHERE s.usesl = 0)";
            sql += "  GROUP BY gs.KtypeId, gs.PtypeId "
                + " ORDER BY gs.KtypeId, gs.PtypeId";
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                // No parameters are bound because the query takes no inputs.
                return db.ExecuteDataTable(sql);
            }
        }
    }
}
