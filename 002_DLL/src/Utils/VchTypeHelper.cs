/*
 * Answers yes-or-no questions about a VchType value by testing whether it belongs to a fixed list
 * written inside each method. Most predicates build one array literal on each call and pass it
 * with the value to CheckExists, which scans the array and stops at the first element that
 * compares equal. NoDraftVchTypes instead ORs two other predicates with its own list, and the
 * two-argument CheckStockNegtVchtypes adds cases that depend on a grid name string. The class
 * holds no fields, so the predicates share no state and can be called in any order. Changing which
 * types a behavior covers means editing that method's list; several lists repeat each other and
 * must be edited together to stay equal.
 */
using DAL;
using System.Data.SqlClient;

using System.Net.Mail;
namespace DLL.Utils
{
    /// <summary>
    /// Static class with no fields, so a result depends only on the arguments passed in; nothing is
    /// cached, because each predicate creates a new array literal on every call.
    /// </summary>
    public static class VchTypeHelper
    {
        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="Fvchtype"></param>
        /// <param name="arrVchtype"></param>
        /// <returns></returns>
        public static bool CheckExists(VchType Fvchtype, VchType[] arrVchtype)
        {
            // Scans the array in order. A null array makes foreach throw NullReferenceException,
            // and an empty array skips the loop and returns false. A value that is not in the list
            // is compared with every entry, so in a 70-element list a miss costs 70 comparisons
            // and a hit on the third entry costs 3.
            foreach (VchType vch in arrVchtype)
            {
                // Uses whatever == means for VchType and returns true on the first match. Because
                // of this, an entry listed twice never changes the result, and list order only
                // changes how many comparisons run.
                if (vch == Fvchtype)
                    return true;
            } return false;
        }

        #region   以扣待付，成本
        /// <summary>
        /// 销售单据是否已经转换成进货单据
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool CopyVchTypes(VchType vchtype)
        {
            // Fourteen types, none of them an order type or REQUISITION_VCHTYPE, so this method
            // and OrderAndRequistVchtypes never both return true for the same value.
            return CheckExists(vchtype, new VchType[] {VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE, 
            VchType.BUYBACK_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.PRICE_ALLOT_VCHTYPE, VchType.CHANGE_PRICE_VCHTYPE,
            VchType.GET_VCHTYPE,VchType.ALLOT_VCHTYPE,VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_VCHTYPE,
            VchType.COMMISSIONOTH_BACK_VCHTYPE, VchType.RECOMMISSION_BACK_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE});
        }
        #endregion

        #region   采购订单,销售订单,请购单
        /// <summary>
        /// 采购订单,销售订单,请购单
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool OrderAndRequistVchtypes(VchType vchtype)
        {
            // Holds the two OrderVchtypes members plus REQUISITION_VCHTYPE. A true from
            // OrderVchtypes therefore implies a true here, but REQUISITION_VCHTYPE returns true
            // here and false there.
            return CheckExists(vchtype, new VchType[] { VchType.BUYORDER_VCHTYPE, VchType.SALEORDER_VCHTYPE, VchType.REQUISITION_VCHTYPE });
        }
        #endregion

        #region  订单
        /// <summary>
        /// 订单单据
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool OrderVchtypes(VchType vchtype)
        {
            // Has the same two members as BillOrders, in the other order, so the two methods
            // always agree. NoDraftVchTypes calls this method first, so both order types
            // short-circuit there.
            return CheckExists(vchtype, new VchType[] { VchType.BUYORDER_VCHTYPE, VchType.SALEORDER_VCHTYPE });
        }
        #endregion

        #region  组合客户端单据
        /// <summary>
        /// 组合客户端单据
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool AllVchtypes(VchType vchtype)
        {
            // Compared with AllAuditVchtypes, this list also accepts COMMISSION_R_VCHTYPE,
            // COMMISSION_P_VCHTYPE, FRANCHINSESTOCK_VCHTYPE and FRANCHINSEOUTSTOCK_VCHTYPE. It
            // leaves out both order types, REQUISITION_VCHTYPE, VCHITEMSALEORDER_VCHTYPE and the
            // four STOCK_ types, so BUYORDER_VCHTYPE returns false here and true there.
            return CheckExists(vchtype, new VchType[] {VchType.BUY_VCHTYPE,VchType.SALE_VCHTYPE,
            VchType.BUYBACK_VCHTYPE,VchType.SALEBACK_VCHTYPE,VchType.BUYSWITCH_VCHTYPE,VchType.SALESWITCH_VCHTYPE,
            VchType.BUYCOSTSAPPORTION_VCHTYPE,VchType.SALECOSTSAPPORTION_VCHTYPE,VchType.PRICE_ALLOT_VCHTYPE,VchType.ALLOT_VCHTYPE,
            VchType.CHANGE_PRICE_VCHTYPE,VchType.LOSE_VCHTYPE,VchType.GET_VCHTYPE,VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_VCHTYPE,
            VchType.COMMISSION_JS_VCHTYPE,VchType.COMMISSION_PRICE_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_PRICE_VCHTYPE,
            VchType.COMMISSION_BACK_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE,
            VchType.GATHERING_VCHTYPE,VchType.PAYMENT_VCHTYPE,VchType.EXPENSE_VCHTYPE,VchType.COMMISSIONOTH_EXPENSE_VCHTYPE,VchType.CASH_EXPENSE_VCHTYPE,
            VchType.OTHER_INCOME_VCHTYPE, VchType.PRODUCE_VCHTYPE,VchType.MONEY_CHANGE_VCHTYPE,VchType.GETMONEY_ADD_VCHTYPE,VchType.GETMONEY_REDUCE_VCHTYPE,
            VchType.PUTMONEY_ADD_VCHTYPE,VchType.PUTMONEY_REDUCE_VCHTYPE,VchType.MONEY_ADD_VCHTYPE,VchType.MONEY_REDUCE_VCHTYPE,
            VchType.COUNT_VCHTYPE,VchType.FIXED_BUY_VCHTYPE,VchType.FIXED_DEPRECIATION_VCHTYPE,VchType.FIXED_SALE_VCHTYPE,VchType.EXPENSE_HAPPEN_VCHTYPE ,VchType.EXPENSE_ALLOCATE_VCHTYPE  ,
            VchType.BORROW_VCHTYPE,VchType.BORROWBACK_VCHTYPE,VchType.BORROW_BUY_VCHTYPE,VchType.LEND_VCHTYPE, VchType.LENDBACK_VCHTYPE, VchType.LEND_SALE_VCHTYPE  ,
            VchType.COMMISSION_R_VCHTYPE,VchType.COMMISSION_P_VCHTYPE,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE,VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE,VchType.COMMISSIONOTH_COST_DISTRIBUTE,
            VchType.RATIONGOODS_VCHTYPE,VchType.RATIONGOODS_BACK_VCHTYPE,VchType.PRODUCE_DRAW_VCHTYPE,VchType.PRODUCE_BACK_VCHTYPE,VchType.PRODUCE_FINING_VCHTYPE,   VchType.VCHITEMSALE_VCHTYPE,VchType.VCHITEMSALE_BACK_VCHTYPE,
            VchType.PRODUCE_COST_DISTRIBUTE, VchType.PROFIT_GET_VCHTYPE, VchType.PROFIT_RETURN_VCHTYPE,VchType.FRANCHINSERATION_VCHTYPE,VchType.FRANCHINSERATION_BACK_VCHTYPE,VchType.FRANCHINSESTOCK_VCHTYPE,VchType.FRANCHINSEOUTSTOCK_VCHTYPE ,VchType.UNION_VCHTYPE});

        }

        /// <summary>
        /// 组合审核单据   
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool AllAuditVchtypes(VchType vchtype)
        {
            // Holds every member of AllVchtypes except COMMISSION_R_VCHTYPE, COMMISSION_P_VCHTYPE,
            // FRANCHINSESTOCK_VCHTYPE and FRANCHINSEOUTSTOCK_VCHTYPE. It adds BUYORDER_VCHTYPE,
            // SALEORDER_VCHTYPE, REQUISITION_VCHTYPE, VCHITEMSALEORDER_VCHTYPE and STOCK_IN,
            // STOCK_OUT, STOCK_ALLOT and STOCK_INIALLOT. A type added to one of these two lists is
            // not picked up by the other.
            return CheckExists(vchtype, new VchType[] {VchType.BUY_VCHTYPE,VchType.SALE_VCHTYPE, VchType.BUYORDER_VCHTYPE,
            VchType.SALEORDER_VCHTYPE,VchType.BUYBACK_VCHTYPE,VchType.SALEBACK_VCHTYPE,VchType.BUYSWITCH_VCHTYPE,VchType.SALESWITCH_VCHTYPE,
            VchType.GATHERING_VCHTYPE,VchType.PAYMENT_VCHTYPE,VchType.EXPENSE_VCHTYPE,VchType.COMMISSIONOTH_EXPENSE_VCHTYPE,VchType.CASH_EXPENSE_VCHTYPE,VchType.OTHER_INCOME_VCHTYPE,
            VchType.COMMISSION_VCHTYPE, VchType.COMMISSION_BACK_VCHTYPE,VchType.COMMISSION_JS_VCHTYPE,VchType.COMMISSION_PRICE_VCHTYPE,
            VchType.RECOMMISSION_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_PRICE_VCHTYPE,
            VchType.RECOMMISSION_BACK_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE,VchType.LOSE_VCHTYPE,
            VchType.GET_VCHTYPE, VchType.PRODUCE_VCHTYPE,VchType.PRICE_ALLOT_VCHTYPE,VchType.ALLOT_VCHTYPE,VchType.CHANGE_PRICE_VCHTYPE,VchType.MONEY_CHANGE_VCHTYPE ,VchType.GETMONEY_ADD_VCHTYPE ,
            VchType.GETMONEY_REDUCE_VCHTYPE ,VchType.PUTMONEY_ADD_VCHTYPE, VchType.PUTMONEY_REDUCE_VCHTYPE, VchType.MONEY_ADD_VCHTYPE, VchType.MONEY_REDUCE_VCHTYPE, 
            VchType.FIXED_BUY_VCHTYPE , VchType.FIXED_DEPRECIATION_VCHTYPE , VchType.FIXED_SALE_VCHTYPE , VchType.EXPENSE_HAPPEN_VCHTYPE , VchType.EXPENSE_ALLOCATE_VCHTYPE,
            VchType.BORROW_VCHTYPE,VchType.BORROWBACK_VCHTYPE,VchType.BORROW_BUY_VCHTYPE,VchType.LEND_VCHTYPE, VchType.LENDBACK_VCHTYPE, VchType.LEND_SALE_VCHTYPE ,VchType.COUNT_VCHTYPE,
            VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE,VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE,VchType.COMMISSIONOTH_COST_DISTRIBUTE,
            VchType.PRODUCE_DRAW_VCHTYPE,VchType.PRODUCE_BACK_VCHTYPE,VchType.PRODUCE_FINING_VCHTYPE,
            VchType.RATIONGOODS_VCHTYPE,VchType.RATIONGOODS_BACK_VCHTYPE,VchType.VCHITEMSALEORDER_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE,VchType.VCHITEMSALE_BACK_VCHTYPE,
            VchType.PRODUCE_COST_DISTRIBUTE,VchType.PROFIT_GET_VCHTYPE, VchType.PROFIT_RETURN_VCHTYPE,VchType.FRANCHINSERATION_VCHTYPE,VchType.FRANCHINSERATION_BACK_VCHTYPE,VchType.STOCK_IN_VCHTYPE,VchType.STOCK_OUT_VCHTYPE,
            VchType.STOCK_ALLOT_VCHTYPE,VchType.STOCK_INIALLOT_VCHTYPE,VchType.BUYCOSTSAPPORTION_VCHTYPE,VchType.SALECOSTSAPPORTION_VCHTYPE ,VchType.UNION_VCHTYPE,VchType.REQUISITION_VCHTYPE});

        }
        #endregion

        #region   货品操作单据
        /// <summary>
        ///货品操作单据
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool GoodsVchtypes(VchType vchtype)
        {
            // AllGoodsVchtypes contains every member of this list. It adds the two order types,
            // COMMISSION_R_VCHTYPE, COMMISSION_P_VCHTYPE, APPLYGOODS_VCHTYPE,
            // VCHITEMSALEORDER_VCHTYPE and the four STOCK_ types. Money types such as
            // GATHERING_VCHTYPE return false here.
            return CheckExists(vchtype, new VchType[] {  VchType.BUY_VCHTYPE,VchType.SALE_VCHTYPE,
            VchType.BUYBACK_VCHTYPE,VchType.SALEBACK_VCHTYPE,VchType.BUYSWITCH_VCHTYPE,VchType.SALESWITCH_VCHTYPE,
            VchType.PRICE_ALLOT_VCHTYPE,VchType.ALLOT_VCHTYPE,VchType.CHANGE_PRICE_VCHTYPE,VchType.LOSE_VCHTYPE,
            VchType.GET_VCHTYPE,VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_VCHTYPE,VchType.COMMISSION_JS_VCHTYPE,
            VchType.COMMISSION_PRICE_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_PRICE_VCHTYPE,VchType.COMMISSION_BACK_VCHTYPE,
            VchType.RECOMMISSION_BACK_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE,VchType.PRODUCE_VCHTYPE,VchType.BORROW_VCHTYPE,VchType.BORROWBACK_VCHTYPE,
            VchType.BORROW_BUY_VCHTYPE,VchType.LEND_VCHTYPE, VchType.LENDBACK_VCHTYPE, VchType.LEND_SALE_VCHTYPE,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE,VchType.COMMISSIONOTH_FINING_VCHTYPE,
            VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE,VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE, VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE
                  ,VchType.VCHITEMSALE_VCHTYPE,VchType.VCHITEMSALE_BACK_VCHTYPE});
        }
        #endregion

        #region 发票单据

        /// <summary>
        /// Accepts the eight TaxRate_VchTypes members plus COMMISSION_JS_VCHTYPE and
        /// RECOMMISSION_JS_VCHTYPE. Order types, the two COSTSAPPORTION types and money types such
        /// as PAYMENT_VCHTYPE are not listed, so they return false.
        /// </summary>
        public static bool InvoiceVchtypes(VchType vchtype)
        {
            return CheckExists(vchtype, new VchType[] {  
                  VchType.BUY_VCHTYPE, VchType.BUYBACK_VCHTYPE,VchType.BUYSWITCH_VCHTYPE
                , VchType.SALE_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.SALESWITCH_VCHTYPE
                , VchType.COMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE
                , VchType.BORROW_BUY_VCHTYPE,VchType.LEND_SALE_VCHTYPE});
        }

        #endregion
        #region  会员信息单据处理
        /// <summary>
        /// 会员Vch类型
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool VIPVchTypes(VchType vchtype)
        {
            // Only SALE_VCHTYPE and SALEBACK_VCHTYPE. VipMultPayVchtypes accepts these two and
            // also RETAIL_VCHTYPE and RETAILBACK_VCHTYPE, so RETAIL_VCHTYPE passes that check but
            // fails this one.
            return CheckExists(vchtype, new VchType[] { VchType.SALE_VCHTYPE, VchType.SALEBACK_VCHTYPE });

        }
        #endregion



        #region  优惠
        /// <summary>
        /// 优惠
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool PreferentialVchTypes(VchType vchtype)
        {
            // Unlike the discount and tax lists, this one accepts PAYMENT_VCHTYPE,
            // GATHERING_VCHTYPE and the two VCHITEMSALE types. It holds no order types and neither
            // BORROW_BUY_VCHTYPE nor LEND_SALE_VCHTYPE.
            return CheckExists(vchtype, new VchType[] {  
                VchType.BUY_VCHTYPE, VchType.BUYBACK_VCHTYPE,VchType.PAYMENT_VCHTYPE,VchType.GATHERING_VCHTYPE,VchType.BUYSWITCH_VCHTYPE,
                VchType.SALE_VCHTYPE,VchType.SALEBACK_VCHTYPE,VchType.SALESWITCH_VCHTYPE,VchType.VCHITEMSALE_VCHTYPE,VchType.VCHITEMSALE_BACK_VCHTYPE});
        }



        #endregion

        #region   计算折扣
        /// <summary>
        /// 需要计算折扣的单据
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool Discount_VchTypes(VchType vchtype)
        {

            // Do not confuse this with DisCountVchtypes, whose name differs only in case and
            // underscore. That method holds all eleven of these types and adds both order types,
            // APPLYGOODS_VCHTYPE and the three VCHITEMSALE types, so SALEORDER_VCHTYPE is false
            // here but true there.
            return CheckExists(vchtype, new VchType[] { 
            VchType.BUY_VCHTYPE, 
            VchType.BUYBACK_VCHTYPE, 
            VchType.BUYSWITCH_VCHTYPE,
            VchType.SALE_VCHTYPE,
            VchType.SALEBACK_VCHTYPE,
            VchType.SALESWITCH_VCHTYPE,
            VchType.BORROW_BUY_VCHTYPE,
            VchType.LEND_SALE_VCHTYPE,    
            VchType.PRICE_ALLOT_VCHTYPE,
            VchType.RATIONGOODS_VCHTYPE,
            VchType.RATIONGOODS_BACK_VCHTYPE});
        }
        #endregion

        #region  计算税率
        /// <summary>
        /// 计算税率
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool TaxRate_VchTypes(VchType vchtype)
        {

            // These are exactly the Discount_VchTypes members minus PRICE_ALLOT_VCHTYPE,
            // RATIONGOODS_VCHTYPE and RATIONGOODS_BACK_VCHTYPE. For example, PRICE_ALLOT_VCHTYPE
            // is true in Discount_VchTypes and false here.
            return CheckExists(vchtype, new VchType[] { 
            VchType.BUY_VCHTYPE, 
            VchType.BUYBACK_VCHTYPE, 
            VchType.BUYSWITCH_VCHTYPE, 
            VchType.SALE_VCHTYPE,
            VchType.SALEBACK_VCHTYPE, 
            VchType.SALESWITCH_VCHTYPE,
            VchType.BORROW_BUY_VCHTYPE,
            VchType.LEND_SALE_VCHTYPE});
        }
        #endregion

        #region 禁止修改操作 货品操作类型
        /// <summary>
        /// 禁止修改操作 货品操作类型 [ + 订单]
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool AllGoodsVchtypes(VchType vchtype)
        {

            // Adds the two order types to the GoodsVchtypes set, together with
            // COMMISSION_R_VCHTYPE, COMMISSION_P_VCHTYPE, APPLYGOODS_VCHTYPE,
            // VCHITEMSALEORDER_VCHTYPE and STOCK_IN, STOCK_OUT, STOCK_ALLOT and STOCK_INIALLOT. A
            // type missing here is therefore also missing from GoodsVchtypes.
            return CheckExists(vchtype, new VchType[] {  
            VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE,VchType.BUYBACK_VCHTYPE, VchType.SALEBACK_VCHTYPE, 
            VchType.BUYSWITCH_VCHTYPE, VchType.SALESWITCH_VCHTYPE, VchType.PRICE_ALLOT_VCHTYPE, VchType.ALLOT_VCHTYPE,
            VchType.CHANGE_PRICE_VCHTYPE, VchType.LOSE_VCHTYPE,VchType.GET_VCHTYPE, VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_VCHTYPE,
            VchType.COMMISSION_JS_VCHTYPE,VchType.COMMISSION_PRICE_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_PRICE_VCHTYPE,
            VchType.COMMISSION_BACK_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE,
            VchType.PRODUCE_VCHTYPE, VchType.BORROW_VCHTYPE,VchType.BORROWBACK_VCHTYPE,VchType.BORROW_BUY_VCHTYPE,
            VchType.LEND_VCHTYPE, VchType.LENDBACK_VCHTYPE,VchType.LEND_SALE_VCHTYPE,VchType.SALEORDER_VCHTYPE,VchType.BUYORDER_VCHTYPE,
            VchType.COMMISSION_R_VCHTYPE,VchType.COMMISSION_P_VCHTYPE,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE,
            VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE,VchType.APPLYGOODS_VCHTYPE,VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE, VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE
            ,VchType.VCHITEMSALE_VCHTYPE,VchType.VCHITEMSALE_BACK_VCHTYPE,VchType.VCHITEMSALEORDER_VCHTYPE,
            VchType.STOCK_IN_VCHTYPE,VchType.STOCK_OUT_VCHTYPE,VchType.STOCK_ALLOT_VCHTYPE,VchType.STOCK_INIALLOT_VCHTYPE
        });

        }
        #endregion

        #region   价格操作类型单据，包括订单
        /// <summary>
        /// 价格操作类型单据，包括订单
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool PriceVchtypes(VchType vchtype)
        {

            // Matches GoodsVchtypes except for two swaps: the two VCHITEMSALE types are replaced
            // by SALEORDER_VCHTYPE and BUYORDER_VCHTYPE. So VCHITEMSALE_VCHTYPE is false here but
            // true in GoodsVchtypes, and SALEORDER_VCHTYPE the reverse.
            return CheckExists(vchtype, new VchType[] {  
            VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE,VchType.BUYBACK_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.BUYSWITCH_VCHTYPE, VchType.SALESWITCH_VCHTYPE,
            VchType.ALLOT_VCHTYPE, VchType.PRICE_ALLOT_VCHTYPE,
            VchType.CHANGE_PRICE_VCHTYPE, VchType.LOSE_VCHTYPE,VchType.GET_VCHTYPE,VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_VCHTYPE,VchType.COMMISSION_JS_VCHTYPE,
            VchType.COMMISSION_PRICE_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_PRICE_VCHTYPE,VchType.COMMISSION_BACK_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,
            VchType.GIVE_VCHTYPE, VchType.GIVEME_VCHTYPE,
            VchType.PRODUCE_VCHTYPE, VchType.BORROW_VCHTYPE, VchType.BORROWBACK_VCHTYPE,VchType.BORROW_BUY_VCHTYPE,
            VchType.LEND_VCHTYPE, VchType.LENDBACK_VCHTYPE,VchType.LEND_SALE_VCHTYPE,VchType.SALEORDER_VCHTYPE,VchType.BUYORDER_VCHTYPE,
            VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE,VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE,
            VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE, VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE
        });

        }
        #endregion

        #region  多仓库类型的单据处理
        /// <summary>
        /// 单据为多仓库类型的单据
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool MutilStocksVchtypes(VchType vchtype)
        {

            // Contains both members of TwoStocksVchtypes, so any type that passes
            // TwoStocksVchtypes also passes here. CHANGE_PRICE_VCHTYPE, the JS and PRICE
            // commission types, the STOCK_ types and every money type return false.
            return CheckExists(vchtype, new VchType[] {  
            VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE,VchType.BUYBACK_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.BUYSWITCH_VCHTYPE, VchType.SALESWITCH_VCHTYPE, 
            VchType.LOSE_VCHTYPE,VchType.GET_VCHTYPE,VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_VCHTYPE,
            VchType.COMMISSION_BACK_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE,
            VchType.PRODUCE_VCHTYPE, VchType.BORROW_VCHTYPE,VchType.BORROWBACK_VCHTYPE,
            VchType.LEND_VCHTYPE, VchType.LENDBACK_VCHTYPE,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE,VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE,VchType.RATIONGOODS_VCHTYPE,
            VchType.RATIONGOODS_BACK_VCHTYPE,VchType.PRICE_ALLOT_VCHTYPE,VchType.ALLOT_VCHTYPE
            , VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE,VchType.VCHITEMSALEORDER_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE,VchType.VCHITEMSALE_BACK_VCHTYPE
            ,VchType.SALEORDER_VCHTYPE,VchType.BUYORDER_VCHTYPE
        });
        }
        /// <summary>
        /// 双仓库单据
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool TwoStocksVchtypes(VchType vchtype)
        {

            // Only the two allot types. BillChanges returns true for these two and also for
            // CHANGE_PRICE_VCHTYPE.
            return CheckExists(vchtype, new VchType[] {
            VchType.PRICE_ALLOT_VCHTYPE,VchType.ALLOT_VCHTYPE           
        });
        }
        #endregion

        /// <summary>
        /// 单身折扣处理
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool DisCountVchtypes(VchType vchtype)
        {
            // Accepts APPLYGOODS_VCHTYPE, which none of Discount_VchTypes, TaxRate_VchTypes,
            // TaxVchtypes or CheckEtypeDiscount accept. Among the discount and tax predicates,
            // APPLYGOODS_VCHTYPE returns true only here.
            return CheckExists(vchtype, new VchType[] {  
                VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE, VchType.BUYBACK_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.BUYSWITCH_VCHTYPE, VchType.SALESWITCH_VCHTYPE, 
                VchType.PRICE_ALLOT_VCHTYPE, VchType.SALEORDER_VCHTYPE, VchType.BUYORDER_VCHTYPE, VchType.BORROW_BUY_VCHTYPE,VchType.LEND_SALE_VCHTYPE,
                VchType.APPLYGOODS_VCHTYPE, VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE,VchType.VCHITEMSALE_VCHTYPE,VchType.VCHITEMSALE_BACK_VCHTYPE
               ,VchType.VCHITEMSALEORDER_VCHTYPE
        });
        }

        /// <summary>
        /// Accepts the eight TaxRate_VchTypes members plus SALEORDER_VCHTYPE and BUYORDER_VCHTYPE.
        /// For example, BUYORDER_VCHTYPE is true here and false in TaxRate_VchTypes.
        /// </summary>
        public static bool TaxVchtypes(VchType vchtype)
        {
            return CheckExists(vchtype, new VchType[] {  
                VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE, VchType.BUYBACK_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.BUYSWITCH_VCHTYPE, VchType.SALESWITCH_VCHTYPE,
                VchType.SALEORDER_VCHTYPE, VchType.BUYORDER_VCHTYPE, VchType.BORROW_BUY_VCHTYPE, VchType.LEND_SALE_VCHTYPE
        });
        }

        /// <summary>
        /// 不能修改销售价的单据类型
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool NoChangeVchtypes(VchType vchtype)
        {
            // Fourteen types, with no BUY_, SALE_, order or JS type among them. It holds
            // PRODUCE_DRAW_VCHTYPE and PRODUCE_BACK_VCHTYPE but not PRODUCE_FINING_VCHTYPE, which
            // returns false.
            return CheckExists(vchtype, new VchType[] {  
                VchType.ALLOT_VCHTYPE,VchType.LOSE_VCHTYPE,
                VchType.GET_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE,VchType.PRODUCE_VCHTYPE, 
                VchType.BORROW_VCHTYPE,VchType.BORROWBACK_VCHTYPE, VchType.LEND_VCHTYPE, VchType.LENDBACK_VCHTYPE 
                ,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE,
                VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE
        });

        }


        #region   零售
        /// <summary>
        /// 零售
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool RetailVchtypes(VchType vchtype)
        {
            // Holds neither RETAIL_VCHTYPE nor RETAILBACK_VCHTYPE, which IsRetailVchtypes tests.
            // Every member here is also a GoodsVchtypes member. It accepts LEND_SALE_VCHTYPE but
            // not BORROW_BUY_VCHTYPE.
            return CheckExists(vchtype, new VchType[] {  
            VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE, VchType.BUYBACK_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.BUYSWITCH_VCHTYPE, VchType.SALESWITCH_VCHTYPE, VchType.PRICE_ALLOT_VCHTYPE, VchType.ALLOT_VCHTYPE,
            VchType.CHANGE_PRICE_VCHTYPE, VchType.LOSE_VCHTYPE,VchType.GET_VCHTYPE,VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_VCHTYPE,VchType.COMMISSION_JS_VCHTYPE,VchType.COMMISSION_PRICE_VCHTYPE,
            VchType.RECOMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_PRICE_VCHTYPE,VchType.COMMISSION_BACK_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE,
            VchType.BORROW_VCHTYPE,VchType.BORROWBACK_VCHTYPE,VchType.LEND_VCHTYPE, VchType.LENDBACK_VCHTYPE, VchType.LEND_SALE_VCHTYPE});
        }
        #endregion

        #region  是否为销售单据
        /// <summary>
        /// 是否为销售零售单据
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool IsRetailVchtypes(VchType vchtype)
        {
            // Has the same two members as BillMones and CheckInputCostPriceVchTypes, so the three
            // predicates always agree. DefVchVchtypes, DefKtypeVchtypes and VipMultPayVchtypes
            // also name both retail types, and StockLocationVchtypes names only RETAIL_VCHTYPE.
            return CheckExists(vchtype, new VchType[] {  VchType.RETAIL_VCHTYPE, VchType.RETAILBACK_VCHTYPE});
        }
        #endregion

        #region 资金单据

        /// <summary>
        /// 是否为资金操作单据
        /// </summary>
        public static bool IsMoneyVchtypes(VchType vchtype)
        {
            // Holds the eighteen BillExpenses members plus COUNT_VCHTYPE, PROFIT_GET_VCHTYPE and
            // PROFIT_RETURN_VCHTYPE. So COUNT_VCHTYPE returns true here and false from
            // BillExpenses.
            return CheckExists(vchtype, new VchType[] {  VchType.GATHERING_VCHTYPE, VchType.PAYMENT_VCHTYPE, VchType.EXPENSE_VCHTYPE, VchType.COMMISSIONOTH_EXPENSE_VCHTYPE
                , VchType.CASH_EXPENSE_VCHTYPE, VchType.OTHER_INCOME_VCHTYPE, VchType.MONEY_CHANGE_VCHTYPE , VchType.FIXED_BUY_VCHTYPE ,VchType.FIXED_SALE_VCHTYPE,VchType.FIXED_DEPRECIATION_VCHTYPE ,VchType.EXPENSE_HAPPEN_VCHTYPE, VchType.EXPENSE_ALLOCATE_VCHTYPE 
      , VchType.GETMONEY_REDUCE_VCHTYPE ,VchType.GETMONEY_ADD_VCHTYPE , VchType.PUTMONEY_ADD_VCHTYPE, VchType.PUTMONEY_REDUCE_VCHTYPE,  VchType.MONEY_REDUCE_VCHTYPE,VchType.MONEY_ADD_VCHTYPE,VchType.COUNT_VCHTYPE,
    VchType.PROFIT_GET_VCHTYPE ,VchType.PROFIT_RETURN_VCHTYPE          });
        }

        #endregion

        #region 赠送操作的处理

        /// <summary>
        /// 赠送
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool LargessVchtypes(VchType vchtype)
        {
            // Besides the BUY and SALE families, this list accepts both order types,
            // REQUISITION_VCHTYPE and all three VCHITEMSALE types. Of the give types only
            // GIVEME_VCHTYPE is listed, so GIVE_VCHTYPE and LOSE_VCHTYPE return false.
            return CheckExists(vchtype, new VchType[] {  
            VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE,VchType.BUYBACK_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.BUYSWITCH_VCHTYPE,VchType.SALESWITCH_VCHTYPE,
                VchType.PRICE_ALLOT_VCHTYPE,VchType.PRODUCE_VCHTYPE,VchType.GET_VCHTYPE,VchType.SALEORDER_VCHTYPE,VchType.BUYORDER_VCHTYPE,
                VchType.GIVEME_VCHTYPE,VchType.RECOMMISSION_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,VchType.COMMISSION_VCHTYPE,
                VchType.COMMISSION_BACK_VCHTYPE,VchType.COMMISSION_JS_VCHTYPE,VchType.VCHITEMSALEORDER_VCHTYPE, VchType.VCHITEMSALE_BACK_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE , VchType.REQUISITION_VCHTYPE});
        }
        #endregion

        #region  仓库采购单据

        /// <summary>
        /// Accepts BUY_VCHTYPE, SALE_VCHTYPE and the BORROW_BUY/LEND_SALE pair but no BACK or
        /// SWITCH variant, so BUYBACK_VCHTYPE and SALESWITCH_VCHTYPE return false.
        /// </summary>
        public static bool InvTotalVchtypes(VchType vchtype)
        {
            return CheckExists(vchtype, new VchType[] { VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE, VchType.BORROW_BUY_VCHTYPE, VchType.LEND_SALE_VCHTYPE  });
        }
        #endregion

        #region  费用录入
        /// <summary>
        /// 费用录入列表
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool FeeVchtypes(VchType vchtype)
        {
            // Only the two base types; any BACK, SWITCH or order variant returns false. Both
            // members also pass InvTotalVchtypes.
            return CheckExists(vchtype, new VchType[] { VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE});
        }
        #endregion

        #region  收款单
        /// <summary>
        /// Accepts SALE_VCHTYPE, SALEBACK_VCHTYPE, SALESWITCH_VCHTYPE and the two non-order
        /// VCHITEMSALE types. CheckAllocationVchtypes accepts all five plus COMMISSION_JS_VCHTYPE
        /// and LEND_SALE_VCHTYPE, so LEND_SALE_VCHTYPE is true there and false here.
        /// </summary>
        public static bool GatheringVchtypes(VchType vchtype)
        {
            return CheckExists(vchtype, new VchType[] {
             VchType.SALE_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.SALESWITCH_VCHTYPE, VchType.VCHITEMSALE_BACK_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE});
        }
        #endregion

        #region 单据默认选择的仓库
        /// <summary>
        /// 无会话插入的默认仓库类型
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool DefVchVchtypes(VchType vchtype)
        {
            // DefKtypeVchtypes holds all of these and adds ALLOT_VCHTYPE, the three VCHITEMSALE
            // types and the four STOCK_ types. So ALLOT_VCHTYPE is false here but true there,
            // while PRICE_ALLOT_VCHTYPE is true in both.
            return CheckExists(vchtype, new VchType[] {   VchType.REQUISITION_VCHTYPE, VchType.BUYORDER_VCHTYPE,
            VchType.BUY_VCHTYPE,VchType.BUYBACK_VCHTYPE,VchType.BUYSWITCH_VCHTYPE,
            VchType.SALEORDER_VCHTYPE,VchType.SALE_VCHTYPE,VchType.SALEBACK_VCHTYPE,VchType.SALESWITCH_VCHTYPE,
            VchType.LOSE_VCHTYPE,VchType.GET_VCHTYPE,VchType.GIVEME_VCHTYPE,VchType.GIVE_VCHTYPE,
            VchType.CHANGE_PRICE_VCHTYPE,VchType.RECOMMISSION_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,
            VchType.COMMISSION_VCHTYPE,VchType.COMMISSION_BACK_VCHTYPE,VchType.BORROW_VCHTYPE,
            VchType.BORROWBACK_VCHTYPE,VchType.LEND_VCHTYPE,VchType.LENDBACK_VCHTYPE,
            VchType.PRICE_ALLOT_VCHTYPE,VchType.PRODUCE_VCHTYPE,VchType.RETAIL_VCHTYPE,VchType.RETAILBACK_VCHTYPE
        ,VchType.COMMISSION_R_VCHTYPE,VchType.COMMISSION_P_VCHTYPE,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE
        ,VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE
        ,VchType.APPLYGOODS_VCHTYPE, VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE,
         VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE
        });
        }
        #endregion

        #region 业务员选择

        /// <summary>
        /// 需要选择业务员的单据类型
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool SelectJobVchtypes(VchType vchtype)
        {
            // Lists only one side of several paired types: SALE_VCHTYPE with BUYBACK_VCHTYPE,
            // COMMISSION_VCHTYPE with RECOMMISSION_BACK_VCHTYPE, LEND_VCHTYPE with
            // BORROWBACK_VCHTYPE, and GIVE_VCHTYPE with LOSE_VCHTYPE. Counterparts such as
            // BUY_VCHTYPE, SALEBACK_VCHTYPE and GET_VCHTYPE return false. SALEORDER_VCHTYPE is
            // listed but BUYORDER_VCHTYPE is not.
            return CheckExists(vchtype, new VchType[] {  
            VchType.SALE_VCHTYPE, VchType.BUYBACK_VCHTYPE, VchType.COMMISSION_VCHTYPE
            , VchType.RECOMMISSION_BACK_VCHTYPE,VchType.CHANGE_PRICE_VCHTYPE, VchType.PRICE_ALLOT_VCHTYPE,
            VchType.LEND_VCHTYPE, VchType.BORROWBACK_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.LOSE_VCHTYPE,VchType.ALLOT_VCHTYPE,
            VchType.SALEORDER_VCHTYPE,VchType.PRODUCE_VCHTYPE,VchType.BUYSWITCH_VCHTYPE,VchType.SALESWITCH_VCHTYPE,
            VchType.COMMISSIONOTH_DRING_VCHTYPE,
               VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE, VchType.PRODUCE_DRAW_VCHTYPE
        });
        }
        #endregion

        #region   成本操作类型的单据类型

        /// <summary>
        /// 成本操作类型的单据类型
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool CostVchtypes(VchType vchtype)
        {

            // The only list in this class that names SENDGOODS_JS_VCHTYPE. It holds BUY_VCHTYPE,
            // BUYBACK_VCHTYPE, BUYSWITCH_VCHTYPE and BORROW_BUY_VCHTYPE but no SALE_ type and not
            // LEND_SALE_VCHTYPE, so SALE_VCHTYPE returns false.
            return CheckExists(vchtype, new VchType[] {  
        VchType.ALLOT_VCHTYPE,VchType.CHANGE_PRICE_VCHTYPE,VchType.PRICE_ALLOT_VCHTYPE,
        VchType.GIVEME_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GET_VCHTYPE,VchType.LOSE_VCHTYPE,
        VchType.LEND_VCHTYPE,VchType.BORROW_VCHTYPE,VchType.LENDBACK_VCHTYPE,VchType.BORROWBACK_VCHTYPE,
        VchType.BUY_VCHTYPE,VchType.BUYBACK_VCHTYPE,VchType.BUYSWITCH_VCHTYPE,VchType.SENDGOODS_JS_VCHTYPE,
        VchType.COMMISSION_VCHTYPE,VchType.COMMISSION_JS_VCHTYPE,VchType.COMMISSION_BACK_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,
        VchType.RECOMMISSION_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,VchType.BORROW_BUY_VCHTYPE
        ,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE,VchType.COMMISSIONOTH_FINING_VCHTYPE
        ,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE,VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE
        ,VchType.PRODUCE_VCHTYPE});


        }
        #endregion

        #region 分类型选择的单据
        /// <summary>
        /// 如选择客户，条码，将按进销存分类查找
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool PtypeTypeVchtypes(VchType vchtype)
        {

            // Equals the ten InvoiceVchtypes members plus SALEORDER_VCHTYPE, BUYORDER_VCHTYPE and
            // REQUISITION_VCHTYPE, thirteen in all. A value that passes InvoiceVchtypes always
            // passes here too.
            return CheckExists(vchtype, new VchType[] {  
            VchType.SALEORDER_VCHTYPE, VchType.SALE_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.SALESWITCH_VCHTYPE,
              VchType.BUY_VCHTYPE, VchType.BUYBACK_VCHTYPE, VchType.BUYSWITCH_VCHTYPE,VchType.BUYORDER_VCHTYPE,
              VchType.COMMISSION_JS_VCHTYPE, VchType.RECOMMISSION_JS_VCHTYPE
        ,VchType.BORROW_BUY_VCHTYPE,VchType.LEND_SALE_VCHTYPE, VchType.REQUISITION_VCHTYPE
        });
        }
        #endregion

        #region  禁止修改PtypeCd

        /// <summary>
        /// 禁止修改PtypeCd的单据类型
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool NoModiVchtypes(VchType vchtype)
        {
            // None of BUY_, SALE_ or their BACK and SWITCH forms are listed. For example,
            // SALE_VCHTYPE returns false while SALEORDER_VCHTYPE returns true. All three PRODUCE_
            // step types and both RATIONGOODS types are included.
            return CheckExists(vchtype, new VchType[] {  
            VchType.REQUISITION_VCHTYPE,VchType.BUYORDER_VCHTYPE,VchType.SALEORDER_VCHTYPE,VchType.COMMISSION_VCHTYPE,VchType.COMMISSION_JS_VCHTYPE
                                                                                               ,VchType.COMMISSION_BACK_VCHTYPE,VchType.COMMISSION_PRICE_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE
            ,VchType.RECOMMISSION_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_PRICE_VCHTYPE
                  ,VchType.LEND_VCHTYPE,VchType.BORROW_VCHTYPE,VchType.LENDBACK_VCHTYPE
            ,VchType.BORROWBACK_VCHTYPE,VchType.BORROW_BUY_VCHTYPE,VchType.LEND_SALE_VCHTYPE
            ,VchType.COMMISSION_R_VCHTYPE,VchType.COMMISSION_P_VCHTYPE
            ,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE,
               VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE,VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE,VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE});

        }
        #endregion

        #region  禁止编辑细表数据
        /// <summary>
        /// 禁止编辑细表数据
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool NoDetailVchtypes(VchType vchtype)
        {

            // PRODUCE_DRAW_VCHTYPE, PRODUCE_BACK_VCHTYPE and PRODUCE_FINING_VCHTYPE each appear
            // twice. Since CheckExists returns at the first match, the repeats change no result
            // and only lengthen the scan for a value that is not in the list.
            return CheckExists(vchtype, new VchType[] { VchType.COMMISSION_JS_VCHTYPE,VchType.COMMISSION_PRICE_VCHTYPE,
            VchType.RECOMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_PRICE_VCHTYPE,VchType.BORROW_BUY_VCHTYPE,VchType.LEND_SALE_VCHTYPE
                ,VchType.COMMISSION_R_VCHTYPE,VchType.COMMISSION_P_VCHTYPE 
            ,VchType.APPLYGOODS_VCHTYPE
            ,VchType.PRODUCE_DRAW_VCHTYPE
            ,VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE
             ,VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE });

        }
        #endregion

        #region  单据的 货号/数量/单位 双击自动生成当前数量
        /// <summary>
        /// 单据的 货号/数量/单位 双击自动生成当前数量
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool SntoNosn(VchType vchtype)
        {

            // All nine members also pass SNInPutVchtypes, so a true here implies a true there. No
            // plain BUY_ or SALE_ type is included.
            return CheckExists(vchtype, new VchType[] {  VchType.REQUISITION_VCHTYPE, VchType.BUYORDER_VCHTYPE, VchType.SALEORDER_VCHTYPE, VchType.LEND_SALE_VCHTYPE, VchType.BORROW_BUY_VCHTYPE ,VchType.COMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,VchType.COMMISSION_R_VCHTYPE,VchType.COMMISSION_P_VCHTYPE });

        }
        #endregion

        #region   不需要当前条码汇总查询的单据类型
        /// <summary>
        /// 不需要当前条码汇总查询的单据类型
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool NoSNVchtypes(VchType vchtype)
        {

            // Shares only LEND_SALE_VCHTYPE, BORROW_BUY_VCHTYPE and the two JS types with
            // SntoNosn. CHANGE_PRICE_VCHTYPE, the two PRICE commission types and
            // APPLYGOODS_VCHTYPE are only here. The orders, REQUISITION_VCHTYPE and the R/P
            // commission types are only in SntoNosn.
            return CheckExists(vchtype, new VchType[] { VchType.CHANGE_PRICE_VCHTYPE, VchType.COMMISSION_JS_VCHTYPE,VchType.COMMISSION_PRICE_VCHTYPE,
            VchType.RECOMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_PRICE_VCHTYPE, VchType.LEND_SALE_VCHTYPE, VchType.BORROW_BUY_VCHTYPE,VchType.APPLYGOODS_VCHTYPE});

        }
        #endregion

        #region 单据的 货号/数量/单位  补充 验收操作人  请购单
        /// <summary>
        /// 单据的 货号/数量/单位 补充验收操作人  请购单
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool SNInPutVchtypes(VchType vchtype)
        {

            // The only list besides IniGoodsVchtypes that accepts INI_GOODS_VCHTYPE and
            // INI_STOCK_GOODS_VCHTYPE. It is one of two lists, with NoDraftVchTypes, that accept
            // FRANCHINSEAPPLY_VCHTYPE. The five INI_ types of InitialBillVchtypes still return
            // false here.
            return CheckExists(vchtype, new VchType[] {  VchType.REQUISITION_VCHTYPE, VchType.BUY_VCHTYPE,VchType.SALE_VCHTYPE,
            VchType.BUYORDER_VCHTYPE,VchType.SALEORDER_VCHTYPE,
            VchType.BUYBACK_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.BUYSWITCH_VCHTYPE,VchType.SALESWITCH_VCHTYPE,
            VchType.PRICE_ALLOT_VCHTYPE,VchType.ALLOT_VCHTYPE, VchType.CHANGE_PRICE_VCHTYPE, VchType.LOSE_VCHTYPE,
            VchType.GET_VCHTYPE,VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_VCHTYPE,VchType.COMMISSION_JS_VCHTYPE,
            VchType.COMMISSION_PRICE_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_PRICE_VCHTYPE,VchType.COMMISSION_BACK_VCHTYPE,
            VchType.RECOMMISSION_BACK_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE,VchType.PRODUCE_VCHTYPE,
            VchType.BORROW_VCHTYPE,VchType.BORROWBACK_VCHTYPE,VchType.BORROW_BUY_VCHTYPE,VchType.LEND_VCHTYPE, VchType.LENDBACK_VCHTYPE, VchType.LEND_SALE_VCHTYPE,
            VchType.COMMISSIONOTH_DRING_VCHTYPE, VchType.COMMISSIONOTH_BACK_VCHTYPE,VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE ,
            VchType.COMMISSION_P_VCHTYPE,VchType.COMMISSION_R_VCHTYPE,VchType.APPLYGOODS_VCHTYPE, VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE,
            VchType.STOCK_IN_VCHTYPE, VchType.STOCK_OUT_VCHTYPE,VchType.STOCK_ALLOT_VCHTYPE,VchType.STOCK_INIALLOT_VCHTYPE,VchType.FRANCHINSEAPPLY_VCHTYPE,VchType.FRANCHINSERATION_VCHTYPE 
                ,VchType.FRANCHINSERATION_BACK_VCHTYPE,VchType.FRANCHINSESTOCK_VCHTYPE,VchType.FRANCHINSEOUTSTOCK_VCHTYPE, VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE
                  ,VchType.INI_GOODS_VCHTYPE, VchType.INI_STOCK_GOODS_VCHTYPE});

        }
        #endregion
        #region
        /// <summary>
        /// 生产操作类型
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool ProduceVchtype(VchType vchtype)
        {
            // Covers the three PRODUCE_ step types but not PRODUCE_VCHTYPE itself, which
            // BillProduces tests. BillProdDraws (DRAW and BACK) and BillProdFins (FINING) together
            // split exactly this set.
            return CheckExists(vchtype, new VchType[] {VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE});
        }
        #endregion
        #region 是否判断库存 加负
        /// <summary>
        /// 是否判断库存 加负
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool CheckStockNegtVchtypes(VchType vchtype)
        {
            // Holds the same 24 members as CheckSideStockNegtVchtypes, in a different order, so
            // the two always agree. A call with a single argument binds to this overload, not the
            // one below, because C# prefers a candidate that needs no default argument filled in.
            return CheckExists(vchtype, new VchType[] {  
           VchType.SALE_VCHTYPE,VchType.BUYBACK_VCHTYPE, 
            VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE, 
            VchType.PRICE_ALLOT_VCHTYPE, 
            VchType.LEND_VCHTYPE, VchType.BORROWBACK_VCHTYPE,
            VchType.GIVE_VCHTYPE, VchType.LOSE_VCHTYPE, VchType.ALLOT_VCHTYPE
            ,VchType.PRODUCE_VCHTYPE, VchType.BUYSWITCH_VCHTYPE,VchType.SALESWITCH_VCHTYPE
            ,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE, VchType.PRODUCE_DRAW_VCHTYPE
            ,VchType.VCHITEMSALE_VCHTYPE, VchType.STOCK_OUT_VCHTYPE,VchType.STOCK_ALLOT_VCHTYPE,VchType.STOCK_INIALLOT_VCHTYPE ,VchType.FRANCHINSERATION_VCHTYPE,VchType.FRANCHINSERATION_BACK_VCHTYPE ,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE}
            );
        }
        /// <summary>
        /// 是否显示的时候就验证库存超额
        /// </summary>
        /// <param name="VchType"></param>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static bool CheckStockNegtVchtypes(VchType vchtype, string gridName = "Grid")
        {
            // Reached only when gridName is passed explicitly. This first list is the
            // single-argument set minus PRODUCE_VCHTYPE, BUYSWITCH_VCHTYPE and SALESWITCH_VCHTYPE,
            // which are decided by grid below. It also drops STOCK_OUT_VCHTYPE,
            // STOCK_ALLOT_VCHTYPE, STOCK_INIALLOT_VCHTYPE and COMMISSIONOTH_FINING_BACK_VCHTYPE,
            // which return false from this overload whatever gridName is.
            if (CheckExists(vchtype, new VchType[] {  
           VchType.SALE_VCHTYPE,VchType.BUYBACK_VCHTYPE, 
            VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE, 
            VchType.PRICE_ALLOT_VCHTYPE, 
            VchType.LEND_VCHTYPE, VchType.BORROWBACK_VCHTYPE,
            VchType.GIVE_VCHTYPE, VchType.LOSE_VCHTYPE, VchType.ALLOT_VCHTYPE
            ,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE, VchType.PRODUCE_DRAW_VCHTYPE
            ,VchType.VCHITEMSALE_VCHTYPE
            ,VchType.FRANCHINSERATION_VCHTYPE,VchType.FRANCHINSERATION_BACK_VCHTYPE} ))
                return true;
            // PRODUCE_VCHTYPE and BUYSWITCH_VCHTYPE count only for the grid named Grid. String ==
            // is ordinal and case-sensitive, so "grid" or null fails. For example,
            // BUYSWITCH_VCHTYPE with Grid returns true here, and with Grid2 it falls through to
            // false.
            if (CheckExists(vchtype,new VchType[]{VchType.PRODUCE_VCHTYPE, VchType.BUYSWITCH_VCHTYPE}) && gridName == "Grid")
                return true;
            // SALESWITCH_VCHTYPE counts only for Grid2, so with Grid, or with any other string, it
            // ends at false. All three grid-dependent types are members of BillDoubleGrid.
            if (CheckExists(vchtype, new VchType[] { VchType.SALESWITCH_VCHTYPE }) && gridName == "Grid2")
                return true;
            // Any other type reaches here, and so does any of the three grid-dependent types when
            // gridName does not exactly match its required name.
            return false;
        }
        #endregion



        #region 是否需要判断库存上限告警
        /// <summary>
        /// 是,加
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool CheckStockWarnUpVchTypes(VchType vchType)
        {
            // Shares no member with CheckStockWarnDownVchTypes, so no type returns true from both
            // the upper and the lower check. BUYBACK_VCHTYPE and SALEBACK_VCHTYPE return false
            // from both.
            return CheckExists(vchType, new VchType[] {  
           VchType.BUY_VCHTYPE,VchType.RECOMMISSION_VCHTYPE});
        }

        /// <summary>
        /// 是,减
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool CheckStockWarnDownVchTypes(VchType vchType)
        {
            // VCHITEMSALE_BACK_VCHTYPE and SALESWITCH_VCHTYPE appear in neither warning list, so
            // both of these methods return false for them.
            return CheckExists(vchType, new VchType[] {  
           VchType.SALE_VCHTYPE,VchType.COMMISSION_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE});
        } 
        #endregion

        #region  计算 销售毛利额、销售毛利率 、销售净利润率的单据类型
        /// <summary>
        /// 计算 销售毛利额、销售毛利率 的单据类型
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool CheckSalePLiRePVchTypes(VchType vchType)
        {
            // CheckSalePLiCostPVchTypes and CheckSalePLiMinPVchTypes build lists with exactly
            // these seven members, so the three methods always agree. Editing one list without the
            // other two makes them diverge.
            return CheckExists(vchType, new VchType[] {  
           VchType.SALEORDER_VCHTYPE, VchType.SALE_VCHTYPE, VchType.COMMISSION_JS_VCHTYPE, VchType.LEND_SALE_VCHTYPE,VchType.SALESWITCH_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE, VchType.VCHITEMSALEORDER_VCHTYPE
               });
        }

        /// <summary>
        /// Same seven members as CheckSalePLiRePVchTypes. Because it is a separate method with its
        /// own literal, a change to either list must be copied to keep them equal.
        /// </summary>
        public static bool CheckSalePLiCostPVchTypes(VchType vchType)
        {
            return CheckExists(vchType, new VchType[] {  
           VchType.SALEORDER_VCHTYPE, VchType.SALE_VCHTYPE, VchType.COMMISSION_JS_VCHTYPE, VchType.LEND_SALE_VCHTYPE,VchType.SALESWITCH_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE, VchType.VCHITEMSALEORDER_VCHTYPE
               });
        }

        /// <summary>
        /// A third copy of the same seven members, with the same need to be kept in step with the
        /// two methods above.
        /// </summary>
        public static bool CheckSalePLiMinPVchTypes(VchType vchType)
        {
            return CheckExists(vchType, new VchType[] {  
           VchType.SALEORDER_VCHTYPE, VchType.SALE_VCHTYPE, VchType.COMMISSION_JS_VCHTYPE, VchType.LEND_SALE_VCHTYPE,VchType.SALESWITCH_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE, VchType.VCHITEMSALEORDER_VCHTYPE
               });
        }

        /// <summary>
        /// Drops SALEORDER_VCHTYPE and VCHITEMSALEORDER_VCHTYPE from the three sibling lists and
        /// adds FRANCHINSERATION_VCHTYPE. For example, SALEORDER_VCHTYPE is true in
        /// CheckSalePLiMinPVchTypes but false here.
        /// </summary>
        public static bool CheckSalePLiMinPVchTypes_3(VchType vchType)
        {
            return CheckExists(vchType, new VchType[] {  
           VchType.SALE_VCHTYPE, VchType.COMMISSION_JS_VCHTYPE, VchType.LEND_SALE_VCHTYPE, VchType.SALESWITCH_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE,VchType.FRANCHINSERATION_VCHTYPE
               });
        }
        #endregion 


        /// <summary>
        /// Shares most members with the single-argument CheckStockNegtVchtypes. It also accepts
        /// SALEORDER_VCHTYPE and VCHITEMSALEORDER_VCHTYPE, but leaves out STOCK_OUT, STOCK_ALLOT
        /// and STOCK_INIALLOT. PRICE_ALLOT_VCHTYPE and ALLOT_VCHTYPE are each listed twice, which
        /// changes no result because the scan stops at the first match.
        /// </summary>
        public static bool CheckDummyStockVchTypes(VchType vchType)
        {
            return CheckExists(vchType, new VchType[] {  
           VchType.SALE_VCHTYPE, VchType.SALESWITCH_VCHTYPE, VchType.BUYBACK_VCHTYPE, VchType.BUYSWITCH_VCHTYPE,
            VchType.LOSE_VCHTYPE, VchType.GIVE_VCHTYPE,VchType.PRODUCE_VCHTYPE,
            VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,
            VchType.LEND_VCHTYPE, VchType.BORROWBACK_VCHTYPE, 
            VchType.PRICE_ALLOT_VCHTYPE,VchType.ALLOT_VCHTYPE,VchType.PRICE_ALLOT_VCHTYPE,VchType.ALLOT_VCHTYPE ,VchType.COMMISSIONOTH_DRING_VCHTYPE
            ,VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE
            ,VchType.SALEORDER_VCHTYPE, VchType.PRODUCE_DRAW_VCHTYPE
            ,VchType.VCHITEMSALE_VCHTYPE,VchType.VCHITEMSALEORDER_VCHTYPE,VchType.FRANCHINSERATION_VCHTYPE,VchType.FRANCHINSERATION_BACK_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE
               });
        }


        #region  计算成本价、销售成本额、销售成本率
        /// <summary>
        ///  计算成本价、销售成本额、销售成本率
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool CheckCostPriceVchTypes(VchType vchType)
        {
            // Both members also pass ChekSalePLiCOSTVchtypes, which adds SALESWITCH_VCHTYPE, so
            // SALESWITCH_VCHTYPE is true there and false here.
            return CheckExists(vchType, new VchType[] {  
           VchType.SALE_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE
               });
        }

        #endregion

        /// <summary>
        /// 计算再订货价
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool CheckRePriceVchTypes(VchType vchType)
        {
            // Only BUY_VCHTYPE and BUYSWITCH_VCHTYPE; BUYBACK_VCHTYPE and BUYORDER_VCHTYPE return
            // false.
            return CheckExists(vchType, new VchType[] {  
            VchType.BUY_VCHTYPE, VchType.BUYSWITCH_VCHTYPE
               });
        }

        #region  计算低值易耗品成本价
        /// <summary>
        /// 计算低值易耗品成本价
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool CheckInputCostPriceVchTypes(VchType vchType)
        {
            // Only the two retail types pass; every BUY_ and SALE_ type returns false. It always
            // agrees with IsRetailVchtypes.
            return CheckExists(vchType, new VchType[] {  
           VchType.RETAIL_VCHTYPE,VchType.RETAILBACK_VCHTYPE
               });
        }
        #endregion

        #region  存在2种类型的折扣 根据销售类型的
        /// <summary>
        /// 根据销售类型有二种类型的折扣
        /// </summary>
        /// <param name="VchType"></param>
        /// <returns></returns>
        public static bool CheckEtypeDiscount(VchType vchType)
        {
            // Sixteen members: the DisCountVchtypes list without APPLYGOODS_VCHTYPE and the two
            // RATIONGOODS types, plus FRANCHINSERATION_VCHTYPE and FRANCHINSERATION_BACK_VCHTYPE.
            return CheckExists(vchType, new VchType[] {  
            VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE, VchType.VCHITEMSALE_BACK_VCHTYPE, VchType.BUYBACK_VCHTYPE, VchType.SALEBACK_VCHTYPE, VchType.BUYSWITCH_VCHTYPE, VchType.SALESWITCH_VCHTYPE, 
                VchType.SALEORDER_VCHTYPE,VchType.VCHITEMSALEORDER_VCHTYPE, VchType.BUYORDER_VCHTYPE, VchType.BORROW_BUY_VCHTYPE, VchType.LEND_SALE_VCHTYPE,VchType.PRICE_ALLOT_VCHTYPE,VchType.FRANCHINSERATION_VCHTYPE,VchType.FRANCHINSERATION_BACK_VCHTYPE});
        }
        #endregion

        #region    单据的默认的Ktype带出的仓库
        /// <summary>
        /// 单据的默认的Ktype带出的仓库
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool DefKtypeVchtypes(VchType vchtype)
        {
            // The only list that holds both retail types together with the four STOCK_ types. It
            // is a superset of DefVchVchtypes, so a true there always means a true here.
            return CheckExists(vchtype, new VchType[] {   VchType.REQUISITION_VCHTYPE, VchType.BUYORDER_VCHTYPE,
            VchType.BUY_VCHTYPE,VchType.BUYBACK_VCHTYPE,VchType.BUYSWITCH_VCHTYPE,
            VchType.SALEORDER_VCHTYPE,VchType.SALE_VCHTYPE,VchType.SALEBACK_VCHTYPE,VchType.SALESWITCH_VCHTYPE,
            VchType.LOSE_VCHTYPE,VchType.GET_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE,VchType.CHANGE_PRICE_VCHTYPE,
            VchType.RECOMMISSION_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,VchType.COMMISSION_VCHTYPE,VchType.COMMISSION_BACK_VCHTYPE,
            VchType.BORROW_VCHTYPE,VchType.BORROWBACK_VCHTYPE,VchType.LEND_VCHTYPE, VchType.LENDBACK_VCHTYPE,VchType.PRICE_ALLOT_VCHTYPE,
            VchType.PRODUCE_VCHTYPE,VchType.RETAIL_VCHTYPE,VchType.RETAILBACK_VCHTYPE
        ,VchType.COMMISSION_R_VCHTYPE,VchType.COMMISSION_P_VCHTYPE,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE
        ,VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE,VchType.APPLYGOODS_VCHTYPE,
         VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE,VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE
        ,VchType.ALLOT_VCHTYPE,VchType.VCHITEMSALEORDER_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE,VchType.VCHITEMSALE_BACK_VCHTYPE,
            VchType.STOCK_IN_VCHTYPE,VchType.STOCK_OUT_VCHTYPE,VchType.STOCK_ALLOT_VCHTYPE,VchType.STOCK_INIALLOT_VCHTYPE});
        }
        #endregion
        #region 票据采购
        /// <summary>
        /// 票据采购
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillBuys(VchType vchtype)
        {
            // A one-member list, so the call reduces to one equality test. BuyDDOrderVchtypes
            // holds the same single type, so the two always agree.
            return CheckExists(vchtype, new VchType[] { 
            VchType.BUY_VCHTYPE
        });
        }
        #endregion

        #region 票据采购
        /// <summary>
        /// 票据采购
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillApplys(VchType vchtype)
        {
            // Only APPLYGOODS_VCHTYPE; BUY_VCHTYPE returns false here and is tested by BillBuys.
            return CheckExists(vchtype, new VchType[] { 
            VchType.APPLYGOODS_VCHTYPE
        });
        }
        #endregion

        #region 票据价格调整
        /// <summary>
        /// 票据价格调整
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillChanges(VchType vchtype)
        {
            // The two TwoStocksVchtypes members plus CHANGE_PRICE_VCHTYPE.
            return CheckExists(vchtype, new VchType[] { 
             VchType.PRICE_ALLOT_VCHTYPE, VchType.ALLOT_VCHTYPE, VchType.CHANGE_PRICE_VCHTYPE
        });
        }
        #endregion

        #region  佣金操作+ 委外
        /// <summary>
        /// 票据佣金操作
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillComOths(VchType vchtype)
        {
            // COMMISSIONOTH_FINING_VCHTYPE is tested by BillComFins instead.
            // COMMISSIONOTH_FINING_BACK_VCHTYPE is in neither of the two methods.
            return CheckExists(vchtype, new VchType[] { 
        VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE});
        }
        #endregion

        #region  佣金操作+深加工
        /// <summary>
        /// 票据佣金操作
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillComFins(VchType vchtype)
        {
            // One member. Together with BillComOths it covers three of the four COMMISSIONOTH_
            // types that GoodsVchtypes names.
            return CheckExists(vchtype, new VchType[] { 
            VchType.COMMISSIONOTH_FINING_VCHTYPE});
        }
        #endregion

        #region  月报表
        /// <summary>
        /// 月报表
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillCounts(VchType vchtype)
        {
            // Only COUNT_VCHTYPE, which IsMoneyVchtypes accepts but BillExpenses does not.
            return CheckExists(vchtype, new VchType[] { 
            VchType.COUNT_VCHTYPE});
        }
        #endregion

        #region 票据收支
        /// <summary>
        /// 票据收支
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillExpenses(VchType vchtype)
        {
            // Leaves out PROFIT_GET_VCHTYPE, PROFIT_RETURN_VCHTYPE and COUNT_VCHTYPE.
            // BillUseFctypes accepts only six of these eighteen types, so MONEY_ADD_VCHTYPE is
            // true here and false there.
            return CheckExists(vchtype, new VchType[] { 
            VchType.GATHERING_VCHTYPE, VchType.PAYMENT_VCHTYPE, VchType.EXPENSE_VCHTYPE, VchType.COMMISSIONOTH_EXPENSE_VCHTYPE
                , VchType.CASH_EXPENSE_VCHTYPE, VchType.OTHER_INCOME_VCHTYPE, VchType.MONEY_CHANGE_VCHTYPE, VchType.FIXED_BUY_VCHTYPE
                ,VchType.FIXED_SALE_VCHTYPE,VchType.FIXED_DEPRECIATION_VCHTYPE ,VchType.EXPENSE_HAPPEN_VCHTYPE, VchType.EXPENSE_ALLOCATE_VCHTYPE
      , VchType.GETMONEY_REDUCE_VCHTYPE ,
                VchType.GETMONEY_ADD_VCHTYPE , VchType.PUTMONEY_ADD_VCHTYPE, VchType.PUTMONEY_REDUCE_VCHTYPE,  VchType.MONEY_REDUCE_VCHTYPE,VchType.MONEY_ADD_VCHTYPE});
        }
        #endregion

        #region 票据借货
        /// <summary>
        /// 票据借货
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillLends(VchType vchtype)
        {
            // Besides the four BORROW and LEND base and BACK types, this accepts GIVE, GIVEME,
            // LOSE, GET and the PRICE and R/P commission types. BORROW_BUY_VCHTYPE and
            // LEND_SALE_VCHTYPE return false here; BillSales accepts both.
            return CheckExists(vchtype, new VchType[] { 
            VchType.LEND_VCHTYPE, VchType.BORROW_VCHTYPE, VchType.LENDBACK_VCHTYPE, VchType.BORROWBACK_VCHTYPE, VchType.GIVEME_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.LOSE_VCHTYPE,VchType.GET_VCHTYPE,VchType.COMMISSION_PRICE_VCHTYPE,VchType.RECOMMISSION_PRICE_VCHTYPE,VchType.COMMISSION_R_VCHTYPE,VchType.COMMISSION_P_VCHTYPE
        });
        }
        #endregion

        #region  零售+ 批发
        /// <summary>
        /// 零售
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillMones(VchType vchtype)
        {
            // The same pair as IsRetailVchtypes, so the two always agree.
            return CheckExists(vchtype, new VchType[] { 
            VchType.RETAIL_VCHTYPE, VchType.RETAILBACK_VCHTYPE
            });
        }
        #endregion 

        #region 票据订单
        /// <summary>
        /// 票据订单
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillOrders(VchType vchtype)
        {
            // The same two members as OrderVchtypes.
            return CheckExists(vchtype, new VchType[] { 
            VchType.SALEORDER_VCHTYPE, VchType.BUYORDER_VCHTYPE
        });
        }
        #endregion

        #region 票据生产
        /// <summary>
        /// 票据生产
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillProdFins(VchType vchtype)
        {
            // One member; ProduceVchtype shows how the three PRODUCE_ step types are split between
            // this method and BillProdDraws.
            return CheckExists(vchtype, new VchType[] { 
            VchType.PRODUCE_FINING_VCHTYPE});
        }
        #endregion

        #region 票据生产+委外
        /// <summary>
        /// 票据生产
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillProdDraws(VchType vchtype)
        {
            // The two PRODUCE_ step types that BillProdFins does not test; PRODUCE_VCHTYPE returns
            // false.
            return CheckExists(vchtype, new VchType[] { 
            VchType.PRODUCE_DRAW_VCHTYPE,VchType.PRODUCE_BACK_VCHTYPE});
        }
        #endregion

        #region 票据配货
        /// <summary>
        /// 票据配货
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillRations(VchType vchtype)
        {
            // Only the two RATIONGOODS types; the FRANCHINSERATION types are different values and
            // return false.
            return CheckExists(vchtype, new VchType[] { 
            VchType.RATIONGOODS_VCHTYPE,VchType.RATIONGOODS_BACK_VCHTYPE
        });
        }

        #endregion
        #region 票据生产
        /// <summary>
        /// 票据生产
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillProduces(VchType vchtype)
        {
            // Only PRODUCE_VCHTYPE; PRODUCE_DRAW, PRODUCE_BACK and PRODUCE_FINING return false
            // here.
            return CheckExists(vchtype, new VchType[] { 
            VchType.PRODUCE_VCHTYPE});
        }
        #endregion
        #region  票据销售
        /// <summary>
        /// 销售
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillSales(VchType vchtype)
        {
            // Goes beyond the SALE_ types: it also accepts BUYBACK_VCHTYPE, BORROW_BUY_VCHTYPE,
            // RECOMMISSION_VCHTYPE and RECOMMISSION_JS_VCHTYPE. It does not accept
            // SALESWITCH_VCHTYPE, which BillSwitchs tests, or SALEORDER_VCHTYPE, which BillOrders
            // tests.
            return CheckExists(vchtype, new VchType[] {  VchType.SALE_VCHTYPE,VchType.SALEBACK_VCHTYPE,
                                                          VchType.BUYBACK_VCHTYPE,
                                                 VchType.COMMISSION_VCHTYPE,VchType.COMMISSION_BACK_VCHTYPE,
                                                 VchType.RECOMMISSION_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,
                                                 VchType.COMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,
                                                 VchType.LEND_SALE_VCHTYPE,VchType.BORROW_BUY_VCHTYPE ,VchType.VCHITEMSALE_VCHTYPE, VchType.VCHITEMSALE_BACK_VCHTYPE 
            });
        }
        #endregion

        #region 票据调拨
        /// <summary>
        /// 票据调拨
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillSwitchs(VchType vchtype)
        {
            // The two SWITCH types; both also pass BillDoubleGrid.
            return CheckExists(vchtype, new VchType[] { 
            VchType.SALESWITCH_VCHTYPE,VchType.BUYSWITCH_VCHTYPE
        });
        }
        #endregion

        #region 票据询偿价
        /// <summary>
        /// 票据询偿价
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillAskQuotes(VchType vchtype)
        {
            // Both members also pass NoDraftVchTypes and BillUseFctypes, and no other predicate
            // here accepts them.
            return CheckExists(vchtype, new VchType[] { 
            VchType.VCHASK_VCHTYPE,VchType.VCHQUOTE_VCHTYPE
        });
        }
        #endregion
        #region 票据双表格的票据类型
        /// <summary>
        /// Five types. PRODUCE_VCHTYPE, BUYSWITCH_VCHTYPE and SALESWITCH_VCHTYPE are the three
        /// whose result in the two-argument CheckStockNegtVchtypes depends on gridName.
        /// </summary>
        public static bool BillDoubleGrid(VchType vchtype)
        {
            return CheckExists(vchtype, new VchType[] { 
            VchType.SALESWITCH_VCHTYPE,VchType.BUYSWITCH_VCHTYPE,VchType.PRODUCE_VCHTYPE,VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE}
            );
        }
        #endregion
        #region 是否为项目单据
        /// <summary>
        /// 是否为项目单据
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool IsItemBill(VchType vchtype)
        {
            // VCHITEMSALEORDER_VCHTYPE passes here but fails both GatheringVchtypes and
            // CheckAllocationVchtypes, which accept only the other two VCHITEMSALE types.
            return CheckExists(vchtype, new VchType[] { 
            VchType.VCHITEMSALE_VCHTYPE, VchType.VCHITEMSALE_BACK_VCHTYPE, VchType.VCHITEMSALEORDER_VCHTYPE
            });
        }
        #endregion

        #region 实物仓库的单据类型

        /// <summary>
        ///  实物仓库的单据类型，进出领调单
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool PhysicalStocksVchtypes(VchType vchtype)
        {
            // NoDraftVchTypes calls this as its second test, so these four types make that method
            // return true.
            return CheckExists(vchtype, new VchType[] { 
            VchType.STOCK_IN_VCHTYPE, VchType.STOCK_OUT_VCHTYPE, VchType.STOCK_ALLOT_VCHTYPE, VchType.STOCK_INIALLOT_VCHTYPE
            });

        }

        #endregion 

        #region 存在下单时间的单据类型

        /// <summary>
        ///  购进单据，包括单据 日期
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BuyDDOrderVchtypes(VchType vchtype)
        {
            // One type. Together with SaleDDOrderVchtypes it gives exactly the set of
            // CheckCQDDOrderVchtypes.
            return CheckExists(vchtype, new VchType[] { 
            VchType.BUY_VCHTYPE
            });

        }

        /// <summary>
        ///  销售单据，包括单据 、生产订单日期
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool SaleDDOrderVchtypes(VchType vchtype)
        {
            // SALE_VCHTYPE and VCHITEMSALE_VCHTYPE; the BACK and order variants return false.
            return CheckExists(vchtype, new VchType[] { 
            VchType.SALE_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE
            });

        }


        /// <summary>
        /// 核对 单据的结算日期和成品日期必须是这3类型的时间之内
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool CheckCQDDOrderVchtypes(VchType vchtype)
        {
            // The union of the BuyDDOrderVchtypes and SaleDDOrderVchtypes members, written out as
            // its own list. For BUY_VCHTYPE, BuyDDOrderVchtypes and this method return true and
            // SaleDDOrderVchtypes returns false.
            return CheckExists(vchtype, new VchType[] { 
            VchType.BUY_VCHTYPE, VchType.SALE_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE
            });

        }
        #endregion

        #region 存在授权号的单据类型

        /// <summary>
        ///  存在授权号的单据类型
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool CheckAllocationVchtypes(VchType vchtype)
        {
            // Accepts COMMISSION_JS_VCHTYPE but not RECOMMISSION_JS_VCHTYPE, and LEND_SALE_VCHTYPE
            // but not BORROW_BUY_VCHTYPE. No BUY_ type is listed.
            return CheckExists(vchtype, new VchType[] { 
            VchType.SALE_VCHTYPE, VchType.SALEBACK_VCHTYPE,VchType.SALESWITCH_VCHTYPE,
            VchType.COMMISSION_JS_VCHTYPE, VchType.LEND_SALE_VCHTYPE, VchType.VCHITEMSALE_BACK_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE
            });

        }

        #endregion 

        /// <summary>
        /// VIP支持多付款方式的单据类型
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool VipMultPayVchtypes(VchType vchtype)
        {
            // Unlike GatheringVchtypes, this rejects SALESWITCH_VCHTYPE and both VCHITEMSALE types
            // but accepts the two retail types.
            return CheckExists(vchtype, new VchType[] {  
               VchType.SALE_VCHTYPE, VchType.SALEBACK_VCHTYPE,VchType.RETAIL_VCHTYPE,
        VchType.RETAILBACK_VCHTYPE});

        }



        #region 这些操作类型不允许编辑交易类型
        /// <summary>
        ///这些操作类型不允许编辑交易类型
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool NoKwTypeVchtypes(VchType vchtype)
        {
            // PROFIT_GET_VCHTYPE and PROFIT_RETURN_VCHTYPE are the only money types here. The
            // other members are JS, PRICE and R/P commission types, CHANGE_PRICE_VCHTYPE, or the
            // BORROW_BUY/LEND_SALE pair.
            return CheckExists(vchtype, new VchType[] {  VchType.CHANGE_PRICE_VCHTYPE, VchType.COMMISSION_PRICE_VCHTYPE, 
            VchType.RECOMMISSION_PRICE_VCHTYPE,VchType.COMMISSION_R_VCHTYPE,VchType.COMMISSION_P_VCHTYPE ,VchType.COMMISSION_JS_VCHTYPE
            ,VchType.RECOMMISSION_JS_VCHTYPE
            ,VchType.BORROW_BUY_VCHTYPE, VchType.LEND_SALE_VCHTYPE
            ,VchType.PROFIT_GET_VCHTYPE, VchType.PROFIT_RETURN_VCHTYPE});

        }
        #endregion

        #region//库位功能要用到的单据
        /// <summary>
        /// 库位功能要用到的单据
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool StockLocationVchtypes(VchType vchtype)
        {
            // Accepts RETAIL_VCHTYPE but not RETAILBACK_VCHTYPE, and includes VCHDIST_VCHTYPE, all
            // four FRANCHINSE stock and ration types, and the four STOCK_ types.
            // REQUISITION_VCHTYPE returns false.
            return CheckExists(vchtype, new VchType[] {
               VchType.BUYORDER_VCHTYPE,VchType.BUY_VCHTYPE,VchType.BUYBACK_VCHTYPE, VchType.BUYSWITCH_VCHTYPE,
               VchType.SALEORDER_VCHTYPE,VchType.SALE_VCHTYPE,VchType.SALEBACK_VCHTYPE, VchType.SALESWITCH_VCHTYPE,
                VchType.LOSE_VCHTYPE,VchType.GET_VCHTYPE,VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE,
                VchType.PRODUCE_VCHTYPE,VchType.RECOMMISSION_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE,
                VchType.COMMISSION_VCHTYPE, VchType.COMMISSION_BACK_VCHTYPE,VchType.BORROW_VCHTYPE,
                VchType.BORROWBACK_VCHTYPE,VchType.LEND_VCHTYPE, VchType.LENDBACK_VCHTYPE,
                VchType.COMMISSIONOTH_DRING_VCHTYPE, VchType.COMMISSIONOTH_BACK_VCHTYPE,VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE              
               ,VchType.VCHITEMSALE_VCHTYPE,VchType.VCHITEMSALEORDER_VCHTYPE,VchType.VCHITEMSALE_BACK_VCHTYPE,VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE
               ,VchType.ALLOT_VCHTYPE,VchType.PRICE_ALLOT_VCHTYPE,VchType.VCHDIST_VCHTYPE,
               VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE,VchType.FRANCHINSERATION_VCHTYPE,VchType.FRANCHINSERATION_BACK_VCHTYPE,VchType.FRANCHINSESTOCK_VCHTYPE,VchType.FRANCHINSEOUTSTOCK_VCHTYPE,
               VchType.STOCK_IN_VCHTYPE, VchType.STOCK_OUT_VCHTYPE, VchType.STOCK_INIALLOT_VCHTYPE, VchType.STOCK_ALLOT_VCHTYPE, VchType.RETAIL_VCHTYPE  });
        }

        /// <summary>
        /// 加盟商适用票据类型
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool FranchinseVchtypes(VchType vchtype)
        {
            // Three types; FRANCHINSEOUTSTOCK_VCHTYPE and FRANCHINSEAPPLY_VCHTYPE return false
            // here, although each appears in other lists of this class.
            return CheckExists(vchtype, new VchType[] {
               VchType.FRANCHINSERATION_VCHTYPE,VchType.FRANCHINSERATION_BACK_VCHTYPE,VchType.FRANCHINSESTOCK_VCHTYPE});
        }
        #endregion

        #region//加盟商，是否判断库存 加负
        /// <summary>
        /// 加盟商，是否判断库存 加负
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool CheckSideStockNegtVchtypes(VchType vchtype)
        { 
  // Member for member this is the single-argument CheckStockNegtVchtypes set, only reordered, so
  // for example STOCK_OUT_VCHTYPE is true in both. A change meant for one of them must be made in
  // both to keep them equal.
  return CheckExists(vchtype, new VchType[] {  
           VchType.SALE_VCHTYPE,VchType.BUYBACK_VCHTYPE, 
            VchType.COMMISSION_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE, 
            VchType.PRICE_ALLOT_VCHTYPE, 
            VchType.LEND_VCHTYPE, VchType.BORROWBACK_VCHTYPE,
            VchType.GIVE_VCHTYPE, VchType.LOSE_VCHTYPE, VchType.ALLOT_VCHTYPE
            ,VchType.PRODUCE_VCHTYPE, VchType.BUYSWITCH_VCHTYPE,VchType.SALESWITCH_VCHTYPE
            ,VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE,VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE, VchType.PRODUCE_DRAW_VCHTYPE
            ,VchType.VCHITEMSALE_VCHTYPE, VchType.STOCK_OUT_VCHTYPE,VchType.STOCK_ALLOT_VCHTYPE,VchType.STOCK_INIALLOT_VCHTYPE 
                ,VchType.FRANCHINSERATION_VCHTYPE,VchType.FRANCHINSERATION_BACK_VCHTYPE }); 
        }

        #endregion

        #region//成本

        /// <summary>
        /// Only the two COSTSAPPORTION types. Both also pass AllVchtypes, AllAuditVchtypes and
        /// SelectBtnVchtypes.
        /// </summary>
        public static bool BillCostsApportion(VchType vchtype)
        {
            return CheckExists(vchtype, new VchType[] {VchType.BUYCOSTSAPPORTION_VCHTYPE,VchType.SALECOSTSAPPORTION_VCHTYPE});
        }

        #endregion       

        /// <summary>
        /// 客户端工具栏SelectBtn操作界面
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool SelectBtnVchtypes(VchType vchtype)
        { 
            // Lists SALESWITCH_VCHTYPE but not BUYSWITCH_VCHTYPE, and BORROWBACK_VCHTYPE and
            // LENDBACK_VCHTYPE but not BORROW_VCHTYPE or LEND_VCHTYPE, so paired types answer
            // differently here. Both COST_DISTRIBUTE types are accepted.
            return CheckExists(vchtype, new VchType[] {  
                VchType.BUYORDER_VCHTYPE,VchType.BUY_VCHTYPE, VchType.BUYBACK_VCHTYPE,VchType.BUYCOSTSAPPORTION_VCHTYPE,
                VchType.SALEORDER_VCHTYPE,VchType.SALE_VCHTYPE, VchType.SALEBACK_VCHTYPE,VchType.SALESWITCH_VCHTYPE,VchType.SALECOSTSAPPORTION_VCHTYPE,
                VchType.LOSE_VCHTYPE,VchType.GET_VCHTYPE, VchType.GIVE_VCHTYPE,VchType.GIVEME_VCHTYPE, VchType.ALLOT_VCHTYPE,VchType.PRICE_ALLOT_VCHTYPE,
                VchType.RECOMMISSION_VCHTYPE,VchType.RECOMMISSION_JS_VCHTYPE,VchType.RECOMMISSION_BACK_VCHTYPE, VchType.COMMISSION_VCHTYPE, VchType.COMMISSION_BACK_VCHTYPE,VchType.COMMISSION_JS_VCHTYPE,
                VchType.BORROWBACK_VCHTYPE,VchType.BORROW_BUY_VCHTYPE, VchType.LENDBACK_VCHTYPE,VchType.LEND_SALE_VCHTYPE,
                VchType.COMMISSIONOTH_DRING_VCHTYPE,VchType.COMMISSIONOTH_BACK_VCHTYPE,VchType.COMMISSIONOTH_FINING_VCHTYPE,VchType.COMMISSIONOTH_FINING_BACK_VCHTYPE,VchType.COMMISSIONOTH_COST_DISTRIBUTE,
                VchType.PRODUCE_DRAW_VCHTYPE, VchType.PRODUCE_BACK_VCHTYPE, VchType.PRODUCE_FINING_VCHTYPE,VchType.PRODUCE_COST_DISTRIBUTE,VchType.APPLYGOODS_VCHTYPE,
               VchType.RATIONGOODS_VCHTYPE, VchType.RATIONGOODS_BACK_VCHTYPE,VchType.VCHITEMSALE_VCHTYPE, VchType.VCHITEMSALE_BACK_VCHTYPE
            });
        }

        #region 无单据明细
        /// <summary>
        /// 无单据明细
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static bool NoDraftVchTypes(VchType vchtype)
        {
            // ORs three tests from left to right with short-circuit evaluation. BUYORDER_VCHTYPE
            // stops at OrderVchtypes, STOCK_IN_VCHTYPE at PhysicalStocksVchtypes and
            // REQUISITION_VCHTYPE at the inline list, while SALE_VCHTYPE runs all three and
            // returns false. The order only changes how many arrays get built; editing either
            // called predicate changes this result too.
            return OrderVchtypes(vchtype) || PhysicalStocksVchtypes(vchtype) || CheckExists(vchtype,new VchType[]{VchType.VCHASK_VCHTYPE,VchType.VCHQUOTE_VCHTYPE,VchType.APPLYGOODS_VCHTYPE,
            VchType.INVOICEBUY_VCHTYPE, VchType.INVOICESALE_VCHTYPE,VchType.VCHDIST_VCHTYPE,
            VchType.FRANCHINSESTOCK_VCHTYPE,VchType.FRANCHINSEOUTSTOCK_VCHTYPE,VchType.FRANCHINSEAPPLY_VCHTYPE,VchType.VCHITEMSALEORDER_VCHTYPE, VchType.REQUISITION_VCHTYPE});
        }

      #endregion

        #region 票据使用统一价格方案

        /// <summary>
        /// 票据使用统一价格方案
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool BillUseFctypes(VchType vchtype)
        {
            // Accepts VCHASK_VCHTYPE, VCHQUOTE_VCHTYPE, both orders, the BUY and SALE base, BACK
            // and SWITCH types, and six money types. REQUISITION_VCHTYPE and the other money
            // types, such as MONEY_ADD_VCHTYPE, return false.
            return CheckExists(vchtype, new VchType[] {VchType.VCHASK_VCHTYPE,VchType.BUYORDER_VCHTYPE,VchType.BUY_VCHTYPE,VchType.BUYBACK_VCHTYPE,VchType.BUYSWITCH_VCHTYPE,
                     VchType.VCHQUOTE_VCHTYPE,VchType.SALEORDER_VCHTYPE,VchType.SALE_VCHTYPE,VchType.SALEBACK_VCHTYPE,VchType.SALESWITCH_VCHTYPE,
                    VchType.PAYMENT_VCHTYPE,VchType.GATHERING_VCHTYPE,VchType.CASH_EXPENSE_VCHTYPE,VchType.EXPENSE_VCHTYPE,VchType.OTHER_INCOME_VCHTYPE,VchType.MONEY_CHANGE_VCHTYPE});
            
        }

        #endregion 
        #region//计算 销售毛利额、销售毛利率的仓库操作类型

        /// <summary>
        /// CheckCostPriceVchTypes is this list without SALESWITCH_VCHTYPE. The CheckSalePLi family
        /// adds both order types, COMMISSION_JS_VCHTYPE and LEND_SALE_VCHTYPE to these three.
        /// </summary>
        public static bool ChekSalePLiCOSTVchtypes(VchType vchtype)
        {
            return CheckExists(vchtype, new VchType[] {  
          VchType.SALE_VCHTYPE,VchType.SALESWITCH_VCHTYPE, VchType.VCHITEMSALE_VCHTYPE});
        }
        #endregion
        #region 初始商品 INI_GOODS
        /// <summary>
        /// 初始商品相关单据
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool IniGoodsVchtypes(VchType vchtype)
        {
          // Superset of InitialBillVchtypes: the same five INI_ types plus INI_GOODS_VCHTYPE and
          // INI_STOCK_GOODS_VCHTYPE. So INI_GOODS_VCHTYPE is true here and false there.
          return  CheckExists(vchtype, new VchType[] { VchType.INI_GOODS_VCHTYPE,VchType.INI_COMMISSION_VCHTYPE,VchType.INI_COMOTH_VCHTYPE,VchType.INI_LENDBORROW_IN_VCHTYPE
                    ,VchType.INI_LENDBORROW_OUT_VCHTYPE,VchType.INI_RECOMMISSION_VCHTYPE,VchType.INI_STOCK_GOODS_VCHTYPE});
        }

        #endregion

        #region 期初单据 INITIAL BILL
        /// <summary>
        /// 期初单据相关单据
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static bool InitialBillVchtypes(VchType vchtype)
        {
            // None of these five INI_ types appears in any list outside this method and
            // IniGoodsVchtypes, so for these values every other predicate returns false.
            return CheckExists(vchtype, new VchType[] { VchType.INI_LENDBORROW_IN_VCHTYPE,VchType.INI_LENDBORROW_OUT_VCHTYPE,
                VchType.INI_COMMISSION_VCHTYPE,VchType.INI_RECOMMISSION_VCHTYPE,VchType.INI_COMOTH_VCHTYPE});

        } 
        #endregion
    }
}
