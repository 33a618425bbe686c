/*
 * Holds the values of one bill in typed fields, built from the keyed data object passed to the
 * second constructor. That constructor is the only place values are taken from the data object. It
 * reads each key once and keeps the result. The properties below then only read and write those
 * fields. A setter never writes back into the data object, and a later change to the data object
 * does not reach the fields. Code that needs both to agree must update them itself.
 */
using System.Data;
using System.Data.SqlClient;
using Carpa.Web;
using Carpa.Web.Script;
using Carpa.Web.Ajax;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
namespace DAL.Utils
{
    /// <summary>
    /// The parameterless constructor leaves every field at its language default. Strings are null,
    /// numbers are zero and fcrate is 0. The defaults chosen in the data-based constructor do not
    /// apply, so Fcrate is 0 rather than 1 there.
    /// </summary>
    [WebType()]
    public class BillIndex
    {
        string userid;
        int billsavestate;
        int billopenstate;
        int draft;
        /// <summary>
        /// Not read from its own key: the data-based constructor derives it from billopenstate,
        /// giving 1 when that value is 4 and 0 otherwise.
        /// </summary>
        int ismodi;
        int vchcode;
        int bakvchcode;
        int oldvchcode;
        int vchtype;
        int checkmode;
        /// <summary>
        /// Always set to 0 by the data-based constructor, whatever the data holds; only the
        /// ProductTrade setter changes it.
        /// </summary>
        int producttrade;
        string atypeid;
        string etypeid;
        string btypeid;
        string gatherbtypeid;
        string dtypeid;
        string ktypeid;
        string number;
        /// <summary>
        /// Filled from the key "isretail", not "lsretail", and exposed through the lsRetail
        /// property.
        /// </summary>
        int lsretail;
        int ispos;
        /// <summary>
        /// Zero when the source value is missing or empty. Otherwise it is read a second time as an
        /// int.
        /// </summary>
        int vipcardid;
        int savecardid;
        int vipdiscount;
        decimal gathertotal;
        decimal preferentotal;

        IHashObjectList outputdata;

        int returnvalue;
        int ndxreturn;

        string feebtype;
        decimal feepaytotal;
        string feeatypeid;

        string macaddress;

        int retaildlyorder;
        int bakdlyorder;

        /// <summary>
        /// The same object given to the constructor, kept so callers can still reach keys that have
        /// no field here.
        /// </summary>
        public IHashObject billData;



        int retailvchcode;

        /// <summary>
        /// No key feeds this field, so it stays 0 until InvoiceMode is set.
        /// </summary>
        int invoicemode;
        int colrowno;

        string areterrflag;
        int areterrfromvchtype;
        int areterrfromvchcode;
        int areterrfromdlyorder;

        string retmsg;

        /// <summary>
        /// Left null when the data has no "savepplist" entry, so readers must allow for null.
        /// </summary>
        public IHashObject savepplist;
        int hightauditstatus;

        string checkmodes;

        string fctypeid;
        /// <summary>
        /// Defaults to 1 when absent, so multiplying an amount by it leaves the amount unchanged.
        /// For example, 250 × 1 stays 250.
        /// </summary>
        decimal fcrate;
        public BillIndex()
        {
        }

        public BillIndex(IHashObject billData)
        {
            // Stored before anything is read, so billData is set even if a later read fails
            // partway through.
            this.billData = billData;
            userid = billData.GetValue<string>("userid");
            billsavestate = billData.GetValue<int>("billsavestate");
            billopenstate = billData.GetValue<int>("billopenstate");
            draft = billData.GetValue<int>("draft");
            // Reads "billopenstate" again rather than reusing the field. For example, an open
            // state of 4 gives ismodi 1, and 3 gives 0. Later changes to BillOpenState do not
            // recompute it.
            ismodi = billData.GetValue<int>("billopenstate") == 4 ? 1 : 0;
            vchcode = billData.GetValue<int>("vchcode");
            oldvchcode = billData.GetValue<int>("oldvchcode");
            vchtype = billData.GetValue<int>("vchtype");
            checkmode = billData.GetValue<int>("checkmode");
            // Reset here on purpose rather than read, so a new instance always starts with 0.
            producttrade = 0;
            atypeid = billData.GetValue<string>("atypeid");
            etypeid = billData.GetValue<string>("etypeid");
            btypeid = billData.GetValue<string>("btypeid");

            gatherbtypeid = billData.GetValue<string>("gatherbtypeid");
            dtypeid = billData.GetValue<string>("dtypeid");
            ktypeid = billData.GetValue<string>("ktypeid");
            // The keys read with a default fall back to that value when absent, here an empty
            // string. The keys read without one, such as atypeid above, depend on what GetValue
            // does for a missing key.
            number = billData.GetValue<string>("number", string.Empty);
            lsretail = billData.GetValue<int>("isretail");
            ispos = billData.GetValue<int>("ispos", 0);
            // For example, an empty "vipcardid" gives 0 without attempting an int conversion of
            // the empty text.
            vipcardid = string.IsNullOrEmpty(billData.GetValue<string>("vipcardid", string.Empty)) ? 0 : billData.GetValue<int>("vipcardid");
            savecardid = billData.GetValue<int>("savecardid");
            vipdiscount = billData.GetValue<int>("vipdiscount");
            // Both totals fall back to decimal.Zero, so arithmetic on them does not need a null
            // check.
            gathertotal = billData.GetValue<decimal>("gathertotal", decimal.Zero);
            preferentotal = billData.GetValue<decimal>("preferentotal", decimal.Zero);
            bakvchcode = billData.GetValue<int>("bakvchcode", 0);
            returnvalue = billData.GetValue<int>("returnvalue", 0);
            // No default is given, so whether this is null for a bill without output rows depends
            // on GetValue.
            outputdata = billData.GetValue<IHashObjectList>("outputdata");
            retaildlyorder = billData.GetValue<int>("retaildlyorder", 0);
            bakdlyorder = billData.GetValue<int>("bakdlyorder", 0);
            ndxreturn = billData.GetValue<int>("ndxreturn", 0);
            // The key is "feebtypeid" while the field and property are named feebtype.
            feebtype = billData.GetValue<string>("feebtypeid");
            feepaytotal = billData.GetValue<decimal>("feepaytotal", decimal.Zero);
            feeatypeid = billData.GetValue<string>("feeatypeid");
            macaddress = billData.GetValue<string>("macaddress");
            retailvchcode = billData.GetValue<int>("retailvchcode", 0);
            colrowno = billData.GetValue<int>("colrowno", 0);

            areterrflag = billData.GetValue<string>("areterrflag", string.Empty);
            areterrfromvchtype = billData.GetValue<int>("areterrfromvchtype", 0);
            areterrfromvchcode = billData.GetValue<int>("areterrfromvchcode", 0);
            areterrfromdlyorder = billData.GetValue<int>("areterrfromdlyorder", 0);
            // Starts empty rather than null, so string checks on RetMsg work without a null test
            // after construction.
            retmsg = billData.GetValue<string>("retmsg", string.Empty);
            hightauditstatus = billData.GetValue<int>("hightauditstatus", 0);
            checkmodes = billData.GetValue<string>("checkmodes");
            savepplist = billData.GetValue<IHashObject>("savepplist", null);

            fctypeid = billData.GetValue<string>("fctypeid", string.Empty);
            // Set last and defaulting to 1. Dividing or multiplying by it stays neutral when no
            // rate is supplied, but only for instances built from data.
            fcrate = billData.GetValue<decimal>("fcrate", decimal.One);
        }

        #region

        public string UserId
        {
            get { return userid; }
            set { userid = value; }
        }
        public int HightauditStatus
        {
            get { return hightauditstatus; }
            set { hightauditstatus = value; }
        }
        public int Draft
        {
            get { return draft; }
            set { draft = value; }
        }
        /// <summary>
        /// Stored separately from BillOpenState. Setting either one leaves the other as it was, so
        /// code that changes the open state must set this too if the two must match.
        /// </summary>
        public int IsModi
        {
            get { return ismodi; }
            set { ismodi = value; }
        }
        public int BillSaveState
        {
            get { return billsavestate; }
            set { billsavestate = value; }
        }
        public int BillOpenState
        {
            get { return billopenstate; }
            set { billopenstate = value; }
        }
        public int VchCode
        {
            get { return vchcode; }
            set { vchcode = value; }
        }
        public int BakVchCode
        {
            get { return bakvchcode; }
            set { bakvchcode = value; }
        }
        public int OldVchCode
        {
            get { return oldvchcode; }
            set { oldvchcode = value; }
        }
        public int VchType
        {
            get { return vchtype; }
            set { vchtype = value; }
        }
        public int CheckMode
        {
            get { return checkmode; }
            set { checkmode = value; }
        }
        /// <summary>
        /// Reads 0 after the data-based constructor until a caller sets it.
        /// </summary>
        public int ProductTrade
        {
            get { return producttrade; }
            set { producttrade = value; }
        }

        public string AtypeId
        {
            get { return atypeid; }
            set { atypeid = value; }
        }
        public string EtypeId
        {
            get { return etypeid; }
            set { etypeid = value; }
        }
        public string BtypeId
        {
            get { return btypeid; }
            set { btypeid = value; }
        }
        public string GatherBtypeId
        {
            get { return gatherbtypeid; }
            set { gatherbtypeid = value; }
        }
        public string DtypeId
        {
            get { return dtypeid; }
            set { dtypeid = value; }
        }

        public string KtypeId
        {
            get { return ktypeid; }
            set { ktypeid = value; }
        }

        public string Number
        {
            get { return number; }
            set { number = value; }
        }

        /// <summary>
        /// Backed by the value of the "isretail" key. The property name is kept as it stands.
        /// </summary>
        public int lsRetail
        {
            get { return lsretail; }
            set { lsretail = value; }
        }
        public int IsPos
        {
            get { return ispos; }
            set { ispos = value; }
        }
        
        /// <summary>
        /// Holds 0 when the source had no card value, so 0 is what callers see for "no card".
        /// </summary>
        public int VipCardID
        {
            get { return vipcardid; }
            set { vipcardid = value; }
        }
        public int SaveCardID
        {
            get { return savecardid; }
            set { savecardid = value; }
        }
        public int VipDiscount
        {
            get { return vipdiscount; }
            set { vipdiscount = value; }
        }
        public decimal GatherTotal
        {
            get { return gathertotal; }
            set { gathertotal = value; }
        }
        public decimal PreferenTotal
        {
            get
            {
                return preferentotal;
            }
            set { preferentotal = value; }
        }

        public int RetailDlyOrder
        {
            get { return retaildlyorder; }
            set { retaildlyorder = value; }
        }
        public int BakDlyOrder
        {
            get { return bakdlyorder; }
            set { bakdlyorder = value; }
        }

        /// <summary>
        /// Returns the stored reference, so code holding it sees the same list this property
        /// returns.
        /// </summary>
        public IHashObjectList OutPutData
        {
            get { return this.outputdata; }
            set { outputdata = value; }
        }

        public int ReturnValue
        {
            get { return returnvalue; }
            set { returnvalue = value; }
        }
        public int NdxReturn
        {
            get { return ndxreturn; }
            set { ndxreturn = value; }
        }

        public string FeeBtype
        {
            get { return feebtype; }
            set { feebtype = value; }
        }
        public decimal FeePayTotal
        {
            get { return feepaytotal; }
            set { feepaytotal = value; }
        }
        public string FeeAtypeId
        {
            get { return feeatypeid; }
            set { feeatypeid = value; }
        }

        public string MacAddress
        {
            get { return macaddress; }
            set { macaddress = value; }
        }

        public int RetailVchCode
        {
            get { return retailvchcode; }
            set { retailvchcode = value; }
        }

        /// <summary>
        /// The only way to give this a value. Construction from data leaves it 0.
        /// </summary>
        public int InvoiceMode
        {
            get { return invoicemode; }
            set { invoicemode = value; }
        }
        public int ColRowNo
        {
            get { return colrowno; }
            set { colrowno = value; }
        }

        public string ARetErrFlag
        {
            get { return areterrflag; }
            set { areterrflag = value; }
        }
        public int ARetErrFromVchtype
        {
            get { return areterrfromvchtype; }
            set { areterrfromvchtype = value; }
        }
        public int ARetErrFromVchcode
        {
            get { return areterrfromvchcode; }
            set { areterrfromvchcode = value; }
        }
        public int ARetErrFromDlyOrder
        {
            get { return areterrfromdlyorder; }
            set { areterrfromdlyorder = value; }
        }
        /// <summary>
        /// Carries a message alongside ReturnValue and NdxReturn. All three start at their defaults
        /// (empty string or 0) when the keys are absent.
        /// </summary>
        public string RetMsg
        {
            get { return retmsg; }
            set { retmsg = value; }
        }
        public string CheckModes
        {
            get { return checkmodes; }
            set { checkmodes = value; }
        }

        public string Fctypeid
        {
            get { return fctypeid; }
            set { fctypeid = value; }
        }

        /// <summary>
        /// Reads 1 by default only for data-built instances. The parameterless constructor gives 0,
        /// so divide by it only after it has been set.
        /// </summary>
        public decimal Fcrate
        {
            get { return fcrate; }
            set { fcrate = value; }
        }
        #endregion
    }
}
