/*
 * Business layer for saving, checking and posting bills, and for querying and stocking
 * request-purchase bills. Each public method takes an account-set database name and works through
 * PassVchBillDAL or PassVchCheck. It reports its outcome in an IHashObject holding errorcode and
 * errormsg instead of throwing, and a caught exception becomes errorcode 500 with the exception
 * message. Save, check and post are separate calls, and each builds its own BillIndex from
 * billData. The request-purchase methods share one static DAL and page their results in memory
 * through TablePagerData.
 */
using System;
using System.Collections;
using System.Data;
using Carpa.Web.Script;
using DAL.Bill;
using DAL.Utils;
using DLL.Utils;

namespace DLL.Bill
{
    /// <summary>
    /// 单据保存、检查、过账及请购单
    /// </summary>
    public class PassVchBillBLL
    {
        /// <summary>
        /// Used only by the request-purchase methods. Save and post create their own PassVchBillDAL
        /// bound to the call's BillIndex.
        /// </summary>
        private static PassVchBillDAL dal = new PassVchBillDAL();

        /// <summary>
        /// 保存单据：表头、草稿明细、账户明细、自定义字段
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="billData"></param>
        /// <returns></returns>
        public static IHashObject SaveBillData(string dbName, IHashObject billData)
        {
            IHashObject ret = new HashObject();
            try
            {
                BillIndex billIndex = new BillIndex(billData);
                // billDAL is given the same billIndex whose VchCode, OldVchCode and ReturnValue
                // are read below, after the first two saves.
                PassVchBillDAL billDAL = new PassVchBillDAL(billIndex);
                IList details = billData.GetValue<IList>("details");
                // All save steps share one connection. The using block disposes it on the early
                // return as well.
                using (DbHelper dbHelper = GraspDBHelper.GetDbHelper(dbName))
                {
                    // The header and draft details are always written before ReturnValue is
                    // examined.
                    billDAL.SaveDlyndx(dbHelper, billData);
                    billDAL.SaveBakdly(dbHelper, details, billIndex.BillOpenState, billIndex.VchType);
                    ret["vchcode"] = billIndex.VchCode;
                    ret["oldvchcode"] = billIndex.OldVchCode;
                    // A negative ReturnValue ends the save here. The client gets that value as
                    // errorcode plus OutPutData, but no account details are saved and neither
                    // update procedure runs.
                    if (billIndex.ReturnValue < 0)
                    {
                        ret[Numeric.ERROR_CODE] = billIndex.ReturnValue;
                        ret[Numeric.ERROR_MSG] = "";
                        ret["outputdata"] = billIndex.OutPutData;
                        return ret;
                    }
                    // Account details and then the two update procedures, one on the whole bill
                    // and one on its details, run only when ReturnValue is zero or positive.
                    billDAL.SaveDlyA(dbHelper, billData.GetValue<IList>("accountdetails"), billIndex.BillOpenState);
                    billDAL.UpdateXwVsfProc(dbHelper, billData);
                    billDAL.UpdateXwDsfProc(dbHelper, details);
                }
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                return ret;
            }
            catch (Exception ex)
            {
                // An exception from any step, including building BillIndex from malformed data, is
                // reported as 500.
                ret[Numeric.ERROR_CODE] = Numeric.NUM500;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 检查单据：价格、库存等检测，遇到第一个提示即返回
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="billData"></param>
        /// <returns></returns>
        public static IHashObject CheckVchDataNew(string dbName, IHashObject billData)
        {
            IHashObject ret = new HashObject();
            try
            {
                BillIndex billIndex = new BillIndex(billData);
                IHashObject check = new PassVchCheck(dbName, billIndex).CheckMutuBakDataNew();
                // A null or empty check result means every check passed. checkmodes is returned
                // only on this path.
                if (check == null || check.Count == 0)
                {
                    ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                    ret[Numeric.ERROR_MSG] = "";
                    ret["checkmodes"] = billIndex.CheckModes;
                    return ret;
                }
                // Otherwise the check's own fields go back to the client, with errorcode set to
                // its checkmode rather than a fixed code. A checkmode of 0 would therefore read as
                // success.
                check[Numeric.ERROR_CODE] = check.GetValue<int>("checkmode");
                check[Numeric.ERROR_MSG] = "";
                return check;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM500;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 单据过账：生成草稿明细，生成流水，删除原单
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="billData"></param>
        /// <returns></returns>
        public static IHashObject PassVch(string dbName, IHashObject billData)
        {
            IHashObject ret = new HashObject();
            try
            {
                BillIndex billIndex = new BillIndex(billData);
                PassVchBillDAL billDAL = new PassVchBillDAL(billIndex);
                using (DbHelper dbHelper = GraspDBHelper.GetDbHelper(dbName))
                {
                    // The pre-post check runs on the same connection as the posting itself.
                    IHashObject before = new PassVchCheck(dbName, billIndex).PassVchCheckBefore(dbHelper);
                    // erroNum defaults to 0 when absent, so only an explicit negative value stops
                    // the post. In that case the check's own object is returned, with retmsg as
                    // the message.
                    if (before.GetValue<int>("erroNum", 0) < 0)
                    {
                        before[Numeric.ERROR_CODE] = before.GetValue<int>("erroNum");
                        before[Numeric.ERROR_MSG] = before.GetValue<string>("retmsg", "");
                        return before;
                    }
                    // CreateDly's result becomes the response, so any fields it returns reach the
                    // client together with the error code.
                    ret = billDAL.CreateDly(dbHelper, billIndex.BillOpenState);
                    int erroNum = ret.GetValue<int>("erroNum", 0);
                    if (erroNum >= 0)
                    {
                        // The draft is removed only after CreateDly reports a non-negative
                        // erroNum. On failure the draft stays in place.
                        billDAL.AfterSettleDeleteDraft(dbHelper);
                    }
                    // errorcode is erroNum itself, so a positive value from CreateDly is passed
                    // through and not mapped to 0.
                    ret[Numeric.ERROR_CODE] = erroNum;
                    ret[Numeric.ERROR_MSG] = "";
                    ret["vchcode"] = billIndex.VchCode;
                    return ret;
                }
            }
            catch (Exception ex)
            {
                // A fresh object replaces ret because ret may already hold CreateDly's partial
                // result.
                ret = new HashObject();
                ret[Numeric.ERROR_CODE] = Numeric.NUM500;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 取消下载的单据：清除草稿数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="billData"></param>
        /// <returns></returns>
        public static IHashObject DeleteSaveDraft(string dbName, IHashObject billData)
        {
            IHashObject ret = new HashObject();
            try
            {
                new PassVchCheck(dbName, new BillIndex(billData)).ClearDlyBakData();
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM500;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 请购单表头（分页）
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="page"></param>
        /// <param name="limit"></param>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public static IHashObject LoadApplyBillNdx(string dbName, int page, int limit, IHashObject strWhere)
        {
            DataTable dt;
            try
            {
                // Only the read is guarded. Paging runs outside the try, and a null or empty table
                // yields the "result empty" answer.
                dt = dal.LoadApplyBillNdx(dbName, strWhere);
            }
            catch (Exception ex)
            {
                IHashObject ret = new HashObject();
                ret[Numeric.ERROR_CODE] = Numeric.NUM500;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
            return TablePagerData.GetPagerTable(dt, page, limit);
        }

        /// <summary>
        /// 请购单明细（分页）
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="page"></param>
        /// <param name="limit"></param>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public static IHashObject LoadApplyBillDly(string dbName, int page, int limit, IHashObject strWhere)
        {
            DataTable dt;
            try
            {
                dt = dal.LoadApplyBillDly(dbName, strWhere);
            }
            catch (Exception ex)
            {
                IHashObject ret = new HashObject();
                ret[Numeric.ERROR_CODE] = Numeric.NUM500;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
            return TablePagerData.GetPagerTable(dt, page, limit);
        }

        /// <summary>
        /// 请购单备货：逐行更新明细数量
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="ipara">vchcode、operatorid、details</param>
        /// <returns></returns>
        public static IHashObject UpdateDlyRation(string dbName, IHashObject ipara)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Each element of details must be an IHashObject. Otherwise the foreach cast
                // throws and the whole call reports 500.
                foreach (IHashObject d in ipara.GetValue<object[]>("details"))
                {
                    // The request's vchcode and operatorid are written onto each detail object,
                    // which changes the caller's data.
                    d["vchcode"] = ipara["vchcode"];
                    d["operatorid"] = ipara["operatorid"];
                    // Each row goes through its own DAL call. If one throws, rows already passed
                    // on are not revisited and the remaining rows are skipped.
                    dal.UpdateDlyRation(dbName, d);
                }
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM500;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 单据是否可以提交多级审核（审核级数大于0）
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static IHashObject IsMultAudingBill(string dbName, int vchtype)
        {
            IHashObject ret = new HashObject();
            try
            {
                IHashObject data = new HashObject();
                data["mode"] = 1;
                data["vchtype"] = vchtype;
                data["vchcode"] = 0;
                // The level comes from the procedure output @nLevel and defaults to 0 when absent.
                // For example, level 2 gives ismultauding true and level 0 gives false.
                int level = dal.GetFlowName(dbName, data).GetValue<int>("@nLevel", 0);
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["level"] = level;
                ret["ismultauding"] = level > 0;
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM500;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }
    }
}
