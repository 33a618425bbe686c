/*
 * Passes ten value-and-name pairs, plus nmodi, nvchcode and nvchtype, to Xw_UpdateXwVsf after the
 * base Run has received the caller's hash. It stores the integer from the non-query call under
 * Str_ReturnValue.
 */
using Carpa.Web.Script;

namespace DAL
{
    public class UpdateXwVsfProc : Proc
    {
        public UpdateXwVsfProc()
            : base("Xw_UpdateXwVsf")
        {
            Add("@nModi", "nmodi");
            Add("@nvchcode", "nvchcode");
            Add("@nvchtype", "nvchtype");
            // Each field's value is read from the key xw_vsfN_value and its name from
            // xw_vsfN_name. A caller's hash therefore needs twenty keys for the ten fields.
            Add("@Xw_Vsf1", "xw_vsf1_value");
            Add("@Xw_Vsf2", "xw_vsf2_value");
            Add("@Xw_Vsf3", "xw_vsf3_value");
            Add("@Xw_Vsf4", "xw_vsf4_value");
            Add("@Xw_Vsf5", "xw_vsf5_value");
            Add("@Xw_Vsf6", "xw_vsf6_value");
            Add("@Xw_Vsf7", "xw_vsf7_value");
            Add("@Xw_Vsf8", "xw_vsf8_value");
            Add("@Xw_Vsf9", "xw_vsf9_value");
            Add("@Xw_Vsf10", "xw_vsf10_value");
            Add("@Xw_Vsf1_name", "xw_vsf1_name");
            Add("@Xw_Vsf2_name", "xw_vsf2_name");
            Add("@Xw_Vsf3_name", "xw_vsf3_name");
            Add("@Xw_Vsf4_name", "xw_vsf4_name");
            Add("@Xw_Vsf5_name", "xw_vsf5_name");
            Add("@Xw_Vsf6_name", "xw_vsf6_name");
            Add("@Xw_Vsf7_name", "xw_vsf7_name");
            Add("@Xw_Vsf8_name", "xw_vsf8_name");
            Add("@Xw_Vsf9_name", "xw_vsf9_name");
            Add("@Xw_Vsf10_name", "xw_vsf10_name");
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            int ret = dbHelper.ExecuteNonQueryProcedure(Name);
            ReturnValues.Add(Str_ReturnValue, ret);
        }
    }
}
