/*
 * Plain data classes for JSON request bodies, holding auto-properties and no behaviour or
 * validation. Most classes pin each wire key with a Newtonsoft JsonProperty attribute, so a C#
 * property can be renamed freely, but changing a PropertyName changes the key clients must send.
 * The classes from CreateVipCardRequest through UseXjjRequest have no attributes and match keys by
 * property name instead. When a key is missing, int, decimal, double and bool properties keep 0 or
 * false and strings stay null, so an omitted field cannot be told apart from an explicit zero.
 * Newtonsoft's lookup falls back to a case-insensitive match, so "posname" and "posName" both
 * bind.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace DalvoNia.Utils
{
    /// <summary>
    /// Binding payload. Its int flags (menid, public_test, isnew, onlylocalcheck) read 0 when
    /// omitted, so leaving a flag out is the same as sending 0.
    /// </summary>
    public class BingdingRequest
    {
             [Newtonsoft.Json.JsonProperty(PropertyName = "dbName")] 
            public string DbName { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "menid")] 
            public int MenID { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "menName")] 
            public string MenName { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "posName")] 
            public string PosName { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "dogno")] 
            public string Dogno { get; set; }
            /// <summary>
            /// Filled from the key uniqKey, not guid.
            /// </summary>
            [Newtonsoft.Json.JsonProperty(PropertyName = "uniqKey")] 
            public string GUID { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "public_test")] 
            public int PUBLIC_TEST { get; set; }
            /// <summary>
            /// Dates here and in the other classes are held as raw text, and nothing in these
            /// classes parses or checks their format.
            /// </summary>
            [Newtonsoft.Json.JsonProperty(PropertyName = "checkdate")] 
            public string CheckDate { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "isnew")] 
            public int IsNew { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "onlylocalcheck")] 
            public int OnlyLocalCheck { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "computer")] 
            public string Computer { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "oldcomputer")] 
            public string OldComputer { get; set; }
    }

    /// <summary>
    /// Uses the same three keys and types as BingdingRequest. Newtonsoft ignores unknown keys by
    /// default, so a full binding body also deserializes into this class.
    /// </summary>
    public class UnBingdingRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "dbName")] 
            public string DbName { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "menid")] 
            public int MenID { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "posName")] 
            public string PosName { get; set; }
    }

    /// <summary>
    /// Here menid is a string, whereas BingdingRequest reads the same key as an int. A JSON number
    /// sent to this class still arrives as its text form.
    /// </summary>
    public class LoginRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "dbName")] 
            public string DbName { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "etypeid")] 
            public string Etypeid { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "password")] 
            public string Password { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "menid")] 
            public string MenID { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "posname")] 
            public string PosName { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "signtoken")] 
            public string SignToken { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "computer")] 
            public string Computer { get; set; }
    }

    /// <summary>
    /// A single name/value pair, both strings.
    /// </summary>
    public class SysDataRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "subName")] 
            public string SubName { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "subValue")] 
            public string SubValue { get; set; }
    }

    /// <summary>
    /// BillData is a string, so the bill has to arrive as JSON text inside a string. If a nested
    /// object is sent under billData, Newtonsoft raises an error because it cannot read an object
    /// into a string.
    /// </summary>
    public class BillDataRequest
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "saveMode")]
        public int SaveMode { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "billData")]
        public string BillData { get; set; }

    }

    /// <summary>
    /// Three string fields, all read as text.
    /// </summary>
    public class BillDLYADataRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "retailVchcode")]
            public string RetailVchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "bakVchcode")]
            public string BakVchcode { get; set; }
            /// <summary>
            /// The dlyADetails property is bound from the key billData.
            /// </summary>
            [Newtonsoft.Json.JsonProperty(PropertyName = "billData")]
            public string dlyADetails { get; set; }
    }

    /// <summary>
    /// The type key here is spelled vctype, not the vchtype used by most other classes, and all
    /// three fields are ints that default to 0.
    /// </summary>
    public class CheckMutuRetailRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "saveOption")]
            public int SaveOption { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "vctype")]
            public int Vctype { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchcode")]
            public int Vchcode { get; set; }
    }

    /// <summary>
    /// Uses the key saveoption, while CheckMutuRetailRequest uses saveOption. Case-insensitive
    /// matching lets either spelling bind either class.
    /// </summary>
    public class CreateDraftDlyRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "tradeVersion")]
            public int TradeVersion { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "modiDly")]
            public int ModiDly { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "draft")]
            public int Draft { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchtype")]
            public int Vchtype { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchcode")]
            public int Vchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "oldVchcode")]
            public int OldVchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "saveoption")]
            public int SaveOption { get; set; }
    }

    /// <summary>
    /// Total is a decimal, which keeps base-10 amounts exact. RetailVchcode is an int here, unlike
    /// the string vchcode fields in some payment classes.
    /// </summary>
    public class CreateDlyRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchcode")]
            public int Vchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "oldVchcode")]
            public int OldVchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "hightauditstatus")]
            public int Hightauditstatus { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "btypeid")]
            public string Btypeid { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "total")]
            public decimal Total { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "retailvchcode")]
            public int RetailVchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "gatherdate")]
            public string GatherDate { get; set; }
    }

    /// <summary>
    /// The largest payload, carrying amounts, flags and deal fields together. Each bool flag is
    /// false when omitted.
    /// </summary>
    public class ClearDlyRetailRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "tradeVersion")]
            public int TradeVersion { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "saveOption")]
            public int SaveOption { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "retailVchcode")]
            public int RetailVchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "bakVchcode")]
            public int BakVchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "hassiglevippay")]
            public bool HasSigleVipPay { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "savecardid")]
            public int SavecardId { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "total")]
            public decimal Total { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "hasmultipay")]
            public bool HasMultiPay { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "hasintegalpay")]
            public bool HasIntegalPay { get; set; }
            /// <summary>
            /// DealIntegral is a decimal here. VipOperateRequest takes the same key as a string,
            /// and SaveDealIntegralRequest takes it as an int.
            /// </summary>
            [Newtonsoft.Json.JsonProperty(PropertyName = "dealintegral")]
            public decimal DealIntegral { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "inputno")]
            public string InputNO { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "dealdate")]
            public string DealDate { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "dealwhat")]
            public string DealWhat { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "hasxjjpay")]
            public bool hasxjjPay { get; set; }
            /// <summary>
            /// Held as one string; this class does no splitting of its contents.
            /// </summary>
            [Newtonsoft.Json.JsonProperty(PropertyName = "xjjnostr")]
            public string xjjNoStr { get; set; }
    }

    /// <summary>
    /// Paging and filter fields. Page and Limit read 0 when absent, and the begin and end dates are
    /// plain strings.
    /// </summary>
    public class LoadApplyBillNdxRequest
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "page")]
        public int Page { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "limit")]
        public int Limit { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "posmenid")]
        public int PosMenid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "operatorid")]
        public string OperatorID { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "begindate")]
        public string BeginDate { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "enddate")]
        public string EndDate { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "number")]
        public string Number { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "mode")]
        public int Mode { get; set; }
    }

    /// <summary>
    /// Same page, limit, operatorid and mode keys as LoadApplyBillNdxRequest, plus a single vchcode
    /// instead of a date range and number.
    /// </summary>
    public class LoadApplyBillDlyRequest
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "page")]
        public int Page { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "limit")]
        public int Limit { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "operatorid")]
        public string OperatorID { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "vchcode")]
        public int VchCode { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "mode")]
        public int Mode { get; set; }
    
    }

    /// <summary>
    /// Details is a string, so detail rows must be sent as serialized text rather than a JSON
    /// array.
    /// </summary>
    public class UpdateDlyRationRequest
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "operatorid")]
        public string OperatorID { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "vchcode")]
        public int VchCode { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "details")]
        public string Details { get; set; }
  
    }

    /// <summary>
    /// TotalFee is a double, unlike the decimal amounts in PayRequest and ClearDlyRetailRequest.
    /// </summary>
    public class WxPayRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchtype")]
            public int Vchtype { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchcode")]
            public int Vchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "body")]
            public string Body { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "guid")]
            public string Guid { get; set; }
            /// <summary>
            /// The Wxchid property is read from the key wxmchid.
            /// </summary>
            [Newtonsoft.Json.JsonProperty(PropertyName = "wxmchid")]
            public string Wxchid { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "authcode")]
            public string AuthCode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "totalfee")]
            public double TotalFee { get; set; }
    }

    /// <summary>
    /// Total and AllTotal are strings here, while AliRefundPayRequest uses doubles under the same
    /// keys. A JSON number sent here is stored as its text.
    /// </summary>
    public class WxRefundPayRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchtype")]
            public int Vchtype { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchcode")]
            public int Vchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "guid")]
            public string Guid { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "wxmchid")]
            public string Wxchid { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "wxtradeid")]
            public string Wxtradeid { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "tradeid")]
            public string Tradeid { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "total")]
            public string Total { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "alltotal")]
            public string AllTotal { get; set; }
    }

    /// <summary>
    /// Vchcode is a string here but an int in AliRefundPayRequest and WxPayRequest.
    /// </summary>
    public class AliPayRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchtype")]
            public int Vchtype { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchcode")]
            public string Vchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "body")]
            public string Body { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "guid")]
            public string Guid { get; set; }
            /// <summary>
            /// Typed as object, so Newtonsoft stores whatever JSON arrives, an object, an array or
            /// a primitive, as a JToken or primitive value rather than a typed model.
            /// </summary>
            [Newtonsoft.Json.JsonProperty(PropertyName = "goods")]
            public object Goods { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "authcode")]
            public string AuthCode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "totalfee")]
            public double TotalFee { get; set; }
    }

    /// <summary>
    /// Total and AllTotal are doubles, and they default to 0 when omitted.
    /// </summary>
    public class AliRefundPayRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchtype")]
            public int Vchtype { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "vchcode")]
            public int Vchcode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "guid")]
            public string Guid { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "alitradeid")]
            public string Alitradeid { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "tradeid")]
            public string Tradeid { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "total")]
            public double Total { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "alltotal")]
            public double AllTotal { get; set; }
    }

    /// <summary>
    /// Both the bill payload and the check payload are held as strings.
    /// </summary>
    public class DataUpRequest
    {
            [Newtonsoft.Json.JsonProperty(PropertyName = "billdata")]
            public string BillData { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "checkdata")]
            public string CheckData { get; set; }
    }

    /// <summary>
    /// A single key; WorkNum is null if it is absent.
    /// </summary>
    public class DeleteHangUpBillRequest
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "worknum")]
        public string WorkNum { get; set; }
    }

    /// <summary>
    /// The property names are lower-case and match their keys exactly. All fields are strings,
    /// including menid.
    /// </summary>
    public class InitLeoWorkRequest
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "menid")]
        public string menid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "menname")]
        public string menname { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "posno")]
        public string posno { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "operatorid")]
        public string operatorid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "onworkdate")]
        public string onworkdate { get; set; }
    }

    /// <summary>
    /// Offwork and UniqueID are both strings.
    /// </summary>
    public class UpdateLeoWorkRequest
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "offwork")]
        public string Offwork { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "uniqueid")]
        public string UniqueID { get; set; }
    }

    /// <summary>
    /// All fields are strings except checkdata.
    /// </summary>
    public class CheckDataRequest
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "krec")]
        public string krec { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "updatetag")]
        public string updatetag { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "erec")]
        public string erec { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "enddate")]
        public string enddate { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "ktypeid")]
        public string ktypeid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "etypeid")]
        public string etypeid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "operatorid")]
        public string operatorid { get; set; }
        /// <summary>
        /// Each array element is kept as an untyped JSON value, and a missing key leaves the array
        /// null, not empty.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "checkdata")]
        public object[] checkdata { get; set; }
    }

    /// <summary>
    /// Two string fields, ktypeid and operatorid.
    /// </summary>
    public class AddOneCheckTagRequest
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "ktypeid")]
        public string ktypeid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "operatorid")]
        public string operatorid { get; set; }
    }

    /// <summary>
    /// paytotal is a decimal. isRePay reads false unless the isrepay key is sent as true.
    /// </summary>
    public class PayRequest {
        [Newtonsoft.Json.JsonProperty(PropertyName = "vchtype")]
        public int vchtype { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "vchcode")]
        public int vchcode { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "ndx_uniqueid")]
        public string ndx_uniqueid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "tradeid")]
        public string tradeid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "paytradeid")]
        public string paytradeid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "wxmchid")]
        public string wxmchid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "paytotal")]
        public decimal paytotal { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "isrepay")]
        public bool isRePay { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "atypeid")]
        public string atypeid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "paytype")]
        public string paytype { get; set; }
    }

    /// <summary>
    /// Has no JSON attributes, so keys must match the property names, ignoring case; for example,
    /// cardno fills CardNo. CardTypeID, CardState, SaveMenID, MenIDIssuer, AppMenFlag and Gender
    /// read 0 when omitted.
    /// </summary>
    public class CreateVipCardRequest
    {
        public string CMode {get;set;}
        public string CardID {get;set;}
        public string CardNo {get;set;}
        public string HandOutDate {get;set;}
        public string ValidDate {get;set;}
        public int CardTypeID {get;set;}
        public int CardState {get;set;}
        public string HolderName {get;set;}
        public string HolderID {get;set;}
        public string HolderTel {get;set;}
        public string HolderBirth {get;set;}
        public string HolderAdd {get;set;}
        public string Comment {get;set;}
        public string OldPwd {get;set;}
        public string SavePass {get;set;}
        public int SaveMenID {get;set;}
        public string SponorCarNo {get;set;}
        public int MenIDIssuer {get;set;}
        public string EtypeidIssuer {get;set;}
        public string HolderNamePY {get;set;}
        public int AppMenFlag {get;set;}
        public string Operatorid {get;set;}
        public int Gender {get;set;}

        /// <summary>
        /// A string with no length or format check in this class.
        /// </summary>
        public string ImgStr {get;set;}  
    }

    /// <summary>
    /// Btypeid is an int here, whereas CreateDlyRequest and SaveDealIntegralRequest take btypeid as
    /// a string. paytotal, largesstotal and summarytotal are decimals.
    /// </summary>
    public class VipPayfeeDataRequest 
    {
        public string workuniqueid { get; set; }
        public int menid { get; set; }
        public int cardid { get; set; }
        public string etypeid { get; set; }
        public string operatorid { get; set; }
        public string atypeid { get; set; }
        public decimal paytotal { get; set; }
        public string paydate { get; set; }
        public string largesstypeid { get; set; }
        public decimal largesstotal { get; set; }
        public string comment { get; set; }
        public decimal summarytotal { get; set; }
        public int SaveMenid { get; set; }
        public int Btypeid { get; set; }
    }

    /// <summary>
    /// Every field is a string, including cardid and dealintegral, which are numeric types in other
    /// classes.
    /// </summary>
    public class VipOperateRequest
    {
        public string cardid { get; set; }
        public string dealintegral { get; set; }
        public string inputno { get; set; }
        public string dealdate { get; set; }
        public string dealwhat { get; set; }
    }

    /// <summary>
    /// The header fields sit alongside details. Draft, ismodify, vchcode and dealintegral are ints
    /// that default to 0, and qty is a decimal.
    /// </summary>
    public class SaveDealIntegralRequest
    {
        public int draft { get; set; }
        public string dealdate { get; set; }
        public string operatorid { get; set; }
        public string btypeid { get; set; }
        public string etypeid { get; set; }
        public string ktypeid { get; set; }
        public string atypeid { get; set; }
        public string dtypeid { get; set; }
        public string cardid { get; set; }
        public string cardno { get; set; }
        public int dealintegral { get; set; }
        public string comment { get; set; }
        public int ismodify { get; set; }
        public int vchcode { get; set; }
        public string date { get; set; }
        public decimal qty { get; set; }
        /// <summary>
        /// Untyped rows, each holding whatever JSON value was sent; the array is null when the key
        /// is missing.
        /// </summary>
        public object[] details { get; set; }
    }

    /// <summary>
    /// hasvipsinglepay is false unless sent, and total is a decimal.
    /// </summary>
    public class ModifyVipSaveTotalRequest
    {
        public int savecardid { get; set; }
        public decimal total { get; set; }
        public int retailvchcode { get; set; }
        public bool hasvipsinglepay { get; set; }
    }

    /// <summary>
    /// Three ints, each 0 when absent.
    /// </summary>
    public class ModifyIntegralReckonRequest
    {
        public int vchcode { get; set; }
        public int vchtype { get; set; }
        public int retailvchcode { get; set; }
    }

    /// <summary>
    /// The rate and totals are decimals, and vipcardid is an int.
    /// </summary>
    public class UpdateVipSaleRequest
    {
        public int vipcardid { get; set; }
        public int vchcode { get; set; }
        public int vchtype { get; set; }
        public string operatorid { get; set; }
        public decimal savetotal { get; set; }
        public decimal lastrate { get; set; }
        public decimal lastdiscounttotal { get; set; }
    }

    /// <summary>
    /// The single key retailvchcode reads 0 when missing.
    /// </summary>
    public class BillVipMultiPayRequest
    {
        public int retailvchcode { get; set; }
    }

    /// <summary>
    /// Each a-prefixed field is one string, and this class does not split or align them.
    /// </summary>
    public class SaveFullLimitsRequest
    {
        public string billdate { get; set; }
        public string aRowids { get; set; }
        public string aPromoVchcodes { get; set; }
        public string aPromoDlyOrders { get; set; }
        public string aPtypeids { get; set; }
        public string aKwtypeids { get; set; }
        public string aUcodes { get; set; }
        public string aQtys { get; set; }
        public int vchtype { get; set; }
    }

    /// <summary>
    /// payTotal is a decimal. The ptype fields and xjjdata are plain strings.
    /// </summary>
    public class UseXjjRequest
    {
        public string number { get; set; }
        public int menid { get; set; }
        public int savecardid { get; set; }
        public decimal payTotal { get; set; }
        public string ptypeidStr { get; set; }
        public string ptypetotalStr { get; set; }
        public string xjjdata { get; set; }
    }

    /// <summary>
    /// One string read from the key billData, the same key BillDataRequest uses.
    /// </summary>
    public class PassBillDataRequest
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "billData")]
        public string BillData { get; set; }
    }

    /// <summary>
    /// Reads a retail bill with its selected numbers, operator, department and account list.
    /// </summary>
    public class RetailPendAccountRequest
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "getSelectNumbers")]
        public string GetSelectNumbers { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "vchcode")]
        public int Vchcode { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "fbtypeid")]
        public string FbtypeID { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "operatorid")]
        public string OperatorID { get; set; }
        /// <summary>
        /// Bound from the key atypeList. Each element is kept as an untyped JSON value, and the
        /// list is null if the key is absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "atypeList")]
        public List<Object> Atypes { get; set; }
        /// <summary>
        /// The pending total is carried as text, not a number.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "dpendtotal")]
        public string DpendTotal { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "szgatherbtypeid")]
        public string SzGatherbtypeID { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "depid")]
        public string DepID { get; set; }
    }

}
