/*
 * Reads and writes membership card data for one named database per call: card types, card lookups,
 * stored value, points, referral rewards, images, shopping vouchers and bulk staging rows. Every
 * method opens its own helper in a using block, so no connection or parameter set outlives a call
 * and the class keeps no fields. The helper is either GraspDBHelper, built from the database name,
 * or DbHelper, built from the connection string GraspDBHelper.GetDBConnStr returns. Most work goes
 * to stored procedures; inline SQL takes values as parameters, apart from integer ids joined in as
 * digits and table or column names wrapped by QuoteIdentifier. Methods that read output parameters
 * return the IHashObject the helper fills, with the procedure's return code added under a fixed
 * key. GetBillVipMultiPay yields rows whose columns line up with DealVipMultiPay's arguments, and
 * UpdateVipSale ends with the same reward procedure SetCardReward calls.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Carpa.Web.Script;
using DAL.Utils;
using System.Collections;

namespace DAL.VipCard
{
    /// <summary>
    /// 会员卡DAL层
    /// </summary>
    public class VipCardDAL
    {
        /// <summary>
        /// 获取会员卡类型信息
        /// </summary>
        /// <param name="dbName">数据库名</param>
        /// <returns></returns>
        public DataTable GetCardType(string dbName,string  operatorid)
        {
            // Loads card types through the same procedure VipCardLoadInfo uses, so the two calls
            // differ only in their arguments. Mode T selects this branch, and CardID is fixed at 0
            // because no single card is asked for. Unlike the mode S call, no @ParamSQL parameter
            // is added here.
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@cmode", "T");
                dbHelper.AddParameter("@OperatorID", operatorid);
                dbHelper.AddParameter("@CardID", 0);
                return dbHelper.ExecuteProcedure("P_HH_VipCardLoadInfo");
            }
        }
    
        /// <summary>
        /// 查询卡信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="cardno"></param>
        /// <param name="menid"></param>
        /// <returns></returns>
        public DataTable SelectVipData(string dbName, string cardno, string menid, string wheresql,string operatorid)
        {
            // Looks cards up through p_hh_GetVipSelect by card number, with the name filter always
            // sent as an empty string. wheresql is passed as an ordinary string parameter, not
            // joined into any SQL text here, so how it is applied is decided inside the procedure.
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@szCard", cardno);
                dbHelper.AddParameter("@SZNAME", "");
                // @MenDId is left out entirely when menid is null or empty, so in that case the
                // procedure receives no value for it at all rather than an empty string.
                if (!string.IsNullOrEmpty(menid))
                {
                    dbHelper.AddParameter("@MenDId", menid);
                }
                dbHelper.AddParameter("@OperatorID",operatorid);
                dbHelper.AddParameter("@WhereSql", wheresql);
                return dbHelper.ExecuteProcedure("p_hh_GetVipSelect");
            }
        }
        

        /// <summary>
        /// 显示会员卡信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="operatorid"></param>
        /// <param name="cardid"></param>
        /// <returns></returns>
        public DataTable VipCardLoadInfo(string dbName, string operatorid, int cardid)
        {
            // Uses the same procedure as GetCardType, switched to mode S and given a real card id,
            // so it asks for one card for this operator. @ParamSQL is always sent as an empty
            // string.
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@cmode", "S");
                dbHelper.AddParameter("@OperatorID", operatorid);
                dbHelper.AddParameter("@CardID", cardid);
                dbHelper.AddParameter("@ParamSQL","");
                return dbHelper.ExecuteProcedure("P_HH_VipCardLoadInfo");
            }
        }
        /// <summary>
        /// 介绍人数
        /// </summary>
        /// <param name="cardid">介绍人编号</param>
        /// <returns></returns>
        public int GetSponorcount(string dbName, int  cardid)
        {
            // The card id is an int, so joining it into the text yields digits only. For cardid
            // 15, the inner query finds card 15's number and the outer query counts cards whose
            // SponorCardNo equals it. When no card has that id, the inner query yields NULL, the
            // equality never matches and the count is 0.
            string SQL = 
                " SELECT Count(CardNo) sponorcount from VIPCards WHERE SponorCardNo = ( select cardno from VIPCards where cardid =  "+cardid.ToString()+")";

            using(GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                DataRow dataSource = dbHelper.ExecuteFirstRowSQL(SQL);

                // A COUNT query yields one row, so this test only guards against the helper
                // returning no row; either way the caller gets 0 when there are no referrals.
                if (dataSource == null) return 0;

                // The column alias sponorcount in the SQL above must match this key, or the lookup
                // in the row fails.
                return Convert.ToInt32(dataSource["sponorcount"]);
            }
        }
        /// <summary>
        /// 获取会员卡最低储值额，已使用次数
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="cardid"></param>
        /// <returns></returns>
        public DataRow GetVipCradSavePass(string dbName, int cardid)
        {
            // Reads savepass, usedcount and periodtotal for one card; the int id is joined in as
            // digits, as in GetSponorcount.
            string SQL =
                "SELECT savepass,usedcount,periodtotal from VIPCards WHERE cardid = " + cardid.ToString();
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
               // Returns the first row as it comes from the helper. GetSponorcount tests this same
               // helper call for null, so a caller here should handle a null result when no card
               // has this id.
               return dbHelper.ExecuteFirstRowSQL(SQL);
            }
        }

        /// <summary>
        /// Runs P_HH_VipValueManagement with mode, card id, date range and operator taken from
        /// param, and hands back both the procedure's return code and its result set in one hash.
        /// </summary>
        public IHashObject GetVipValueManagement(string dbName,IHashObject param)
        {
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@cMode", param.GetValue<string>("mode"));
                dbHelper.AddParameter("@CardID", param.GetValue<int>("cardid"));
                dbHelper.AddParameter("@szBeginDate", param.GetValue<string>("begindate"));
                dbHelper.AddParameter("@szEndDate", param.GetValue<string>("enddate"));
                dbHelper.AddParameter("@OperatorID", param.GetValue<string>("operatorid"));

                // paramsql is optional: when the key is missing an empty string is sent, while the
                // other five keys are read without a default.
                dbHelper.AddParameter("@paramsql", param.GetValue<string>("paramsql", ""));
                int retrunValue;

                // The helper reports the procedure's return code through the out argument and the
                // rows as the returned table.
                DataTable dt = dbHelper.ExecuteProcedureReturnValueAndResult("P_HH_VipValueManagement", out retrunValue);
                IHashObject returnValue = new HashObject();
                // Callers read the code under ret and the rows under table; these keys differ from
                // the retrunValue key that the other hash-returning methods here use.
                returnValue["ret"] = retrunValue;
                returnValue["table"] = dt;
                return returnValue;
            }
        }

        /// <summary>
        /// 维护会员卡信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="vipCardData"></param>
        /// <returns></returns>
        public IHashObject CreateVipCard(string dbName,IHashObject vipCardData)
        {
            // Uses DbHelper with a connection string instead of GraspDBHelper, as every method
            // here does that must read output parameters back.
            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@EditType", vipCardData.GetValue<string>("cmode"));//0新增，1修改
                dbHelper.AddParameter("@CardNo",vipCardData.GetValue<string>("cardno"));
                dbHelper.AddParameter("@HandOutDate", vipCardData.GetValue<string>("handoutdate"));
                dbHelper.AddParameter("@ValidDate", vipCardData.GetValue<string>("validdate"));
                dbHelper.AddParameter("@CardTypeID", vipCardData.GetValue<int>("cardtypeid"));
                dbHelper.AddParameter("@CardState", vipCardData.GetValue<int>("cardstate"));
                dbHelper.AddParameter("@HolderName", vipCardData.GetValue<string>("holdername"));
                dbHelper.AddParameter("@HolderID", vipCardData.GetValue<string>("holderid"));
                dbHelper.AddParameter("@HolderTel", vipCardData.GetValue<string>("holdertel"));
                dbHelper.AddParameter("@HolderBirth", vipCardData.GetValue<string>("holderbirth"));
                dbHelper.AddParameter("@HolderAdd", vipCardData.GetValue<string>("holderadd"));
                dbHelper.AddParameter("@Comment", vipCardData.GetValue<string>("comment"));
                // BTypeID and the opening amounts IniTotal, IniSave and IniIntegralQty are always
                // sent as empty or zero, whatever vipCardData holds, so opening balances cannot be
                // set through this method.
                dbHelper.AddParameter("@BTypeID", "");
                dbHelper.AddParameter("@IniTotal", 0);
                dbHelper.AddParameter("@IniSave", 0);
                dbHelper.AddParameter("@szSavePass", vipCardData.GetValue<string>("savepass"));
                dbHelper.AddParameter("@IniIntegralQty", 0);
                dbHelper.AddParameter("@SaveMenID", vipCardData.GetValue<string>("savemenid"));
                dbHelper.AddParameter("@SponorCarNo", vipCardData.GetValue<string>("sponorcarno"));
                dbHelper.AddParameter("@MenIDIssuer",vipCardData.GetValue<int>("menidissuer"));
                dbHelper.AddParameter("@EtypeidIssuer", vipCardData.GetValue<string>("etypeidissuer"));
                dbHelper.AddParameter("@HolderNamePY", vipCardData.GetValue<string>("holdernamepy"));
                dbHelper.AddParameter("@AppMenFlag", vipCardData.GetValue<int>("appmenflag"));
                dbHelper.AddParameter("@Gender", vipCardData.GetValue<int>("gender"));//  性别
                // @CardID is input-output: 0 when the hash has no cardid key, otherwise the
                // existing id. Its value after the call is read back with the other output
                // parameters into the hash the helper fills.
                dbHelper.AddInputOutputParameter("@CardID",vipCardData.GetValue<int>("cardid",0));
                IHashObject returnValue = new HashObject();
                // The out argument receives the hash the helper builds from output parameters,
                // replacing the empty one created just above; the return code is then added under
                // retrunValue, spelled as callers read it.
                int retrunValue = dbHelper.ExecuteOutputParameterProcedureAndReturnValue("P_HH_VipCardInsertInfo", out returnValue);
                returnValue["retrunValue"] = retrunValue;
                return returnValue;
            }    
        }
        /// <summary>
        /// 会员改密
        /// </summary>
        /// <param name="cardid"></param>
        /// <param name="oldPwd"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public int ChangePassword(string dbName,int cardid,string oldPwd,string pwd)
        {
            // Hands the card id and both passwords to P_HH_VipCardChangePwd and returns the
            // procedure's return code unchanged, so its meaning is whatever that procedure sets.
            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@nCardid", cardid);
                dbHelper.AddParameter("@szOldPwd", oldPwd);
                dbHelper.AddParameter("@szPwd", pwd);
                return dbHelper.ExecuteReturnValueProcedure("P_HH_VipCardChangePwd");
            }

        }

        /// <summary>
        /// 判断介绍人人数限制
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="sponorcarno"></param>
        /// <returns></returns>
        public int CheckRewardPersonLimit(string dbName, string sponorcarno)
        {

            // Asks P_HH_CheckRewardPersonLimit about one sponsor card number and returns the
            // procedure's return code unchanged.
            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@CarNO",sponorcarno);
                // @PLCount is always 1; there is no argument for any other count.
                dbHelper.AddParameter("@PLCount",  1);
                return dbHelper.ExecuteReturnValueProcedure("P_HH_CheckRewardPersonLimit");
            }
        }

        /// <summary>
        /// 会员卡储值缴费
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="vipCardPayfee"></param>
        /// <returns></returns>
        public IHashObject VipCardPayFee(string dbName, IHashObject vipCardPayfee)
        {
            // Records a stored-value payment through P_HH_VipCardPayFee. Amounts are read as
            // decimal and ids as int or string, each exactly as its key is typed here, so a caller
            // must supply values convertible to those types.
            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@WorkUniqueID", vipCardPayfee.GetValue<string>("workuniqueid"));
                dbHelper.AddParameter("@MenID", vipCardPayfee.GetValue<int>("menid"));
                dbHelper.AddParameter("@PayType", vipCardPayfee.GetValue<int>("paytype"));
                dbHelper.AddParameter("@szPayDate", vipCardPayfee.GetValue<string>("paydate"));
                dbHelper.AddParameter("@nCardID", vipCardPayfee.GetValue<int>("cardid"));
                dbHelper.AddParameter("@szEtypeID", vipCardPayfee.GetValue<string>("etypeid"));
                dbHelper.AddParameter("@Operator", vipCardPayfee.GetValue<string>("operatorid"));                
                dbHelper.AddParameter("@szAtypeID", vipCardPayfee.GetValue<string>("atypeid"));
                dbHelper.AddParameter("@dPayTotal", vipCardPayfee.GetValue<decimal>("paytotal"));
                dbHelper.AddParameter("@LargessTypeID", vipCardPayfee.GetValue<string>("largesstypeid"));
                dbHelper.AddParameter("@LargessTotal", vipCardPayfee.GetValue<decimal>("largesstotal"));
                dbHelper.AddParameter("@szComment", vipCardPayfee.GetValue<string>("comment"));
                dbHelper.AddParameter("@SaveMenid", vipCardPayfee.GetValue<int>("savemenid"));
                dbHelper.AddParameter("@szSummaryTotal", vipCardPayfee.GetValue<decimal>("summarytotal"));
                // These three input-output parameters are seeded with 0, 0 and an empty string so
                // the procedure can write values back; they arrive in returnValue under the
                // procedure's own parameter names.
                dbHelper.AddInputOutputParameter("@nvchcode", 0);
                dbHelper.AddInputOutputParameter("@nRetDly", 0);
                dbHelper.AddInputOutputParameter("@uniqueID", "");
                IHashObject returnValue = new HashObject();

                // The return code is added to the filled hash under retrunValue, after the output
                // parameters, as in CreateVipCard.
                int retrunValue = dbHelper.ExecuteOutputParameterProcedureAndReturnValue("P_HH_VipCardPayFee", out returnValue);
                returnValue["retrunValue"] = retrunValue;
                return returnValue;
            }    

        }
        /// <summary>
        /// 会员卡积分明细处理
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="vipOperate"></param>
        /// <returns></returns>
        public int VipOperate(string dbName, IHashObject vipOperate)
        {
            // Posts one points movement for a card through P_HH_VIPIntegral_Detail. dealintegral
            // is read as int, so fractional points cannot be passed here, unlike IntegralExchange,
            // which reads its amount as decimal.
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@CardID", vipOperate.GetValue<int>("cardid"));
                dbHelper.AddParameter("@DealIntegral",vipOperate.GetValue<int>("dealintegral"));
                dbHelper.AddParameter("@InputNO",  vipOperate.GetValue<string>("inputno"));
                dbHelper.AddParameter("@DealDate", vipOperate.GetValue<string>("dealdate"));
                dbHelper.AddParameter("@DealWhat",vipOperate.GetValue<string>("dealwhat"));    
                return dbHelper.ExecuteReturnValueProcedure("P_HH_VIPIntegral_Detail");
            }
        }

        /// <summary>
        /// 保存临时储存表
        /// </summary>
        /// <param name="operatorid"></param>
        /// <param name="list"></param>
        public void SaveTmpRoleData(string dbName,string operatorid, IList list)
        {
            // Sends the rows of list to Z_InsertTmpDealData in batches of up to configCount rows.
            // For each column a StringBuilder collects that column's values from every row in the
            // batch, so one call carries whole columns as delimited strings instead of one call
            // per row.
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                // numbercal is never reset between batches, so row ids keep counting: with 450
                // rows the three batches carry ids 1 to 200, 201 to 400 and 401 to 450.
                int numbercal = 0;     //行号
                // count is the number of rows in the current batch and sum the number of batches
                // already sent, so count + sum * configCount is how many rows have been taken from
                // the list so far.
                int count = 0;         //距离
                // Batch size; changing it changes both the send trigger and the row bound below,
                // since both conditions use it.
                int configCount = 200; //默认200个
                int sum = 0;           //总数

                // Prefixed to every value, the first one included, so each column string starts
                // with the separator; two rows a and b give separator, a, separator, b.
                string firstSplitChar = "ǒǜ";
           
                StringBuilder szRowId = new StringBuilder();
                StringBuilder DataType = new StringBuilder();
                StringBuilder ColRowNo = new StringBuilder();
                StringBuilder Num1 = new StringBuilder();
                StringBuilder Num2 = new StringBuilder();
                StringBuilder Num3 = new StringBuilder();
                StringBuilder Num4 = new StringBuilder();
                StringBuilder Num5 = new StringBuilder();
                StringBuilder Num6 = new StringBuilder();
                StringBuilder Num7 = new StringBuilder();
                StringBuilder Num8 = new StringBuilder();
                StringBuilder Num9 = new StringBuilder();
                StringBuilder Num10 = new StringBuilder();
                StringBuilder vchar1 = new StringBuilder();
                StringBuilder vchar2 = new StringBuilder();
                StringBuilder vchar3 = new StringBuilder();
                StringBuilder vchar4 = new StringBuilder();
                StringBuilder vchar5 = new StringBuilder();
                StringBuilder vchar6 = new StringBuilder();
                StringBuilder vchar7 = new StringBuilder();
                StringBuilder vchar8 = new StringBuilder();
                StringBuilder vchar9 = new StringBuilder();
                StringBuilder vchar10 = new StringBuilder();
                StringBuilder ID = new StringBuilder();
                StringBuilder DlyID = new StringBuilder();
                StringBuilder Comment = new StringBuilder();
                StringBuilder Num11 = new StringBuilder();
                StringBuilder Num12 = new StringBuilder();
                StringBuilder Num13 = new StringBuilder();
                StringBuilder Num14 = new StringBuilder();
                StringBuilder Num15 = new StringBuilder();
                StringBuilder Num16 = new StringBuilder();
                StringBuilder Num17 = new StringBuilder();
                StringBuilder Num18 = new StringBuilder();
                StringBuilder Num19 = new StringBuilder();
                StringBuilder Num20 = new StringBuilder();
                StringBuilder vchar11 = new StringBuilder();
                StringBuilder vchar12 = new StringBuilder();
                StringBuilder vchar13 = new StringBuilder();
                StringBuilder vchar14 = new StringBuilder();
                StringBuilder vchar15 = new StringBuilder();
                StringBuilder vchar16 = new StringBuilder();
                StringBuilder vchar17 = new StringBuilder();
                StringBuilder vchar18 = new StringBuilder();
                StringBuilder vchar19 = new StringBuilder();
                StringBuilder vchar20 = new StringBuilder();
       

                // Each element is cast to IHashObject by the foreach, which throws
                // InvalidCastException for any other element type. An empty list runs no
                // iteration, so nothing is sent and no procedure is called.
                foreach (IHashObject fastLookupField in list)
                {
                    // Trace with 450 rows: after row 200 count is 200 and the batch is sent; after
                    // row 400 likewise; after row 450 count is 50, and 50 + 400 is no longer below
                    // 450, so the last partial batch is sent too.
                    if (count < configCount && count + (sum * configCount) < list.Count)               //一次保存200个
                    {
                        ///数据信息完整性在前端判断，后台只做保存不做判断。
                        numbercal++;
                        szRowId.Append(firstSplitChar + numbercal);


                        // A missing key adds an empty value after the separator, so every column
                        // string keeps one slot per row and slots stay aligned by position across
                        // all columns.
                        DataType.Append(firstSplitChar + fastLookupField.GetValue<string>("DataType", string.Empty));
                        ColRowNo.Append(firstSplitChar + fastLookupField.GetValue<string>("ColRowNo", string.Empty));
                        Num1.Append(firstSplitChar + fastLookupField.GetValue<string>("Num1", string.Empty));
                        Num2.Append(firstSplitChar + fastLookupField.GetValue<string>("Num2", string.Empty));
                        Num3.Append(firstSplitChar + fastLookupField.GetValue<string>("Num3", string.Empty));
                        Num4.Append(firstSplitChar + fastLookupField.GetValue<string>("Num4", string.Empty));
                        Num5.Append(firstSplitChar + fastLookupField.GetValue<string>("Num5", string.Empty));
                        Num6.Append(firstSplitChar + fastLookupField.GetValue<string>("Num6", string.Empty));
                        Num7.Append(firstSplitChar + fastLookupField.GetValue<string>("Num7", string.Empty));
                        Num8.Append(firstSplitChar + fastLookupField.GetValue<string>("Num8", string.Empty));
                        Num9.Append(firstSplitChar + fastLookupField.GetValue<string>("Num9", string.Empty));
                        Num10.Append(firstSplitChar + fastLookupField.GetValue<string>("Num10", string.Empty));
                        vchar1.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar1", string.Empty));
                        vchar2.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar2", string.Empty));
                        vchar3.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar3", string.Empty));
                        vchar4.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar4", string.Empty));
                        vchar5.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar5", string.Empty));
                        vchar6.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar6", string.Empty));
                        vchar7.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar7", string.Empty));
                        vchar8.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar8", string.Empty));
                        vchar9.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar9", string.Empty));
                        vchar10.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar10", string.Empty));
                        ID.Append(firstSplitChar + fastLookupField.GetValue<string>("ID", string.Empty));
                        DlyID.Append(firstSplitChar + fastLookupField.GetValue<string>("DlyID", string.Empty));
                        Comment.Append(firstSplitChar + fastLookupField.GetValue<string>("Comment", string.Empty));
                        Num11.Append(firstSplitChar + fastLookupField.GetValue<string>("Num11", string.Empty));
                        Num12.Append(firstSplitChar + fastLookupField.GetValue<string>("Num12", string.Empty));
                        Num13.Append(firstSplitChar + fastLookupField.GetValue<string>("Num13", string.Empty));
                        Num14.Append(firstSplitChar + fastLookupField.GetValue<string>("Num14", string.Empty));
                        Num15.Append(firstSplitChar + fastLookupField.GetValue<string>("Num15", string.Empty));
                        Num16.Append(firstSplitChar + fastLookupField.GetValue<string>("Num16", string.Empty));
                        Num17.Append(firstSplitChar + fastLookupField.GetValue<string>("Num17", string.Empty));
                        Num18.Append(firstSplitChar + fastLookupField.GetValue<string>("Num18", string.Empty));
                        Num19.Append(firstSplitChar + fastLookupField.GetValue<string>("Num19", string.Empty));
                        Num20.Append(firstSplitChar + fastLookupField.GetValue<string>("Num20", string.Empty));
                        vchar11.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar11", string.Empty));
                        vchar12.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar12", string.Empty));
                        vchar13.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar13", string.Empty));
                        vchar14.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar14", string.Empty));
                        vchar15.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar15", string.Empty));
                        vchar16.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar16", string.Empty));
                        vchar17.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar17", string.Empty));
                        vchar18.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar18", string.Empty));
                        vchar19.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar19", string.Empty));
                        vchar20.Append(firstSplitChar + fastLookupField.GetValue<string>("vchar20", string.Empty));

                        count++;
                        // Skip the send while the batch still has room and rows remain. Falling
                        // through means either configCount rows are collected or this row is the
                        // last one in the list.
                        if (count + (sum * configCount) < list.Count && count < configCount)
                        {
                            continue;
                        }
                    }
                    // All batch parameters are added on the same helper before each call, using
                    // the builders' current contents.
                    dbHelper.AddParameter("@szRowId", szRowId.ToString());
                    dbHelper.AddParameter("@DealOperID", operatorid);
                    // DealGUID and DealType are not collected per row: they are read from the row
                    // that closes the batch, so every row in that batch is sent with that one
                    // row's values.
                    dbHelper.AddParameter("@DealGUID", fastLookupField.GetValue<string>("DealGUID",string.Empty));
                    dbHelper.AddParameter("@DealType", fastLookupField.GetValue<string>("DealType", string.Empty));
                    dbHelper.AddParameter("@DataType", DataType.ToString());
                    dbHelper.AddParameter("@ColRowNo", ColRowNo.ToString());
                    dbHelper.AddParameter("@Num1", Num1.ToString());
                    dbHelper.AddParameter("@Num2", Num2.ToString());
                    dbHelper.AddParameter("@Num3", Num3.ToString());
                    dbHelper.AddParameter("@Num4", Num4.ToString());
                    dbHelper.AddParameter("@Num5", Num5.ToString());
                    dbHelper.AddParameter("@Num6", Num6.ToString());
                    dbHelper.AddParameter("@Num7", Num7.ToString());
                    dbHelper.AddParameter("@Num8", Num8.ToString());
                    dbHelper.AddParameter("@Num9",  Num9.ToString());
                    dbHelper.AddParameter("@Num10", Num10.ToString());
                    dbHelper.AddParameter("@vchar1",  vchar1.ToString());
                    dbHelper.AddParameter("@vchar2",  vchar2.ToString());
                    dbHelper.AddParameter("@vchar3",  vchar3.ToString ());
                    dbHelper.AddParameter("@vchar4",  vchar4.ToString ());
                    dbHelper.AddParameter("@vchar5",  vchar5.ToString ());
                    dbHelper.AddParameter("@vchar6",  vchar6.ToString ());
                    dbHelper.AddParameter("@vchar7",  vchar7.ToString ());
                    dbHelper.AddParameter("@vchar8",  vchar8.ToString ());
                    dbHelper.AddParameter("@vchar9",  vchar9.ToString ());
                    dbHelper.AddParameter("@vchar10",  vchar10.ToString ());
                    dbHelper.AddParameter("@ID",  ID.ToString ());
                    dbHelper.AddParameter("@DlyID",  DlyID.ToString ());
                    dbHelper.AddParameter("@Comment", Comment.ToString());
                    dbHelper.AddParameter("@Num11", Num11.ToString());
                    dbHelper.AddParameter("@Num12",  Num12.ToString ());
                    dbHelper.AddParameter("@Num13",  Num13.ToString ());
                    dbHelper.AddParameter("@Num14",  Num14.ToString ());
                    dbHelper.AddParameter("@Num15",  Num15.ToString ());
                    dbHelper.AddParameter("@Num16",  Num16.ToString ());
                    dbHelper.AddParameter("@Num17",  Num17.ToString ());
                    dbHelper.AddParameter("@Num18",  Num18.ToString ());
                    dbHelper.AddParameter("@Num19", Num19.ToString());
                    dbHelper.AddParameter("@Num20", Num20.ToString());
                    dbHelper.AddParameter("@vchar11",vchar11.ToString ());
                    dbHelper.AddParameter("@vchar12", vchar12.ToString());
                    dbHelper.AddParameter("@vchar13",vchar13.ToString ());
                    dbHelper.AddParameter("@vchar14",  vchar14.ToString ());
                    dbHelper.AddParameter("@vchar15",  vchar15.ToString ());
                    dbHelper.AddParameter("@vchar16",  vchar16.ToString ());
                    dbHelper.AddParameter("@vchar17",  vchar17.ToString ());
                    dbHelper.AddParameter("@vchar18",  vchar18.ToString ());
                    dbHelper.AddParameter("@vchar19",vchar19.ToString());
                    dbHelper.AddParameter("@vchar20", vchar20.ToString());

              

                    // A negative return code stops the method with a MessageException. Batches
                    // sent before it are not undone here, and later rows are never sent.
                    if (dbHelper.ExecuteReturnValueProcedure("Z_InsertTmpDealData") < 0)                 //判断执行程序中的返回值
                    {
                        throw new MessageException("保存失败，请稍后重试！");
                    }
                    // Reset the batch counter and count the batch just sent, so the row bound in
                    // the conditions above moves on by configCount.
                    count = 0;  //清零
                    sum++;      //计数

                    // Every builder must be emptied before the next batch, or its values would be
                    // sent again along with the next batch's rows.
                    szRowId.Clear();
                    DataType.Clear();
                    ColRowNo.Clear();
                    Num1.Clear();
                    Num2.Clear();
                    Num3.Clear();
                    Num4.Clear();
                    Num5.Clear();
                    Num6.Clear();
                    Num7.Clear();
                    Num8.Clear();
                    Num9.Clear();
                    Num10.Clear();
                    vchar1.Clear();
                    vchar2.Clear();
                    vchar3.Clear();
                    vchar4.Clear();
                    vchar5.Clear();
                    vchar6.Clear();
                    vchar7.Clear();
                    vchar8.Clear();
                    vchar9.Clear();
                    vchar10.Clear();
                    ID.Clear();
                    DlyID.Clear();
                    Comment.Clear();
                    Num11.Clear();
                    Num12.Clear();
                    Num13.Clear();
                    Num14.Clear();
                    Num15.Clear();
                    Num16.Clear();
                    Num17.Clear();
                    Num18.Clear();
                    Num19.Clear();
                    Num20.Clear();
                    vchar11.Clear();
                    vchar12.Clear();
                    vchar13.Clear();
                    vchar14.Clear();
                    vchar15.Clear();
                    vchar16.Clear();
                    vchar17.Clear();
                    vchar18.Clear();
                    vchar19.Clear();
                    vchar20.Clear();

                }
            }
            
        }
        /// <summary>
        /// 积分兑换主表、明细表保存
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public IHashObject IntegralExchange(string dbName,IHashObject param)
        {
            // Saves a points exchange header through P_HH_VipIntegralExchangeM_Add, keyed by the
            // dealguid and fguid values from param.
            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@OperatorID", param.GetValue<string>("operatorid"));
                dbHelper.AddParameter("@DealGUID",param.GetValue<string>("dealguid"));
                dbHelper.AddParameter("@DealMode", param.GetValue<string>("dealmode"));
                dbHelper.AddParameter("@FGUID", param.GetValue<string>("fguid"));
                // cardid is read as a string here, while the other methods in this class read card
                // ids as int.
                dbHelper.AddParameter("@CardID",param.GetValue<string>("cardid")); 
                dbHelper.AddParameter("@DealIntegral", param.GetValue<decimal>("dealintegral"));
                dbHelper.AddParameter("@draft", param.GetValue<string>("draft"));
                dbHelper.AddParameter("@DealDate", param.GetValue<string>("dealdate"));
                dbHelper.AddParameter("@atypeid", param.GetValue<string>("atypeid"));
                dbHelper.AddParameter("@btypeid",param.GetValue<string>("btypeid"));   
                dbHelper.AddParameter("@etypeid", param.GetValue<string>("etypeid"));
                dbHelper.AddParameter("@ktypeid", param.GetValue<string>("ktypeid"));
                dbHelper.AddParameter("@DeptID", param.GetValue<string>("deptid"));
                dbHelper.AddParameter("@InputNO", param.GetValue<string>("inputno"));
                dbHelper.AddParameter("@Comment", param.GetValue<string>("comment"));
                // @RetMsg is output-only and reaches the caller inside returnValue; the
                // procedure's return code is added separately.
                dbHelper.AddOutputParameter("@RetMsg", "");
                IHashObject returnValue = new HashObject();    
                // The return code is stored under rectvalue, a key different from the retrunValue
                // used by the other hash-returning methods.
                int rectvalue=dbHelper.ExecuteOutputParameterProcedureAndReturnValue("P_HH_VipIntegralExchangeM_Add", out returnValue);
                returnValue["rectvalue"] = rectvalue;
                return returnValue;
            }
        }
        /// <summary>
        /// 删除临时主表
        /// </summary>
        /// <param name="sTmpFGUID"></param>
        /// <returns></returns>
        public void DeleteData(string dbName,string sTmpFGUID)
        {
            // Deletes detail rows before the header rows for the same FGUID, so no detail row is
            // left referring to a removed header. The IF EXISTS checks skip each DELETE when no
            // matching row exists.
            string SQL = @"IF EXISTS ( SELECT  1 FROM    VipIntegralExchangeDly WHERE   FGUID = @fguid ) 
                                        DELETE  FROM VipIntegralExchangeDly WHERE   FGUID = @fguid  IF EXISTS ( SELECT  1 FROM    VipIntegralExchangeM WHERE   FGUID = @fguid ) 
                                        DELETE  FROM VipIntegralExchangeM WHERE   FGUID = @fguid";

            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                // One @fguid parameter serves all four references in the batch above.
                dbHelper.AddParameter("@fguid", sTmpFGUID);
                dbHelper.ExecuteNonQuerySQL(SQL);
            }    
           
            
        }

        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int SaveFileToDB(string dbName,IHashObject obj)
        {
            // tableName and baseTypeID become identifiers in the SQL text through QuoteIdentifier,
            // while typeid stays a parameter value.
            string tableName = obj.GetValue<string>("tableName");
            string baseTypeID = obj.GetValue<string>("baseTypeID");
            string typeid = obj.GetValue<string>("typeid");

            // The image column is Glyph when the key column is cardid and graph for any other key.
            // The C# comparison is case-sensitive, so CardID selects graph.
            string graph = baseTypeID == "cardid" ? "Glyph" : "graph";
            string quotedTable = QuoteIdentifier(tableName);
            string quotedKey = QuoteIdentifier(baseTypeID);
            // Example: tableName VIPCards and baseTypeID cardid give insert into
            // [VIPCards]([cardid],Glyph) and update [VIPCards] set Glyph = @file where [cardid] =
            // @typeid.
            string insertSQL = string.Format("insert into {0}({1},{2}) values (@typeid,@file)",quotedTable,quotedKey,graph);
            string selectSQL = string.Format("select 1 as cnt from {0} where {1} = @typeid",quotedTable,quotedKey);
            string updateSQL = string.Format("update {0} set {1} = @file where {2} = @typeid",quotedTable,graph,quotedKey);
            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@typeid",typeid);                
                // A null first row means no row has this key yet, so the image is inserted;
                // otherwise the existing row's image column is overwritten with the new bytes.
                if (dbHelper.ExecuteFirstRowSQL(selectSQL) == null)
                {
                    dbHelper.AddParameter("@file", obj.GetValue<byte[]>("file"));
                    dbHelper.AddParameter("@typeid", typeid);
                    // Returns the row count that ExecuteNonQuerySQL reports for whichever
                    // statement ran.
                    return dbHelper.ExecuteNonQuerySQL(insertSQL);
                }
                else
                {
                    dbHelper.AddParameter("@file", obj.GetValue<byte[]>("file"));
                    dbHelper.AddParameter("@typeid", typeid);
                    return dbHelper.ExecuteNonQuerySQL(updateSQL);               
                }
            }
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public DataRow GetGraph(string dbName,IHashObject obj)
        {
            // Builds the same column choice and quoting as SaveFileToDB, so an image is read back
            // from the column it was written to.
            string tableName = obj.GetValue<string>("tableName");
            string baseTypeID = obj.GetValue<string>("baseTypeID");
            string typeid = obj.GetValue<string>("typeid");

            string graph = baseTypeID == "cardid" ? "Glyph" : "graph";
            // Example: baseTypeID goods gives select graph from the quoted table where [goods] =
            // @typeid.
            string sql = string.Format("select {0} from {1} where {2} = @typeid",graph,QuoteIdentifier(tableName),QuoteIdentifier(baseTypeID));
            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@typeid", typeid);
                // The returned row has one column, named Glyph or graph according to the key
                // column chosen above.
                return dbHelper.ExecuteFirstRowSQL(sql);
            }
        }

        /// <summary>
        /// Turns a possibly schema-qualified name into bracketed identifiers. Example: ' dbo .
        /// VIP]Cards' gives [dbo].[VIP]]Cards]; null or an empty string gives [].
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            // Every dot splits the name, so a single identifier that itself contains a dot cannot
            // be expressed through this method.
            string[] parts = (name ?? string.Empty).Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                // Doubling ] keeps a closing bracket inside the name from ending the quoted
                // identifier early.
                parts[i] = "[" + parts[i].Trim().Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }
        #region 缓存数据信息
        /// <summary>
        /// 获取会员卡类型
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetVIPCardTypes(string dbName)
        {
            // The methods in this region read whole tables: each returns every column of every
            // row, with no filter and no paging.
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                string SQL = 
                    "SELECT * FROM dbo.VIPCardTypes";

                return dbHelper.ExecuteDataTable(SQL);
            }
           
        }

        /// <summary>
        /// 获取会员卡证照类型CTF
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetCradTypeCTF(string dbName)
        {
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                // where 1 = 1 filters nothing, so every row of the table is returned.
                string SQL =
                    "select * from CARDTYPECTF where 1 = 1 ";

                return dbHelper.ExecuteDataTable(SQL);
            }
        }

        /// <summary>
        /// 人工折让折扣信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetVipcardAutoDiscounts(string dbName)
        {
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                string SQL =
                    "select * from VIPCARDAUTODISCOUNTS where 1 = 1 ";

                return dbHelper.ExecuteDataTable(SQL);
            }
        }

        /// <summary>
        /// 商品品类信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetPtypeIntegral(string dbName)
        {
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                string SQL =
                    "select * from PTYPEINTEGRAL where 1 = 1";
                return dbHelper.ExecuteDataTable(SQL);
            }
        }

        /// <summary>
        /// 会员类型赠品品项范围
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetIntegralPremium(string dbName)
        {
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
               string SQL = 
                    "select * from integralpremium where 1 = 1";

               return dbHelper.ExecuteDataTable(SQL);
            }
        }

        /// <summary>
        /// 会员卡商品折扣设置
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetCardtypeDiscount(string dbName)
        {
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                string SQL =
                    "select * from cardtypepdiscount where 1 = 1";
                return dbHelper.ExecuteDataTable(SQL);
            }
        }
        /// <summary>
        /// 获取会员卡优惠类型设定
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable CardTypeCZYH(string dbName)
        {
            string SQL = "SELECT * FROM  CardTypeCZYH";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                return dbHelper.ExecuteDataTable(SQL);
            }
        }
        /// <summary>
        /// 会员卡概况
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetVipCard(string dbName)
        {

            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                // Ordered by card type and then card id, so cards of one type come out together.
                string SQL = "select * from VIPCARDS WHERE 1= 1 ORDER BY CardTypeID,cardid";
                return dbHelper.ExecuteDataTable(SQL);
            }

        }

        /// <summary>
        /// 商品积分表
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable VipIntegralPInfoM(string dbName)
        {
            // The LEFT JOIN keeps headers with no detail rows, with NULL in the detail columns;
            // since rows are ordered by the detail FGUID, SQL Server places those rows first. A
            // header with several details appears once per detail row.
            string SQL = "SELECT vpm.*,pid.DlyID,pid.PtypeId,pid.Unit,pid.Qty,pid.IntegralQTY,pid.ColRowNo FROM VipIntegralPInfoM vpm LEFT JOIN VipIntegralPInfodly pid ON vpm.FGUID = pid.FGUID ORDER BY pid.FGUID,ColRowNo";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                return dbHelper.ExecuteDataTable(SQL);
            }
        }

        /// <summary>
        /// 商品积分表明治兑换明细
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable VipIntegralPInfodly(string dbName)
        {
           // Returns the detail table alone, with no header columns, unlike the joined read above.
           string SQL = "SELECT * FROM  VipIntegralPInfodly";
           using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
           {
               return dbHelper.ExecuteDataTable(SQL);
           }
        }
        #endregion
        
        
        /// <summary>
        /// 会员卡储存金额修改
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="savecardid"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public IHashObject ModifyVipSaveTotal(string dbName, int savecardid, decimal total)
        {
         

            // Changes one card's stored value through ModifyDbfVIPSave, with @LSRETAIL and
            // @nCheckLost always sent as 0.
            using(DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@LSRETAIL", 0);
                dbHelper.AddParameter("@nVipCardID", savecardid);
                dbHelper.AddParameter("@dTotal", total);
                dbHelper.AddParameter("@nCheckLost", 0);
                // @dCurSave is output-only and comes back in returnValue, with the return code
                // added under retrunValue.
                dbHelper.AddOutputParameter("@dCurSave", 0);
                IHashObject returnValue = new HashObject();    

                int retrunValue = dbHelper.ExecuteOutputParameterProcedureAndReturnValue("ModifyDbfVIPSave", out returnValue);
                returnValue["retrunValue"] = retrunValue;
                return returnValue;
            }
        }

        /// <summary>
        /// 获取多方储值明细
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="retailvchcode"></param>
        /// <returns></returns>
        public DataTable GetBillVipMultiPay(string dbName, int retailvchcode)
        {           
            // Selects the detail lines of one retail voucher whose usedtype is '5', in
            // goodsorderID order. Each row's uniqueid, vchtype, vipcardid, total and goodsorderid
            // match the uniqueID, vchType, vipCardId, total and goodsorderID arguments of
            // DealVipMultiPay.
            string SQL = 
                   "SELECT  n.uniqueid ,n.vchtype ,d.vipcardid ,d.total ,d.goodsorderid FROM    DlyNdxRetail n ,DlyRetail d " +
                  " WHERE   n.Vchcode = d.Vchcode AND n.Vchcode = @vchcode "+
                  " AND d.usedtype = '5' ORDER BY d.goodsorderID ";
            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@vchcode", retailvchcode);
                return dbHelper.ExecuteSQL(SQL);
            }
             
        }

        /// <summary>
        /// 处理会员卡储值
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="retailvchcode"></param>
        /// <param name="uniqueID"></param>
        /// <param name="vchType"></param>
        /// <param name="vipCardId"></param>
        /// <param name="total"></param>
        /// <param name="goodsorderID"></param>
        /// <param name="derection"></param>
        /// <returns></returns>
        public int DealVipMultiPay(string dbName, int retailvchcode, string uniqueID, string vchType, string vipCardId, decimal total, int goodsorderID, int derection)
        {
            // Applies one such line through P_HH_VipMultiPay_Deal, with RedWord always F and
            // nCheckLost always 0, and returns the procedure's return code.
            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@NDX_uniqueID", uniqueID);
                dbHelper.AddParameter("@NDX_vchtype", vchType);
                dbHelper.AddParameter("@NDX_vchcode", retailvchcode);
                dbHelper.AddParameter("@VipCardID", vipCardId);
                // derection sets the sign of the amount sent: total 50 with derection 1 sends 50,
                // with -1 sends -50, and with 0 sends 0.
                dbHelper.AddParameter("@Total", derection * total);
                dbHelper.AddParameter("@ColRowNo", goodsorderID);
                dbHelper.AddParameter("@RedWord", "F");
                dbHelper.AddParameter("@nCheckLost", 0);
                return dbHelper.ExecuteReturnValueProcedure("P_HH_VipMultiPay_Deal");
            }   
        }

        /// <summary>
        /// 销售，折让，电子购物卡，实物购物卡调用，积分核算
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="vchcode"></param>
        /// <param name="vchtype"></param>
        public void ModifyIntegralReckon(string dbName, int vchcode, int vchtype)
        {
            // Runs P_HH_IntegralReckon for one voucher by code and type and returns nothing to the
            // caller.
            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@vchcode", vchcode);
                dbHelper.AddParameter("@vchtype", vchtype);
                dbHelper.ExecuteNonQueryProcedure("P_HH_IntegralReckon");
            }   
        }

        /// <summary>
        /// 修改会员卡信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="vipcardid"></param>
        /// <param name="vchcode"></param>
        /// <param name="vchtype"></param>
        /// <param name="operatorid"></param>
        /// <param name="savetotal"></param>
        /// <param name="lastrate"></param>
        /// <param name="lastdiscounttotal"></param>
        public void UpdateVipSale(string dbName, int vipcardid, int vchcode, int vchtype, string operatorid, decimal savetotal, decimal lastrate, decimal lastdiscounttotal)
        {
            // One of two SQL texts is chosen below, depending on the card id and voucher type.
            string SQL = ""; //SQL语句

            // Only vchtype 12 with a nonzero card id takes the adding branch: it records the date
            // and the last sale's total, rate and discount, adds savetotal to NowTotal and
            // PeriodTotal, adds the discount to NowDiscountTotal and increments UsedCount.
            // Example: NowTotal 300 and savetotal 50 give 350.
            if (vipcardid != 0 && vchtype == 12)
            {
                // convert(varchar(10), getdate(), 120) stores the database server's current date
                // as yyyy-mm-dd text.
                SQL = @" update VIPCards set LastDate = convert(varchar(10),getdate(),120) ,LastTotal =@savetotal " +
                      " ,LastRate =@lastrate,LastDiscountTotal =@lastdiscounttotal,NowTotal= NowTotal + @savetotal " +
                      " ,NowDiscountTotal=NowDiscountTotal+@lastdiscounttotal,PeriodTotal = PeriodTotal + @savetotal" +
                      " ,UsedCount = UsedCount + 1 where CardID = @cardid";
            }
            else
            {
                // Every other call subtracts the same amounts, sets LastTotal, LastRate and
                // LastDiscountTotal to 0 and leaves UsedCount unchanged. Example: NowTotal 350 and
                // savetotal 50 give 300.
                SQL = @" update VIPCards set LastDate = convert(varchar(10),getdate(),120) ,LastTotal =0 " +
                      " ,LastRate =0,LastDiscountTotal =0,NowTotal= NowTotal - @savetotal " +
                      " ,NowDiscountTotal=NowDiscountTotal - @lastdiscounttotal,PeriodTotal = PeriodTotal - @savetotal where CardID = @cardid";
            }

            // All four parameters are added for both texts; the subtracting text does not use
            // @lastrate.
            using (DbHelper dbhelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbhelper.AddParameter("@cardid", vipcardid);
                dbhelper.AddParameter("@savetotal", savetotal);
                dbhelper.AddParameter("@lastrate", lastrate);
                dbhelper.AddParameter("@lastdiscounttotal", lastdiscounttotal);
                dbhelper.ExecuteNonQuerySQL(SQL);
            }

            // The reward step runs only on the adding branch, after the update, on a fresh
            // DbHelper, so it is a separate command from the update.
            if (vipcardid != 0 && vchtype == 12)
            {
             
                using(DbHelper dbhelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
                {
                    // Mode 2, with DealDate taken from the application server clock; apart from
                    // the fixed mode this call matches the one SetCardReward makes.
                    dbhelper.AddParameter("@Mode", 2);
                    dbhelper.AddParameter("@CardID", vipcardid);
                    dbhelper.AddParameter("@svchcode", vchcode);
                    dbhelper.AddParameter("@svchtype", vchtype);
                    dbhelper.AddParameter("@DealDate", DateTime.Now.ToString("yyyy-MM-dd"));
                    dbhelper.AddParameter("@OperatorID", operatorid);
                    dbhelper.AddOutputParameter("@SponorCarID", "");
                    dbhelper.AddParameter("@isRed", "");
                    dbhelper.ExecuteNonQueryProcedure("P_HH_SetCardReward");
                }
            }
        }

        /// <summary>
        /// 设置会员推荐奖励（会员卡欠款，缴费调用）
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="mode"></param>
        /// <param name="cardid"></param>
        /// <param name="vchcode"></param>
        /// <param name="vchtype"></param>
        /// <param name="operatorid"></param>
        public void SetCardReward(string dbName, int mode, int cardid, int vchcode, int vchtype,string operatorid)
        {
            // Runs P_HH_SetCardReward with the caller's mode, sending @isRed empty and declaring
            // @SponorCarID as an output parameter.
            using (DbHelper dbhelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbhelper.AddParameter("@Mode", mode);
                dbhelper.AddParameter("@CardID", cardid);
                dbhelper.AddParameter("@svchcode", vchcode);
                dbhelper.AddParameter("@svchtype", vchtype);
                // DealDate comes from the application server clock as yyyy-MM-dd, while
                // UpdateVipSale's LastDate uses the database server clock.
                dbhelper.AddParameter("@DealDate", DateTime.Now.ToString("yyyy-MM-dd"));
                dbhelper.AddParameter("@OperatorID", operatorid);
                dbhelper.AddOutputParameter("@SponorCarID", "");
                dbhelper.AddParameter("@isRed", "");
                dbhelper.ExecuteNonQueryProcedure("P_HH_SetCardReward");
            }
        }

        /// <summary>
        /// 获取购物卡券
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="quoNoList"></param>
        /// <returns></returns>
        public DataTable GetXjjList(string dbName, string quoNoList)
        {
            // Accepts a comma-separated list whose items may be wrapped in single quotes, and
            // turns each number into its own parameter, so the IN list holds only parameter names.
            string[] items = (quoNoList ?? string.Empty).Split(',');
            List<string> paramNames = new List<string>();

            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                for (int i = 0; i < items.Length; i++)
                {
                    string item = items[i].Trim();
                    // Quoted items are unwrapped and doubled quotes inside restored: 'O''Neil'
                    // becomes O'Neil, while A1 without quotes is used as it is.
                    if (item.Length >= 2 && item[0] == '\'' && item[item.Length - 1] == '\'')
                    {
                        item = item.Substring(1, item.Length - 2).Replace("''", "'");
                    }
                    // Items that end up empty are skipped: for 'A1',,'' only A1 is kept.
                    if (item.Length == 0)
                    {
                        continue;
                    }
                    // Parameter names use the item's position in the list, so skipped items leave
                    // gaps: 'A1',,'B2' gives @no0 and @no2.
                    string paramName = "@no" + i.ToString();
                    paramNames.Add(paramName);
                    dbHelper.AddParameter(paramName, item);
                }
                // With no number left there is nothing to look up, and "IN ()" would not parse.
                if (paramNames.Count == 0)
                {
                    return new DataTable();
                }

                // Returns only vouchers whose del, zf and used columns are all 0; requested
                // numbers that match no such row are simply absent from the table.
                string SQL = @"select * from dbo.xjjList x WHERE     x.del = 0 AND x.zf = 0 AND x.used = 0 AND x.Number IN (" + string.Join(",", paramNames.ToArray()) + ")";
                return dbHelper.ExecuteSQL(SQL);
            }
        }

        /// <summary>
        /// 判断挂单是否允许使用面值
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public DataRow GetBillXjj(string dbName, string number)
        {
            // Looks for a detail line on the bill with this number and the fixed atypeid. Because
            // the WHERE tests dr.atypeid, headers with no such line yield no row, and top 1 keeps
            // a single total.
            string SQL = @"SELECT top 1 dr.total FROM DlyNdxRetail dn LEFT JOIN DlyRetail dr ON dn.Vchcode = dr.Vchcode WHERE   dn.Number = @number AND dr.atypeid = '000040000300007' ";

            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@number", number);
                return dbHelper.ExecuteFirstRowSQL(SQL);
            }
        }

        /// <summary>
        /// 使用购物卡
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="number"></param>
        /// <param name="nolist"></param>
        /// <returns></returns>
        public IHashObject UseXJJ(string dbName, string number, int menid, int savecardid, decimal payTotal, string nolist, string ptypeListStr,string ptypeToalStr,decimal xjjPayTotal)
        {
            // Passes the bill number, the voucher number list and the product id and total lists
            // to P_HH_UseXJJ as single strings, unparsed here, along with the member and card ids.
            using (DbHelper dbHelper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                dbHelper.AddParameter("@BillNumber", number);
                dbHelper.AddParameter("@XJJNo", nolist);
                dbHelper.AddParameter("@PayTotal", payTotal);
                dbHelper.AddParameter("@PtypeIdList", ptypeListStr);
                dbHelper.AddParameter("@PtypeTotalList", ptypeToalStr);
                dbHelper.AddParameter("@XJJPayTotal", xjjPayTotal);
                dbHelper.AddParameter("@XJJMenId", menid);
                dbHelper.AddParameter("@XJJCardId", savecardid);
                // @ErrMsg is seeded empty as an input-output parameter so the procedure can write
                // a message back into returnValue.
                dbHelper.AddInputOutputParameter("@ErrMsg", "");
         
         
                IHashObject returnValue = new HashObject();
                // The return code is added under retrunValue after the output parameters are read,
                // as in CreateVipCard and VipCardPayFee.
                int retrunValue = dbHelper.ExecuteOutputParameterProcedureAndReturnValue("P_HH_UseXJJ", out returnValue);
                returnValue["retrunValue"] = retrunValue;
                return returnValue;
            }
        }
    }
}
