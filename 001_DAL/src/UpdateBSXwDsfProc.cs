/*
 * Wraps stored procedures that write extension fields on detail rows, drop or create draft and
 * flow vouchers, and check links between bank or production entries and a flow voucher. Every Run
 * passes the caller's hash to the base Run first and then executes the procedure by Name. The
 * create and modify procs read output parameters back, copy them onto the plain keys callers use,
 * and add the return code as erroNum. The two check procs return the result table with erroNum,
 * and the two delete procs record nothing in ReturnValues.
 */
using Carpa.Web.Script;

namespace DAL
{
    public class UpdateBSXwDsfProc : Proc
    {
        public UpdateBSXwDsfProc()
            : base("XW_BS_UpdateXwDsf")
        {
            // These keys keep their prefixes, so callers must supply szrowid, nmodi, nvchcode,
            // nvchtype and ndlyorder. The other procs read plain keys such as vchcode instead.
            Add("@szRowId", "szrowid");
            Add("@nModi", "nmodi");
            Add("@nvchcode", "nvchcode");
            Add("@nvchtype", "nvchtype");
            Add("@nDlyorder", "ndlyorder");

            // The ten field values come from keys xw_dsf1 to xw_dsf10, which have an underscore
            // that the parameter names lack.
            Add("@xwDsf1", "xw_dsf1");
            Add("@xwDsf2", "xw_dsf2");
            Add("@xwDsf3", "xw_dsf3");
            Add("@xwDsf4", "xw_dsf4");
            Add("@xwDsf5", "xw_dsf5");
            Add("@xwDsf6", "xw_dsf6");
            Add("@xwDsf7", "xw_dsf7");
            Add("@xwDsf8", "xw_dsf8");
            Add("@xwDsf9", "xw_dsf9");
            Add("@xwDsf10", "xw_dsf10");
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            int ret = dbHelper.ExecuteNonQueryProcedure(Name);
            ReturnValues.Add(Str_ReturnValue, ret);
        }
    }


    public class DeleteSaveDraftProc : Proc
    {
        public DeleteSaveDraftProc()
            : base("p_hh_DeleteSaveDraftDly")
        {
            Add("@PRODUCT_TRADE", "producttrade");
            Add("@nModi", "nmodi");
            Add("@vchtype", "vchtype");
            Add("@NewVCHCODE", "newvchcode");
            Add("@oldVchcode", "oldvchcode");
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            // The scalar result is discarded and nothing is added to ReturnValues, so the caller
            // gets no outcome back from this proc.
            dbHelper.ExecuteScalerProcedure(Name);
        }
    }

    public class CreateDraftDlyProc : Proc
    {
        public CreateDraftDlyProc()
            : base("Z_createDraftDly")
        {
            Add("@modiDly", "modidly");
            Add("@nAdraft", "draft");
            Add("@oldVchcode", "oldvchcode");
            // @newvchcode, the five type ids and @RetMsg all carry true as an extra argument. Run
            // reads these same names back from the procedure's output.
            Add("@newvchcode", "newvchcode", true);

            Add("@szBTypeID", "btypeid", true);
            Add("@szKTypeID", "ktypeid", true);
            Add("@szETypeID", "etypeid", true);
            Add("@SzPtypeid", "ptypeid", true);
            Add("@szAtypeid", "atypeid", true);
            Add("@RetMsg", "retmsg", true);
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            // out param replaces only the local reference. The caller's own hash keeps what it
            // sent, and the helper's output hash is the one filled in below and returned. base.Run
            // has already used the original hash, so it must stay before this line.
            int ret = dbHelper.ExecuteOutputParameterProcedureAndReturnValue(Name, out param);
            // The output lookups use all-lowercase names, for example @SzPtypeid is read as
            // @szptypeid. They therefore depend on the helper's hash answering to these lowercase
            // names.
            param["ptypeid"] = param["@szptypeid"];
            param["btypeid"] = param["@szbtypeid"];
            param["atypeid"] = param["@szatypeid"];
            param["ktypeid"] = param["@szktypeid"];
            param["etypeid"] = param["@szetypeid"];
            param["retmsg"] = param["@retmsg"];
            // The return code goes under erroNum, the same key that CreateApplyDlyProc,
            // CreateDlyProc, ModifyDlyProc and both check procs use.
            param["erroNum"] = ret;
            ReturnValues.Add(Str_ReturnValue, param);
        }
    }

    public class CreateApplyDlyProc : Proc
    {
        public CreateApplyDlyProc()
            : base("z_createApplyDly")
        {
            Add("@oldVchcode", "oldvchcode");
            Add("@newvchcode", "newvchcode", "");
            Add("@szDTypeID", "dtypeid", "");
            Add("@szKTypeID", "ktypeid", "");
            Add("@szETypeID", "etypeid", "");
            Add("@SzPtypeid", "ptypeid", "");
            Add("@SzKWtypeid", "kwtypeid", "");
            Add("@nHightAuditStatus", "hightauditstatus", 0);
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            // This uses the same out replacement as CreateDraftDlyProc. Only dtypeid, ktypeid,
            // etypeid and ptypeid are copied to plain keys, so kwtypeid and hightauditstatus are
            // not returned under plain names.
            int ret = dbHelper.ExecuteOutputParameterProcedureAndReturnValue(Name, out param);
            param["dtypeid"] = param["@szdtypeid"];
            param["ktypeid"] = param["@szktypeid"];
            param["etypeid"] = param["@szetypeid"];
            param["ptypeid"] = param["@szptypeid"];
            param["erroNum"] = ret;
            ReturnValues.Add(Str_ReturnValue, param);
        }
    }

    /// <summary>
    /// 生成待执行流程单
    /// </summary>
    public class CreateDlyProc : Proc
    {
        public CreateDlyProc()
            : base("Z_CreateDly")
        {
            Add("@nvchcode", "vchcode");
            Add("@noldVchcode", "oldvchcode");
            Add("@szPTypeIDo", "ptypeid", "");
            Add("@szBTypeIDo", "btypeid", "");
            Add("@szATypeIDo", "atypeid", "");
            Add("@szKTypeIDo", "ktypeid", "");
            Add("@szKWTypeIDo", "kwtypeid", "");
            Add("@nUnito", "unit", 0);
            Add("@nSwitch", "nswitch", 0);

            Add("@nHightAuditStatus", "hightauditstatus", 0);//生成业务审核流程共用
            // Callers supply this value under the key sltypei, while Run returns the output as
            // sltypeid.
            Add("@szSlTypeIDo", "sltypei", "");//销售出库time调用需要
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            IHashObject ret = new HashObject();
            int result = dbHelper.ExecuteOutputParameterProcedureAndReturnValue(Name, out ret);
            // Each output value, looked up by its lowercase parameter name, is copied to the plain
            // key the caller sent it under. A caller can then read ptypeid or unit from the result
            // without knowing the procedure's parameter names.
            ret["ptypeid"] = ret["@szptypeido"];
            ret["btypeid"] = ret["@szbtypeido"];
            ret["atypeid"] = ret["@szatypeido"];
            ret["ktypeid"] = ret["@szktypeido"];
            ret["kwtypeid"] = ret["@szkwtypeido"];
            ret["sltypeid"] = ret["@szsltypeido"];
            ret["unit"] = ret["@nunito"];

            ret["erroNum"] = result;
            ReturnValues.Add(Str_ReturnValue, ret);
        }
    }

	/// <summary>
	/// 修改待执行流程单
	/// </summary>
    public class ModifyDlyProc : Proc
    {
        public ModifyDlyProc()
            : base("P_HH_ModifyDly")
        {
            Add("@cMode", "cmode");
            // modiVchCode is the only mixed-case key among these procs, so callers must match its
            // case exactly.
            Add("@nModiVchcode", "modiVchCode");
            Add("@nVchcode", "vchcode");
            Add("@szPTypeIDo", "ptypeid", true);
            Add("@szBTypeIDo", "btypeid", true);
            Add("@szATypeIDo", "atypeid", true);
            Add("@szKTypeIDo", "ktypeid", true);
            Add("@nUnito", "unit", true);
            // This proc reads the switch flag from the key switch, while CreateDlyProc reads it
            // from nswitch.
            Add("@nSwitch", "switch", 0);
        }
        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            IHashObject ret = new HashObject();
            int result = dbHelper.ExecuteOutputParameterProcedureAndReturnValue(Name, out ret);
            ret["ptypeid"] = ret["@szptypeido"];
            ret["btypeid"] = ret["@szbtypeido"];
            ret["atypeid"] = ret["@szatypeido"];
            ret["ktypeid"] = ret["@szktypeido"];
            ret["unit"] = ret["@nunito"];
            ret["erroNum"] = result;
            ReturnValues.Add(Str_ReturnValue, ret);
        }
    }

    public class AfterSettleDeleteDraftProc : Proc
    {
        public AfterSettleDeleteDraftProc()
            : base("z_deletedlyndx")
        {
            // The procedure's @vchcode is filled from the caller's oldvchcode key, so the code
            // passed as the old voucher is the one sent. As in DeleteSaveDraftProc, the scalar
            // result is dropped.
            Add("@vchcode", "oldvchcode");
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            dbHelper.ExecuteScalerProcedure(Name);
        }
    }

    /// <summary>
    /// 判断银行流水和流程主单流水是否有对应关系
    /// </summary>
    public class CheckMutuBakDlyProc : Proc
    {
        public CheckMutuBakDlyProc()
            : base("p_hh_CheckMutuBakDly")
        {
            Add("@modiDly", "modidly");
            Add("@CheckMode", "checkmode");
            Add("@OldVCHCODE", "oldvchcode");
            Add("@VCHCODE", "vchcode");
            Add("@VCHTYPE", "vchtype");
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            IHashObject ret = new HashObject();
            int result = 0;
            // The result table and the return code are returned side by side as table and erroNum.
            // CheckMutuPhysicalDlyProc below has the same parameters and result shape and differs
            // only in the procedure it calls.
            var table = dbHelper.ExecuteProcedureAndReturnValue(Name, out result);
            ret["table"] = table;
            ret["erroNum"] = result;
            ReturnValues.Add(Str_ReturnValue, ret);
        }
    }

    /// <summary>
    /// 判断生产流水和流程主单流水是否有对应关系
    /// </summary>
    public class CheckMutuPhysicalDlyProc : Proc
    {
        public CheckMutuPhysicalDlyProc()
            : base("p_hh_CheckMutuPhysicalDly")
        {
            Add("@modiDly", "modidly");
            Add("@CheckMode", "checkmode");
            Add("@OldVCHCODE", "oldvchcode");
            Add("@VCHCODE", "vchcode");
            Add("@VCHTYPE", "vchtype");
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            IHashObject ret = new HashObject();
            int result = 0;
            var table = dbHelper.ExecuteProcedureAndReturnValue(Name, out result);
            ret["table"] = table;
            ret["erroNum"] = result;
            ReturnValues.Add(Str_ReturnValue, ret);
        }
    }


}
