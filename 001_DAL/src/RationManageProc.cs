/*
 * Wraps four stored procedures used for ration handling and for looking up flow names. Each
 * constructor pairs procedure parameters with hash keys. Each Run passes the caller's hash to the
 * base Run, executes the procedure by Name and files the outcome under Str_ReturnValue. The two
 * ration procs store the procedure result, the update stores the integer from the non-query call,
 * and the flow-name lookup stores a hash of output values.
 */
using Carpa.Web.Script;

namespace DAL
{
    public class RationManageProc : Proc
    {
        public RationManageProc()
            : base("p_hh_RationManage")
        {
            Add("@mode", "mode");
            Add("@Audtype", "audtype");
            Add("@ptypeid", "ptypeid");
            // @ktypeid1 is read from the key ktypeid, not ktypeid1.
            Add("@ktypeid1", "ktypeid");
            Add("@ktypeid2", "ktypeid2");
            Add("@etypeid", "etypeid");
            Add("@begindate", "begindate");
            Add("@endDate", "enddate");
            Add("@OperatorID", "operatorid");
            // @PosMenID is the only parameter in this proc with a fallback, -1.
            Add("@PosMenID", "posmenid", -1);
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            var ret = dbHelper.ExecuteProcedure(Name);
            ReturnValues.Add(Str_ReturnValue, ret);
        }
    }

    public class GetRationManageProc : Proc
    {
        public GetRationManageProc()
            : base("p_hh_GetRationManage")
        {
            Add("@mode", "mode");
            Add("@vchcode", "vchcode");
            Add("@OperatorID", "operatorid");
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            var ret = dbHelper.ExecuteProcedure(Name);
            ReturnValues.Add(Str_ReturnValue, ret);
        }
    }

    public class UpdateDlyRationProc : Proc
    {
        public UpdateDlyRationProc()
            : base("p_hh_UpdateDlyRation")
        {
            Add("@Mode", "mode");
            Add("@vchcode", "vchcode");
            Add("@DlyOrder", "dlyorder");
            Add("@acceptqty", "acceptqty");
            Add("@assacceptqty", "assacceptqty");
            Add("@acceptsideqty", "acceptsideqty");
            Add("@acceptpgholqty", "acceptpgholqty");
            Add("@acceptpgholinqty", "acceptpgholinqty");
            // @szsql is the only parameter of this proc that has a fallback, an empty string.
            Add("@szsql", "szsql", "");
            Add("@OperatorID", "operatorid");
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            int ret = dbHelper.ExecuteNonQueryProcedure(Name);
            ReturnValues.Add(Str_ReturnValue, ret);
        }
    }


    public class GetFlowNameProc : Proc
    {
        public GetFlowNameProc()
            : base("z_GetFlowName")
        {
            Add("@nMode", "nmode", 1);
            Add("@nVchtype", "vchtype");
            Add("@nVchcode", "vchcode");
            Add("@nOldVchcode", "oldvchcode", 0);
            Add("@nLevel", "level", true, 0);
            Add("@szName1", "name1", true, string.Empty);
            Add("@szName2", "name2", string.Empty);
            Add("@szName3", "name3", string.Empty);
            Add("@szName4", "name4", string.Empty);
            Add("@szName5", "name5", string.Empty);
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            IHashObject ret = new HashObject();
            // The helper assigns ret through out, which replaces the empty hash made above. The
            // return code is then added to that same output hash under Str_ReturnValue, next to
            // the output values.
            int result = dbHelper.ExecuteOutputParameterProcedureAndReturnValue(Name, out ret);
            ret[Str_ReturnValue] = result;
            ReturnValues.Add(Str_ReturnValue, ret);
        }
    }
}
