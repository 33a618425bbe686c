/*
 * Serves POS report data: day-end columns and figures, turnover statistics, member-card
 * consumption details and stock. Each action forwards its query values to ReportDLL with CurrentDB
 * and wraps the result via ResultToJson.toJson with true.
 */
using System.Net.Http;
using System.Web.Http;
using DLL;
using DalvoNia.Utils;

namespace DalvoNia.Controllers
{
    /// <summary>POS报表数据读取类</summary>
    public class ReportController : BaseApiController
    {
        /// <summary>本地日结表字段设置</summary>
        [HttpGet]
        public HttpResponseMessage CashierDayColumnSet()
        {

            return ResultToJson.toJson(ReportDLL.CashierDayColumnSet(CurrentDB), true);
        }

        /// <summary>营业日结表</summary>
        public HttpResponseMessage GetCashierDay(string beginDate, string endDate, string syEId, string menid, int topmode, string operatorid, int page, int limit)
        {
            
            // page and limit are forwarded as given; no defaults or bounds are applied here, so
            // zero or negative values reach ReportDLL unchanged.
            return ResultToJson.toJson(ReportDLL.GetCashierDay(CurrentDB, beginDate, endDate, syEId, menid, topmode, operatorid, page, limit), true);
        }

        /// <summary>POS机营业统计</summary>
        public HttpResponseMessage GetTurnover(string beginDate, string endDate, string syEId, string yyEId, string number, string ptypeid, string vchtype, string menid, string operatorid, int page, int limit)
        {
           
            return ResultToJson.toJson(ReportDLL.GetTurnover(CurrentDB, beginDate, endDate, syEId, yyEId, number, ptypeid, vchtype, menid, operatorid, page, limit), true);
        }

        /// <summary>会员卡消费明细查询</summary>
        public HttpResponseMessage GetPOSVipCardConsumesDetail(int cardid, string begindate, string enddate, string operatorid, string ptypeid, string menid, string etypeid, int page, int limit)
        {
            
            // cardid binds as an int while the other identifiers stay strings.
            return ResultToJson.toJson(ReportDLL.GetPOSVipCardConsumesDetail(CurrentDB, cardid, begindate, enddate,operatorid, ptypeid, menid, etypeid, page, limit), true);
        }
        /// <summary>获取库存</summary>
        public HttpResponseMessage GetStock( int page, int limit)
        {

            // Unlike the other reports, stock takes no filters, only paging values.
            return ResultToJson.toJson(ReportDLL.GetStock(CurrentDB, page, limit), true);
        }
    }
}
