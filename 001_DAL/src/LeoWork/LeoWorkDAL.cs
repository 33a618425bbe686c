/*
 * Opens shift rows in LEOWORK, closes them, and reports what was recorded against a shift.
 * InitLeoWork inserts the row and hands back both its numeric ID and its uniqueID. GetWorkNum maps
 * a uniqueID back to the ID. UpdateLeoWork writes the closing value by uniqueID. The report
 * queries take the numeric ID where they match DlyndxRetail.WorkNum, and the uniqueID where they
 * match WorkUniqueID on VIPPayFee or VipProjNdx. The class has no fields, and each method opens
 * and disposes its own GraspDBHelper, so calls share no state.
 */
using DAL.Utils;
using System.Data;
using Carpa.Web.Script;

namespace DAL.LeoWork
{
    public class LeoWorkDAL
    {
        /// <summary>
        /// Opens a shift row with OFFWORK set to an empty string, isPos 1 and PettyCash 0. Returns
        /// "id" and "uniqueid" as strings, or an empty hash if no row comes back, so callers must
        /// check for the keys.
        /// </summary>
        public IHashObject InitLeoWork
           (
               string dbName,
               string menid,
               string menname,
               string posid,
               string operatorid,
               string onworkdate

           )
        {
            IHashObject ret = new HashObject();
            // The insert does not set uniqueID, so the batch keeps the new identity in @NEWID and
            // selects the row back in the same round trip.
            string sql = "DECLARE @NEWID INT " +
                         "INSERT INTO LEOWORK(MenID, MEN, POS, OPERID, ONWORK, OFFWORK, isPos, PettyCash) " +
                         "VALUES(@menid, @men, @pos, @operid, @ONWORK, '', 1, 0) " +
                         "SET @NEWID = @@IDENTITY " +
                         "SELECT ID, uniqueID FROM LEOWORK WHERE ID = @NEWID";
            using (GraspDBHelper mydb = new GraspDBHelper(dbName))
            {
                mydb.AddParameter("@menid", menid);
                mydb.AddParameter("@men", menname);
                mydb.AddParameter("@pos", posid);
                mydb.AddParameter("@operid", operatorid);
                mydb.AddParameter("@ONWORK", onworkdate);
                DataRow dr = mydb.ExecuteFirstRowSQL(sql);
                if (dr != null)
                {
                    ret["id"] = dr["ID"].ToString();
                    ret["uniqueid"] = dr["uniqueID"].ToString();
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the numeric shift ID as a string, or "" when no row has that uniqueID. That ID
        /// is the worknum the report methods below expect.
        /// </summary>
        public string GetWorkNum
            (
                string dbName,
                string uniqueID
            )
        {
            string sql = "SELECT id FROM LEOWORK WHERE uniqueID = @uniqueid";
            using (GraspDBHelper mydb = new GraspDBHelper(dbName))
            {
                mydb.AddParameter("@uniqueid", uniqueID);
                DataRow dr = mydb.ExecuteFirstRowSQL(sql);
                if (dr != null) {
                    return dr["id"].ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Writes offwork exactly as passed and returns ExecuteNonQuerySQL's result for the UPDATE.
        /// A uniqueID that matches no row updates nothing.
        /// </summary>
        public int UpdateLeoWork
            (
                string dbName,
                string offwork,
                string uniqueID
            )
        {
            string sql = "UPDATE LEOWORK SET OFFWORK = @offwork WHERE uniqueID = @uniqueid";
            using (GraspDBHelper mydb = new GraspDBHelper(dbName))
            {
                mydb.AddParameter("@offwork", offwork);
                mydb.AddParameter("@uniqueid", uniqueID);
                return mydb.ExecuteNonQuerySQL(sql);
            }    
        }

        /// <summary>
        /// Returns one aggregated row for the shift. Because of the LEFT OUTER JOIN, a shift with
        /// no matching retail lines still yields a row. In that case the SUMs are NULL and
        /// DBNull.ToString gives "", so the values are empty strings rather than "0".
        /// </summary>
        public IHashObject GetWorkNumInfo
            (
                string dbName,
                string worknum
            )
        {
            string sql = " SELECT  l.ID worknum ,l.ONWORK ";
            sql += " ,SUM(CASE WHEN atypeid = '0000100001' THEN qty ELSE 0 END) qty ";
            // Rows of vchtype 13 arrive already negated from the derived table, and the CASE here
            // negates them again, so the return figures come out positive. Example: a type 12 line
            // with qty 5 and a type 13 line with qty 2 give qty 5 + (-2) = 3, lsqty 5 and lsthqty
            // 2.
            sql += " ,SUM(CASE WHEN vchtype = 12 AND atypeid = '0000100001' THEN qty ELSE 0 END) lsqty ";
            sql += " ,SUM(CASE WHEN vchtype = 13 AND atypeid = '0000100001' THEN -qty ELSE 0 END) lsthqty ";
            sql += " ,SUM(CASE WHEN vchtype = 12 AND atypeid = '0000100001' THEN total ELSE 0 END) lstotal ";
            sql += " ,SUM(CASE WHEN vchtype = 13 AND atypeid = '0000100001' THEN -discounttotal ELSE 0 END) lsthtotal ";
            // youhuitotal equals (type 12 total minus discounttotal on '0000100001', plus type 12
            // total on '000040000390000') minus the same for type 13. Example: a type 12 line with
            // total 100 and discounttotal 90, plus a type 12 line of 5 on the other code, gives 10
            // + 5 = 15.
            sql += " ,(SUM(CASE WHEN vchtype = 12 AND atypeid = '0000100001' THEN   total - discounttotal  ELSE 0 END) ";
            sql += " + SUM(CASE WHEN vchtype = 12 AND atypeid = '000040000390000' THEN   total ELSE 0 END)) ";
            sql += " - (SUM(CASE WHEN vchtype = 13 AND atypeid = '0000100001' THEN -(total - discounttotal) ELSE 0 END) ";
            sql += " + SUM(CASE WHEN vchtype = 13 AND atypeid = '000040000390000' THEN - total ELSE 0 END)) youhuitotal ";
            // With the example above, lsrealtotal = 90 - 5 = 85. The type 13 twin below it applies
            // the same formula to the double-negated return values.
            sql += " ,SUM(CASE WHEN vchtype = 12 AND atypeid = '0000100001' THEN discounttotal ELSE 0 ";
            sql += " END) - SUM(CASE WHEN vchtype = 12 AND  atypeid = '000040000390000' THEN total ELSE 0 ";
            sql += " END) lsrealtotal";
            sql += " ,SUM(CASE WHEN vchtype = 13 AND atypeid = '0000100001' THEN - discounttotal ELSE 0 ";
            sql += " END) - SUM(CASE WHEN vchtype = 13 AND  atypeid = '000040000390000' THEN - total ELSE 0 ";
            sql += " END) lsthrealtotal";
            // This spans both voucher types using the signed values, so returns reduce the figure.
            sql += " ,SUM(CASE WHEN atypeid = '0000100001' THEN discounttotal ELSE 0 END) - SUM(CASE  WHEN atypeid = '000040000390000' THEN total ELSE 0 END) total ";
            sql += " FROM    LEOWORK l LEFT OUTER JOIN ( ";
            sql += " SELECT    vchcode ,vchtype , atypeid ,worknum ,dly.inputNo ";
            sql += " ,CASE WHEN dly.vchtype = 13 THEN -dly.qty ELSE dly.qty END qty ";
            sql += " ,CASE WHEN dly.vchtype = 13 THEN -dly.total ELSE dly.total END total ";
            sql += " ,CASE WHEN dly.vchtype = 13 THEN -dly.total ELSE dly.total END cztotal ";
            sql += " ,CASE WHEN dly.vchtype = 13 THEN -dly.discounttotal ELSE dly.discounttotal END discounttotal ";
            sql += " FROM      ";
            sql += " ( SELECT    ndx.vchcode ,atypeid ,inputno , worknum ,dly.vchtype ,dly.qty ,dly.total ,dly.discounttotal ";
            sql += " FROM      DlyndxRetail ndx ,DlyRetail dly WHERE     dly.vchcode = ndx.vchcode AND ndx.vchtype IN ( 12, 13 ) ";
            // The same @worknum filters the inner lines, the join and the outer WHERE, so only
            // this shift's voucher lines are summed. Lines with ptypeidtype 1 and drafts 4 and 5
            // are excluded.
            sql += " AND ndx.draft NOT IN ( 4, 5 ) AND dly.ptypeidtype <> 1 AND WORKNUM = @worknum ";
            sql += " ) dly";
            sql += " ) a ON a.worknum = l.ID ";
            sql += " WHERE   l.ID = @worknum ";
            sql += " GROUP BY l.ID , l.ONWORK";

            using (GraspDBHelper mydb = new GraspDBHelper(dbName))
            {
                mydb.AddParameter("@worknum", worknum);
                DataRow dr = mydb.ExecuteFirstRowSQL(sql);
                if (dr != null)
                {
                    HashObject ret = new HashObject();
                    // DataRow column lookup falls back to a case-insensitive match, so "onwork"
                    // finds the ONWORK column.
                    ret["onwork"] = dr["onwork"].ToString();
                    ret["qty"] = dr["qty"].ToString();
                    ret["lsqty"] = dr["lsqty"].ToString();
                    ret["lsthqty"] = dr["lsthqty"].ToString();
                    ret["total"] = dr["total"].ToString();
                    ret["lstotal"] = dr["lstotal"].ToString();
                    ret["lsrealtotal"] = dr["lsrealtotal"].ToString();
                    ret["youhuitotal"] = dr["youhuitotal"].ToString();
                    ret["lsthrealtotal"] = dr["lsthrealtotal"].ToString();
                    return ret;
                }
                else
                {
                    return new HashObject();
                }
            }

        }
        /// <summary>
        /// Counts vouchers from the index table rather than detail lines. COUNT over a CASE with no
        /// ELSE skips the NULLs, so each type is counted separately. An aggregate without GROUP BY
        /// always yields one row, so a shift with no vouchers gets "0" counts rather than an empty
        /// hash.
        /// </summary>
        public IHashObject GetYWBillCount
            (
                string dbName,
                string worknum
            )
        {
            string sql = "SELECT  COUNT(Vchcode ) ywcount ";
            sql += " ,COUNT( CASE WHEN VchType = 12 THEN  Vchcode END) lsdcount "; 
            sql += " ,COUNT( CASE WHEN VchType = 13 THEN  Vchcode END) lsthdcount ";
            sql += " FROM DlyndxRetail ndx ";
            sql += " WHERE  ndx.vchtype IN ( 12, 13 ) AND ndx.draft NOT IN ( 4, 5 ) AND ndx.WorkNum = @worknum";
            using (GraspDBHelper mydb = new GraspDBHelper(dbName))
            {
                mydb.AddParameter("@worknum", worknum);
                DataRow dr = mydb.ExecuteFirstRowSQL(sql);
                if (dr != null)
                {
                    HashObject ret = new HashObject();
                    ret["ywcount"] = dr["ywcount"].ToString();
                    ret["lsdcount"] = dr["lsdcount"].ToString();
                    ret["lsthdcount"] = dr["lsthdcount"].ToString();
                    return ret;
                }
                else
                {
                    return new HashObject();
                }
            }

        }
        /// <summary>
        /// Sums PayTotal from VIPPayFee for one operator and one shift uniqueID. Savedate must fall
        /// within onwork and offwork, with both ends inclusive. The joins to employee and atype
        /// drop fees whose InputNo or AtypeID has no match. Only accounts whose first ten
        /// characters are one of the two listed codes are included.
        /// </summary>
        public IHashObject GetHYPayTotal
            (
                string dbName,
                string onwork,
                string offwork,
                string workuniqueid,
                string operatorid
            )
        {
            string sql = "SELECT    v.InputNo AS etypeid ,ISNULL(SUM(v.PayTotal),0) AS hypaytotal, COUNT(*) AS hypaycount ";
            sql += " FROM dbo.VIPPayFee v ,dbo.employee e ,dbo.atype a ";
            sql += " WHERE v.InputNo = e.etypeid AND v.AtypeID = a.atypeid AND v.InputNo = @operatorid AND v.WorkUniqueID = @workuniqueid ";
            sql += " AND v.Savedate >= @onwork AND v.Savedate <= @offwork AND LEFT(v.atypeid, 10) IN ( '0000100003', '0000100004')";
            // InputNo is fixed by the WHERE clause, so there is at most one group. With no
            // matching fees there is no row and the method returns an empty hash, unlike
            // GetYWBillCount.
            sql += " GROUP BY v.InputNo";
            using (GraspDBHelper mydb = new GraspDBHelper(dbName))
            {
                mydb.AddParameter("@onwork", onwork);
                mydb.AddParameter("@offwork", offwork);
                mydb.AddParameter("@workuniqueid", workuniqueid);
                mydb.AddParameter("@operatorid", operatorid);
                DataRow dr = mydb.ExecuteFirstRowSQL(sql);
                if (dr != null)
                {
                    HashObject ret = new HashObject();
                    ret["hypaytotal"] = dr["hypaytotal"].ToString();
                    ret["hypaycount"] = dr["hypaycount"].ToString();
                    return ret;
                }
                else
                {
                    return new HashObject();
                }
            }

        }
        /// <summary>
        /// Works the same way as GetHYPayTotal but reads VipProjNdx and applies no Savedate window.
        /// It returns an empty hash when no fees match.
        /// </summary>
        public IHashObject GetFWXMCZTotal
            (
                string dbName,
                string workuniqueid,
                string operatorid
            )
        {
            string sql = "SELECT    v.InputNo AS etypeid ,ISNULL(SUM(v.PayTotal),0) AS fwxmcztotal, COUNT(*) AS fwxmczcount ";
            sql += " FROM dbo.VipProjNdx v ,dbo.employee e ,dbo.atype a";
            sql += " WHERE v.InputNo = e.etypeid AND v.AtypeID = a.atypeid AND v.InputNo = @operatorid AND v.WorkUniqueID = @workuniqueid ";
            sql += " AND LEFT(v.atypeid, 10) IN ( '0000100003', '0000100004') GROUP BY v.InputNo";
            using (GraspDBHelper mydb = new GraspDBHelper(dbName))
            {
                mydb.AddParameter("@workuniqueid", workuniqueid);
                mydb.AddParameter("@operatorid", operatorid);
                DataRow dr = mydb.ExecuteFirstRowSQL(sql);
                if (dr != null)
                {
                    HashObject ret = new HashObject();
                    ret["fwxmcztotal"] = dr["fwxmcztotal"].ToString();
                    ret["fwxmczcount"] = dr["fwxmczcount"].ToString();
                    return ret;
                }
                else
                {
                    return new HashObject();
                }
            }

        }

        /// <summary>
        /// Returns one row per account with its code, name and combined total. The total draws on
        /// three UNION ALL sources: retail lines keyed by the numeric worknum, and VIPPayFee and
        /// VipProjNdx keyed by workuniqueid and the operator.
        /// </summary>
        public DataTable GetAtypeData
            (
                string dbName,
                string worknum,
                string workuniqueid,
                string operatorid
            )
        {
            string sql = " SELECT  a.atypeid , a.ausercode ,a.afullname ,SUM(b.total) AS total FROM atype a , ";
            sql += " ( SELECT dly.atypeid , ";
            sql += " SUM(CASE WHEN dly.vchtype = 13 THEN -dly.total ELSE dly.total END) total FROM DlyndxRetail ndx , DlyRetail dly ";
            // The retail branch leaves out the two account codes that GetWorkNumInfo reports, and
            // it negates type 13 totals so returns subtract.
            sql += " WHERE     dly.vchcode = ndx.vchcode AND dly.atypeid NOT IN ( '0000100001', '000040000390000' ) AND ndx.vchtype IN ( 12, 13 ) ";
            sql += "  AND ndx.draft NOT IN ( 4, 5 ) AND ndx.WORKNUM = @worknum GROUP BY  WORKNUM ,atypeid UNION ALL ";
            sql += " SELECT  v.AtypeID,SUM(ISNULL(v.PayTotal,0)) AS Total FROM dbo.VIPPayFee v ,dbo.employee e ,dbo.atype a , ";
            // The fee branches only keep accounts that also appear in fn_Atype's result for this
            // operator.
            sql += "  dbo.fn_Atype('N',@operatorid,-1) fa";
            sql += " WHERE v.InputNo = e.etypeid AND v.AtypeID = a.atypeid AND a.atypeid = fa.atypeid AND v.InputNo = @operatorid AND v.WorkUniqueID = @workuniqueid ";
            sql += " AND LEFT(v.atypeid, 10) IN ( '0000100003', '0000100004') GROUP BY v.AtypeID UNION ALL";
            sql += " SELECT  v.AtypeID,SUM(ISNULL(v.PayTotal,0)) AS Total FROM dbo.VipProjNdx v ,dbo.employee e ,dbo.atype a , ";
            sql += " dbo.fn_Atype('N',@operatorid,-1) fa";
            sql += " WHERE v.InputNo = e.etypeid  AND v.AtypeID = a.atypeid AND a.atypeid = fa.atypeid AND v.InputNo = @operatorid AND v.WorkUniqueID = @workuniqueid ";
            sql += " AND LEFT(v.atypeid, 10) IN ( '0000100003', '0000100004') GROUP BY v.AtypeID ) b";
            // UNION ALL keeps one row per source, and this GROUP BY adds them up. Example: an
            // account with retail total 50 and a VIP fee of 20 comes out as one row with total 70.
            sql += " WHERE   a.atypeid = b.atypeid GROUP BY a.atypeid , a.ausercode , a.afullname  ";
            using (GraspDBHelper mydb = new GraspDBHelper(dbName))
            {
                mydb.AddParameter("@worknum", worknum);
                mydb.AddParameter("@workuniqueid", workuniqueid);
                mydb.AddParameter("@operatorid", operatorid);
                return mydb.ExecuteDataTable(sql);
            }
        }
    }
}
