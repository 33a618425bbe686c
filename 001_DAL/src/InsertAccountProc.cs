/*
 * Maps one detail row of a voucher onto the parameters of the stored procedure Z_InsertBakdly and
 * runs it. The constructor pairs each procedure parameter with the lowercase hash key its value is
 * read from, and gives most of them a fallback value. Run hands the caller's hash to the base Run
 * and then calls the procedure. It packs the rows the procedure selects and its return code into
 * one result hash.
 */
using Carpa.Web.Script;

namespace DAL
{
    #region 生产主单据表数据--自动插入proc
    /// <summary>
    /// 生产主单据表数据--自动插入proc
    /// </summary>
    public class InsertAccountProc : Proc
    {
        public InsertAccountProc()
            : base("Z_InsertBakdly")
        {
            Add("@szRowId", "rowid", "1");
            Add("@vchcode", "vchcode");
            Add("@ColRowNo", "colrowno", "1");
            Add("@atypeid", "atypeid", "");
            Add("@btypeid", "btypeid", "");
            Add("@etypeid", "etypeid", "");
            Add("@ktypeid", "ktypeid", "");
            Add("@ktypeid2", "ktypeid2", "");
            Add("@PtypeId", "ptypeid", "");
            Add("@kwtypeid", "kwtypeid", "");
            Add("@Qty", "qty", "0");
            Add("@discount", "discount", "1");
            Add("@DiscountPrice", "discountprice", "0");
            Add("@CostTotal", "costtotal", "0");//成本金额
            Add("@CostPrice", "costprice", "0");
            Add("@Blockno", "blockno", "0");

            // Most fallbacks here are strings such as "0" or "". @goodsorderID and @fcrate further
            // down are given the numbers 0 and 1 instead.
            Add("@goodsorderID", "goodsorderid", 0);
            Add("@Price", "price", "0");
            Add("@total", "total", "0");
            Add("@Prodate", "prodate", "0");
            Add("@UsefulEndDate", "usefulenddate", "");
            Add("@TaxPrice", "taxprice", "0");
            Add("@TaxTotal", "taxtotal", "0");
            Add("@Comment", "comment", "");
            // @date, @usedtype and @vchtype have no fallback value. Neither do @vchcode above or
            // the run from @sltypeid to @backqty below.
            Add("@date", "date");
            Add("@usedtype", "usedtype");
            Add("@period", "period", "0");

            Add("@Tax_total", "tax_total", "0");
            Add("@tax", "tax", "0");
            Add("@discounttotal", "discounttotal", "0");
            Add("@dAssQty", "assqty", "0");
            Add("@dAssPrice", "assprice", "0");
            Add("@dAssDiscountPrice", "assdiscountprice", "0");
            Add("@dAssTaxPrice", "asstaxprice", "0");
            Add("@dUnitRate", "unitrate", "0");
            Add("@vchtype", "vchtype");
            Add("@nCostMode", "costmode", "0");      // 成本模式 老系统为成本表 如果传2就是成本表
            Add("@unit", "unit", "0");
            Add("@nOrderCode", "ordercode", "0");    // 订单单号
            Add("@nOrderDlyCode", "orderdlycode", "0");//订单行号
            Add("@nOrderVchtype", "ordervchtype", "0");//订单单据类型
            Add("@dInvoceTotal", "invocetotal", "0");   //开单金额
            Add("@szProjectid", "projectid", "0");   //项目ID
            Add("@RetailPrice", "retailprice", "0"); //零售价
            Add("@nHandInputZero", "handinputzero", "0"); //是否允许录入负数 1允许
            Add("@nPstatus", "pstatus", "0");     //执行状态 用于领用出库流程审核时，0审核负数等于取消审核
            Add("@nVipCardID", "vipcardid", "0"); //会员卡ID
            Add("@nPromoVchCode", "promovchcode", "0");//促销单单号
            Add("@dFeeTotal", "feetotal", "0");    //杂费
            Add("@dstuffTotal", "stufftotal", "0");    //货柜费
            Add("@dMenTotal", "mentotal", "0");    //开门费
            Add("@dProdureTotal", "produretotal", "0");    //服务费
            Add("@dInPrice", "inprice", "0");      //货柜扣点价
            Add("@dInTotal", "intotal", "0");  //货柜扣点金额
            Add("@SideQty", "sideqty", "0");   //侧边数量 赠送数量 1表示赠送
            Add("@pgManCode", "pgmancode", "0");    //公共提成业务员
            Add("@SnManCode", "snmancode", "0");    //特殊提成业务员
            Add("@KwManCode", "kwmancode", "0");    //公共提成导购员
            Add("@PjobManCode", "pjobmancode", "0");//公共提成项目经理
            Add("@ndlyorder", "dlyorder", "0");     //行号
            Add("@pgholqty", "pgholqty", "0");      //中转仓库数量
            Add("@dpgholInqty", "pgholinqty", "0"); //虚仓入库数量
            Add("@OrderuniqueID", "orderuniqueid", ""); // 订单明细对应于派工流水号
            Add("@GoodsBatchID", "goodsbatchid", ""); // 商品生产批次对应于派工批次流水号
            Add("@upNumber", "upnumber", "0"); // 提货数量 产品资料的寄存属性0:非寄存1:寄存2:训练品 
            Add("@szUbarcode", "barcode", ""); // 批次条码  产品资料的寄存属性0:非寄存1:寄存2:训练品
            Add("@AcceptQty", "acceptqty", "0"); // 生产入库审核数量 用于生产业务 审核数量
            // These two keys are spelled acceppgholqty and accepgholinqty. UpdateDlyRationProc
            // reads acceptpgholqty and acceptpgholinqty, so one row hash does not fill both procs
            // for these fields.
            Add("@AcceptPgHolQty", "acceppgholqty", "0"); // 生产入库审核数量 用于生产业务 审核数量
            Add("@AcceptPhHolInQty", "accepgholinqty", "0"); // 生产入库审核数量 用于生产业务 审核数量
            Add("@AcceptSideQty", "acceptsideqty", "0"); // 生产入库审核数量 用于生产业务 审核数量
            Add("@uniqueID", "uniqueid", ""); // 商品生产批次对应于银行账单流水号的订单明细序列号
            Add("@AssAcceptQty", "assacceptqty", "0"); // 生产入库审核数量 用于生产业务 审核数量
            Add("@sltypeid", "sltypeid");//常规销售出库(流程表) 的 中转仓库 和常规销售出库的仓库资料是不一样的
            Add("@sltypeid2", "sltypeid2");//常规销售出库(流程表) 的  中转仓库  或 取货仓库
            Add("@prodPrice", "prodprice");
            Add("@otherTotal", "othertotal");//生产生产的  其他费用
            Add("@backqty", "backqty");     //退货数量
            Add("@fctypeid", "fctypeid", "00001");//销售出库 的 币种
            Add("@fcrate", "fcrate", 1);//汇率
            Add("@fctotal", "fctotal", "0");//外币总额
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            // This call must stay first. param is given to nothing else in Run, and the procedure
            // call below receives only Name, so the caller's values can reach it only through what
            // the base Run sets up.
            base.Run(dbHelper, param);
            int result = 0;

            // Returns the rows the procedure selects and passes its return value out through
            // result.
            IHashObjectList list = dbHelper.ProcedureSelectAndReturnValue(Name, out result);

            IHashObject ret = new HashObject();
            // The return code and the rows share one hash under Str_ReturnValue and outPutData.
            // That hash is stored under Str_ReturnValue as well, so a caller finds the code one
            // level below that key.
            ret[Str_ReturnValue] = result;
            ret["outPutData"] = list;
            ReturnValues.Add(Str_ReturnValue, ret);
        }
    }
    #endregion
}
