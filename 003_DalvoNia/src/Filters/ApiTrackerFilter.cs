/*
 * Times each Web API action and logs the controller, action and elapsed milliseconds through
 * LoggerHelper, flagging the entry when the action threw. The stopwatch started before the action
 * is stored in the request's Properties under a fixed key and read back afterwards, so both
 * overrides must run on the same request.
 */
using System.Diagnostics;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using DLL.Utils;

namespace DalvoNia.Filters
{
    /// <summary>
    /// 接口跟踪：记录每次调用的接口、耗时和异常
    /// </summary>
    public class ApiTrackerFilter : ActionFilterAttribute
    {
        private const string StopwatchKey = "DalvoNia.ApiTracker";

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            actionContext.Request.Properties[StopwatchKey] = Stopwatch.StartNew();
            base.OnActionExecuting(actionContext);
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            object watch;
            actionExecutedContext.Request.Properties.TryGetValue(StopwatchKey, out watch);
            HttpActionDescriptor action = actionExecutedContext.ActionContext.ActionDescriptor;
            // If the before hook did not run, no stopwatch is found and 0 ms is logged.
            string msg = string.Format("{0}/{1} 耗时{2}ms", action.ControllerDescriptor.ControllerName, action.ActionName, watch == null ? 0 : ((Stopwatch)watch).ElapsedMilliseconds);
            if (actionExecutedContext.Exception != null)
                LoggerHelper.WriteLog(typeof(ApiTrackerFilter), msg + " 异常：" + actionExecutedContext.Exception.Message, true);
            else
                LoggerHelper.WriteLog(typeof(ApiTrackerFilter), msg, false);
            base.OnActionExecuted(actionExecutedContext);
        }
    }
}
