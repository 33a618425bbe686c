/*
 * Saves a stock count taken on a client for one store (ktypeid). UpCheckData is the full upload
 * path: it calls AddOneCheckTag to get the current count tag and rejects the upload when that
 * count is in a state the client cannot use. It then copies the tag into pageParams and hands the
 * items to SaveCheckData. SaveCheckData first runs DealData to fill in each item's stock quantity
 * and total, then writes the items to the server in batches. All database work goes through one
 * static data-layer instance shared by every call, and results come back as an errorcode/errormsg
 * pair in which 0 means success.
 */
using System;
using Carpa.Web.Script;
using System.Data;
using Carpa.Web.Ajax;

namespace DLL.StockCheck
{
    public class StockCheckDLL
    {
        /// <summary>
        /// Largest number of items sent to the data layer in one batch; SaveCheckData splits
        /// checkData into count / 300 batches, rounded up.
        /// </summary>
        private const int Save_Max_Row = 300;

        /// <summary>
        /// One data-layer instance shared by all static methods here and by the instance wrapper at
        /// the end of the class.
        /// </summary>
        private static DAL.StockCheck.StockCheckDAL dal = new DAL.StockCheck.StockCheckDAL();

        /// <summary>
        /// 获取当前盘点标识
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="ktypeid"></param>
        /// <param name="operatorid"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public static IHashObject AddOneCheckTag(string dbName, string ktypeid, string operatorid, string endDate = "")
        {
            // The result carries errorcode and errormsg, and only on success also updatetag and
            // enddate, taken from the data layer's @updatetag and @date outputs.
            IHashObject msg = new HashObject();
            try
            {
                IHashObject result = dal.AddOneCheckTag(dbName, ktypeid, endDate, operatorid);
                // A negative retValue is passed straight through as the error code with an empty
                // message, so the caller sees the data layer's own code.
                if (result.GetValue<int>("retValue") < 0)//有盘点没有关闭，提示已经在盘点，不能再开
                {
                    msg["errorcode"] = result.GetValue<int>("retValue");
                    msg["errormsg"] = "";
                    return msg;
                }
                else if (result.GetValue<int>("@mode") == 0 && result.GetValue<string>("@date", "") != "")//不按批次
                {
                    // Reached when the data layer reports mode 0 together with a non-empty date;
                    // mode 0 with no date still succeeds below.
                    msg["errorcode"] = -1054;
                    msg["errormsg"] = "目前为总量盘点模式,请在服务端盘点完成！";
                    return msg;
                }

                // Missing outputs default to empty strings, so a success can carry an empty
                // updatetag or enddate.
                msg["errorcode"] = 0;
                msg["errormsg"] = "";
                msg["updatetag"] = result.GetValue<string>("@updatetag", "");
                msg["enddate"] = result.GetValue<string>("@date", "");
                return msg;
            }
            catch (Exception err)
            {
                // Any exception is reported as error code 3 with its message.
                msg["errorcode"] = 3;
                msg["errormsg"] = err.Message;
                return msg;
            }
        }

        public static IHashObject UpCheckData(string dbName, IHashObject pageParams, object[] checkData)
        {
            // The count tag is checked first, and the items are saved only when the tag call
            // succeeds and the dates agree.
            IHashObject msg = new HashObject();
            try
            {
                IHashObject result = AddOneCheckTag(dbName, pageParams.GetValue<string>("ktypeid"), pageParams.GetValue<string>("operatorid"), pageParams.GetValue<string>("enddate"));
                // Non-zero codes from AddOneCheckTag, including 3 for an exception and -1054, are
                // returned to the caller unchanged.
                if (result.GetValue<int>("errorcode") != 0)
                {
                    return result;
                }
                else if (result.GetValue<string>("enddate") != pageParams.GetValue<string>("enddate") && !string.IsNullOrEmpty(result.GetValue<string>("enddate")))//盘点日期与服务端不同
                {
                    // Only a non-empty server date that differs from the page's enddate is
                    // rejected; an empty server date lets the page's date stand. The server's date
                    // is returned so the client can show it.
                    msg["errorcode"] = -1055;
                    msg["errormsg"] = "盘点日期与服务器盘点日期不一致，请在服务端完成盘点或进行新盘点";
                    msg["enddate"] = result.GetValue<string>("enddate");
                    return msg;
                }

                // The tag is stored in pageParams before the save, but SaveCheckData then replaces
                // it with the tag from its own AddOneCheckTag call.
                pageParams["updatetag"] = result.GetValue<string>("updatetag");
                // isUpdata is true here, so SaveCheckData reads each element as an IHashObject
                // instead of parsing JSON text.
                msg = SaveCheckData(dbName, pageParams, checkData, true);
                return msg;
            }
            catch (Exception err)
            {
                msg["errorcode"] = 3;
                msg["errormsg"] = err.Message;
                return msg;
            }
        }

        /// <summary>
        /// 处理数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="pageParams"></param>
        /// <param name="checkData"></param>
        /// <returns></returns>
        public static object[] DealData(string dbName, IHashObject pageParams, object[] checkData)
        {
            // Each item is updated in place, so the array that is returned is the same one that
            // was passed in. An item with no stock row keeps whatever stockqty and total it
            // already had, and later reads them as decimals. Items posted as JSON text (the
            // isUpdata = false callers) are read here and written back as JSON text.
            for (int i = 0; i < checkData.Length; i++)
            {
                // Elements may be hash objects or JSON text; text is parsed into a new object,
                // which is only written back to the array at the end of this iteration.
                IHashObject checkItem = checkData[i] as IHashObject ?? JavaScriptSerializer.CreateInstance().Deserialize<IHashObject>(checkData[i].ToString());
                // One stock lookup per item, keyed by the item's ptypeid and the page's store, end
                // date and operator.
                DataTable dt = dal.GetOneGoodsStock(dbName, checkItem.GetValue<string>("ptypeid"), pageParams.GetValue<string>("ktypeid"), pageParams.GetValue<string>("enddate"), pageParams.GetValue<string>("operatorid"));
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    checkItem["stockqty"] = Convert.ToDecimal(dr["StockQty"]);
                    checkItem["total"] = Convert.ToDecimal(dr["total"]);
                }
                if (!(checkData[i] is IHashObject))
                    checkData[i] = JavaScriptSerializer.CreateInstance().Serialize(checkItem);
            }

            return checkData;
        }

        /// <summary>
        /// 存盘
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="pageParams"></param>
        /// <param name="checkData"></param>
        /// <param name="isUpdata"></param>
        public static IHashObject SaveCheckData(string dbName, IHashObject pageParams, object[] checkData, bool isUpdata = false)
        {
            //处理数据
            checkData = DealData(dbName, pageParams, checkData);

            // DealData runs before the try block below, so when SaveCheckData is called directly,
            // an exception from a stock lookup is not turned into an error code here; under
            // UpCheckData its catch reports it as 3.
            IHashObject msg = new HashObject();
            int result = 0;
            int dataRow = 0;
            int count = checkData.Length;
            // Worked example: for 650 items, 650 / 300 = 2, and since 650 > 600 dataRow becomes 3,
            // giving items 0–299, 300–599 and 600–649. With no items dataRow stays 0, no batch is
            // written, and result stays 0.
            dataRow = count / Save_Max_Row;
            if (count > dataRow * Save_Max_Row)
            {
                dataRow++;
            }
            try
            {
                //获取盘点标志

                IHashObject tagReult = dal.AddOneCheckTag(dbName, pageParams);
                // This tag, not any value passed in pageParams, is used for the query and the
                // deletes below and for every batch's updatetag column.
                String updatetag = tagReult.GetValue<string>("@updatetag");
                pageParams["updatetag"] = updatetag;

                //如果存在，则删除盘点临时表数据
                if (dal.QueryCheckCount(dbName, pageParams.GetValue<string>("updatetag"), pageParams.GetValue<string>("ktypeid")))
                {
                    // When QueryCheckCount reports data for this tag and store, that temporary
                    // data is deleted and the save stops with code 501 before any batch is
                    // written.
                    dal.DeleteCheckData(dbName, pageParams.GetValue<string>("ktypeid"), pageParams.GetValue<string>("updatetag"), pageParams.GetValue<string>("operatorid"));

                    msg["errorcode"] = 501;
                    msg["errormsg"] = "该盘点已经被删除，请退出窗口！";
                    return msg;
                }
                //删除盘点临时表数据
                dal.DeleteCheckData(dbName, pageParams.GetValue<string>("ktypeid"), pageParams.GetValue<string>("updatetag"), pageParams.GetValue<string>("operatorid"));

                // Otherwise the same delete runs first, then each batch is built and saved in
                // order. A negative result stops the loop, so later batches are not sent.
                for (int j = 0; j < dataRow; j++)
                {
                    // Every column starts as an empty string so the concatenations below begin
                    // from nothing. Each column collects one value per item followed by the same
                    // two-character separator, so position n in every column belongs to item n of
                    // the batch.
                    IHashObject paramObj = new HashObject();
                    paramObj["krec"] = string.Empty;
                    paramObj["prec"] = string.Empty;
                    paramObj["kwtypeid"] = string.Empty;
                    paramObj["qty"] = string.Empty;
                    paramObj["goodsno"] = string.Empty;
                    paramObj["costmode"] = string.Empty;
                    paramObj["date"] = string.Empty;
                    paramObj["stockqty"] = string.Empty;
                    paramObj["updatetag"] = string.Empty;
                    paramObj["jobnumber"] = string.Empty;
                    paramObj["outfactorydate"] = string.Empty;
                    paramObj["usefulenddate"] = string.Empty;
                    paramObj["goodsbatchid"] = string.Empty;
                    paramObj["total"] = string.Empty;
                    paramObj["etypeid"] = string.Empty;
                    paramObj["checkmode"] = string.Empty;
                    paramObj["goodsorderid"] = string.Empty;
                    paramObj["checksideqty"] = string.Empty;
                    paramObj["pgholqty"] = string.Empty;
                    paramObj["stockpgholinqty"] = string.Empty;
                    paramObj["pgholinqty"] = string.Empty;
                    paramObj["isnew"] = string.Empty;
                    paramObj["snmancode"] = string.Empty;
                    paramObj["pgmancode"] = string.Empty;
                    paramObj["kwmancode"] = string.Empty;
                    paramObj["sltypeid"] = string.Empty;

                    // end is clamped to count, so the last batch can be shorter than Save_Max_Row.
                    int end = (j + 1) * Save_Max_Row;
                    if (end > count)
                    {
                        end = count;
                    }
                    string guid;

                    for (int i = j * Save_Max_Row; i < end; i++)
                    {
                        IHashObject item = new HashObject();
                        // With isUpdata false each element must be JSON text, as DealData leaves
                        // it; with true each must already be an IHashObject.
                        if (isUpdata)
                        {
                            item = checkData[i] as IHashObject;
                        }
                        else
                        { 
                            item = JavaScriptSerializer.CreateInstance().Deserialize<IHashObject>(checkData[i].ToString());
                        }
                        // krec, date, updatetag and etypeid come from pageParams, so the same page
                        // value is repeated for every item in the batch.
                        paramObj["krec"] = paramObj["krec"]?.ToString() + pageParams.GetValue<string>("krec") + "ǒǜ";
                        paramObj["prec"] = paramObj["prec"]?.ToString() + item.GetValue<string>("prec") + "ǒǜ";
                        paramObj["kwtypeid"] = paramObj["kwtypeid"]?.ToString() + item.GetValue<string>("kwtypeid") + "ǒǜ";
                        // A missing checkednumber is sent as 0; stockqty and total come from
                        // DealData when a stock row was found.
                        paramObj["qty"] = paramObj["qty"]?.ToString() +item.GetValue<decimal>("checkednumber",decimal.Zero).ToString() + "ǒǜ";
                        paramObj["goodsno"] = paramObj["goodsno"]?.ToString() + item.GetValue<string>("goodsid") + "ǒǜ";
                        paramObj["costmode"] = paramObj["costmode"]?.ToString() + item.GetValue<string>("costmode") + "ǒǜ";
                        paramObj["date"] = paramObj["date"]?.ToString() + pageParams.GetValue<string>("enddate") + "ǒǜ";
                        paramObj["stockqty"] = paramObj["stockqty"]?.ToString() + item.GetValue<decimal>("stockqty").ToString() + "ǒǜ";
                        paramObj["updatetag"] = paramObj["updatetag"]?.ToString() + pageParams.GetValue<string>("updatetag") + "ǒǜ";
                        paramObj["jobnumber"] = paramObj["jobnumber"]?.ToString() + item.GetValue<string>("jobnumber") + "ǒǜ";
                        paramObj["outfactorydate"] = paramObj["outfactorydate"]?.ToString() + item.GetValue<string>("outfactorydate") + "ǒǜ";
                        paramObj["usefulenddate"] = paramObj["usefulenddate"]?.ToString() + item.GetValue<string>("usefulenddate") + "ǒǜ";
                        paramObj["goodsbatchid"] = paramObj["goodsbatchid"]?.ToString() + item.GetValue<string>("goodsbatchid") + "ǒǜ";
                        paramObj["total"] = paramObj["total"]?.ToString() + item.GetValue<decimal>("total").ToString() + "ǒǜ";
                        paramObj["etypeid"] = paramObj["etypeid"]?.ToString() + pageParams.GetValue<string>("etypeid") + "ǒǜ";
                        // checkmode is always 1, and pgholinqty below is always 0, for every
                        // uploaded item.
                        paramObj["checkmode"] = paramObj["checkmode"]?.ToString() + "1ǒǜ";
                        paramObj["goodsorderid"] = paramObj["goodsorderid"]?.ToString() + item.GetValue<int>("goodsorderid").ToString() + "ǒǜ";
                        paramObj["checksideqty"] = paramObj["checksideqty"]?.ToString() + item.GetValue<decimal>("checksideqty").ToString() + "ǒǜ";
                        paramObj["pgholqty"] = paramObj["pgholqty"]?.ToString() + item.GetValue<decimal>("pgholqty").ToString() + "ǒǜ";
                        // From here on the counts and flags default to 0, and sltypeid to an empty
                        // string, when absent from the item.
                        paramObj["stockpgholinqty"] = paramObj["stockpgholinqty"]?.ToString() + item.GetValue<int>("stockpgholinqty", 0).ToString() + "ǒǜ";
                        paramObj["pgholinqty"] = paramObj["pgholinqty"]?.ToString() + "0ǒǜ";
                        paramObj["isnew"] = paramObj["isnew"]?.ToString() + item.GetValue<int>("isnew", 0).ToString() + "ǒǜ";
                        paramObj["snmancode"] = paramObj["snmancode"]?.ToString() + item.GetValue<int>("snmancode", 0).ToString() + "ǒǜ";
                        paramObj["pgmancode"] = paramObj["pgmancode"]?.ToString() + item.GetValue<int>("pgmancode", 0).ToString() + "ǒǜ";
                        paramObj["kwmancode"] = paramObj["kwmancode"]?.ToString() + item.GetValue<int>("kwmancode", 0).ToString() + "ǒǜ";
                        paramObj["sltypeid"] = paramObj["sltypeid"]?.ToString() + item.GetValue<string>("sltypeid", string.Empty) + "ǒǜ";
                    }
                    guid = string.Empty;
                    // krec gains a separator for each item, so it is non-empty whenever the batch
                    // has at least one item.
                    if (!string.IsNullOrEmpty(paramObj.GetValue<string>("krec")))
                    {
                        // The same new GUID is passed to SaveCheckTemp inside paramObj and to
                        // SaveCheckCount; pdmode defaults to an empty string.
                        guid = Guid.NewGuid().ToString();
                        paramObj["guid"] = guid;
                        dal.SaveCheckTemp(dbName, paramObj, pageParams.GetValue<string>("pdmode", string.Empty));
                        IHashObject saveResult = dal.SaveCheckCount(dbName, guid, pageParams.GetValue<string>("ktypeid"), pageParams.GetValue<string>("operatorid"), pageParams.GetValue<string>("enddate"), updatetag, 0);
                        // result holds the code of the last batch saved; a positive code does not
                        // stop the loop.
                        result = saveResult.GetValue<int>("retValue");
                        if (result < 0) break;

                        saveResult.GetValue<int>("@checkedid");
                    }
                }
                // Check history is updated only when the last saved batch returned 0, or when no
                // batch ran at all.
                if (result == 0)
                {
                    dal.UpdateCheckHistory(dbName, pageParams);
                }
                msg["errorcode"] = result;
                // Codes unknown to GetErrorMsg, including 0, get an empty message.
                msg["errormsg"] = GetErrorMsg(result);
                return msg;
            }
            catch (Exception err)
            {
                // An exception from the tag call, a delete or a batch save is reported as code 3;
                // batches already saved are not undone here.
                msg["errorcode"] = 3;
                msg["errormsg"] = err.Message;
                return msg;
            }
        }

        private static string GetErrorMsg(int retValue)
        {
            // Maps the data layer's save codes -101 to -108 to messages; any other value returns
            // an empty string.
            switch (retValue)
            {
                case -101:
                    return "有数据已经被删除，不能存盘！";
                case -102:
                    return "有数据已经被分类，不能存盘！";
                case -103:
                    return "有数据已经是服务品，不能存盘！";
                case -104:
                    return "有商品的明细码属性或成本算法发生变化了，不能存盘！";
                case -105:
                    return "有商品的序列号属性或成本算法发生变化了，不能存盘！";
                case -106:
                    return "有商品已经被盘点，不能存盘！";
                case -107:
                    return "有商品的口味属性发生变化了，不能存盘！";
                case -108:
                    return "有商品的口味不存在，不能存盘！";
                default:
                    return "";
            }
        }

        /// <summary>
        /// 检测是否存盘中
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="updatetag"></param>
        /// <param name="ktypeid"></param>
        /// <returns></returns>
        private bool QueryCheckCount(string dbName, string updatetag, string ktypeid)
        {
            // Instance-level wrapper over the shared data-layer call; SaveCheckData calls
            // dal.QueryCheckCount directly rather than this method.
            return dal.QueryCheckCount(dbName, updatetag, ktypeid);
        }
        /// <summary>
        /// 取消盘点
        /// </summary>
        /// <param name="param"></param>
        private void DeleteCheckData(IHashObject param)
        {
        }
    }
}
