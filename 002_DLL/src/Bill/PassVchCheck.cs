/*
 * Runs bill checks and draft-detail stored procedures for the BillIndex given to the constructor.
 * CheckMutuBakDataNew walks the comma-separated codes in BillIndex.CheckModes, drops codes that do
 * not apply to the bill's VchType or Draft, and runs the rest one at a time through the DAL. It
 * stops at the first check that returns a result and writes the still-pending codes back to
 * CheckModes. PassVchCheckBefore picks a stored procedure by VchType, runs it on the caller's
 * DbHelper, and sorts its erroNum into success, plain error replies, and errors that also call
 * ClearDlyBakData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Utils;
using DLL.Utils;
using Carpa.Web.Script;
using DAL.Bill;

namespace DLL.Bill
{
    public class PassVchCheck
    {
        public BillIndex BillIndex { get; set; }
        public string DbName { get; set; }
        private DAL.Bill.PassVchBillDAL passVchDAL = new DAL.Bill.PassVchBillDAL();
        public PassVchCheck(string dbName, BillIndex billIndex)
        {
            this.BillIndex = billIndex;
            this.DbName = dbName;
            // The DAL gets the bill here because CheckMutuBakDly and DeleteSaveDraft are called
            // with no bill arguments.
            passVchDAL.BillIndex = billIndex;
        }

        /// <summary>
        /// 检测
        /// </summary>
        /// <returns></returns>
        public IHashObject CheckMutuBakDataNew()
        {
            // Starts non-null, so if no check runs (empty CheckModes, or every code dropped) an
            // empty object with checkmodes comes back. If checks run and every one returns null,
            // retObj ends null and null is returned.
            IHashObject retObj = new HashObject();

            // The loop walks oldcheckarr while codes are removed from newcheckarr, because
            // removing from the list being enumerated would make foreach throw. A null CheckModes
            // throws here.
            string[] checkarr = BillIndex.CheckModes.Split(',');
            //本次要执行的检测方式
            List<string> newcheckarr = new List<string>(checkarr);
            //传过来的检测方式
            List<string> oldcheckarr = new List<string>(checkarr);
            int Draft = BillIndex.Draft;
            VchType vchtype = (VchType)BillIndex.VchType;
            // A bill without a number returns null before any connection opens, leaving CheckModes
            // unchanged.
            if (BillIndex.VchCode <= 0) return null;
            using (DbHelper dbHelper = GraspDBHelper.GetDbHelper(DbName))
            {
                foreach (string m in oldcheckarr)
                {
                    //自定义价格检测
                    if (string.IsNullOrEmpty(m))
                    {
                        // Empty entries, such as the one after a trailing comma in "503,", are
                        // skipped but stay in newcheckarr and in the rebuilt text.
                        continue;
                    }
                    else if (m == "503" && !VchTypeHelper.CheckSalePLiRePVchTypes(vchtype))
                    {
                        // Each branch drops a code that does not apply to this VchType without
                        // running it; a named code whose condition is false falls through to the
                        // final else and runs.
                        newcheckarr.Remove("503");
                    }
                    //最低售价检测（采购,订单）
                    else if (m == "504" && !VchTypeHelper.CheckSalePLiMinPVchTypes(vchtype))
                    {
                        newcheckarr.Remove("504");
                    }
                    //最低售价检测（要货）
                    else if (m == "505" && !VchTypeHelper.CheckSalePLiCostPVchTypes(vchtype))
                    {
                        newcheckarr.Remove("505");
                    }
                    //最低售价检测(调价)
                    else if (m == "506" && (Draft != 3 || !VchTypeHelper.CheckSalePLiMinPVchTypes_3(vchtype)))
                    {
                        // For this code and for 511, 513, 514 and 522, any Draft other than 3
                        // drops the code whatever the VchType; 525 is the reverse and is dropped
                        // when Draft is 3.
                        newcheckarr.Remove("506");
                    }
                    //库存上限检测
                    else if (m == "507" && !VchTypeHelper.CheckStockWarnUpVchTypes(vchtype))
                    {
                        newcheckarr.Remove("507");

                    }
                    //库存下限检测
                    else if (m == "508" && !VchTypeHelper.CheckStockWarnDownVchTypes(vchtype))
                    {
                        newcheckarr.Remove("508");
                    }
                    //负库存检测
                    else if (m == "509" && !VchTypeHelper.CheckStockNegtVchtypes(vchtype))
                    {
                        newcheckarr.Remove("509");
                    }
                    //赠品需选择
                    else if (m == "510" && !VchTypeHelper.CheckDummyStockVchTypes(vchtype))
                    {
                        newcheckarr.Remove("510");
                    }
                    //借入单赠品需选择
                    else if (m == "511" && (Draft != 3 || !VchTypeHelper.CheckDummyStockVchTypes(vchtype)))
                    {
                        newcheckarr.Remove("511");
                    }
                    //盘点数不能为赠品
                    else if (m == "525" && (Draft == 3 || !VchTypeHelper.CheckDummyStockVchTypes(vchtype)))
                    {
                        newcheckarr.Remove("525");
                    }

                    //成本价格检测
                    else if (m == "512" && !VchTypeHelper.CheckCostPriceVchTypes(vchtype))
                    {
                        newcheckarr.Remove("512");
                    }
                    //最近售价
                    else if (m == "513" && (Draft != 3 || !VchTypeHelper.CheckRePriceVchTypes(vchtype)))
                    {
                        newcheckarr.Remove("513");
                    }
                    //收货成本价格检测
                    else if (m == "514" && (Draft != 3 || !VchTypeHelper.CheckInputCostPriceVchTypes(vchtype)))
                    {
                        newcheckarr.Remove("514");
                    }
                    //电子券重复使用检测
                    else if (m == "515" && !VchTypeHelper.CheckEtypeDiscount(vchtype))
                    {
                        newcheckarr.Remove("515");
                    }
                    //赠券定单检测
                    else if (m == "518" && !VchTypeHelper.CheckCQDDOrderVchtypes(vchtype))
                    {
                        newcheckarr.Remove("518");
                    }
                    //售价小于成本检测（销售价格）
                    else if (m == "522" && (Draft != 3 || !VchTypeHelper.ChekSalePLiCOSTVchtypes(vchtype)))
                    {
                        newcheckarr.Remove("522");
                    }
                    //库存上限检测
                    else if (m == "523" && !VchTypeHelper.CheckStockWarnUpVchTypes(vchtype))
                    {
                        newcheckarr.Remove("523");

                    }
                    //库存下限检测
                    else if (m == "524" && !VchTypeHelper.CheckStockWarnDownVchTypes(vchtype))
                    {
                        newcheckarr.Remove("524");
                    }
                    //赠品孩子数量
                    else if (m == "526" && vchtype != VchType.COMMISSIONOTH_FINING_VCHTYPE && vchtype != VchType.PRODUCE_FINING_VCHTYPE)
                    {
                        // 526 runs only for COMMISSIONOTH_FINING_VCHTYPE and
                        // PRODUCE_FINING_VCHTYPE.
                        newcheckarr.Remove("526");
                    }
                    else
                    {
                        //重置删除标志，防止前台操作先点击了删除按钮，又去修改单据了.这样btype,ktype 数据会报0
                        if (VchTypeHelper.OrderAndRequistVchtypes((VchType)BillIndex.VchType) || (vchtype == VchType.APPLYGOODS_VCHTYPE))
                        {
                            BillIndex.IsModi = 0;
                        }
                        if (VchTypeHelper.PhysicalStocksVchtypes((VchType)BillIndex.VchType))
                        {
                            // This runs after the reset above, so for a type matching both groups
                            // IsModi follows BillOpenState: 1 when it is 1, otherwise 0.
                            BillIndex.IsModi = BillIndex.BillOpenState == 1 ? 1 : 0;
                        }

                        int checkmode = 0;
                        // CheckMutuBakDly takes no code argument, so the current code goes into
                        // BillIndex.CheckMode first; a non-numeric code makes Convert.ToInt32
                        // throw, and nothing here catches it.
                        BillIndex.CheckMode = Convert.ToInt32(m);
                        retObj = passVchDAL.CheckMutuBakDly(dbHelper, VchTypeHelper.PhysicalStocksVchtypes((VchType)BillIndex.VchType));
                        // The code read back after the call is the one removed, so an executed
                        // check leaves the pending list whether or not it found anything.
                        checkmode = BillIndex.CheckMode;
                        newcheckarr.Remove(checkmode.ToString());

                        // A result stops the loop, leaving later codes pending: with CheckModes
                        // 503,507,509, all applicable, and 503 returning a result, checkmodes
                        // becomes 507,509. warnType is 0 for the listed codes and 1 for any other.
                        if (retObj != null)
                        {
                            switch (checkmode)
                            {
                                case 506:
                                case 511:
                                case 514:
                                case 515:
                                case 517:
                                case 518:
                                case 525:
                                case 526:
                                    retObj.Add("warnType", 0);
                                    break;
                                default:
                                    retObj.Add("warnType", 1);
                                    break;
                            }
                            break;
                        }

                    }
                }
            }

            // Rebuilds the pending codes as comma-separated text in their original order; an empty
            // list gives an empty string.
            string checkmodes = string.Empty;
            for (int i = 0; i < newcheckarr.Count; i++)
            {
                if (i + 1 == newcheckarr.Count)
                {
                    checkmodes = checkmodes + newcheckarr[i];
                }
                else
                {
                    checkmodes = checkmodes + newcheckarr[i] + ",";
                }

            }
            // Written back so that the next call on this BillIndex starts from the codes not yet
            // run or dropped.
            BillIndex.CheckModes = checkmodes;
            if (retObj != null)
            { 
                retObj["checkmodes"] = checkmodes;
            }
            return retObj;
        }

        /// <summary>
        /// 清除修改单据宏数据
        /// </summary>
        public void ClearDlyBakData()
        {
            // The DAL is not called for a VchCode of 0 or less; the call works through DbName, not
            // through any DbHelper a caller holds.
            if (BillIndex.VchCode <= 0) return;
            passVchDAL.DeleteSaveDraft(DbName, VchTypeHelper.PhysicalStocksVchtypes((VchType)BillIndex.VchType));
        }

        public IHashObject PassVchCheckBefore(DbHelper dbHelper)
        {
            string pzz_createbalproc;
            IHashObject parms = new HashObject();

            parms.Add("modidly", BillIndex.IsModi);
            parms.Add("draft", BillIndex.Draft);
            parms.Add("oldvchcode", BillIndex.OldVchCode);
            parms.Add("newvchcode", BillIndex.VchCode);
            parms["btypeid"] = string.Empty;
            parms["ktypeid"] = string.Empty;
            parms["etypeid"] = string.Empty;
            parms["ptypeid"] = string.Empty;
            parms["atypeid"] = string.Empty;
            parms["kwtypeid"] = string.Empty;
            /////审核
            parms.Add("hightauditstatus", BillIndex.HightauditStatus);
            parms["sltypeid"] = string.Empty;
            parms["retmsg"] = string.Empty;


            // The first matching branch wins; a type that matches none of the branches uses
            // Z_createDraftDly.
            if (VchTypeHelper.OrderVchtypes((VchType)BillIndex.VchType))
            {
                pzz_createbalproc = "Z_createOrderDly";
            }
            else if (BillIndex.VchType == (int)VchType.REQUISITION_VCHTYPE)//请货计划
            {
                pzz_createbalproc = "z_createRequisitionDly";
            }
            else if (BillIndex.VchType == (int)VchType.APPLYGOODS_VCHTYPE || BillIndex.VchType == (int)VchType.B_APPLYGOODS_VCHTYPE)//申购
            {
                pzz_createbalproc = "z_createApplyDly";
            }
            else if (BillIndex.VchType == (int)VchType.VCHITEMSALEORDER_VCHTYPE)
            {
                pzz_createbalproc = "Z_createItemSaleOrderDly";
            }
            else if (BillIndex.VchType == (int)VchType.VCHITEMSALE_VCHTYPE || BillIndex.VchType == (int)VchType.WASTEEXPLODE_BILL_VCHTYPE)
            {
                pzz_createbalproc = "Z_createItemSaleDly";
            }
            else if (VchTypeHelper.PhysicalStocksVchtypes((VchType)BillIndex.VchType) || BillIndex.VchType == (int)VchType.PYDJ_VCHTYPE)
            {
                pzz_createbalproc = "Z_createStockDly";
            }
            else if (VchTypeHelper.InitialBillVchtypes((VchType)BillIndex.VchType) || BillIndex.VchType == (int)VchType.SUPPLIER_INITIALBILL_VCHTYPE)
            {
                pzz_createbalproc = "Z_createIniGoodsDly";
            }
            else
            {
                pzz_createbalproc = "Z_createDraftDly";
            }

            IHashObject errRet = passVchDAL.CreateDraftDly(dbHelper, parms, pzz_createbalproc);

            int erroNum = errRet.GetValue<int>("erroNum");

            //执行成功，或者是盘点单保存失败
            if (erroNum == 308 || (VchTypeHelper.PhysicalStocksVchtypes((VchType)BillIndex.VchType)
                && (erroNum == -302 || erroNum == -303 || erroNum == -304)))
            {
                // These results return as the procedure gave them, without clearing draft data and
                // without a vchtype key.
                return errRet;
            }
            // Any other non-negative erroNum counts as success and returns an empty HashObject,
            // dropping errRet.
            if (erroNum >= 0)
            {
                return new HashObject();
            }
            // For PYDJ and SUPPLIER_INITIALBILL bills these three codes also return untouched;
            // other types go on to clearing.
            if (erroNum == -302 || erroNum == -303 || erroNum == -304)
            {
                if (BillIndex.VchType == (int)VchType.PYDJ_VCHTYPE || BillIndex.VchType == (int)VchType.SUPPLIER_INITIALBILL_VCHTYPE)
                {
                    return errRet;
                }
            }
            if (BillIndex.VchType != (int)VchType.APPLYGOODS_VCHTYPE)
                ClearDlyBakData();
            if (erroNum == -159)
            {
                // On -159 the reply gets ktypeid2 from billData, with 00000 as the default.
                errRet["ktypeid2"] = BillIndex.billData.GetValue<string>("ktypeid2", "00000");
            }
            errRet["vchtype"] = BillIndex.VchType;
            return errRet;
        }
    }
}
