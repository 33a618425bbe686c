/*
 * Enumerations shared by the business layer for editions, page, card and bill states, bill blocks,
 * costing methods, account subject kinds, login modes and type modes. Each one is marked
 * [WebType]. Some carry Description attributes with Chinese display text. Most members take
 * implicit values by position, so inserting or reordering a member renumbers every member after
 * it.
 */
using Carpa.Web;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using DAL.Manage;
using DAL.Pay;
using System.Collections.Generic;
using System.Xml.Serialization;



namespace DLL
{
    #region 枚举类型
    [WebType]
    public enum TraDevVersion
    {
        /// <summary>
        /// With no explicit values, Glory is 0, Hardware 1, Cloth 2, Computer 3 and Taste 4.
        /// </summary>
        [System.ComponentModel.Description("辉煌版")]
        Glory,
        [System.ComponentModel.Description("五金建材版")]
        Hardware,
        [System.ComponentModel.Description("皮革布匹版")]
        Cloth,
        [System.ComponentModel.Description("电脑通讯版")]
        Computer,
        [System.ComponentModel.Description("快消版")]
        Taste,
    }

    [WebType]
    public enum BaseTypePageStatus
    {
        NewCreate,
        CopyCreate,
        Modify,
        ClassifyCreate,
        ViewOnly,
    }

    [WebType]
    public enum BillBlock
    {
        Body,
        BankCash,
        Preferential,
        Subject,
        FeeCash,
    }

    [WebType]
    public enum BillCurrentState
    {
        Edit,
        Audit,
        View,
        EditAudit,
    }

    [WebType]
    public enum BillNumberType
    {
        /// <summary>
        /// Because the numbering starts at 1, ckGet is 2, ckDate 3, ckSet 4 and ckSetDraft 5. No
        /// member is 0, so default(BillNumberType) matches none of them.
        /// </summary>
        ckCheck = 1,
        ckGet,
        ckDate,
        ckSet,
        ckSetDraft,
    }

    [WebType]
    public enum BillOpenState
    {
        NewBill,
        EditDraft,
        ViewBill,
        PostBill,
        ModifyPostBill,
        CopyBill,
    }

    [WebType]
    public enum BillSaveState
    {
        None,
        SaveDraft,
        Cancel,
        Post,
        Trash
    }

    /// <summary>
    /// The members number from 0 in order, so New is 0 and Post is 3.
    /// </summary>
    [WebType]
    public enum BillStatus
    {
        //已新建
        New,
        //已保存
        Draft,
        //已审核
        Checked,
        //已记账
        Post
    }

    [WebType]
    public enum BillType
    {
        Custom, Receipt, Tax
    }

    [WebType]
    public enum BomTreeStatus
    {
        Add,
        Modify,
    }

    [WebType]
    public enum CardStatus
    {
        New,
        Edit,
        View
    }

    [WebType]
    public enum CommissionType
    {
        CommissionPtype,
        CommissionEtype,
        CommissionAll
    }

    [WebType]
    public enum CostModel
    {
        /// <summary>
        /// These values are pinned, so the costing methods keep their numbers even if the members
        /// are reordered. COSTMODE_NULL is the only negative one.
        /// </summary>
        COSTMODE_NULL = -1,
        COSTMODE_AVERAGE = 0,       //加权平均法
        COSTMODE_FIFO = 1,          //先入先出法
        COSTMODE_AIFO = 2,          //后入先出法
        COSTMODE_HAND = 3,          //手工批次法
    }

    [WebType]
    public enum DogValidateType
    {
        SoftUsb,
        NetWork,
        OfflineWork
    }

    [WebType]
    public enum ERPVersion
    {
        ERPH3,
        ERPH5
    }

    [WebType]
    public enum LoginModeEnum
    {
        //下拉选择账套
        [System.ComponentModel.Description("下拉选择用户方式")]
        DropDownLogin,
        //根据账号自动选择账套
        [System.ComponentModel.Description("根据用户匹配账套")]
        AutoLogin,
    }

    [WebType]
    public enum MenType
    {
        [System.ComponentModel.Description("正常账套")]
        Normal, //正常情况——"主店" 
        [System.ComponentModel.Description("加盟店")]
        FranchiseStore, //加盟
        [System.ComponentModel.Description("加盟店总店")]
        MainStore, //总店
        [System.ComponentModel.Description("门店")]
        Store //门店
    }

    [WebType]
    public enum NormaleStatus
    {
        NewCreate,
        Modify,
        View,
    }

    [WebType]
    public enum PtypeType
    {
        //本方货品
        GoodsType,
        //费用
        ServeType,
        //组合货品
        UnionType,
        //拆装货品
        SplitType,
        //套件货品
        SuiteType,
    }

    [WebType]
    public enum ReciveCtrl
    {
        OnlyPrompt,
        PostForbid,
        NoCtrl,
        BillForbid,
    }

    [WebType]
    public enum RoyaltySchemeStatus
    {
        All,
        Ptype,
        Etype,
        Stype,
    }

    [WebType]
    public enum SystemVersion
    {
        /// <summary>
        /// Query starts at 1, so Formal is 2, TryOut 3 and Teach 4, and 0 matches no member.
        /// </summary>
        Query = 1,
        Formal,
        TryOut,
        Teach
    }

    [WebType]
    public enum TPPType
    {
        //销售
        PPTYPE_SK,
        //优惠
        PPTYPE_YH,
        //费用
        PPTYPE_YR,
        //结算
        PPTYPE_JS,
        //套优费
        PPTYPE_TYR,
        //订单
        PPTYPE_DD,
        //报丢
        PPTYPE_QC,
    }

    /// <summary>
    /// Counting from stAll = 0, stBankCashYR is 15, stPtypeOut 22, stWxCash 28 and stComOthExpenses
    /// 31. Adding a member anywhere but the end shifts every later number.
    /// </summary>
    [WebType]
    public enum TSubjectType
    {
        //全部
        stAll = 0,
        //现金
        stCash,
        //银行
        stBank,
        //资金
        stBankroll,
        //费用
        stExpenses,
        //资产
        stAsset,
        //负债
        stLiability,
        //收入
        stIncome,
        //支出
        stOutlay,
        //损益
        stPorfitLoss,
        //应收账款
        stAR_ID,
        //应付账款
        stAP_ID,
        //其他收入
        stOTHER_INCOME_ID,
        //固定资产
        stFIXED_ID,
        //待摊费用
        stWAIT_EXPENSE_ID,
        //银行余额
        stBankCashYR,
        stBankCashYP,
        stBankCashYRYP,
        stBankCashVIPSave,
        stBankCashYRVIPSave,
        stBankCashYRYPVIPSave,
        stPtypeIn,
        stPtypeOut,
        //生产成本
        stExpenses_PROD,
        //制造费用
        stManuAndProd,
        //本年利润
        stProfit,
        //借入罗模
        BORROW_BUY,
        //借出罗模
        LEND_SALE,
        //微信余额
        stWxCash,
        /// <summary>
        /// These are appended after stWxCash, so they take 29 and 30.
        /// </summary>
        stBankCashYREXP,
        stBankCashYPEXP,
        //其他与费用相关科目
        stComOthExpenses,
    }

    [WebType]
    public enum TreeOrList
    {
        Tree,
        List,
    }

    [WebType]
    public enum TypeMode
    {
        /// <summary>
        /// Each member takes its position as its value. For example, P is 0, S is 7, KC is 15 and
        /// PM is 28.
        /// </summary>
        P, B, E, K, R, D, I, S, SP, SB, SE, SK, SR, SD, SI, KC, LOSE, GET, GIVE, GIVEME, POT, OT, PV, CPV, SPP, KCP_MG, BPP, FC, PM
    }
    #endregion
}
