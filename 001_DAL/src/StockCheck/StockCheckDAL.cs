/*
 * Handles stock-count (盘点) data for a named database. AddOneCheckTag calls a stored procedure and
 * returns its output parameters, including the date and update tag, plus the return value.
 * SaveCheckTemp stages one counted row as name/value rows in SaveTmptab under a GUID.
 * SaveCheckCount passes a GUID and update tag to p_hh_SaveCheckedCount and returns its outputs.
 * UpdateCheckHistory copies one tag's rows into the _old history tables. QueryCheckCount,
 * DeleteCheckData and GetOneGoodsStock read, clear or query by tag, warehouse and product. Every
 * method opens and disposes its own helper, so only the tag and GUID values passed between calls
 * link them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DAL.Utils;
using Carpa.Web.Script;

namespace DAL.StockCheck
{
    /// <summary>
    /// 盘点
    /// </summary>
    public class StockCheckDAL
    {
        /// <summary>
        /// 添加输入数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="param">hashObject:ktypeid,operatorid,enddate
        /// @mode =1</param>
        /// <returns>hashObject:date,updatetag,retValue</returns>
        public IHashObject AddOneCheckTag(string dbName, IHashObject param)
        {
            // DbHelper is built from the resolved connection string here, since this call reads
            // output parameters together with the procedure's return value.
            using (DbHelper db = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                db.AddParameter("@ktypeid", param.GetValue<string>("ktypeid"));
                // @date is in/out: the enddate sent in may be overwritten by the procedure and
                // comes back in outParameters; a missing enddate is sent as "".
                db.AddInputOutputParameter("@date", param.GetValue<string>("enddate", ""));
                // @updatetag starts empty and is filled in by the procedure.
                db.AddOutputParameter("@updatetag", "");
                db.AddParameter("@etypeid", param.GetValue<string>("operatorid"));
                // mode is bound as the int 1 here, while the string overload binds the text "1".
                db.AddInputOutputParameter("@mode", 1);
                IHashObject outParameters;
                // The return value is read separately from the output parameters.
                int retValue = db.ExecuteOutputParameterProcedureAndReturnValue
                           (@"p_hh_AddOneCheckTag", out outParameters);

                // The return value is added to the same hash so the caller gets outputs and status
                // from one object.
                outParameters["retValue"] = retValue;

                return outParameters;
            }
        }
        /// <summary>
        /// 添加输入数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="ktypeid"></param>
        /// <param name="endDate"></param>
        /// <param name="operatorid"></param>
        /// <returns>hashObject:date,updatetag,retValue</returns>
        public IHashObject AddOneCheckTag(string dbName, string ktypeid, string endDate, string operatorid)
        {
            // Same call as the hash overload but with explicit arguments; endDate is passed as
            // given, with no "" default when it is null.
            using (DbHelper db = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                db.AddParameter("@ktypeid", ktypeid);
                db.AddInputOutputParameter("@date", endDate);
                db.AddOutputParameter("@updatetag", "");
                db.AddParameter("@etypeid", operatorid);
                // Unlike the other overload, mode is bound as the string "1".
                db.AddInputOutputParameter("@mode", "1");
                IHashObject outParameters;
                int retValue = db.ExecuteOutputParameterProcedureAndReturnValue
                           (@"p_hh_AddOneCheckTag", out outParameters);

                outParameters["retValue"] = retValue;

                return outParameters;
            }
        }
        /// <summary>
        /// 保存临时盘点数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="param">hashObject:guid,krec,prec,kwtypeid,qty,goodsno,costmode,stockqty,updatetag,jobnumber,
        /// outfactorydate,goodsbatchid,total,etypeid,checkmode,date,goodsorderid,checksideqty,pgholinqty,stockpgholinqty,
        /// pgholqty,isnew,snmancode,pgmancode,kwmancode,usefulenddate,sltypeid</param>
        public void SaveCheckTemp(string dbName, IHashObject param, string pdmode)
        {
            string prefix = string.Empty;
            // Builds a single INSERT ... SELECT ... UNION ALL statement that writes one SaveTmptab
            // row per field, each row holding the shared GUID, a fixed name in UName and the field
            // value in UValues.
            StringBuilder sql = new StringBuilder();
            // values collects field values in the order AddValue is called, and each value's index
            // becomes its placeholder name, so the SQL text and the bound parameters stay aligned.
            List<string> values = new List<string>();
            string guid = param.GetValue<string>("guid");
            sql.AppendLine(string.Format(" insert into {0}SaveTmptab(GUID,UName,UValues) ", prefix));
            // The name inside '{0}' is written as a quoted literal, so UName receives the text
            // "@szKtypeid" itself; AddValue returns the placeholder, here @value0 for krec, then
            // @value1 for prec, up to @value25 for sltypeid.
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all", "@szKtypeid", AddValue(values, param.GetValue<string>("krec"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@szPtypeid", AddValue(values, param.GetValue<string>("prec"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@szKWtypeid", AddValue(values, param.GetValue<string>("kwtypeid"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@dQty", AddValue(values, param.GetValue<string>("qty"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@lGoodsNo", AddValue(values, param.GetValue<string>("goodsno"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@lCostMode", AddValue(values, param.GetValue<string>("costmode"))));
            // The stored name is not the hash key: "date" is saved as @Date, as "checkmode" is
            // later saved as @checkedmode and "pgholinqty" as @Sqlpgholnqty.
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@Date", AddValue(values, param.GetValue<string>("date"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@StockQty", AddValue(values, param.GetValue<string>("stockqty"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@nUpdateTag", AddValue(values, param.GetValue<string>("updatetag"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@JobNumber", AddValue(values, param.GetValue<string>("jobnumber"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@OutFactoryDate", AddValue(values, param.GetValue<string>("outfactorydate"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@GoodsBatchID", AddValue(values, param.GetValue<string>("goodsbatchid"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@TotaL", AddValue(values, param.GetValue<string>("total"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@etypeid", AddValue(values, param.GetValue<string>("etypeid"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@checkedmode", AddValue(values, param.GetValue<string>("checkmode"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@SqlGoodsOrderID", AddValue(values, param.GetValue<string>("goodsorderid"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@checkSideQty", AddValue(values, param.GetValue<string>("checksideqty"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@Sqlpgholnqty", AddValue(values, param.GetValue<string>("pgholinqty"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@SqlStockpgHolInqt", AddValue(values, param.GetValue<string>("stockpgholinqty"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@pgholqty", AddValue(values, param.GetValue<string>("pgholqty"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@sqlIsNew", AddValue(values, param.GetValue<string>("isnew"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@sqlSnManCode", AddValue(values, param.GetValue<string>("snmancode"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@sqlPgManCode", AddValue(values, param.GetValue<string>("pgmancode"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@sqlKwManCode", AddValue(values, param.GetValue<string>("kwmancode"))));
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} union all ", "@UsefulEndDate", AddValue(values, param.GetValue<string>("usefulenddate"))));
            // The last SELECT has no union all, which ends the statement; a field added after it
            // must give this line a trailing union all.
            sql.AppendLine(string.Format(@"select @guid,'{0}',{1} ", "@szSLtypeid", AddValue(values, param.GetValue<string>("sltypeid"))));

            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                // The GUID is bound once and shared by every SELECT row; a null GUID is sent as an
                // empty string.
                db.AddParameter("@guid", guid ?? string.Empty);
                // Binds @value0 through @value25 in exactly the order AddValue created them.
                for (int index = 0; index < values.Count; index++)
                {
                    db.AddParameter("@value" + index, values[index]);
                }
                // All 26 rows go in with one statement execution.
                db.ExecuteNonQuerySQL(sql.ToString());
            }
        }

        private static string AddValue(List<string> values, string value)
        {
            values.Add(value ?? string.Empty);
            return "@value" + (values.Count - 1);
        }

        /// <summary>
        /// Doubles each single quote so a value such as a'b becomes a''b inside a quoted SQL
        /// literal; null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 保存盘点数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="guid"></param>
        /// <param name="ktypeid"></param>
        /// <param name="etypeid"></param>
        /// <param name="date"></param>
        /// <param name="updatetag"></param>
        /// <param name="checkedOrderID"></param>
        /// <returns>hashObject:checkorderid</returns>
        public IHashObject SaveCheckCount(string dbName, string guid, string ktypeid, string etypeid, string date, string updatetag, int checkedOrderID = 0)
        {
            // Counted data is submitted with @checkedmode fixed at 1.
            using (DbHelper db = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                db.AddParameter("@SzGuid", guid);
                db.AddParameter("@szKtypeid", ktypeid);
                db.AddParameter("@szetypeid", etypeid);
                db.AddParameter("@szDate", date);
                db.AddParameter("@checkedmode", 1);
                db.AddParameter("@updateTag", updatetag);
                // checkedOrderID is only the starting value of the @CheckedID output; whatever the
                // procedure writes back is returned in outParameters.
                db.AddOutputParameter("@CheckedID", checkedOrderID);

                IHashObject outParameters;
                int retValue = db.ExecuteOutputParameterProcedureAndReturnValue
                           (@"p_hh_SaveCheckedCount", out outParameters);

                outParameters["retValue"] = retValue;

                return outParameters;
            }
        }
        /// <summary>
        /// 保存盘点历史记录
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="pageParams">hashObject:updatetag,ktypeid,operatorid,allover,pdmode</param>
        public void UpdateCheckHistory(string dbName, IHashObject pageParams)
        {
            // Copies the rows of one update tag from CheckedCount, pgCheckedCount and
            // Sn_checkSerial into their _old tables under a rewritten tag. When allover is not 1,
            // each copy is restricted to the operator and preceded by a delete of that operator's
            // earlier history for the same tag and warehouse, so a rerun replaces the history
            // rather than adding to it.
            using (GraspDBHelper dbm = new GraspDBHelper(dbName))
            {
                // allow is set to 1, so every allow == 0 alternative below resolves to its other
                // side: the +1000000 tag forms and the etypeid filters are the ones used.
                int allow = 1;
                //面对盘点或者非员工账号
                string updatetag = allow == 0 ? Math.Abs(pageParams.GetValue<int>("updatetag")).ToString() : (Math.Abs(pageParams.GetValue<int>("updatetag")) + 1000000).ToString();
                // Built as SQL text, not a number, because it is spliced into the copy SELECT;
                // with allover != 1 the stored tag is (-updatetag) + 1000000, so a source tag of
                // -5 is saved as 1000005, the value the delete uses.
                string updatetag2 = allow == 0 || pageParams.GetValue<int>("allover") == 1 ? "-updatetag" : "(-updatetag) + 1000000";
                // Used by the pg and serial-number copies, qualified with a. because those selects
                // join two tables that both have updatetag.
                string updatetag3 = allow == 0 ? "-a.updatetag" : "-a.updatetag + 1000000";
                // ktypeid is spliced inside quotes below, so its single quotes are doubled first.
                string ktypeid = EscapeSql(pageParams.GetValue<string>("ktypeid"));
                string sqlqq = string.Empty;
                string sql = string.Empty;
                string pdMode = pageParams.GetValue<string>("pdmode","");
                string prefix = string.Empty;

                // Per-operator branch: for each of the three history tables a delete and an insert
                // are sent together as one batch.
                if (pageParams.GetValue<int>("allover") != 1)
                {
                    // The numeric tag is spliced bare, while ktypeid and operatorid go inside
                    // quotes after quote doubling.
                    sqlqq = "delete " + prefix + "CheckedCount_old where UpdateTag= " + updatetag + " and ktypeid = '" + ktypeid + "' ";
                    if (allow != 0)
                    {
                        sqlqq += " and etypeid = '" + EscapeSql(pageParams.GetValue<string>("operatorid")) + "' ";
                    }
                    // Skips rows with an empty ptypeid, writes checkedmode as the constant 3,
                    // keeps the source id as checkorderid and reads the rows in Id order.
                    sql = "insert into " + prefix + "checkedcount_old" +
                            "(ktypeid,ptypeid,kwtypeid,sltypeid,goodsorder,costmode,checkednumber,updatetag,stockqty, " +
                            "[date],jobnumber,outfactorydate,usefulenddate," +
                            "goodsbatchid,total,etypeid,checkedmode,checkSideQty,pgholqty,pgholInqty,stockpgholinqty,checkorderid) " +
                            " select ktypeid,ptypeid,kwtypeid,sltypeid,goodsorder,costmode,checkednumber," + updatetag2 + ",stockqty," +
                            "[date],jobnumber,outfactorydate,usefulenddate," +
                            "goodsbatchid,  " +
                            "total,etypeid,3,checkSideQty,pgholqty,pgholInqty,stockpgholinqty,id from " + prefix + "checkedcount where ptypeid<>'' and  updatetag=" + pageParams.GetValue<int>("updatetag") +
                            (allow == 0 ? "" : " and etypeid = '" + EscapeSql(pageParams.GetValue<string>("operatorid")) + "' ") + " order by [Id] ";
                    // The delete and insert run in one ExecuteNonQuerySQL call, so the old history
                    // is cleared just before the new copy is written.
                    dbm.ExecuteNonQuerySQL(sqlqq + sql);
                    sqlqq = "delete from " + prefix + "pgcheckedcount_old  where updatetag= " + updatetag + " and ktypeid = '" + ktypeid + "' ";
                    if (allow != 0)
                    {
                        sqlqq += " and etypeid = '" + EscapeSql(pageParams.GetValue<string>("operatorid")) + "' ";
                    }
                    // pg rows are joined to CheckedCount on product, warehouse, operator, tag and
                    // checkedorderid = id, so only pg rows belonging to a counted row of this tag
                    // are copied.
                    sql = " Insert into " + prefix + "pgcheckedcount_old" +
                           "(ptypeid, ktypeid,etypeid,date,UpdateTag, pgDetail, pgQty, checkpgqty, IsCut, checkedorderid) " +
                           " select a.ptypeid, a.ktypeid,a.etypeid,a.date," + updatetag3 + ",a.pgDetail,a.pgQty,a.checkpgqty,a.IsCut,a.checkedorderid " +
                           "from " + prefix + "pgcheckedcount a," + prefix + "checkedcount b " +
                             " where a.ptypeid =b.ptypeid and a.ktypeid = b.ktypeid and a.etypeid = b.etypeid and a.checkedorderid = b.id and a.updatetag = b.updatetag " +
                             " and b.updatetag=" + pageParams.GetValue<int>("updatetag") + (allow == 0 ? "" : " and a.etypeid = '" + EscapeSql(pageParams.GetValue<string>("operatorid")) + "' ");
                    dbm.ExecuteNonQuerySQL(sqlqq + sql);
                    sqlqq = " delete from " + prefix + "Sn_checkSerial_old  where updatetag= " + updatetag + " and ktypeid = '" + ktypeid + "' ";
                    if (allow != 0)
                    {
                        sqlqq += " and etypeid = '" + EscapeSql(pageParams.GetValue<string>("operatorid")) + "' ";
                    }
                    // Serial rows use the same join as the pg copy plus sltypeid.
                    sql = " Insert into " + prefix + "Sn_checkSerial_old" +
                           "(Checkedorderid,ptypeid, ktypeid,sltypeid,etypeid,snNO,SnDemo,SnOrderID,updatetag,checkdate) " +
                           " select a.Checkedorderid,a.ptypeid, a.ktypeid,a.sltypeid,a.etypeid,a.snNO,a.SnDemo,a.SnOrderID," + updatetag3 + ",a.checkdate " +
                           "from  " + prefix + "Sn_checkSerial a," + prefix + "checkedcount b " +
                              " where a.ptypeid =b.ptypeid and a.ktypeid = b.ktypeid and a.sltypeid = b.sltypeid and a.etypeid = b.etypeid and a.updatetag = b.updatetag and a.Checkedorderid=b.ID " +
                               "and b.updatetag=" + pageParams.GetValue<int>("updatetag") + (allow == 0 ? "" : " and a.etypeid = '" + EscapeSql(pageParams.GetValue<string>("operatorid")) + "' ");
                    dbm.ExecuteNonQuerySQL(sqlqq + sql);


                }
                else
                {

                    //如果为完成单据则状态不变
                    sql = "insert into " + prefix + "checkedcount_old" +
                               "(ktypeid,ptypeid,kwtypeid,sltypeid,goodsorder,costmode,checkednumber,updatetag,stockqty, [date],jobnumber,outfactorydate,usefulenddate," +
                               "goodsbatchid,total,etypeid,checkedmode,checkSideQty,pgholqty,pgholInqty,stockpgholinqty,checkorderid) " +
                               " select ktypeid,ptypeid,kwtypeid,sltypeid,goodsorder,costmode,checkednumber,-updatetag,stockqty,[date],jobnumber,outfactorydate,usefulenddate," +
                               "goodsbatchid,  " +
                               "total,etypeid,3,checkSideQty,pgholqty,pgholInqty,stockpgholinqty,id from " + prefix + "checkedcount where ptypeid<>'' and  updatetag=" + pageParams.GetValue<int>("updatetag") + " order by [Id] ";
                    // Completion branch: no earlier history is deleted, no operator filter
                    // applies, and the stored tag is plain -updatetag, so a tag of 7 is saved as
                    // -7.
                    dbm.ExecuteNonQuerySQL(sql);
                    // Here pg rows are copied from pgCheckedCount by tag alone, without the join
                    // to CheckedCount used in the per-operator branch.
                    sql = " Insert into " + prefix + "pgcheckedcount_old" +
                           "(ptypeid, ktypeid,etypeid,date,UpdateTag, pgDetail, pgQty, checkpgqty, IsCut,checkedorderid) " +
                           " select a.ptypeid, a.ktypeid,a.etypeid,a.date,-updatetag,a.pgDetail,a.pgQty,a.checkpgqty,a.IsCut,a.checkedorderid " +
                           "from  " + prefix + "pgcheckedcount a  where updatetag=" + pageParams.GetValue<int>("updatetag");
                    dbm.ExecuteNonQuerySQL(sql);
                    // DISTINCT drops duplicate serial rows before they are copied.
                    sql = " Insert into " + prefix + "Sn_checkSerial_old" +
                           "(ptypeid, ktypeid,sltypeid,etypeid,[checkdate],UpdateTag, SnNo, SnDemo,SnorderID,Checkedorderid) " +
                           " select DISTINCT a.ptypeid,a.ktypeid,a.sltypeid,a.etypeid,[checkdate],-updatetag,a.SnNo,a.SnDemo,a.SnorderID,Checkedorderid " +
                           "from  " + prefix + "Sn_checkSerial a  where updatetag=" + pageParams.GetValue<int>("updatetag");
                    // Each of the three inserts is a separate ExecuteNonQuerySQL call.
                    dbm.ExecuteNonQuerySQL(sql);
                }
            }
        }


        /// <summary>
        /// 查询盘点数量
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="updatetag"></param>
        /// <param name="ktypeid"></param>
        public bool QueryCheckCount(string dbName, string updatetag, string ktypeid)
        {
            // Returns true only when exactly one CheckedCount row matches the tag and warehouse
            // and its checkedmode is 3, the same constant UpdateCheckHistory writes; zero matching
            // rows or several give false.
            using (GraspDBHelper dbm = new GraspDBHelper(dbName))
            {
                string prefix = string.Empty;

                string sql = "select checkedmode from " + prefix + "CheckedCount where UpdateTag= @updatetag and KTypeID=@ktypeid ";

                dbm.AddParameter("@updatetag", updatetag);
                // A null ktypeid is sent as an empty string.
                dbm.AddParameter("@ktypeid", ktypeid ?? string.Empty);
                System.Data.DataTable table = dbm.ExecuteSQL(sql);
                // The first column is compared as text, so a numeric checkedmode of 3 matches
                // through ToString.
                if (table.Rows.Count == 1 && table.Rows[0][0].ToString() == "3")
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 清除盘点数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="ktypeid"></param>
        /// <param name="updatetag"></param>
        /// <param name="operatorid"></param>
        public void DeleteCheckData(string dbName, string ktypeid, string updatetag, string operatorid)
        {
            // Deletes only the given operator's rows for the tag and warehouse, and rows with an
            // empty PTypeID are kept, the same ptypeid<>'' filter UpdateCheckHistory applies when
            // copying.
            string sql = " DELETE CheckedCount "
                       + " WHERE UpdateTag = @updatetag"
                       + " AND PTypeID <> ''"
                       + " AND KTypeID = @ktypeid" 
                       + " AND ETypeid = @operatorid";
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                db.AddParameter("@ktypeid", ktypeid);
                db.AddParameter("@updatetag", updatetag);
                db.AddParameter("@operatorid", operatorid);
                db.ExecuteNonQuerySQL(sql);
            }
        }
        /// <summary>
        /// 指定商品的结存存量
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="ptypeid"></param>
        /// <param name="ktypeid"></param>
        /// <param name="endate"></param>
        /// <param name="etypeid"></param>
        /// <returns>queryStockQty</returns>
        public System.Data.DataTable GetOneGoodsStock(string dbName, string ptypeid,
            string ktypeid, string endate, string etypeid)
        {
            // Only ptypeid, ktypeid, endate and etypeid come from the caller; the barcode type,
            // location and batch are sent empty and the barcode id and quantity as 0.
            using (GraspDBHelper db = new GraspDBHelper(dbName))
            {
                //计算方法
                db.AddParameter("@cMode", "");
                //库房分店编号  按单个仓库为单位查询
                db.AddParameter("@szKTypeID", ktypeid);
                //条码类别
                db.AddParameter("@szSLTypeID", "");
                //仓位编号
                db.AddParameter("@szKWTypeID", "");
                //商品编号
                db.AddParameter("@szPTypeID", ptypeid);
                //商品批次
                db.AddParameter("@GoodsBatchID", "");
                //商品条码
                db.AddParameter("@GoodsorderID", 0);
                //querystockqty 商品数量 可以为零/大于等于0小于0 
                db.AddParameter("@qty", 0);
                //查询结束日期
                db.AddParameter("@Date", endate);
                //当前用户ID
                db.AddParameter("@Operator", etypeid);
                // The procedure's result set is returned unchanged.
                return db.ExecuteProcedure("P_HH_QueryOneGoodsStocks");
            }
        }
    }
}
