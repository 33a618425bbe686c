/*
 * Wraps promotion data-access calls in hash-object responses. Each static method passes its
 * arguments unchanged to one shared PromoDAL instance and stores the result under a key next to
 * "errorcode" and "errormsg". On success errorcode is 0 with an empty message. Any exception from
 * the data layer is caught and returned as errorcode 500 with the exception's message, so callers
 * must check errorcode instead of catching exceptions. CheckFullLimits has a third outcome,
 * -10000, for a row over its cumulative limit, and SaveFullLimits turns the voucher type into a
 * sign before saving.
 */
using System;
using System.Data;
using Carpa.Web.Script;
using System.Web.Script.Serialization;
using DAL.Bill;
using DAL.Promo;

namespace DLL.Promo
{
    /// <summary>
    /// Stateless facade: it has no instance members, and every method builds and returns a new
    /// response object, so one call never sees another call's response.
    /// </summary>
    public class PromoBLL
    {
        /// <summary>
        /// Created once when the type initializes and shared by every method and every caller; this
        /// class keeps no other state between calls.
        /// </summary>
        static PromoDAL promoDAL = new PromoDAL();

        /// <summary>
        /// Returns the integer from the data layer under "isalone" for the given promotion voucher
        /// code.
        /// </summary>
        public static IHashObject GetIsAlone(string dbName, string promoVchcode)
        {
            // Created before the try block so the catch branch fills in and returns this same
            // object instead of building another one.
            IHashObject jo = new HashObject();
            try
            {
                int isalone = promoDAL.GetIsAlone(dbName, promoVchcode);

                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = isalone;
                return jo;
            }
            catch (Exception ex)
            {
                // On failure the "isalone" key is never set, so a caller that reads it without
                // first checking errorcode gets nothing back for it.
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// Looks up direct-discount promotion rows for one line's goods, unit, warehouse, member
        /// card, user code and bill date, and returns them as a DataTable under "lists".
        /// </summary>
        public static IHashObject GetOnePromoDirectDiscount(string dbName, string ptypeid, string btypeid, string ktypeid, string vipcardid, int ucode, string billdate)
        {
            IHashObject jo = new HashObject();
            try
            {
                // The bill date stays a string and the ids are not validated here; empty or
                // malformed values go straight to the data layer, and anything it throws becomes
                // errorcode 500.
                DataTable data = promoDAL.GetOnePromoDirectDiscount(dbName, ptypeid, btypeid, ktypeid, vipcardid, ucode, billdate);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["lists"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }


        /// <summary>
        /// 查询满减促销
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="ptypeid"></param>
        /// <param name="btypeid"></param>
        /// <param name="ktypeid"></param>
        /// <param name="vipcardid"></param>
        /// <param name="ucode"></param>
        /// <param name="billdate"></param>
        /// <returns></returns>
        public static IHashObject GetOnePromoFull(string dbName, string ptypeid, string btypeid, string ktypeid, string vipcardid, int ucode, string billdate
            , decimal qty, decimal total, int isSaleBillUsable, int vchcode)
        {
            IHashObject jo = new HashObject();
            try
            {
                // Unlike the direct-discount lookup, quantity, total, the sale-bill-usable flag
                // and the voucher code also go to the query, so the matching full-reduction rows
                // can depend on the line amounts.
                DataTable data = promoDAL.GetOnePromoFull(dbName, ptypeid, btypeid, ktypeid, vipcardid, ucode, billdate, qty, total,isSaleBillUsable,vchcode);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["lists"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// 绑定满减促销
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="ptypeid"></param>
        /// <param name="btypeid"></param>
        /// <param name="ktypeid"></param>
        /// <param name="vipcardid"></param>
        /// <param name="ucode"></param>
        /// <param name="billdate"></param>
        /// <param name="qty"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public static IHashObject GetBindPromoFull(string dbName, int cmode, string ptypeid, string btypeid, string ktypeid, string vipcardid, string rowid,string ucode, string billdate, decimal qty, decimal total,decimal price,int isSaleBillUsable, int promoVchcode)
        {
            IHashObject jo = new HashObject();
            try
            {
                // Here ucode arrives and is forwarded as a string, unlike the int in
                // GetOnePromoFull. cmode, rowid, price and promoVchcode are passed as well, and
                // the resulting rows go back under "lists".
                DataTable data = promoDAL.GetBindPromoFull(dbName,cmode, ptypeid, btypeid, ktypeid, vipcardid,rowid,ucode, billdate, qty, total,price,isSaleBillUsable,promoVchcode);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["lists"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// Same response shape as the full-reduction binding, but without cmode, the
        /// sale-bill-usable flag or a promotion voucher code. The gift-check rows go back under
        /// "lists".
        /// </summary>
        public static IHashObject CheckPromoGift(string dbName, string ptypeid, string btypeid, string ktypeid, string vipcardid,string rowid, string ucode, string billdate, decimal qty, decimal total, decimal price)
        {
            IHashObject jo = new HashObject();
            try
            {
                DataTable data = promoDAL.CheckPromoGift(dbName, ptypeid, btypeid, ktypeid, vipcardid,rowid, ucode, billdate, qty, total, price);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["lists"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// 检查满减促销限量
        /// </summary>
        public static IHashObject CheckFullLimits(string dbName, string billdate, string aRowids, string aPromoVchcodes, string aPromoDlyOrders, string aPtypeids, string aKwtypeids, string aUcodes, string aQtys)
        {
            IHashObject jo = new HashObject();
            try
            {
                // The a-prefixed arguments are strings passed through as they are, one set per
                // bill row. A result above zero is the number of a row that exceeds its cumulative
                // promotion limit.
                int exceedfulllimitrow = promoDAL.CheckFullLimits(dbName, billdate, aRowids, aPromoVchcodes, aPromoDlyOrders, aPtypeids, aKwtypeids, aUcodes, aQtys);
                // Zero or a negative result both count as passing, so the data layer needs no
                // separate "all clear" value.
                if (exceedfulllimitrow > 0)
                {
                    // -10000 sets a limit breach apart from a 500 failure. For example, a result
                    // of 3 gives a message saying row 3 exceeds the cumulative promotion limit and
                    // cannot be saved, and also sets "exceedfulllimitrow" to 3 so the caller can
                    // locate the row.
                    jo["errorcode"] = -10000;
                    jo["errormsg"] = "第" + exceedfulllimitrow + "行商品超过促销累计限量，不能保存！";
                    jo["exceedfulllimitrow"] = exceedfulllimitrow;
                    return jo;
                }
                else
                {
                    jo["errorcode"] = 0;
                    jo["errormsg"] = "";
                    return jo;
                }
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// 保存促销限量
        /// </summary>
        public static IHashObject SaveFullLimits(string dbName, string billdate, string aRowids, string aPromoVchcodes, string aPromoDlyOrders, string aPtypeids, string aKwtypeids, string aUcodes, string aQtys, int vchtype)
        {
            IHashObject jo = new HashObject();
            try
            {
                // The voucher type becomes a sign: RETAIL_VCHTYPE passes 1, and any other type,
                // such as a return, passes -1. Nothing checks the limits here, so callers run
                // CheckFullLimits first if over-limit rows should be refused.
                promoDAL.SaveFullLimits(dbName, billdate, aRowids, aPromoVchcodes, aPromoDlyOrders, aPtypeids, aKwtypeids, aUcodes, aQtys, (vchtype == (int)DLL.Utils.VchType.RETAIL_VCHTYPE ? 1 : -1));
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// 重复检查促销单
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="enddate"></param>
        /// <returns></returns>
        public static IHashObject GetPromoNdx(string dbName, string enddate)
        {
            IHashObject jo = new HashObject();
            try
            {
                // From here down, each method returns its DataTable under the "isalone" key, not
                // "lists", even though the value is a table. Callers of these enddate queries read
                // "isalone".
                DataTable data = promoDAL.GetPromoNdx(dbName, enddate);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// 重复促销方案
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="enddate"></param>
        /// <returns></returns>
        public static IHashObject GetPromoDly(string dbName, string enddate)
        {
            IHashObject jo = new HashObject();
            try
            {
                // Same wrapper as GetPromoNdx: only the data-layer query differs, and the table
                // goes under "isalone".
                DataTable data = promoDAL.GetPromoDly(dbName, enddate);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// Promotion plan rows up to the given end date, returned under "isalone".
        /// </summary>
        public static IHashObject GetPromoPlan(string dbName, string enddate)
        {
            IHashObject jo = new HashObject();
            try
            {
                DataTable data = promoDAL.GetPromoPlan(dbName, enddate);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// Promotion goods rows for the given end date, returned under "isalone".
        /// </summary>
        public static IHashObject GetPromoPtype(string dbName, string enddate)
        {
            IHashObject jo = new HashObject();
            try
            {
                DataTable data = promoDAL.GetPromoPtype(dbName, enddate);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// Promotion condition rows for the given end date, with the same errorcode 0/500 contract
        /// as the neighbouring methods.
        /// </summary>
        public static IHashObject GetPromoCon(string dbName, string enddate)
        {
            IHashObject jo = new HashObject();
            try
            {
                DataTable data = promoDAL.GetPromoCon(dbName, enddate);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// Forwards the end date to GetDummyNdx in the data layer and returns the table under
        /// "isalone".
        /// </summary>
        public static IHashObject GetDummyNdx(string dbName, string enddate)
        {
            IHashObject jo = new HashObject();
            try
            {
                DataTable data = promoDAL.GetDummyNdx(dbName, enddate);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// Goods-detail rows of promotions for the given end date, returned under "isalone".
        /// </summary>
        public static IHashObject GetPromoPtypeDetail(string dbName, string enddate)
        {
            IHashObject jo = new HashObject();
            try
            {
                DataTable data = promoDAL.GetPromoPtypeDetail(dbName, enddate);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// The only method in this group that takes no end date: the integer update tag goes to the
        /// data layer unchanged, and the table still goes under "isalone".
        /// </summary>
        public static IHashObject GetDumyPtype(string dbName, int nUpdateTag)
        {
            IHashObject jo = new HashObject();
            try
            {
                DataTable data = promoDAL.GetDumyPtype(dbName, nUpdateTag);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// This two-argument overload is separate from GetOnePromoFull. It queries by end date only
        /// and returns its table under "isalone", not "lists".
        /// </summary>
        public static IHashObject GetPromoFull(string dbName, string enddate)
        {
            IHashObject jo = new HashObject();
            try
            {
                DataTable data = promoDAL.GetPromoFull(dbName, enddate);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// Forwards the end date to GetPromoMesz in the data layer. A failure yields errorcode 500
        /// and no "isalone" key.
        /// </summary>
        public static IHashObject GetPromoMesz(string dbName, string enddate)
        {
            IHashObject jo = new HashObject();
            try
            {
                DataTable data = promoDAL.GetPromoMesz(dbName, enddate);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }

        /// <summary>
        /// Promotion role rows for the given end date, returned under "isalone". As in every method
        /// here, an exception becomes errorcode 500 with its message.
        /// </summary>
        public static IHashObject GetPromoRole(string dbName, string enddate)
        {
            IHashObject jo = new HashObject();
            try
            {
                DataTable data = promoDAL.GetPromoRole(dbName, enddate);
                jo["errorcode"] = 0;
                jo["errormsg"] = "";
                jo["isalone"] = data;
                return jo;
            }
            catch (Exception ex)
            {
                jo["errorcode"] = 500;
                jo["errormsg"] = ex.Message;
                return jo;
            }
        }
    }
}
