/*
 * Records and reads payment rows in the WxPayInfo and AliPayInfo tables of the account database
 * named by dbName. The two insert methods write one row per call; isRePay switches the trade ids
 * into the refund id columns. The two Get methods return all rows for a voucher code and type
 * whose IsCancle is 0. Null strings are turned into empty strings before binding, so a lookup with
 * null compares against "" rather than NULL.
 */
using System;
using System.Data;
using DAL.Utils;
namespace DAL.Pay
{
    public class PayDAL
    {
        public int InsertWxPayInfo(string dbName, string vchcode, string vchtype, string ndx_uniqueid, string wxmchid, string tradeId, string wxTradeId, decimal paytotal, string atypeid, string paytype, bool isRePay = false)
        {
            // With isRePay, the same @tradeid and @wxtradeid values go into RefundTradeId and
            // WxRefundTradeId instead of TradeId and WxTradeId; every other column stays the same.
            string sql = "INSERT INTO dbo.WxPayInfo ( Vchcode, VchType, TradeId,WxTradeId ,PayDate,NDX_uniqueID,WxMchID,paytotal,atypeid,paytype) VALUES  ( @vchcode, @vchtype,@tradeid,@wxtradeid ,@paydate,@ndxuniqueid,@wxmchid,@paytotal,@atypeid,@paytype )";
            if (isRePay)
            {
                sql = "INSERT INTO dbo.WxPayInfo ( Vchcode, VchType, RefundTradeId,WxRefundTradeId ,PayDate,NDX_uniqueID,WxMchID,paytotal,atypeid,paytype) VALUES  ( @vchcode, @vchtype,@tradeid,@wxtradeid ,@paydate,@ndxuniqueid,@wxmchid,@paytotal,@atypeid,@paytype )";
            }
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                // Each null string becomes "", so no string parameter is bound as null. paytotal
                // is a decimal and needs no such guard.
                dbHelper.AddParameter("@vchcode", vchcode ?? "");
                dbHelper.AddParameter("@vchtype", vchtype ?? "");
                dbHelper.AddParameter("@tradeid", tradeId ?? "");
                dbHelper.AddParameter("@wxtradeid", wxTradeId ?? "");
                // PayDate gets the local date only, written with the current culture's short date
                // pattern. No time of day is stored, and the text follows the machine's regional
                // settings.
                dbHelper.AddParameter("@paydate", DateTime.Now.ToShortDateString());
                dbHelper.AddParameter("@ndxuniqueid", ndx_uniqueid ?? "");
                dbHelper.AddParameter("@wxmchid", wxmchid ?? "");
                dbHelper.AddParameter("@paytotal", paytotal);
                dbHelper.AddParameter("@atypeid", atypeid ?? "");
                dbHelper.AddParameter("@paytype", paytype ?? "");
                return dbHelper.ExecuteNonQuerySQL(sql);
            }
        }

        public DataTable GetWxPayInfo(string dbName, string oldvchcode, string queryvchtype)
        {           
                // A voucher can have several rows, for example a payment and a refund, and every
                // matching row with IsCancle 0 is returned.
                string sql = "SELECT tradeid,wxtradeid,wxmchid,paytotal,paytype FROM dbo.WxPayInfo WHERE Vchcode = @vchcode AND VchType=@vchtype AND IsCancle = 0";
                using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
                {
                    dbHelper.AddParameter("@vchcode", oldvchcode ?? "");
                    dbHelper.AddParameter("@vchtype", queryvchtype ?? "");
                    return dbHelper.ExecuteDataTable(sql);
                }
        }
        public DataTable GetAliPayInfo(string dbName, string oldvchcode, string queryvchtype)
        {
            // Same lookup as GetWxPayInfo on AliPayInfo, without a merchant id column.
            string sql = "SELECT tradeid,alitradeid,paytotal,paytype FROM dbo.AliPayInfo WHERE Vchcode = @vchcode AND VchType=@vchtype AND IsCancle = 0";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@vchcode", oldvchcode ?? "");
                dbHelper.AddParameter("@vchtype", queryvchtype ?? "");
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 插入支付宝支付后的结果，做真实自动结算用
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="vchcode"></param>
        /// <param name="vchtype"></param>
        /// <param name="ndx_uniqueid"></param>
        /// <param name="outtradeno"></param>
        /// <param name="TransactionID"></param>
        /// <param name="paytotal"></param>
        /// <param name="atypeid"></param>
        /// <param name="paytype"></param>
        /// <param name="isRePay"></param>
        /// <returns></returns>
        public int InsertAliPayInfo(string dbName, string vchcode, string vchtype, string ndx_uniqueid, string outtradeno, string TransactionID, decimal paytotal, string atypeid, string paytype, bool isRePay = false)
        {
            // Same shape as InsertWxPayInfo without WxMchID. outtradeno goes to TradeId (or
            // RefundTradeId) and TransactionID to AliTradeId (or AliRefundTradeId).
            string sql = "INSERT INTO dbo.AliPayInfo ( Vchcode, VchType, TradeId,AliTradeId ,PayDate,NDX_uniqueID,paytotal,atypeid,paytype) VALUES  ( @vchcode, @vchtype,@tradeid,@alitradeid ,@paydate,@ndxuniqueid,@paytotal,@atypeid,@paytype )";
            if (isRePay)
            {
                sql = "INSERT INTO dbo.AliPayInfo ( Vchcode, VchType, RefundTradeId,AliRefundTradeId ,PayDate,NDX_uniqueID,paytotal,atypeid,paytype) VALUES  ( @vchcode, @vchtype,@tradeid,@alitradeid ,@paydate,@ndxuniqueid,@paytotal,@atypeid,@paytype )";
            }
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@vchcode", vchcode ?? "");
                dbHelper.AddParameter("@vchtype", vchtype ?? "");
                dbHelper.AddParameter("@tradeid", outtradeno ?? "");
                dbHelper.AddParameter("@alitradeid", TransactionID ?? "");
                // As with the Wx insert, PayDate is the culture-formatted local date without a
                // time.
                dbHelper.AddParameter("@paydate", DateTime.Now.ToShortDateString());
                dbHelper.AddParameter("@ndxuniqueid", ndx_uniqueid ?? "");
                dbHelper.AddParameter("@paytotal", paytotal);
                dbHelper.AddParameter("@atypeid", atypeid ?? "");
                dbHelper.AddParameter("@paytype", paytype ?? "");
                return dbHelper.ExecuteNonQuerySQL(sql);
            }
        }
    }
}
