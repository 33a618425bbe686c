/*
 * Applies an uploaded batch to the database in order: shift, bill, bill-line, Alipay and WeChat
 * Pay rows, then a stock count, then a final processing step. Each list is sent row by row to
 * TranDataDAL with the batch's dealtype and dealguid. The first row the DAL rejects with a nonzero
 * result stops the upload with errorcode 3 and a section-specific message, leaving rows already
 * sent as the DAL left them. The processing step DealTmpDlyNdxRetail runs only when shift or
 * bill-header rows were present. Exceptions inside the try give errorcode 500.
 */
using System;
using DAL.Manage;
using Carpa.Web.Script;
using DLL.StockCheck;
namespace DLL.Manage
{
    public class TranDataDLL
    {
        /// <summary>
        /// One static DAL instance used for every section.
        /// </summary>
        private static TranDataDAL dal = new TranDataDAL();

        /// <summary>
        /// 描述：上传数据
        /// 参数：
        ///    <param name="dbName">数据库名称</param>
        ///    <param name="billData">上传数据</param>
        /// </summary>
        public static IHashObject DataUp(string dbName, IHashObject billData)
        {
            IHashObject returnValue = new HashObject();
            // These two reads happen before the try block, so an exception from them reaches the
            // caller instead of the 500 handler.
            string dealType = billData.GetValue<string>("dealtype");
            string dealguid = billData.GetValue<string>("dealguid");
            try
            {
                #region 上传班次数据

                // A missing key yields null, and an empty array is skipped the same way, so each
                // section is optional. For example, a payload with only alipayinfo writes just
                // those rows.
                object[] leoWorkData = billData.GetValue<object[]>("leowork", null);
                if ((leoWorkData != null) && (leoWorkData.Length > 0))
                {
                    for (int i = 0; i < leoWorkData.Length; i++)
                    {
                        // Each element must be an IHashObject. Any other element throws
                        // InvalidCastException, which ends the upload with errorcode 500.
                        IHashObject leoworkInfo = (IHashObject)leoWorkData[i];
                        // The DAL reports success as 0. Any other value, positive or negative,
                        // aborts all remaining sections.
                        if (dal.TranLeoWork(dbName, dealType, dealguid, leoworkInfo) != 0)
                        {
                            returnValue["errorcode"] = 3;
                            returnValue["errormsg"] = "上传班次信息失败";
                            return returnValue;
                        }
                    }
                }

                #endregion

                #region 上传单据信息

                object[] dlyNdxRetailData = billData.GetValue<object[]>("dlyndxretail", null);
                if ((dlyNdxRetailData != null) && (dlyNdxRetailData.Length > 0))
                {
                    for (int i = 0; i < dlyNdxRetailData.Length; i++)
                    {
                        IHashObject dlyndxretail = (IHashObject)dlyNdxRetailData[i];
                        if (dal.TranDlyNdxRetail(dbName, dealType, dealguid, dlyndxretail) != 0)
                        {
                            returnValue["errorcode"] = 3;
                            returnValue["errormsg"] = "上传单据信息失败";
                            return returnValue;
                        }
                    }
                }

                #endregion

                #region 上传单据零售商品

                object[] dlyRetailData = billData.GetValue<object[]>("dlyretail", null);
                if ((dlyRetailData != null) && (dlyRetailData.Length > 0))
                {
                    for (int i = 0; i < dlyRetailData.Length; i++)
                    {
                        IHashObject dlyRetailInfo = (IHashObject)dlyRetailData[i];
                        if (dal.TranDlyRetail(dbName, dealType, dealguid, dlyRetailInfo) != 0)
                        {
                            returnValue["errorcode"] = 3;
                            returnValue["errormsg"] = "上传单据明细失败";
                            return returnValue;
                        }
                    }
                }

                #endregion

                #region 上传支付宝支付数据

                object[] aliPayData = billData.GetValue<object[]>("alipayinfo", null);
                if ((aliPayData != null) && (aliPayData.Length > 0))
                {
                    for (int i = 0; i < aliPayData.Length; i++)
                    {
                        IHashObject aliPayInfo = (IHashObject)aliPayData[i];
                        if (dal.TranAliPayInfo(dbName, dealType, dealguid, aliPayInfo) != 0)
                        {
                            returnValue["errorcode"] = 3;
                            returnValue["errormsg"] = "上传支付宝支付信息失败";
                            return returnValue;
                        }
                    }
                }

                #endregion

                #region 上传微信支付数据

                object[] wxPayData = billData.GetValue<object[]>("wxpayinfo", null);
                if ((wxPayData != null) && (wxPayData.Length > 0))
                {
                    for (int i = 0; i < wxPayData.Length; i++)
                    {
                        IHashObject wxPayInfo = (IHashObject)wxPayData[i];
                        if (dal.TranWxPayInfo(dbName, dealType, dealguid, wxPayInfo) != 0)
                        {
                            returnValue["errorcode"] = 3;
                            returnValue["errormsg"] = "上传微信支付信息失败";
                            return returnValue;
                        }
                    }
                }

                #endregion

                #region 上传实时盘点数据

                IHashObject checkInfo = billData.GetValue<IHashObject>("stockcheck", null);
                if (checkInfo != null)
                {
                    // A stockcheck entry without checkdata is still saved, with an empty array,
                    // rather than skipped.
                    object[] checkData = checkInfo.GetValue<object[]>("checkdata", new object[] { });
                    var retchkinfo = StockCheckDLL.SaveCheckData(dbName, checkInfo, checkData, false);
                    // A stock-count failure does not abort the upload and does not set errorcode.
                    // It only adds stockcheckvalue and errormsg, and errorcode is then set to 0
                    // below, keeping that errormsg, unless a later step fails.
                    if (retchkinfo.GetValue<int>("errorcode") != 0)
                    {
                        returnValue["stockcheckvalue"] = retchkinfo.GetValue<int>("errorcode");
                        returnValue["errormsg"] = "盘点数据同步失败";
                    }

                }

                #endregion

                #region 处理同步数据

                // Bill lines and payment rows alone do not trigger this step. A batch with only
                // dlyretail rows returns success without calling DealTmpDlyNdxRetail.
                if (((leoWorkData != null) && (leoWorkData.Length > 0)) || ((dlyNdxRetailData != null) && (dlyNdxRetailData.Length > 0)))
                {
                    IHashObject retData = dal.DealTmpDlyNdxRetail(dbName, dealType, dealguid);
                    // The DAL's status key is spelled retrunValue. A nonzero value gives errorcode
                    // 3 even though every row was already accepted.
                    if (retData.GetValue<int>("retrunValue") != 0)
                    {
                        returnValue["errorcode"] = 3;
                        returnValue["errormsg"] = "上传单据失败";
                        return returnValue;
                    }
                }
                #endregion
                
                returnValue["errorcode"] = 0;
                // GetValue with a default turns a missing errormsg into an empty string.
                returnValue["errormsg"] = returnValue.GetValue<string>("errormsg", "");
                 
                return returnValue;
            }
            catch (Exception ex)
            {
                // Code 500 separates unexpected exceptions, including cast failures, from the DAL
                // rejections reported as 3.
                returnValue["errorcode"] = 500;
                returnValue["errormsg"] = ex.Message;
                return returnValue;
            }
        }
    }
}
