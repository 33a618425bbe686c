/*
 * Business layer for membership cards: lookups, creating and editing cards, stored-value payments,
 * points and shopping vouchers. Most calls go through the static VipCardDAL, and a few open a
 * GraspDBHelper directly. Each method returning IHashObject catches its own exceptions and reports
 * them as errorcode and errormsg, using 3 for failed reads and 500 elsewhere. Procedure-backed
 * writes read an output named retrunValue and treat anything but 0 as failure, copying that value
 * into errorcode. Card pictures are read and saved through the same CardGraph locator, and paged
 * lists go through PagerTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Carpa.Web.Script;
using DAL.Utils;
using DAL.VipCard;
using DLL.Utils;

namespace DLL.VipCard
{
    /// <summary>
    /// 会员卡
    /// </summary>
    public class VipCardDLL
    {
        /// <summary>
        /// Shared by every method in the class.
        /// </summary>
        private static VipCardDAL dal = new VipCardDAL();

        /// <summary>
        /// 会员卡类型（分页）
        /// </summary>
        public static IHashObject GetCardType(string dbName, string operatorid, int page, int limit)
        {
            // The read is passed as a lambda so that PagerTable can catch a DAL exception and turn
            // it into code 3.
            return PagerTable(() => dal.GetCardType(dbName, operatorid), page, limit);
        }

        /// <summary>
        /// 查询会员卡（分页），menid为空时不按门店查
        /// </summary>
        public static IHashObject SelectVipData(string dbName, string cardno, string operatorid, string menid, int page, int limit)
        {
            // The DAL receives cardno, menid, an empty string and operatorid, in that order, which
            // differs from this method's parameter order.
            return PagerTable(() => dal.SelectVipData(dbName, cardno, menid, "", operatorid), page, limit);
        }

        /// <summary>
        /// 会员卡详情：lists、介绍人数sponorcount、图片imgstr（Base64）
        /// </summary>
        public static IHashObject GetVipDataDetail(string dbName, int cardid, string operatorid)
        {
            IHashObject ret = new HashObject();
            try
            {
                ret["lists"] = dal.VipCardLoadInfo(dbName, operatorid, cardid);
                ret["sponorcount"] = dal.GetSponorcount(dbName, cardid);
                // The picture is looked up with the same locator CreateVipCard saves under, so
                // both reach the same row.
                DataRow graph = dal.GetGraph(dbName, CardGraph(cardid));
                // The first column is taken as bytes. A missing row, or a value that is not a byte
                // array such as DBNull, gives an empty imgstr rather than an error.
                byte[] file = graph == null ? null : graph[0] as byte[];
                ret["imgstr"] = file == null ? "" : Convert.ToBase64String(file);
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                return ret;
            }
            catch (Exception ex)
            {
                // This method reports failures with the read code 3, not 500.
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 新增（cmode 0）或修改（cmode 1）会员卡；成功时返回cardid
        /// </summary>
        public static IHashObject CreateVipCard(string dbName, IHashObject vipCardData)
        {
            IHashObject ret = new HashObject();
            try
            {
                // cmode is compared as text. A value other than "0" or "1" skips both pre-checks
                // below and still reaches the save.
                string cmode = vipCardData.GetValue<string>("cmode");
                int cardid = vipCardData.GetValue<int>("cardid", 0);
                string sponorcarno = vipCardData.GetValue<string>("sponorcarno");
                // 新增时介绍人人数限制
                if (cmode == "0" && !string.IsNullOrEmpty(sponorcarno))
                {
                    // The sponsor limit is checked only for new cards that name a sponsor. A
                    // negative result is returned as errorcode unchanged.
                    int limitRet = dal.CheckRewardPersonLimit(dbName, sponorcarno);
                    if (limitRet < 0)
                    {
                        ret[Numeric.ERROR_CODE] = limitRet;
                        ret[Numeric.ERROR_MSG] = "介绍人的介绍人数已达上限！";
                        return ret;
                    }
                }
                // 修改时带原密码即改密（过程校验原密码）
                string oldpwd = vipCardData.GetValue<string>("oldpwd");
                if (cmode == "1" && !string.IsNullOrEmpty(oldpwd))
                {
                    // The password change runs before the card save. If the save then fails, the
                    // error is returned after this call has already gone through. savepass
                    // defaults to an empty string.
                    int pwdRet = dal.ChangePassword(dbName, cardid, oldpwd, vipCardData.GetValue<string>("savepass", ""));
                    if (pwdRet < 0)
                    {
                        ret[Numeric.ERROR_CODE] = pwdRet;
                        ret[Numeric.ERROR_MSG] = "原密码错误，修改密码失败！";
                        return ret;
                    }
                }
                IHashObject outParam = dal.CreateVipCard(dbName, vipCardData);
                // The key is read with the spelling retrunValue. Only 0 counts as success.
                int retrunValue = outParam.GetValue<int>("retrunValue");
                if (retrunValue != 0)
                {
                    ret[Numeric.ERROR_CODE] = retrunValue;
                    ret[Numeric.ERROR_MSG] = "保存会员卡失败！";
                    return ret;
                }
                // A new card gets its id from the @CardID output. When the output is absent, the
                // incoming cardid is kept, which covers editing an existing card.
                cardid = outParam.GetValue<int>("@CardID", cardid);
                string imgstr = vipCardData.GetValue<string>("imgstr");
                // The picture is saved only after the card, because a new card's id is known only
                // at that point.
                if (!string.IsNullOrEmpty(imgstr))
                {
                    IHashObject graph = CardGraph(cardid);
                    // Malformed Base64 throws here, after the card has been saved, and is reported
                    // as 500.
                    graph["file"] = Convert.FromBase64String(imgstr);
                    dal.SaveFileToDB(dbName, graph);
                }
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["cardid"] = cardid;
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
        /// 会员卡储值缴费；成功时返回vchcode、uniqueid
        /// </summary>
        public static IHashObject VipCardPayFee(string dbName, IHashObject vipCardPayfee)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Outputs are read only when retrunValue is 0. On failure no vchcode or uniqueid
                // is returned.
                IHashObject outParam = dal.VipCardPayFee(dbName, vipCardPayfee);
                int retrunValue = outParam.GetValue<int>("retrunValue");
                if (retrunValue != 0)
                {
                    ret[Numeric.ERROR_CODE] = retrunValue;
                    ret[Numeric.ERROR_MSG] = "会员卡缴费失败！";
                    return ret;
                }
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["vchcode"] = outParam.GetValue<int>("@nvchcode");
                ret["uniqueid"] = outParam.GetValue<string>("@uniqueID");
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
        /// 会员卡积分明细处理
        /// </summary>
        public static IHashObject VipOperate(string dbName, IHashObject vipOperate)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Any negative result is a failure; zero or positive counts as success.
                int r = dal.VipOperate(dbName, vipOperate);
                if (r < 0)
                {
                    ret[Numeric.ERROR_CODE] = r;
                    ret[Numeric.ERROR_MSG] = "会员卡积分处理失败！";
                    return ret;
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
        /// 积分兑换商品：兑换过程、保存领用单草稿、过账；成功时返回vchcode
        /// </summary>
        public static IHashObject SaveDealIntegral(string dbName, IHashObject saveDealIntegral)
        {
            IHashObject ret = new HashObject();
            try
            {
                // 与会员卡维护一致：0新增，1修改
                string dealMode = saveDealIntegral.GetValue<int>("ismodify", 0) == 1 ? "1" : "0";
                // Two fresh GUIDs are generated on every call.
                ret = IntegrationChangePtypeBLL.IntegrationChangePtype(dbName, dealMode, Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), "", saveDealIntegral);
                // Each step's result replaces ret. The first step with a non-zero errorcode ends
                // the chain, and that step's object is returned as it is.
                if (ret.GetValue<int>(Numeric.ERROR_CODE) != 0)
                {
                    return ret;
                }
                ret = IntegrationChangePtypeBLL.SaveDraftData(dbName, saveDealIntegral.GetValue<int>("draft"), "", saveDealIntegral);
                if (ret.GetValue<int>(Numeric.ERROR_CODE) != 0)
                {
                    return ret;
                }
                // backvchcode and oldvchcode are read from the draft-save result before ret is
                // replaced by the posting result.
                int backvchcode = ret.GetValue<int>("backvchcode");
                // 积分兑换不收款，收款金额为0
                ret = IntegrationChangePtypeBLL.PassVch(dbName, backvchcode, ret.GetValue<int>("oldvchcode"), saveDealIntegral.GetValue<string>("btypeid"), 0);
                // vchcode is added to the posting result whatever its errorcode.
                ret["vchcode"] = backvchcode;
                return ret;
            }
            catch (Exception ex)
            {
                // A fresh object replaces ret because ret may hold a partial result from one of
                // the steps.
                ret = new HashObject();
                ret[Numeric.ERROR_CODE] = Numeric.NUM500;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 储值付款：单卡付款改储值（isCancel时冲回），否则按零售单处理多卡储值
        /// </summary>
        public static IHashObject ModifyVipSaveTotal(string dbName, int retailvchcode, int savecardid, decimal total, bool hasvipsinglepay, bool isCancel)
        {
            // Without single-card payment, the multi-card route is taken. savecardid and total are
            // not used, and isCancel maps to direction -1 for reversal or 1 for charge.
            if (!hasvipsinglepay)
            {
                return BillVipMultiPay(dbName, retailvchcode, isCancel ? -1 : 1);
            }
            IHashObject ret = new HashObject();
            try
            {
                // On cancel the amount is negated, so a total of 50 becomes -50 and is put back on
                // the card.
                IHashObject outParam = dal.ModifyVipSaveTotal(dbName, savecardid, isCancel ? -total : total);
                int retrunValue = outParam.GetValue<int>("retrunValue");
                if (retrunValue != 0)
                {
                    ret[Numeric.ERROR_CODE] = retrunValue;
                    ret[Numeric.ERROR_MSG] = "会员卡储值修改失败！";
                    return ret;
                }
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                // The card balance after the change comes from the @dCurSave output.
                ret["cursave"] = outParam.GetValue<decimal>("@dCurSave");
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
        /// 零售单多卡储值付款，derection 1扣款、-1冲回
        /// </summary>
        public static IHashObject BillVipMultiPay(string dbName, int retailvchcode, int derection)
        {
            IHashObject ret = new HashObject();
            try
            {
                // The retail bill's payment rows are processed in order. An empty table does
                // nothing and still reports success.
                DataTable dt = dal.GetBillVipMultiPay(dbName, retailvchcode);
                foreach (DataRow row in dt.Rows)
                {
                    // Each row's columns are read by name. A DBNull in total or goodsorderid makes
                    // Convert throw, which is reported as 500.
                    int r = dal.DealVipMultiPay(dbName, retailvchcode, Convert.ToString(row["uniqueid"]), Convert.ToString(row["vchtype"]),
                        Convert.ToString(row["vipcardid"]), Convert.ToDecimal(row["total"]), Convert.ToInt32(row["goodsorderid"]), derection);
                    // The first negative result stops the loop. Rows processed before it are not
                    // reversed here.
                    if (r < 0)
                    {
                        ret[Numeric.ERROR_CODE] = r;
                        ret[Numeric.ERROR_MSG] = "会员卡储值付款处理失败！";
                        return ret;
                    }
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
        /// 积分核算
        /// </summary>
        public static IHashObject ModifyIntegralReckon(string dbName, int vchcode, int vchtype)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Any value the DAL returns is not checked, so this succeeds unless the call
                // throws. The same holds for UpdateVipSale below.
                dal.ModifyIntegralReckon(dbName, vchcode, vchtype);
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
        /// 修改会员卡消费信息
        /// </summary>
        public static IHashObject UpdateVipSale(string dbName, int vipcardid, int vchcode, int vchtype, string operatorid, decimal savetotal, decimal lastrate, decimal lastdiscounttotal)
        {
            IHashObject ret = new HashObject();
            try
            {
                dal.UpdateVipSale(dbName, vipcardid, vchcode, vchtype, operatorid, savetotal, lastrate, lastdiscounttotal);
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
        /// 使用购物券：挂单须有购物券付款，券须未用，付款额取挂单的购物券金额
        /// </summary>
        public static IHashObject UseXjj(string dbName, string number, int menid, int savecardid, decimal payTotal, string ptypeidStr, string ptypetotalStr, string xjjdata)
        {
            IHashObject ret = new HashObject();
            try
            {
                // The bill must have a voucher payment and the vouchers must exist unused before
                // UseXJJ runs. Both misses report the NODATA code.
                DataRow billXjj = dal.GetBillXjj(dbName, number);
                if (billXjj == null)
                {
                    ret[Numeric.ERROR_CODE] = (int)ErrorCode.NODATA;
                    ret[Numeric.ERROR_MSG] = "该单据没有购物券付款！";
                    return ret;
                }
                if (dal.GetXjjList(dbName, xjjdata).Rows.Count == 0)
                {
                    ret[Numeric.ERROR_CODE] = (int)ErrorCode.NODATA;
                    ret[Numeric.ERROR_MSG] = "购物券不存在或已使用！";
                    return ret;
                }
                // Both payTotal and the voucher total stored on the bill are passed to the
                // procedure.
                IHashObject outParam = dal.UseXJJ(dbName, number, menid, savecardid, payTotal, xjjdata, ptypeidStr, ptypetotalStr, Convert.ToDecimal(billXjj["total"]));
                int retrunValue = outParam.GetValue<int>("retrunValue");
                if (retrunValue != 0)
                {
                    ret[Numeric.ERROR_CODE] = retrunValue;
                    // On failure the message comes from the procedure's @ErrMsg output.
                    ret[Numeric.ERROR_MSG] = outParam.GetValue<string>("@ErrMsg", "");
                    return ret;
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
        /// 取消使用购物券（逗号分隔的券号，可带单引号），恢复为未使用
        /// </summary>
        public static IHashObject CancleXjj(string dbName, string xjjNoStr)
        {
            IHashObject ret = new HashObject();
            try
            {
                // A null string is treated as empty. For example, "'A1', 'B2',,C3" splits into A1,
                // B2, an empty item and C3.
                string[] items = (xjjNoStr ?? string.Empty).Split(',');
                List<string> paramNames = new List<string>();
                using (DbHelper dbHelper = GraspDBHelper.GetDbHelper(dbName))
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        // Spaces and then single quotes are trimmed. Empty items are skipped but
                        // keep their index, so the example binds @no0, @no1 and @no3.
                        string item = items[i].Trim().Trim('\'');
                        if (item.Length == 0)
                        {
                            continue;
                        }
                        paramNames.Add("@no" + i.ToString());
                        dbHelper.AddParameter("@no" + i.ToString(), item);
                    }
                    // If every item was empty, no statement runs and success is still reported.
                    if (paramNames.Count > 0)
                    {
                        // Only the generated parameter names are joined into the SQL text, and the
                        // voucher numbers are bound as parameters.
                        dbHelper.ExecuteNonQuerySQL("update xjjList set used = 0 where Number in (" + string.Join(",", paramNames.ToArray()) + ")");
                    }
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
        /// 会员卡是否适用于门店：AppMenFlag为0时各门店通用，否则只限发卡门店
        /// </summary>
        public static bool CheckVipAdaptMen(string dbName, int menid, int carid, out string msg)
        {
            msg = "";
            try
            {
                DataRow row;
                using (DbHelper dbHelper = GraspDBHelper.GetDbHelper(dbName))
                {
                    dbHelper.AddParameter("@cardid", carid);
                    // A null first row is taken to mean the card does not exist.
                    row = dbHelper.ExecuteFirstRowSQL("select AppMenFlag, MenIDIssuer from VIPCards where CardID = @cardid");
                }
                if (row == null)
                {
                    msg = "会员卡不存在！";
                    return false;
                }
                // AppMenFlag 0 allows any store. Otherwise the store must be the issuer: with
                // AppMenFlag 1, issuer 3 and menid 5, the card is refused.
                if (Convert.ToInt32(row["AppMenFlag"]) != 0 && Convert.ToInt32(row["MenIDIssuer"]) != menid)
                {
                    msg = "该会员卡不适用于本门店！";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // An exception also returns false, so callers can tell it from a rule failure only
                // by msg.
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 会员卡类型配置（全部）
        /// </summary>
        public static IHashObject GetCardTypeByExtent(string dbName)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Returns every card type unpaged. Failures use the read code 3.
                ret["lists"] = dal.GetVIPCardTypes(dbName);
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        #region 缓存数据信息
        /// <summary>
        /// 会员卡类型（分页）
        /// </summary>
        public static IHashObject GetVIPCardTypes(string dbName, int page, int limit)
        {
            // Like the other methods in this region, this one reads one whole table and pages it
            // through PagerTable.
            return PagerTable(() => dal.GetVIPCardTypes(dbName), page, limit);
        }

        /// <summary>
        /// 会员卡证照类型（分页）
        /// </summary>
        public static IHashObject GetCradTypeCTF(string dbName, int page, int limit)
        {
            return PagerTable(() => dal.GetCradTypeCTF(dbName), page, limit);
        }

        /// <summary>
        /// 人工折让折扣（分页）
        /// </summary>
        public static IHashObject GetVipcardAutoDiscounts(string dbName, int page, int limit)
        {
            return PagerTable(() => dal.GetVipcardAutoDiscounts(dbName), page, limit);
        }

        /// <summary>
        /// 商品积分（分页）
        /// </summary>
        public static IHashObject GetPtypeIntegral(string dbName, int page, int limit)
        {
            return PagerTable(() => dal.GetPtypeIntegral(dbName), page, limit);
        }

        /// <summary>
        /// 会员类型赠品范围（分页）
        /// </summary>
        public static IHashObject GetIntegralPremium(string dbName, int page, int limit)
        {
            return PagerTable(() => dal.GetIntegralPremium(dbName), page, limit);
        }

        /// <summary>
        /// 会员卡商品折扣（分页）
        /// </summary>
        public static IHashObject GetCardtypeDiscount(string dbName, int page, int limit)
        {
            return PagerTable(() => dal.GetCardtypeDiscount(dbName), page, limit);
        }

        /// <summary>
        /// 会员卡储值优惠（分页）
        /// </summary>
        public static IHashObject CardTypeCZYH(string dbName, int page, int limit)
        {
            return PagerTable(() => dal.CardTypeCZYH(dbName), page, limit);
        }

        /// <summary>
        /// 会员卡（分页）
        /// </summary>
        public static IHashObject GetVipCard(string dbName, int page, int limit)
        {
            return PagerTable(() => dal.GetVipCard(dbName), page, limit);
        }

        /// <summary>
        /// 商品积分兑换主表（分页）
        /// </summary>
        public static IHashObject VipIntegralPInfoM(string dbName, int page, int limit)
        {
            return PagerTable(() => dal.VipIntegralPInfoM(dbName), page, limit);
        }

        /// <summary>
        /// 商品积分兑换明细（分页）
        /// </summary>
        public static IHashObject VipIntegralPInfodly(string dbName, int page, int limit)
        {
            return PagerTable(() => dal.VipIntegralPInfodly(dbName), page, limit);
        }
        #endregion

        /// <summary>
        /// 读表并分页，出错返回3
        /// </summary>
        private static IHashObject PagerTable(Func<DataTable> read, int page, int limit)
        {
            IHashObject ret = new HashObject();
            DataTable dt;
            try
            {
                // Only the read is guarded. Paging errors propagate to the caller.
                dt = read();
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
            return TablePagerData.GetPagerTable(dt, page, limit);
        }

        /// <summary>
        /// 会员卡图片（VIPCards.Glyph）的定位参数
        /// </summary>
        private static IHashObject CardGraph(int cardid)
        {
            // Names the table, the key column and the key value as text, so picture reads and
            // saves address VIPCards by card id.
            IHashObject graph = new HashObject();
            graph["tableName"] = "VIPCards";
            graph["baseTypeID"] = "cardid";
            graph["typeid"] = cardid.ToString();
            return graph;
        }
    }
}
