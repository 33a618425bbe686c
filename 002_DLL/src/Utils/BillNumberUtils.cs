/*
 * Produces new bill numbers in two steps. GetBillNumber asks the account set's numbering procedure
 * for the next sequence value and fetches the bill type's number format through BillDAL. GetVchSN
 * then expands that format with the date, the sequence and the machine number. GetVchSN needs no
 * database and can be used on its own.
 */
using System;
using System.Text.RegularExpressions;
using Carpa.Web.Script;
using DAL.Bill;

namespace DLL.Utils
{
    /// <summary>
    /// 单据编号
    /// </summary>
    public static class BillNumberUtils
    {
        /// <summary>
        /// Shared by every call. Used both for the sequence request and for the format lookup.
        /// </summary>
        private static BillDAL billDal = new BillDAL();

        /// <summary>
        /// 取新的单据编号：由p_hh_GetVchNumber取流水号，再按该单据类型的编号格式生成
        /// </summary>
        /// <param name="dbName">账套名</param>
        /// <param name="vchtype">单据类型</param>
        /// <param name="btypeid">往来单位</param>
        /// <param name="computer">机器号</param>
        /// <returns></returns>
        public static string GetBillNumber(string dbName, int vchtype, string btypeid, string computer)
        {
            // One DateTime.Now serves both the billdate sent to the procedure and the date parts
            // of the format, so the two always agree.
            DateTime date = DateTime.Now;
            IHashObject param = new HashObject();
            param["nwork"] = 2;
            param["vchtype"] = vchtype;
            param["vchcode"] = 0;
            param["vchcodenew"] = "0";
            param["billdate"] = date.ToString("yyyy-MM-dd");
            param["billnumber"] = string.Empty;
            param["number"] = string.Empty;
            param["computer"] = computer;
            param["btypeid"] = btypeid;
            IHashObject ret = billDal.GetVchNumber(dbName, param);
            // Any non-zero return value is treated as the missing machine-number case and raised
            // as an exception, which callers must catch.
            if (ret.GetValue<int>("returnvalue") != 0)
            {
                throw new Exception("单据编号规则采用了“机器号”，本机还没有设置机器号，请到“单据编号规则及样式”配置本机机器号，否则，系统将不自动产生编号！");
            }
            return GetVchSN(Convert.ToInt32(ret["@szNumber"]), billDal.GetSNFormat(dbName, vchtype), date, computer);
        }

        /// <summary>
        /// 按编号格式生成单据编号。格式中YYYY、YY、MM、DD换成日期，连续的#换成补零到同样位数的流水号，
        /// @换成机器号；格式中没有#时流水号接在末尾
        /// </summary>
        /// <param name="sn">流水号</param>
        /// <param name="snFormat">编号格式（Vchtype.snformat）</param>
        /// <param name="date">单据日期</param>
        /// <param name="computer">机器号</param>
        /// <returns></returns>
        public static string GetVchSN(int sn, string snFormat, DateTime date, string computer)
        {
            // YYYY is replaced before YY; otherwise a four-digit year token would turn into two
            // copies of the two-digit year.
            string number = snFormat.Replace("YYYY", date.ToString("yyyy")).Replace("YY", date.ToString("yy"))
                .Replace("MM", date.ToString("MM")).Replace("DD", date.ToString("dd")).Replace("@", computer);
            if (!number.Contains("#"))
                return number + sn;
            // Each run of # becomes the sequence left-padded with zeros to the run's length, and a
            // longer sequence is never cut. With format XS@-#### and machine 01, sequence 42 gives
            // XS01-0042 and sequence 123456 gives XS01-123456. Without any #, sequence 7 with
            // format XS gives XS7.
            return Regex.Replace(number, "#+", m => sn.ToString().PadLeft(m.Length, '0'));
        }
    }
}
