/*
 * Exposes Web API actions that read retail master data: customers, units, barcodes, prices, stock
 * and POS lists. Each action is a single step: it passes its query parameters and the controller's
 * CurrentDB to the matching BasicInfoDLL method, then wraps the returned object with
 * ResultToJson.toJson. The controller keeps no state of its own beyond CurrentDB from
 * BaseApiController, and no action depends on another having been called first.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using DLL.Bill;
using System.Data;
using DLL.BasicInfo;
using DalvoNia.Utils;
using DataTable = System.Data.DataTable;
using HttpGetAttribute = System.Web.Http.HttpGetAttribute;

namespace DalvoNia.Controllers
{
    public class BasicInfoController : BaseApiController
    {
        /// <summary>
        /// 获取客户对象
        /// </summary>
        /// <param name="cMOde"></param>
        /// <param name="nUpdateTag"></param>
        /// <param name="page"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public HttpResponseMessage GetBaseInfo(string cMOde, int nUpdateTag,int page,int limit)
        {
            // cMOde is upper-cased before it reaches the data layer, so "abc" and "ABC" select the
            // same mode. A null cMOde throws NullReferenceException here, before any query runs.
            return ResultToJson.toJson(BasicInfoDLL.GetBaseInfo(CurrentDB, cMOde.ToUpper(), nUpdateTag,page,limit),true);
        }

        /// <summary>
        /// 获取商品计量单位对象
        /// </summary>
        /// <param name="nUpdateTag"></param>
        /// <param name="page"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public HttpResponseMessage GetPtypeUnit(int nUpdateTag, int page, int limit)
        {
            // page and limit are passed through unchanged, so any paging checks are left to
            // BasicInfoDLL.
            return ResultToJson.toJson(BasicInfoDLL.GetPtypeUnit(CurrentDB,nUpdateTag, page, limit), true);
        }

        /// <summary>
        /// 商品条码对象
        /// </summary>
        /// <param name="nUpdateTag"></param>
        /// <param name="page"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public HttpResponseMessage GetPtypeBarCode(int nUpdateTag, int page, int limit)
        {
            return ResultToJson.toJson(BasicInfoDLL.GetPtypeBarCode(CurrentDB,nUpdateTag, page, limit), true);
        }

        /// <summary>
        /// 获取商品价格对象
        /// </summary>
        /// <param name="nUpdateTag"></param>
        /// <param name="page"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public HttpResponseMessage GetPtypePrice(int nUpdateTag, int page, int limit)
        {
            // Follows the same nUpdateTag/page/limit pattern as GetPtypeUnit and GetPtypeBarCode,
            // differing only in the data-layer method it calls.
            return ResultToJson.toJson(BasicInfoDLL.GetPtypePrice(CurrentDB, nUpdateTag, page, limit), true);
        }

        /// <summary>
        /// 获取仓库/柜组商品价格对象
        /// </summary>
        /// <param name="nUpdateTag"></param>
        /// <param name="page"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public HttpResponseMessage GetPtypeKPrice(int nUpdateTag, int page, int limit)
        {
            return ResultToJson.toJson(BasicInfoDLL.GetPtypeKPrice(CurrentDB,nUpdateTag,page,limit), true);
        }

        /// <summary>
        /// 获取基本资料信息，比如：计量单位，价格类型等
        /// </summary>
        /// <returns></returns>
        public HttpResponseMessage GetBasicData(string cMOde, string nUpdateTag,string etypeid)
        {
            // Unlike GetBaseInfo, cMOde is passed without upper-casing, and nUpdateTag arrives as
            // a string rather than an int.
            return ResultToJson.toJson(BasicInfoDLL.GetBasicData(CurrentDB, cMOde, nUpdateTag,etypeid), true);
        }


        /// <summary>
        /// 获取基本资料信息，比如：计量单位，价格类型等
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage LoadbaseInfo(string lttype, string mode, string qty, string ktypeid/*柜组商品价格使用到*/, string operatorid, string menid, string date,int vipcardid)
        {
            // The [HttpGet] attribute makes this action answer GET requests even though its name
            // does not begin with Get. All eight values are forwarded positionally, so the order
            // here must match BasicInfoDLL.LoadbaseInfo.
            return ResultToJson.toJson(BasicInfoDLL.LoadbaseInfo(CurrentDB, lttype,mode,qty,ktypeid,operatorid,menid, date,vipcardid), true);
        }

        public HttpResponseMessage GetOnePriceValue(string ptypeid, string ktypeid, string date,int ucode)
        {
            // Forwards ptypeid, ktypeid, date and ucode unchanged; no parsing or validation
            // happens at this layer.
            return ResultToJson.toJson(BasicInfoDLL.GetOnePriceValue(CurrentDB, ptypeid,ktypeid,date,ucode), true);
        }

        public HttpResponseMessage GetPosList(string sztypeid,string operatorid,string menid,
            int cusMode,int leveal,string ktypeid,int page, int limit)
        {
            // The six filters and the two paging values are forwarded in this exact positional
            // order to BasicInfoDLL.GetPosList.
            return 
            ResultToJson.toJson(BasicInfoDLL.GetPosList(CurrentDB,sztypeid,operatorid,menid,
                cusMode,leveal,ktypeid,page,limit), true); 
        }

        public HttpResponseMessage GetGoodsStocks(string ptypeid, string ktypeid, int page, int limit)
        {
            // Stock lookup for ptypeid in ktypeid, paged by page and limit and passed through as
            // given.
            return
                ResultToJson.toJson(BasicInfoDLL.GetGoodsStocks(CurrentDB,ptypeid,ktypeid, page, limit), true);
        }


    }
}
