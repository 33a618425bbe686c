/*
 * Reads master and product data from the database named by dbName, mostly for incremental sync
 * against an update tag. Each method opens its own GraspDBHelper, binds parameters, runs SQL text
 * or a stored procedure, and disposes the helper before returning, so no state is shared between
 * calls. Most data methods come in pairs: a paged query that returns rows changed after the tag,
 * and a count over the same tag that supplies the total for the paging cut. In the basic-type
 * queries, the table and column names come from a mode code that is checked against an identifier
 * pattern. Values such as ids, dates and the tag go in as parameters.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using DAL.Utils;

namespace DAL.BasicInfo
{
    public class BasicInfoDAL
    {
        /// <summary>
        /// Accepts only non-empty names made solely of ASCII letters, digits and underscores. Table
        /// and column names cannot be passed as SQL parameters, so this check limits what a mode
        /// code can put into the SQL text.
        /// </summary>
        private static bool IsSafeIdentifier(string name)
        {
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, "^[A-Za-z0-9_]+$");
        }

        /// <summary>
        /// Returns one page of the basic-type table picked by cMOde, limited to rows whose
        /// updatetag exceeds nUpdateTag. A null cMOde throws at ToUpper, and a code that fails the
        /// identifier check returns an empty table without touching the database.
        /// </summary>
        public DataTable GetBaseInfo(string dbName, string cMOde, int nUpdateTag, int pageAllCount, int limit)
        {
            string typeName = "";
            cMOde = cMOde.ToUpper();
            // Four codes map to fixed tables. XJJ reads xjtype but rewrites cMOde to XJ, so the
            // column prefix becomes XJ. Any other code, say b, becomes B and reads table Btype
            // with columns Btypeid and Brec.
            switch (cMOde)
            {
                case "MD":
                    typeName = "meninfo";
                    break;
                case "K":
                    typeName = "stock";
                    break;
                case "E":
                    typeName = "employee";
                    break;
                case "D":
                    typeName = "department";
                    break;
                case "XJJ":
                    typeName = "xjtype";
                    cMOde = "XJ";
                    break;
                default:
                    typeName = cMOde + "type";
                    break;
            }
            // Only cMOde is checked, because typeName is either a fixed name or cMOde followed by
            // "type".
            if (!IsSafeIdentifier(cMOde))
                return new DataTable();
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                string sql = "";
                if (cMOde != "MD")
                {
                    // These three codes run fixed queries that bind no @updatetag, so nUpdateTag
                    // and both paging values have no effect on them; the default branch still set
                    // a typeName, but it is not used.
                    if (cMOde == "XJJLIST")
                    {
                        sql = "select * from xjjList where 1 = 1 ORDER BY xId";
                    }
                    else if (cMOde == "XJJP")
                    {
                        sql = "SELECT * FROM dbo.xj_ptype where 1 = 1 ORDER BY Id";
                    }
                    else if (cMOde == "XJJM")
                    {
                        sql = "SELECT * FROM dbo.xj_men where 1 = 1 ORDER BY Id";
                    }
                    else
                    {
                        // The subquery picks the pageAllCount type ids with the highest rec among
                        // rows newer than the tag. The outer query returns up to limit rows with
                        // those ids, lowest rec first. With pageAllCount 250 and limit 100, the
                        // 250 highest-rec ids are chosen and the 100 smallest-rec rows among them
                        // come back. limit and pageAllCount are ints, so only numbers enter the
                        // SQL text.
                        sql = string.Format("select top {0} * from {1} where 1 = 1 and updatetag > @updatetag and {2}typeid in (select top {3} {2}typeid from {1} where updatetag > @updatetag order by {2}rec desc) order by {2}rec asc", limit, typeName, cMOde, pageAllCount);
                        // Both uses of @updatetag in the text share this one binding.
                        db.AddParameter("@updatetag", nUpdateTag);
                    }
                }
                else
                {
                    // MD is not paged: every meninfo row newer than the tag comes back, and
                    // pageAllCount and limit go unused.
                    sql = "select * from meninfo where 1 = 1 and updatetag > @updatetag";
                    db.AddParameter("@updatetag", nUpdateTag);
                }

                return db.ExecuteDataTable(sql);
            }
        }

        /// <summary>
        /// Counts rows newer than the tag in the table GetBaseInfo would read for the same mode,
        /// and returns 0 when no row comes back.
        /// </summary>
        public int GetBaseInfoToalCount(string dbName, string cMOde, int nUpdateTag)
        {
            string typeName = "";
            cMOde = cMOde.ToUpper();
            switch (cMOde)
            {
                case "MD":
                    typeName = "meninfo";
                    break;
                case "K":
                    typeName = "stock";
                    break;
                case "E":
                    typeName = "employee";
                    break;
                case "D":
                    typeName = "department";
                    break;
                case "XJJ":
                    typeName = "xjtype";
                    cMOde = "XJ";
                    break;
                default:
                    typeName = cMOde + "type";
                    break;
            }
            // Here typeName is the value checked, since it alone enters this SQL; the rewrite of
            // cMOde to XJ has no effect on the count.
            if (!IsSafeIdentifier(typeName))
                return 0;
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                string sql = string.Format("select count(1) totalcount from {0} where 1 = 1 and updatetag > @updatetag",typeName);
                db.AddParameter("@updatetag", nUpdateTag);
                DataRow dr = db.ExecuteFirstRowSQL(sql);
                if (dr == null)
                    return 0;
                return Convert.ToInt32(dr["totalcount"].ToString());
            }
        }


        /// <summary>
        /// 商品多单位 pageAllCoount 去除的条数 总条数 - 页数 * 条数; 获取条数
        /// </summary>
        public DataTable GetPtypeUnit(string dbName, int nUpdateTag, int pageAllCoount, int limit)
        {
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                // The inner query takes the first pageAllCoount rows by ascending PTypeId and
                // Ordid, and the outer query keeps the last limit of those by taking the top in
                // reverse order.
                // With a total of 250, page 2 and 100 rows per page, the inner query keeps 50 rows
                // and the outer query returns those 50.
                string sql = string.Format("SELECT TOP {0} * FROM (SELECT TOP {1} * FROM xw_PtypeUnit WHERE  PTypeId IN (SELECT ptypeid FROM ptype WHERE updatetag > @updatetag ) ORDER BY PTypeId asc,Ordid asc ) a ORDER BY PTypeId desc,Ordid desc", limit, pageAllCoount);
                // The tag is bound after formatting, and only the inner IN subquery reads it, so
                // units are chosen by whether their product's ptype row changed after the tag.
                db.AddParameter("@updatetag", nUpdateTag);
                return db.ExecuteDataTable(sql);
            }
        }

        /// <summary>
        /// Counts unit rows whose product in ptype changed after the tag, using a join rather than
        /// the IN filter of GetPtypeUnit, and returns 0 when no row comes back.
        /// </summary>
        public int GetPtypeUnitToalCount(string dbName, int nUpdateTag)
        {
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                string sql = " SELECT COUNT(1) totalcount FROM ptype p,xw_PtypeUnit pu WHERE p.ptypeid=pu.PTypeId and p.updatetag > @updatetag";
                db.AddParameter("@updatetag", nUpdateTag);
                DataRow dr = db.ExecuteFirstRowSQL(sql);
                if (dr == null)
                    return 0;
                return Convert.ToInt32(dr["totalcount"].ToString());
            }
        }


        /// <summary>
        /// 商品条码
        /// </summary>
        public DataTable GetPtypeBarCode(string dbName, int nUpdateTag, int pageAllCoount, int limit)
        {
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                // Uses the same reverse-TOP paging as the unit query, with UnitID and Ordid added
                // to both orders so rows sharing a PTypeId come back in a fixed order.
                string sql = string.Format("SELECT TOP {0} * FROM (SELECT TOP {1} * FROM xw_PtypeBarCode WHERE PTypeId IN (SELECT ptypeid FROM ptype WHERE updatetag > @updatetag ) ORDER BY PTypeId asc,UnitID asc,Ordid asc ) a ORDER BY PTypeId desc,UnitID desc,Ordid desc", limit, pageAllCoount);
                db.AddParameter("@updatetag", nUpdateTag);
                return db.ExecuteDataTable(sql);
            }
        }

        /// <summary>
        /// Same count as GetPtypeUnitToalCount, taken over barcode rows instead of unit rows.
        /// </summary>
        public int GetPtypeBarCodeToalCount(string dbName, int nUpdateTag)
        {
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                string sql = "SELECT COUNT(1) totalcount FROM ptype p,xw_PtypeBarCode pu WHERE p.ptypeid=pu.PTypeId and p.updatetag > @updatetag";
                db.AddParameter("@updatetag", nUpdateTag);
                DataRow dr = db.ExecuteFirstRowSQL(sql);
                if (dr == null)
                    return 0;
                return Convert.ToInt32(dr["totalcount"].ToString());
            }
        }


        /// <summary>
        /// 商品多价格
        /// </summary>
        public DataTable GetPtypePrice(string dbName, int nUpdateTag, int pageAllCoount, int limit)
        {
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                // Unlike the unit and barcode queries, the inner cut here orders by PTypeId alone.
                // UnitID and PRTypeId only order the rows that are returned.
                string sql = string.Format("SELECT TOP {0} * FROM (SELECT TOP {1} * FROM xw_P_PtypePrice WHERE PTypeId IN (SELECT ptypeid FROM ptype WHERE updatetag > @updatetag ) ORDER BY PTypeId asc ) a ORDER BY PTypeId DESC,UnitID DESC,PRTypeId DESC", limit, pageAllCoount);
                db.AddParameter("@updatetag", nUpdateTag);
                return db.ExecuteDataTable(sql);
            }
        }

        public int GetPtypePriceToalCount(string dbName, int nUpdateTag)
        {
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                string sql = "SELECT COUNT(1) totalcount FROM ptype p,xw_P_PtypePrice pu WHERE p.ptypeid=pu.PTypeId and p.updatetag > @updatetag";
                db.AddParameter("@updatetag", nUpdateTag);
                DataRow dr = db.ExecuteFirstRowSQL(sql);
                if (dr == null)
                    return 0;
                return Convert.ToInt32(dr["totalcount"].ToString());
            }
        }

        /// <summary>
        /// 商品多会员价格
        /// </summary>
        public DataTable GetPtypeKPrice(string dbName, int nUpdateTag, int pageAllCoount, int limit)
        {
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                // Same shape as GetPtypePrice, run over Xw_P_PtypeKPrice.
                string sql = string.Format("SELECT TOP {0} * FROM (SELECT TOP {1} * FROM Xw_P_PtypeKPrice WHERE PTypeId IN (SELECT ptypeid FROM ptype WHERE updatetag > @updatetag ) ORDER BY PTypeId asc ) a ORDER BY PTypeId desc,UnitID DESC,PRTypeId DESC", limit, pageAllCoount);
                db.AddParameter("@updatetag", nUpdateTag);
                return db.ExecuteDataTable(sql);
            }
        }

        /// <summary>
        /// Same count as GetPtypePriceToalCount, taken over Xw_P_PtypeKPrice rows.
        /// </summary>
        public int GetPtypeKPriceToalCount(string dbName, int nUpdateTag)
        {
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                string sql = "SELECT COUNT(1) totalcount FROM ptype p,Xw_P_PtypeKPrice pu WHERE p.ptypeid=pu.PTypeId and p.updatetag > @updatetag";
                db.AddParameter("@updatetag", nUpdateTag);
                DataRow dr = db.ExecuteFirstRowSQL(sql);
                if (dr == null)
                    return 0;
                return Convert.ToInt32(dr["totalcount"].ToString());
            }
        }

        /// <summary>
        /// Runs xw_GetBasicdata with cMOde, the tag and etypeid passed as strings and 0 for both
        /// record bounds. The helper returns the procedure's table and fills resultValue from the
        /// same call.
        /// </summary>
        public DataTable GetBasicData(string dbName, string cMOde, string nUpdateTag, string etypeid, out int resultValue)
        {
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                db.AddParameter("@cMode", cMOde);
                db.AddParameter("@nUpdateTag", nUpdateTag);
                db.AddParameter("@EtypeID", etypeid);
                db.AddParameter("@beginRec", 0);
                db.AddParameter("@endRec", 0);
                return db.ExecuteProcedureReturnValueAndResult("xw_GetBasicdata", out resultValue);
            }
        }

        /// <summary>
        /// 点菜
        /// </summary>
        /// <param name="lttype">点餐标示--增加中转站</param>
        /// <param name="mode">加载条件 1 菜品菜系, 2菜品,3套餐,4折扣,5点菜历史</param>
        /// <param name="qty">如果是加载点菜历史时为VIPCardRec</param>
        /// <param name="ktypeid">仓库</param>
        /// <param name="menid">门店</param>
        /// <param name="operatorid">操作人</param>
        /// <param name="date">时间</param>
        /// <param name="vipcardid">会员卡</param>
        public DataTable LoadbaseInfo(string dbName,
            string lttype,
            string mode,
            string qty,
            string ktypeid,
            string operatorid,
            string menid = "",
            string date = "",
            int vipcardid = 0)
        {
            // All eight arguments are bound on every call, so the optional ones reach
            // p_br_loadbaseinfo as empty strings and 0 rather than being left out. qty is bound to
            // @AQry.
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                db.AddParameter("@ltType", lttype);
                db.AddParameter("@AMode", mode);
                db.AddParameter("@AQry", qty);
                db.AddParameter("@Aktypeid", ktypeid);
                db.AddParameter("@Adate", date);
                db.AddParameter("@OPERATORID", operatorid);
                db.AddParameter("@MenID", menid);
                db.AddParameter("@VipCardid", vipcardid);

                return db.ExecuteProcedure("p_br_loadbaseinfo");
            }
        }

        /// <summary>
        /// 获取单个商品详细价格信息
        /// </summary>
        public DataTable GetOnePriceValue(string dbName, string ptypeid, string ktypeid, string date,int ucode)
        {
            // The first branch returns the unit row for ucode from fn_unitPtype(-1), priced at
            // PREPRICE4 and marked ptypeidtype 0. The second returns active promotion rows for the
            // same id, marked 1 and priced at Promoprice unless that is 0. UNION ALL needs the
            // same 16 columns in order from both branches, so constants fill those the promotion
            // tables lack. An empty ktypeid on a promotion matches any warehouse; otherwise it
            // must be a prefix of @ktypeid, so 0001 matches 00010002.
            string sql = "SELECT ptypeid, dbo.GetBarcodeUnitOne(PTYPEID,UCode,'') as barcode, costmode, uname, ucode, urate, PREPRICE4 price , preprice4, pgmancode,snmancode,kwmancode," +
                                    "0 promovchcode,0 ptypeidtype, 0 isalone, isweight, ptypetype " +
                          " FROM dbo.fn_unitPtype(-1) WHERE PTYPEID = @ptypeid AND UCODE = @ucode " +
                          " union all " +
                          " SELECT " +
                          "  du.ptypeid, barcode,0 costmode,'' uname,0 ucode, 1 urate, " +
                          " CASE WHEN Promoprice <> 0 THEN Promoprice ELSE  preprice4 END   price , preprice4, 0 pgmancode,0 snmancode," +
                          "0 kwmancode," +
                          "ndx.vchcode promovchcode,1 ptypeidtype, ndx.isalone, 0 isweight, 0 ptypetype" +
                        " FROM  Pos_Dummy_Ptype du," +
                        "Pos_Dummy_Ndx p_ndx," +
                        "PromoNDX ndx " +
                        "   WHERE du.ptypeid = p_ndx.ptypeid " +
                          " AND p_ndx.vchcode = ndx.vchcode " +
                          " and du.PTYPEID = @ptypeid " +
                          " and case  when ktypeid = '' then @ktypeid else ktypeid end  = case when  ktypeid = '' then @ktypeid else left(@ktypeid,len(ktypeid)) end " +
                          " and @date BETWEEN PromoStartDate AND PromoEndDate " +
                          "  AND STATUS > 0 and deleted = 0 AND du.ptypeid <> 'A000000000'";
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                db.AddParameter("@ptypeid", ptypeid);
                db.AddParameter("@date", date);
                db.AddParameter("@ktypeid", ktypeid);
                db.AddParameter("@ucode", ucode);
                return db.ExecuteDataTable(sql);
            }
        }

        public DataTable GetPosList(string dbName, string sztypeid, string operatorid, string menid, string custom, string ktypeid)
        {
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                // The mode is fixed to P here; a caller cannot choose it.
                db.AddParameter("@cMode", "P");
                db.AddParameter("@szTypeid", sztypeid);
                db.AddParameter("@Ktypeid", ktypeid);
                db.AddParameter("@OperatorID", operatorid);
                db.AddParameter("@MenID", menid);
                db.AddParameter("@Custom", custom);

                return db.ExecuteProcedure("p_hh_GetPOSList");
            }
        }

        public DataTable GetGoodsStocks(string dbName, string ptypeid, string ktypeid)
        {
            // Both ids are bound as parameters and filter the rows of the table function.
            string sql = "SELECT * FROM dbo.fn_GoodsStocks() where ptypeid = @ptypeid and ktypeid = @ktypeid";
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                db.AddParameter("@ptypeid", ptypeid);
                db.AddParameter("@ktypeid", ktypeid);
                return db.ExecuteDataTable(sql);
            }
        }
    }
}
