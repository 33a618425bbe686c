/*
 * Wraps the promotion procedures and promotion table reads of an account database. The per-line
 * calls pass item, counter group, supplier, VIP card, user code and bill date to the p_hh_
 * procedures and return their result tables. CheckFullLimits and SaveFullLimits instead pass
 * parallel |-separated lists whose items must line up position by position. The GetPromo readers
 * return rows of each table joined to PromoNDX for promotions with Status 1 whose PROMOENDDATE is
 * not before the given date, so one date loads a consistent set. GetDumyPtype and GetPromoTag work
 * with update tags instead.
 */
using System;
using System.Data;
using System.Linq;
using DAL.Utils;
namespace DAL.Promo
{
    /// <summary>
    /// Has no state. Each call opens a helper on dbName, runs one procedure or query, and returns
    /// its result.
    /// </summary>
    public class PromoDAL
    {
        /// <summary>
        /// 返回促销是否优惠单独专享1是0否
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="promoVchcode"></param>
        /// <returns></returns>
        public int GetIsAlone(string dbName, string promoVchcode)
        {
            // A null code is searched as "". A code with no PromoNDX row counts as not exclusive
            // and returns 0.
            string sql = "select IsAlone from PromoNDX where vchcode = @vchcode";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@vchcode", promoVchcode ?? "");
                DataRow dr = dbHelper.ExecuteFirstRowSQL(sql);
                if (null == dr)
                    return 0;
                return Convert.ToInt32(dr["IsAlone"]);
            }
        }
        /// <summary>
        /// 做完船单折扣直购促销后，返回促销促销信息以及促销折扣，包括：船单折扣直购，船单折扣返回现金给积分卡，船单折扣返卡片
        /// </summary>
        /// <param name="dbName">库名</param>
        /// <param name="ptypeid">商品ID</param>
        /// <param name="btypeid">柜组ID</param>
        /// <param name="ktypeid">供应商ID</param>
        /// <param name="vipcardid">VIPID</param>
        /// <param name="ucode">用户码</param>
        /// <param name="billdate">船单日期</param>
        /// <returns></returns>
        public DataTable GetOnePromoDirectDiscount(string dbName, string ptypeid, string btypeid, string ktypeid, string vipcardid, int ucode, string billdate)
        {
            // Arguments are passed as given, with no null-to-empty replacement as in GetIsAlone.
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@szPtypeId", ptypeid);// 商品ID
                dbHelper.AddParameter("@szBtypeId", btypeid);// 柜组ID
                dbHelper.AddParameter("@szKtypeId", ktypeid);// 供应商ID
                dbHelper.AddParameter("@szVipCardid", vipcardid); // VIPID
                dbHelper.AddParameter("@nUCode", ucode); // 用户码
                dbHelper.AddParameter("@szBillDate", billdate); //船单日期
                return dbHelper.ExecuteProcedure("p_hh_GetOnePromoDirectDiscount");
            }
        }
        /// <summary>
        /// 做完满就类促销后，返回满就类相关的促销信息，用于对促销的限制循环和限制组合循环
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="ptypeid">商品ID</param>
        /// <param name="btypeid">柜组ID</param>
        /// <param name="ktypeid">供应商ID</param>
        /// <param name="vipcardid">VIPID</param>
        /// <param name="ucode">用户码</param>
        /// <param name="billdate">船单日期</param>
        /// <param name="qty">船单单行数量</param>
        /// <param name="total">船单单行总价</param>
        /// <param name="isSaleBillUsable">船单是否可用，是否走优惠券，是否是平台优惠券</param>
        /// <param name="vchcode">促销vchcode</param>
        /// <returns></returns>
        public DataTable GetOnePromoFull(string dbName, string ptypeid, string btypeid, string ktypeid, string vipcardid, int ucode, string billdate, decimal qty, decimal total, int isSaleBillUsable, int vchcode)
        {
            // qty and total describe a single bill line. The promotion is selected by the int
            // vchcode, whereas GetIsAlone takes its code as a string.
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@szPtypeId", ptypeid);
                dbHelper.AddParameter("@szBtypeId", btypeid);
                dbHelper.AddParameter("@szKtypeId", ktypeid);
                dbHelper.AddParameter("@szVipCardid", vipcardid);
                dbHelper.AddParameter("@nUCode", ucode);
                dbHelper.AddParameter("@szBillDate", billdate);
                dbHelper.AddParameter("@Qty", qty);
                dbHelper.AddParameter("@Total", total);
                dbHelper.AddParameter("@IsSaleBillUsable", isSaleBillUsable);
                dbHelper.AddParameter("@vchcode", vchcode);
                return dbHelper.ExecuteProcedure("p_hh_GetOnePromoFull");
            }
        }
        /// <summary>
        /// 获得捆绑组合类相关的促销信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="cmode">cmode = 0 获得满就类相关信息，cmode = 1 获得捆绑组合类相关信息</param>
        /// <param name="ptypeid">商品ID</param>
        /// <param name="btypeid">柜组ID</param>
        /// <param name="ktypeid">供应商ID</param>
        /// <param name="vipcardid">VIPID</param>
        /// <param name="rowid">rowallid</param>
        /// <param name="ucode">UCode</param>
        /// <param name="billdate">billdate</param>
        /// <param name="qty">qty</param>
        /// <param name="total">total</param>
        /// <param name="price">price</param>
        /// <param name="isSaleBillUsable">isSaleBillUsable</param>
        /// <param name="promoVchcode">促销编号</param>
        /// <returns></returns>
        public DataTable GetBindPromoFull(string dbName, int cmode, string ptypeid, string btypeid, string ktypeid, string vipcardid, string rowid, string ucode, string billdate, decimal qty, decimal total, decimal price, int isSaleBillUsable, int promoVchcode)
        {
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                // cmode chooses which family the procedure returns. ucode is a string here but an
                // int in GetOnePromoFull, and its parameter name changes to @szUCode to match.
                dbHelper.AddParameter("@cMode", cmode);
                dbHelper.AddParameter("@szPtypeId", ptypeid);
                dbHelper.AddParameter("@szBtypeId", btypeid);
                dbHelper.AddParameter("@szKtypeId", ktypeid);
                dbHelper.AddParameter("@szVipCardid", vipcardid);
                dbHelper.AddParameter("@szUCode", ucode);
                dbHelper.AddParameter("@szBillDate", billdate);
                dbHelper.AddParameter("@szQty", qty);
                dbHelper.AddParameter("@szRowid", rowid);
                dbHelper.AddParameter("@szTotal", total);
                dbHelper.AddParameter("@szPrice", price);
                dbHelper.AddParameter("@szPromoVchcode", promoVchcode);
                dbHelper.AddParameter("@IsSaleBillUsable", isSaleBillUsable);
                return dbHelper.ExecuteProcedure("p_hh_GetBindPromoFull");
            }
        }
        /// <summary>
        /// 判断满就捆绑是否为商品赠送（明细返回数量和折扣 optag为0，数量=1，折扣=100）
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="ptypeid">商品ID</param>
        /// <param name="btypeid">柜组ID</param>
        /// <param name="ktypeid">供应商ID</param>
        /// <param name="vipcardid">VIPID</param>
        /// <param name="rowid">rowallid</param>
        /// <param name="ucode">ucode</param>
        /// <param name="billdate">billdate</param>
        /// <param name="qty">qty</param>
        /// <param name="total">total</param>
        /// <param name="price">price</param>
        /// <returns></returns>
        public DataTable CheckPromoGift(string dbName, string ptypeid, string btypeid, string ktypeid, string vipcardid, string rowid, string ucode, string billdate, decimal qty, decimal total, decimal price)
        {
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                // Takes the same line data as GetBindPromoFull, minus cmode, promotion code and
                // IsSaleBillUsable.
                dbHelper.AddParameter("@szPtypeId", ptypeid);
                dbHelper.AddParameter("@szBtypeId", btypeid);
                dbHelper.AddParameter("@szKtypeId", ktypeid);
                dbHelper.AddParameter("@szVipCardid", vipcardid);
                dbHelper.AddParameter("@szUCode", ucode);
                dbHelper.AddParameter("@szBillDate", billdate);
                dbHelper.AddParameter("@szQty", qty);
                dbHelper.AddParameter("@szRowid", rowid);
                dbHelper.AddParameter("@szTotal", total);
                dbHelper.AddParameter("@szPrice", price);
                return dbHelper.ExecuteProcedure("p_hh_CheckPromoGift");
            }
        }
        /// <summary>
        /// 对满就，捆绑类促销循环和组合循环的检查
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="billdate">船单日期</param>
        /// <param name="aRowids">行记录|分割</param>
        /// <param name="aPromoVchcodes">促销|分割</param>
        /// <param name="aPromoDlyOrders">满就捆绑序号,|分割，与前两个一一对应</param>
        /// <param name="aPtypeids">商品ID|分割</param>
        /// <param name="aKwtypeids">柜组供应商|分割</param>
        /// <param name="aUcodes">会员号或用户码|分割</param>
        /// <param name="aQtys">行记录数量|分割</param>
        /// <returns>1可以使用，0不可用</returns>
        public int CheckFullLimits(string dbName, string billdate, string aRowids, string aPromoVchcodes, string aPromoDlyOrders, string aPtypeids, string aKwtypeids, string aUcodes, string aQtys)
        {
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@szBillDate", billdate);
                dbHelper.AddParameter("@szRowid", aRowids);
                dbHelper.AddParameter("@PromoVchcode", aPromoVchcodes);
                dbHelper.AddParameter("@PromoDlyOrder", aPromoDlyOrders);
                dbHelper.AddParameter("@szPtypeid", aPtypeids);
                dbHelper.AddParameter("@szKwtypeid", aKwtypeids);
                dbHelper.AddParameter("@szUCode", aUcodes);
                dbHelper.AddParameter("@szQty", aQtys);
                return dbHelper.ExecuteReturnValueProcedure("p_hh_CheckFullLimits");
            }
        }
        /// <summary>
        /// 保存满就，捆绑类促销的循环和组合循环
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="billdate">船单日期</param>
        /// <param name="aRowids">行记录|分割</param>
        /// <param name="aPromoVchcodes">促销|分割</param>
        /// <param name="aPromoDlyOrders">满就捆绑序号,|分割，与前两个一一对应</param>
        /// <param name="aPtypeids">商品ID|分割</param>
        /// <param name="aKwtypeids">柜组供应商|分割</param>
        /// <param name="aUcodes">会员号或用户码|分割</param>
        /// <param name="aQtys">行记录数量|分割</param>
        /// <param name="direction">促销走向0,退货，1销售,2单据注销</param>
        public void SaveFullLimits(string dbName, string billdate, string aRowids, string aPromoVchcodes, string aPromoDlyOrders, string aPtypeids, string aKwtypeids, string aUcodes, string aQtys, int direction)
        {
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                // The lists must be built exactly as for CheckFullLimits, plus direction. No
                // result is read back from the procedure.
                dbHelper.AddParameter("@szBillDate", billdate);
                dbHelper.AddParameter("@szRowid", aRowids);
                dbHelper.AddParameter("@PromoVchcode", aPromoVchcodes);
                dbHelper.AddParameter("@PromoDlyOrder", aPromoDlyOrders);
                dbHelper.AddParameter("@szPtypeid", aPtypeids);
                dbHelper.AddParameter("@szKwtypeid", aKwtypeids);
                dbHelper.AddParameter("@szUCode", aUcodes);
                dbHelper.AddParameter("@szQty", aQtys);
                dbHelper.AddParameter("@direction", direction);
                dbHelper.ExecuteNonQueryProcedure("p_hh_SaveFullLimits");
            }
        }

        /// <summary>
        /// 获取促销信息PromoNDX
        /// </summary>
        /// <returns></returns>
        public DataTable GetPromoNdx(string dbName, string enddate)
        {
            // Keeps promotions ending on or after enddate, so with enddate set to today a
            // promotion that ends today is still included.
            string sql = "select * from PROMONDX M where M.Status=1 and @enddate <= M.PROMOENDDATE";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@enddate", enddate);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取促销信息PromoDly
        /// </summary>
        /// <returns></returns>
        public DataTable GetPromoDly(string dbName, string enddate)
        {
            // The comma join with the WHERE condition acts as an inner join on vchcode. Detail
            // rows of inactive or ended promotions, and rows with no PromoNDX header, are left
            // out. The readers below apply the same filter, so for the same date their rows match
            // the headers GetPromoNdx returns.
            string sql = "SELECT D.* FROM PromoDly D,PromoNDX M WHERE D.vchcode=M.vchcode and M.Status=1 and @enddate <= M.PROMOENDDATE";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@enddate", enddate);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取促销信息PromoPlan
        /// </summary>
        /// <returns></returns>
        public DataTable GetPromoPlan(string dbName, string enddate)
        {
            string sql = "SELECT D.* FROM PromoPlan D,PromoNDX M WHERE D.vchcode=M.vchcode and M.Status=1 and @enddate <= M.PROMOENDDATE";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@enddate", enddate);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取促销信息pos_promo_ptype
        /// </summary>
        /// <returns></returns>
        public DataTable GetPromoPtype(string dbName, string enddate)
        {
            string sql = "SELECT D.* FROM pos_promo_ptype D,PromoNDX M WHERE D.vchcode=M.vchcode and M.Status=1 and @enddate <= M.PROMOENDDATE";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@enddate", enddate);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取促销信息Pos_Promo_Con
        /// </summary>
        /// <returns></returns>
        public DataTable GetPromoCon(string dbName, string enddate)
        {
            string sql = "SELECT D.* FROM Pos_Promo_Con D,PromoNDX M WHERE D.vchcode=M.vchcode and M.Status=1 and @enddate <= M.PROMOENDDATE";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@enddate", enddate);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取促销信息Pos_Dummy_Ndx
        /// </summary>
        /// <returns></returns>
        public DataTable GetDummyNdx(string dbName, string enddate)
        {
            string sql = "SELECT D.* FROM Pos_Dummy_Ndx D,PromoNDX M WHERE D.vchcode=M.vchcode and M.Status=1 and @enddate <= M.PROMOENDDATE";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@enddate", enddate);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取促销信息Pos_Ptype_detail
        /// </summary>
        /// <returns></returns>
        public DataTable GetPromoPtypeDetail(string dbName, string enddate)
        {
            string sql = "SELECT D.* FROM Pos_Ptype_detail D,PromoNDX M WHERE D.vchcode=M.vchcode and M.Status=1 and @enddate <= M.PROMOENDDATE";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@enddate", enddate);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取促销信息POS_DUMMY_PTYPE
        /// </summary>
        /// <returns></returns>
        public DataTable GetDumyPtype(string dbName, int nUpdateTag)
        {
            // Filters by update tag rather than by date: it returns rows whose updatetag is
            // greater than nUpdateTag. For example, 0 returns rows tagged 1 or higher, and passing
            // the highest tag already loaded returns only rows tagged after it.
            string sql = "select * from POS_DUMMY_PTYPE where 1 = 1 " +
                         " and updatetag > @updatetag";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@updatetag", nUpdateTag);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取促销信息Pos_Promo_Full
        /// </summary>
        /// <returns></returns>
        public DataTable GetPromoFull(string dbName, string enddate)
        {
            string sql = "SELECT D.* FROM Pos_Promo_Full D,PromoNDX M WHERE D.vchcode=M.vchcode and M.Status=1 and @enddate <= M.PROMOENDDATE";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@enddate", enddate);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取促销信息Pos_Promo_MESZ
        /// </summary>
        /// <returns></returns>
        public DataTable GetPromoMesz(string dbName, string enddate)
        {
            string sql = "SELECT D.* FROM Pos_Promo_MESZ D,PromoNDX M WHERE D.vchcode=M.vchcode and M.Status=1 and @enddate <= M.PROMOENDDATE";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@enddate", enddate);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取促销信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetPromoRole(string dbName, string enddate)
        {
            string sql = "SELECT D.* FROM Pos_Promo_Role D,PromoNDX M WHERE D.vchcode=M.vchcode and M.Status=1 and @enddate <= M.PROMOENDDATE";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@enddate", enddate);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 获取是否可以取最新更新虚码商品数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetPromoTag(string dbName, string enddate)
        {
            // Returns at most one row, with IncTag 0 when the stored value is null. It returns no
            // row when TableUpdateTag has no POS_DUMMY_PTYPE entry.
            string sql = "SELECT TOP 1 ISNULL(IncTag, 0) IncTag FROM TableUpdateTag WHERE DataTable = 'POS_DUMMY_PTYPE'";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@enddate", enddate);
                return dbHelper.ExecuteDataTable(sql);
            }
        }
    }
}
