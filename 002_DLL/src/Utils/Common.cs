using Carpa.Web.Ajax;
using System.Web;
using System.Data.SqlClient;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using DAL;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

namespace DLL.Utils
{
    #region 【错误码枚举】
    /// <summary>
    /// 错误码枚举
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// 系统错误
        /// </summary>
        SYSERROR = -1,
        /// <summary>
        /// 普通错误（无原因）
        /// </summary>
        ERROR = -10000,
        /// <summary>
        /// 成功
        /// </summary>
        SUCCESS = 0,
        /// <summary>
        /// 空结果
        /// </summary>
        EMPTYRESULT = 0,
        /// <summary>
        /// 参数错误
        /// </summary>
        PARAMERROR = 2,
        /// <summary>
        /// 无效的操作
        /// </summary>
        InvalidOperation = 3,
        /// <summary>
        /// 无数据
        /// </summary>
        NODATA = 4,
        /// <summary>
        /// 无效的账单
        /// </summary>
        NOBILL = 5,
        /// <summary>
        /// 数据过大
        /// </summary>
        TooMutchData = 6,
        /// <summary>
        /// SQL执行错误
        /// </summary>
        SQLRUNERROR = 500,
        /// <summary>
        /// JSON错误
        /// </summary>
        JSONERROR=555,
        /// <summary>
        /// pos机已存在
        /// </summary>
        POSEXIST = 10001,
        /// <summary>
        /// 客户不存在
        /// </summary>
        BTYPENOTEXIST = 10002,
        /// <summary>
        /// 员工不存在
        /// </summary>
        ETYPENOTEXIST = 10003,
        /// <summary>
        /// 仓库不存在
        /// </summary>
        KTYPENOTEXIST = 10004,
        /// <summary>
        /// 账单保存失败
        /// </summary>
        BILLSAVEFAILED = 10005,
        /// <summary>
        /// Codes from 10001 upward are business-rule failures, kept apart from the low general
        /// codes and the 500-range technical ones. Values are explicit, so a new entry needs an
        /// unused number, never a renumbering.
        /// </summary>
        TradeInvalid = 10006,//交易无效
        /// <summary>
        /// Reports that a day's cash trading went over its limit. The limit itself is not held in
        /// this enum.
        /// </summary>
        CashMaxError = 10007,//日现金交易超出最大限制
        NoPower = 10008,//没有权限
        SoftOutDate = 10009,//软件过期
        /// <summary>
        /// Last of the business-rule codes. Continue from 10011 for a new one so no existing value
        /// is reused.
        /// </summary>
        AceeptOver = 10010, //受理超限
        /// <summary>
        /// 开始时间大于结束时间
        /// </summary>
        时间大于当前时间 = 10011,
        /// <summary>
        /// 时间格式错误
        /// </summary>
        时间转换失败 = 10012
    }
    #endregion

    #region 【单据类型枚举】
    /// <summary>
    /// 单据类型枚举
    /// </summary>
    [WebType]
    public enum VchType
    {
        /// <summary>
        /// 销售单
        /// </summary>
        SALE_VCHTYPE = 11,
        /// <summary>
        /// 销售退货单
        /// </summary>
        SALEBACK_VCHTYPE = 45,
        /// <summary>
        /// 以旧换新单(销货)
        /// </summary>
        SALESWITCH_VCHTYPE = 142,
        /// <summary>
        /// 销售订单
        /// </summary>
        SALEORDER_VCHTYPE = 8,
        /// <summary>
        /// 采购单
        /// </summary>
        BUY_VCHTYPE = 34,
        /// <summary>
        /// 采购退货单
        /// </summary>
        BUYBACK_VCHTYPE = 6,
        /// <summary>
        /// 以旧换新单(进货)
        /// </summary>
        BUYSWITCH_VCHTYPE = 143,
        /// <summary>
        /// 采购订单
        /// </summary>
        BUYORDER_VCHTYPE = 7,
        /// <summary>
        /// 加工单
        /// </summary>
        PRODUCE_VCHTYPE = 16,
        /// <summary>
        /// 领用单
        /// </summary>
        GIVE_VCHTYPE = 139,
        /// <summary>
        /// 领料单
        /// </summary>
        GIVEME_VCHTYPE = 126,
        /// <summary>
        /// 出库单(损坏报损)
        /// </summary>
        LOSE_VCHTYPE = 9,
        /// <summary>
        /// 入库单
        /// </summary>
        GET_VCHTYPE = 14,
        /// <summary>
        /// 零售开单
        /// </summary>
        RETAIL_VCHTYPE = 12,
        /// <summary>
        /// 零售退单
        /// </summary>
        RETAILBACK_VCHTYPE = 13,
        /// <summary>
        /// 借货出库单
        /// </summary>
        LEND_SALE_VCHTYPE = 89,
        /// <summary>
        /// 借货入库出库
        /// </summary>
        BORROW_BUY_VCHTYPE = 73,
        /// <summary>
        /// 调整单价
        /// </summary>
        CHANGE_PRICE_VCHTYPE = 57,
        /// <summary>
        /// 库存调整
        /// </summary>
        ALLOT_VCHTYPE = 17,
        /// <summary>
        /// 变价调拨
        /// </summary>
        PRICE_ALLOT_VCHTYPE = 21,
        /// <summary>
        /// 调整佣金(销货)
        /// </summary>
        COMMISSION_R_VCHTYPE = 100,
        /// <summary>
        /// 调整佣金(进货)
        /// </summary>
        COMMISSION_P_VCHTYPE = 101,
        /// <summary>
        /// 借货出库
        /// </summary>
        LEND_VCHTYPE = 87,
        /// <summary>
        /// 借货入库
        /// </summary>
        BORROW_VCHTYPE = 71,
        /// <summary>
        /// 借货退回(销货)
        /// </summary>
        LENDBACK_VCHTYPE = 88,
        /// <summary>
        /// 借货退回(进货)
        /// </summary>
        BORROWBACK_VCHTYPE = 72,
        /// <summary>
        /// 发货单
        /// </summary>
        SEND_GOODS_VCHTYPE = 119,
        /// <summary>
        /// 到货单
        /// </summary>
        GET_GOODS_VCHTYPE = 120,
        /// <summary>
        /// 组装单
        /// </summary>
        INLIB_VCHTYPE = 140,
        /// <summary>
        /// 拆卸单
        /// </summary>
        OUTLIB_VCHTYPE = 141,
        /// <summary>
        /// 非现金费用单
        /// </summary>
        EXPENSE_VCHTYPE = 36,
        /// <summary>
        /// 现金费用单
        /// </summary>
        CASH_EXPENSE_VCHTYPE = 35,
        /// <summary>
        /// 其他收入开单
        /// </summary>
        OTHER_INCOME_VCHTYPE = 93,
        /// <summary>
        /// 现金转银行
        /// </summary>
        MONEY_CHANGE_VCHTYPE = 77,
        /// <summary>
        /// 收款单
        /// </summary>
        GATHERING_VCHTYPE = 4,
        /// <summary>
        /// 付款单
        /// </summary>
        PAYMENT_VCHTYPE = 66,
        /// <summary>
        /// 固定资产购置
        /// </summary>
        FIXED_BUY_VCHTYPE = 84,
        /// <summary>
        /// 资产处置
        /// </summary>
        FIXED_SALE_VCHTYPE = 85,
        /// <summary>
        /// 计提折旧
        /// </summary>
        FIXED_DEPRECIATION_VCHTYPE = 78,//折旧单
        /// <summary>
        /// 费用发生单
        /// </summary>
        EXPENSE_HAPPEN_VCHTYPE = 5,
        /// <summary>
        /// 费用分摊单
        /// </summary>
        EXPENSE_ALLOCATE_VCHTYPE = 10,
        /// <summary>
        /// 银行取款(减少)
        /// </summary>
        GETMONEY_REDUCE_VCHTYPE = 115,
        /// <summary>
        /// 银行取款(增加)
        /// </summary>
        GETMONEY_ADD_VCHTYPE = 116,
        /// <summary>
        /// 银行存款(增加)
        /// </summary>
        PUTMONEY_ADD_VCHTYPE = 128,
        /// <summary>
        /// 银行存款(减少)
        /// </summary>
        PUTMONEY_REDUCE_VCHTYPE = 129,
        /// <summary>
        /// 减少账户资金单
        /// </summary>
        MONEY_REDUCE_VCHTYPE = 130,
        /// <summary>
        /// 增加账户资金单
        /// </summary>
        MONEY_ADD_VCHTYPE = 131,
        /// <summary>
        /// 发货单(物流)
        /// </summary>
        SENDGOODS_VCHTYPE = 23,
        /// <summary>
        /// 发货单结算单(物流)
        /// </summary>
        SENDGOODS_JS_VCHTYPE = 24,
        /// <summary>
        /// 结算单(物流)
        /// </summary>
        COMMISSION_VCHTYPE = 25,
        /// <summary>
        /// 结算单结算单(物流)
        /// </summary>
        COMMISSION_JS_VCHTYPE = 26,
        /// <summary>
        /// 其他应付单(物流)
        /// </summary>
        RECOMMISSION_VCHTYPE = 27,
        /// <summary>
        /// 其他应付单结算单(物流)
        /// </summary>
        RECOMMISSION_JS_VCHTYPE = 28,
        /// <summary>
        /// 发货单退单(物流)
        /// </summary>
        SENDGOODS_BACK_VCHTYPE = 29,
        /// <summary>
        /// 结算退单(物流)
        /// </summary>
        COMMISSION_BACK_VCHTYPE = 30,
        /// <summary>
        /// 其他应付退单(物流)
        /// </summary>
        RECOMMISSION_BACK_VCHTYPE = 31,
        /// <summary>
        /// 调整单(物流)
        /// </summary>
        COMMISSION_PRICE_VCHTYPE = 50,
        /// <summary>
        /// 其他应付调整单(物流)
        /// </summary>
        RECOMMISSION_PRICE_VCHTYPE = 51,
        /// <summary>
        /// 发货单调整单(物流)
        /// </summary>
        SENDGOODS_PRICE_VCHTYPE = 52,
        /// <summary>
        /// 清点单
        /// </summary>
        COUNT_VCHTYPE = 125,
        /// <summary>
        /// 客单(物流)
        /// </summary>
        COMMISSIONOTH_DRING_VCHTYPE = 144,
        /// <summary>
        /// 客退单(物流)
        /// </summary>
        COMMISSIONOTH_BACK_VCHTYPE = 145,
        /// <summary>
        /// 客户费用(物流)
        /// </summary>
        COMMISSIONOTH_FINING_VCHTYPE = 146,
        /// <summary>
        /// 领用申请单
        /// </summary>
        APPLYGOODS_VCHTYPE = 147,
        /// <summary>
        /// 调拨单
        /// </summary>
        RATIONGOODS_VCHTYPE = 149,
        /// <summary>
        /// 调拨冲销单
        /// </summary>
        RATIONGOODS_BACK_VCHTYPE = 151,
        /// <summary>
        /// 领料单(工序)
        /// </summary>
        PRODUCE_DRAW_VCHTYPE = 152,
        /// <summary>
        /// 加工退料单(工序)
        /// </summary>
        PRODUCE_BACK_VCHTYPE = 153,
        /// <summary>
        /// 费用分摊单(工序)
        /// </summary>
        PRODUCE_FINING_VCHTYPE = 154,
        /// <summary>
        /// 生产派工单
        /// </summary>
        VchProductTask_VCHTYPE = 155,
        /// <summary>
        /// BOM产生预计划
        /// </summary>
        BOM_PLAN_VCHTYPE = 156,

        //=0904==询价单模块========================================
        /// <summary>
        /// 询价单
        /// </summary>
        VCHASK_VCHTYPE = 901,
        /// <summary>
        /// 报价单
        /// </summary>
        VCHQUOTE_VCHTYPE = 902,
        /// <summary>
        /// 客户BOM
        /// </summary>
        VCHBOM_VCHTYPE = 903,
        /// <summary>
        /// 采购开票单
        /// </summary>
        INVOICEBUY_VCHTYPE = 996,
        /// <summary>
        /// 销售开票单
        /// </summary>
        INVOICESALE_VCHTYPE = 997,
        /// <summary>
        /// 工程销售订单
        /// </summary>
        VCHITEMSALEORDER_VCHTYPE = 160,
        /// <summary>
        /// 工程销售单
        /// </summary>
        VCHITEMSALE_VCHTYPE = 161,
        /// <summary>
        /// 物料转化单
        /// </summary>
        VCHDIST_VCHTYPE = 162,
        /// <summary>
        /// 其他入库单
        /// </summary>
        STOCK_IN_VCHTYPE = 163,
        /// <summary>
        /// 其他出库单
        /// </summary>
        STOCK_OUT_VCHTYPE = 164,
        /// <summary>
        /// 跨组织调拨单
        /// </summary>
        STOCK_ALLOT_VCHTYPE = 165,
        /// <summary>
        /// 期初调拨单
        /// </summary>
        STOCK_INIALLOT_VCHTYPE = 166,

        /// <summary>
        /// Fixed-asset kinds numbered 167 to 171. FIXED_DEPRECIATION (171) is a separate code from
        /// FIXED_DEPRECIATION_VCHTYPE (78), so a document stored under one does not match a check
        /// for the other.
        /// </summary>
        FIXED_ADD = 167, 
        FIXED_MINUS = 168,
        FIXED_IMPAIRMENT = 169,
        FIXED_CHANGE = 170,
        FIXED_DEPRECIATION =171,

        /// <summary>
        /// Members are not listed in value order: 182 comes before 180 and 181. Only the numbers
        /// matter, so entries can be moved in the source as long as each keeps its value.
        /// </summary>
        PRODUCE_COST_DISTRIBUTE =182,       //生产工单余料回库与成本分配
        /// <summary>
        /// 180 and 181 are the take and return pair for the same profit amount.
        /// </summary>
        PROFIT_GET_VCHTYPE = 180,           //形象利润提取
        PROFIT_RETURN_VCHTYPE = 181,        //形象利润返还
        MEN_PAY_VCHTYPE = 183,             //提成发放

        /// <summary>
        /// Franchise-store kinds take 184 to 188 in sequence, apart from the own-store allot kinds
        /// 149 and 151.
        /// </summary>
        FRANCHINSEAPPLY_VCHTYPE = 184,//加盟店领用验收单
        FRANCHINSERATION_VCHTYPE = 185,//加盟店调拨单
        FRANCHINSERATION_BACK_VCHTYPE = 186,//加盟店调拨退单
        FRANCHINSESTOCK_VCHTYPE =187, //加盟入库
        FRANCHINSEOUTSTOCK_VCHTYPE = 188,//加盟出库
        /// <summary>
        /// Return kind for engineering sales (161). It has its own code and is not derived from the
        /// sale code.
        /// </summary>
        VCHITEMSALE_BACK_VCHTYPE=189,//工程销售退单
        /// <summary>
        /// Return kind for customer fees (146). This enum gives no member the value 190.
        /// </summary>
        COMMISSIONOTH_FINING_BACK_VCHTYPE=191,//客户费用退单
        /// <summary>
        /// A merged document has its own kind code rather than taking the kind of the documents it
        /// combines.
        /// </summary>
        UNION_VCHTYPE = 192, //合并单据
        COMMISSIONOTH_TASK_VCHTYPE = 193, //工序外协任务
        BUYCOSTSAPPORTION_VCHTYPE=194,//采购入库分摊表
        SALECOSTSAPPORTION_VCHTYPE = 195,//销售出库分摊表

        /// <summary>
        /// Budget, confirmation and amortisation of process fees take consecutive codes 196 to 198.
        /// </summary>
        COMMISSIONOTH_PLAN_VCHTYPE=196,//期间工序费用预算表
        COMMISSIONOTH_EXPENSE_VCHTYPE = 197,//工序费用确认单
        COMMISSIONOTH_COST_DISTRIBUTE = 198,//工序费用摊销表
        /// <summary>
        /// Listed after 198 but numbered 179. It fills a gap below 180, and the codes 172 to 178
        /// have no member here.
        /// </summary>
        REQUISITION_VCHTYPE = 179,//请购单

        /// <summary>
        /// Continues the 900 band after 901 to 903. Codes 906 to 909 have no member here, and 996
        /// and 997 also sit in this band.
        /// </summary>
        VCH_PROJSTORE_VCHTYPE=904,//项目库存验证
        VCH_PROJUSED_VCHTYPE = 905,//项目配比
        /// <summary>
        /// Frozen price changes come in two kinds, by goods (910) and by warehouse (911). They are
        /// separate from CHANGE_PRICE_VCHTYPE (57).
        /// </summary>
        VCH_PTYPECHANGEPRICE_VCHTYPE=910, //商品冻结调价
        VCH_KTYPECHANGEPRICE_VCHTYPE=911, //仓库冻结调价
        /// <summary>
        /// Opening-balance kinds take 912 to 918. Each mirrors a running document kind but uses a
        /// code of its own.
        /// </summary>
        INI_GOODS_VCHTYPE=912,//期初商品
        INI_STOCK_GOODS_VCHTYPE=913,//期初库存商品
        INI_LENDBORROW_IN_VCHTYPE=914,//期初借货入库
        INI_LENDBORROW_OUT_VCHTYPE=915,//期初借货出库
        INI_COMMISSION_VCHTYPE=916,//期初结算单
        INI_RECOMMISSION_VCHTYPE=917,//期初其他应付单
        INI_COMOTH_VCHTYPE=918,//期初外协客户费用单

        /// <summary>
        /// Moves back into the low band with 199 and 200, just above COMMISSIONOTH_COST_DISTRIBUTE
        /// (198).
        /// </summary>
        PROCESSHANDOVER_VCHTYPE = 199,//工序交接单
        WORKORDER_VCHTYPE = 200,//工单流水单据
        /// <summary>
        /// 919 carries on the 900 band after INI_COMOTH_VCHTYPE (918).
        /// </summary>
        TRANSFERAGAIN_VCHTYPE=919, //移库再利用单 20170714
        /// <summary>
        /// This value (920) is a different code from VCHBOM_VCHTYPE (903), although both are
        /// described as a customer BOM. Code that handles one is not matched by the other.
        /// </summary>
        VCHBOMCustomer_VCHTYPE=920, //客户BOM 20180313

        /// <summary>
        /// 以下四种只在过账检查中用到，代码中无处给出其编号；取负数，不与任何真实单据类型相同
        /// </summary>
        B_APPLYGOODS_VCHTYPE = -101, //申购
        WASTEEXPLODE_BILL_VCHTYPE = -102,
        PYDJ_VCHTYPE = -103,
        SUPPLIER_INITIALBILL_VCHTYPE = -104,

    }
    #endregion
}
