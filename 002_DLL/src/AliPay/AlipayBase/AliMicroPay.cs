/*
 * Drives the Alipay OpenAPI for one account database. The constructor builds a signing client from
 * a per-database private key file path, an app id and an RSA type. Each public call turns its
 * parameters into a JSON biz content, executes it, logs what was sent and received through PayLog,
 * and sets the response's result and errmsg from its Code. In MicroPay, an in-process answer is
 * polled through LoopQuery, and that loop falls back to PayCancel when no final status arrives. A
 * FAIL answer calls PayCancel directly. The retry loops sleep on the calling thread, so one
 * payment can block for minutes.
 */
using System;
using Carpa.Web.Script;
using Carpa.Web.Ajax;
using LitJson;
using Aop.Api;
using Aop.Api.Response;
using Aop.Api.Request;
using DAL.Manage;
using DLL.WxPay.Libs;
using System.IO;

namespace DLL.Alipay.AlipayBase
{
    public class AliMicroPay
    {
        /// <summary>
        /// The public constructor is the only place that assigns client, and every request method
        /// goes through it.
        /// </summary>
        private Aop.Api.IAopClient client;

        /// <summary>
        /// This field is static, so every instance and every database shares the same ManageDAL for
        /// reading settings.
        /// </summary>
        private static DAL.Manage.ManageDAL dal = new ManageDAL();

        private AliMicroPay()
        { }

        public AliMicroPay(string dbName)
        {
            //读取应用私钥
            string[] paths = AppDomain.CurrentDomain.BaseDirectory.Split('\\');
            // Builds the base directory without its last two backslash-separated segments. For
            // example, "D:\App\Web\" splits into "D:", "App", "Web" and "", and the loop keeps
            // "D:\App\". The key path then becomes
            // "D:\App\Data\AlipayCert\<dbName>\app_private_key.pem".
            string cerPath = "";
            for (int i = 0; i < paths.Length - 2; i++)
            {
                cerPath += paths[i] + "\\";
            }
            string pripath = cerPath + "Data\\AlipayCert\\" + dbName + "\\app_private_key.pem";
            //读取appId
            string appid = (dal.GetSysDaya(dbName, "aliappid")).ToString();

            // A stored value of 0 selects "RSA" signing, and any other number selects "RSA2".
            int rsatype = Convert.ToInt32(dal.GetSysDaya(dbName, "AliPayRsaType"));
            client = new DefaultAopClient(AlipayConfig.serverUrl, appid, pripath, "json", AlipayConfig.version, rsatype == 0 ? "RSA" : "RSA2", string.Empty, AlipayConfig.charset);
        }

        #region 条码支付
        /// <param name="body">商品简单描述。例如：腾讯充值中心-QQ会员充值</param>
        /// <param name="total_fee">总金额。以元为单位，精确到小数点后2位</param>
        /// <param name="auth_code">扫码支付被扫码支付授权码</param>
        /// <param name="outtradeno">商户流水号。商户系统内部的订单号,32个字符以内、可包含字母、数字、下划线</param>
        /// <returns>返回包含支付结果的对象</returns>
        public AlipayTradePayResponse MicroPay(string body, double total_fee, string auth_code, string outtradeno, object goods_detail)
        {
            // This object is serialized as a nested JSON object under the "extend_params" key of
            // the biz content.
            extend_params extend = new extend_params();
            extend.sys_service_provider_id = "YOUR_SYS_SERVICE_PROVIDER_ID";
            HashObject param = new HashObject();
            param["out_trade_no"] = outtradeno;                 //商户订单号。商户系统内部的订单号,32个字符以内、可包含字母、数字、下划线
            param["scene"] = "bar_code";                        //支付场景   条码支付，取值：bar_code
            param["auth_code"] = auth_code;                     //支付授权码。用户手机端的"付款码"；支付宝会识别用户出示的二维码内容并传入
            // The amount is sent in double.ToString form, with no rounding applied here. For
            // example, 12.5 is sent as "12.5".
            param["total_amount"] = total_fee.ToString();       //订单总金额。单位为元，精确到小数点后两位，取值范围：[0.01,100000000]
            param["subject"] = body;                            //订单标题，粗略描述用户的支付目的
            param["goods_detail"] = goods_detail;               //商品明细信息，按照指定结构传入
            param["timeout_express"] = "3m";                    //该笔订单允许的最晚付款时间
            param["extend_params"] = extend;                    //业务扩展参数，目前可添加由支付宝分配的系统商编号(通过setSysServiceProviderId方法)，该参数作为系统商返佣数据提取的依据

            string jsonparam = JavaScriptSerializer.CreateInstance().Serialize(param);
            AlipayTradePayRequest request = new AlipayTradePayRequest();
            request.BizContent = jsonparam;

            PayLog.WriteLog(PayCategory.Pay, "支付宝Pay报文：发送", jsonparam);

            AlipayTradePayResponse response = client.Execute(request);

            PayLog.WriteLog(PayCategory.Pay, "支付宝Pay报文：结果", string.Format("【Code】:{0},【msg】:{1}", response.Code, response.errmsg));

            #region  支付宝后续处理业务
            if (response != null)
            {
                // Decides result and errmsg by the first response's Code. SUCCESS is paid.
                // INRROCESS is polled. FAIL triggers a cancel and always ends false. Any other
                // code ends false with Alipay's SubMsg.
                switch (response.Code)
                {
                    case AlipayResultCode.SUCCESS:           //成功订单
                        response.result = true;
                        break;
                    case AlipayResultCode.INRROCESS:        //处理中订单,轮询查询订单信息
                        IHashObject searchparam = new HashObject();
                        searchparam["out_trade_no"] = outtradeno;           //订单支付时传入的商户订单号,与支付宝交易号不能同时为空
                        // Polls by merchant order number only. LoopQuery returns as soon as the
                        // trade is closed or paid; otherwise it cancels after ten polls.
                        AlipayTradeQueryResponse looprsp = LoopQuery(JsonMapper.ToJson(searchparam));
                        if (looprsp != null)
                        {
                            // This branch is normally reached through LoopQuery's early return,
                            // which happens before any cancel and leaves CancleCode as it came
                            // back from Alipay.
                            if (looprsp.Code == AlipayResultCode.SUCCESS && (looprsp.TradeStatus == AlipayTradeStatus.SUCCES || looprsp.TradeStatus == AlipayTradeStatus.FINISHED))   //处理中,查询交易成功
                            {
                                // Only a trade the query found paid gets here; a closed or still
                                // unpaid one is decided by its status below.
                                if (looprsp.CancleCode == AlipayResultCode.SUCCESS)      //交易成功后，退货退款成功
                                {
                                    response.result = false;
                                    response.errmsg = "交易失败，用户取消交易！";
                                }
                                else
                                {
                                    response.result = true;
                                }
                            }
                            else
                            {
                                // LoopQuery assigns UNKNOWNFAIL to Code to mark a poll run that
                                // produced no response.
                                if (looprsp.Code == AlipayResultCode.UNKNOWNFAIL)   //处理中,未知错误
                                {
                                    response.result = false;
                                    response.errmsg = "交易失败，发生未知错误！";
                                }
                                else
                                {
                                    // Reached when the query code is not SUCCESS, or when the
                                    // status is CLOSED or WAIT. The default case leaves
                                    // response.result as the client returned it.
                                    switch (looprsp.TradeStatus)
                                    {
                                        case AlipayTradeStatus.SUCCES:
                                            response.result = true;
                                            break;
                                        // A CLOSED status comes from LoopQuery's early return, so
                                        // no cancel was attempted for it.
                                        case AlipayTradeStatus.CLOSED:            //处理中,退款成功
                                            response.result = false;
                                            response.errmsg = "未付款交易超时关闭，或支付完成后全额退款"; //交易创建后，用户在一定时间内未进行支付，交易会被自动关闭
                                            break;
                                        case AlipayTradeStatus.FINISHED:
                                            response.result = false;
                                            response.errmsg = "交易结束，不可退款";                 //交易成功且结束，即不可再做任何操作
                                            break;
                                        // WAIT is only left after all ten polls, when LoopQuery
                                        // has already tried a cancel. CancleCode then tells a
                                        // successful cancel, a missing cancel response, and any
                                        // other outcome apart.
                                        case AlipayTradeStatus.WAIT:      //处理中,退款冲正成功或者退款冲正失败
                                            {
                                                if (looprsp.CancleCode == AlipayResultCode.SUCCESS)
                                                {
                                                    response.result = false;
                                                    response.errmsg = "交易失败，已退款！";
                                                }
                                                else if (looprsp.CancleCode == AlipayResultCode.UNKNOWNFAIL)
                                                {
                                                    response.result = false;
                                                    response.errmsg = "交易失败，退款失败，发生未知错误！";
                                                }
                                                else
                                                {
                                                    response.result = false;
                                                    response.errmsg = "交易失败，等待买家付款时间超时！";
                                                }
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }

                            }
                        }
                        break;
                    case AlipayResultCode.FAIL:
                        {
                            IHashObject cancleparam = new HashObject();
                            cancleparam["out_trade_no"] = outtradeno;
                            // A FAIL payment is cancelled by merchant order number. The result
                            // stays false either way, and only errmsg says whether the cancel went
                            // through.
                            AlipayTradeCancelResponse cancleRsp = PayCancel(JsonMapper.ToJson(cancleparam));
                            if (cancleRsp.Code == AlipayResultCode.SUCCESS)
                            {
                                response.result = false;
                                response.errmsg = "交易失败，如有退款已成功退款！";
                            }
                            else
                            {
                                response.result = false;
                                response.errmsg = "交易失败，退款失败，请手动处理！";
                            }
                        }
                        break;
                    default:
                        // SubMsg carries Alipay's own detail text for codes this switch does not
                        // handle.
                        response.result = false;
                        response.errmsg = response.SubMsg;
                        break;
                }
            }
            else
            {
                response.result = false;
                response.errmsg = "交易失败，发生未知错误,请稍后重试！";
            }
            #endregion

            return response;
        }
        #endregion

        #region 统一收单线下交易查询
        /// <returns>返回支付宝订单查询结果</returns>
        public AlipayTradeQueryResponse Query(string tradeid, string alitradeid)
        {
            // Both ids are sent, and either may be empty, because Alipay needs only one of them to
            // find the trade.
            AlipayTradeQueryRequest request = new AlipayTradeQueryRequest();
            HashObject param = new HashObject();
            param["out_trade_no"] = tradeid;                                //订单支付时传入的商户订单号,与支付宝交易号不能同时为空
            param["trade_no"] = alitradeid;                                 //该交易在支付宝系统中的交易流水号
            string jsonparam = JavaScriptSerializer.CreateInstance().Serialize(param);
            request.BizContent = jsonparam;

            PayLog.WriteLog(PayCategory.Pay, "支付宝Query报文：发送", jsonparam);

            AlipayTradeQueryResponse response = client.Execute(request);
            PayLog.WriteLog(PayCategory.Pay, "支付宝Query报文：结果", string.Format("【Code】:{0},【msg】:{1}", response.Code, response.errmsg));

            if (response != null)
            {
                // SUCCESS only means the trade was found. Callers must still read TradeStatus, as
                // GetAliTotalFee does for CLOSED.
                if (response.Code == AlipayResultCode.SUCCESS)              //成功查询返回并且正常查询到订单，无论订单成功与否
                {
                    response.result = true;
                }
                else
                {
                    response.result = false;
                    response.errmsg = response.SubMsg;
                }
            }
            else
            {
                response.result = false;
                response.errmsg = "查询支付宝信息失败，请稍后重试，或联系管理员！";
            }
            return response;
        }
        #endregion

        #region 统一收单交易撤销接口
        /// <param name="outtradeno">订单支付时传入的商户订单号</param>
        /// <returns>返回支付宝交易撤销结果</returns>
        public AlipayTradeCancelResponse Cancel(string outtradeno)
        {
            AlipayTradeCancelRequest request = new AlipayTradeCancelRequest();
            HashObject param = new HashObject();
            param["out_trade_no"] = outtradeno;                                  //订单支付时传入的商户订单号,与支付宝交易号不能同时为空
            string jsonparam = JavaScriptSerializer.CreateInstance().Serialize(param);
            request.BizContent = jsonparam;
            PayLog.WriteLog(PayCategory.Pay, "支付宝Cancel报文：发送", jsonparam);

            AlipayTradeCancelResponse response = null;

            // Makes up to 10 attempts and stops on SUCCESS, or on FAIL when RetryFlag is "N". Any
            // other answer, including the tenth, waits 500 ms, so retries alone can add 5 seconds.
            for (int count = 1; count <= 10; count++)
            {
                response = client.Execute(request);
                PayLog.WriteLog(PayCategory.Pay, "支付宝Cancel报文：结果", string.Format("【biz】:{0},【Code】:{1},【msg】:{2},第{3}次", jsonparam, response.Code, response.errmsg, count));
                if (response != null)
                {
                    if ((response.Code == AlipayResultCode.FAIL && response.RetryFlag == "N") || response.Code == AlipayResultCode.SUCCESS)
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }
            }

            // The result reflects only the last attempt.
            if (response != null)
            {
                if (response.Code == AlipayResultCode.SUCCESS)
                {
                    response.result = true;
                }
                else
                {
                    response.result = false;
                    response.errmsg = response.SubMsg;
                }
            }
            else
            {
                response.result = false;
            }
            return response;
        }
        #endregion

        #region  统一收单交易退款接口
        /// <summary>
        /// alitradeid comes before tradeid in this signature, which is the order RefundPay passes
        /// them.
        /// </summary>
        public AlipayTradeRefundResponse Refund(string alitradeid, string tradeid, string total, string outtradeno)
        {
            HashObject parm = new HashObject();
            parm["out_trade_no"] = tradeid;                                     //订单支付时传入的商户订单号,与支付宝交易号不能同时为空
            parm["trade_no"] = alitradeid;                                      //该交易在支付宝系统中的交易流水号
            parm["refund_amount"] = total;                                      //需要退款的金额。该金额不能大于订单金额，单位为元，支持两位小数
            // RefundPay builds a fresh serial number for each call, so two refunds of the same
            // trade get distinct request numbers.
            parm["out_request_no"] = outtradeno;                                //退款的交易流水号。标识一次退款请求，同一笔交易多次退款需要保证唯一

            string biz = JavaScriptSerializer.CreateInstance().Serialize(parm);
            AlipayTradeRefundRequest request = new AlipayTradeRefundRequest();
            request.BizContent = biz;

            PayLog.WriteLog(PayCategory.Pay, "支付宝Refund报文：发送", biz);
            AlipayTradeRefundResponse response = client.Execute(request);
            PayLog.WriteLog(PayCategory.Pay, "支付宝Refund报文：结果", string.Format(" 【Code】:{0},【msg】:{1}", response.Code, response.errmsg));

            if (response != null)
            {
                // SUCCESS means Alipay accepted the refund request.
                if (response.Code == AlipayResultCode.SUCCESS)      //退款请求接受成功
                {
                    response.result = true;
                }
                else
                {
                    response.result = false;
                    response.errmsg = response.SubMsg;
                }
            }
            else
            {
                response.result = false;
                response.errmsg = "支付宝退款失败，请稍后重试，或联系管理员！";
            }
            return response;
        }
        #endregion

        /// <param name="biz_content">包含商户订单号的查询报文</param>
        private AlipayTradeQueryResponse LoopQuery(string biz_content)
        {
            // Polls by the same biz content that was used to pay. A refund is never issued from
            // here, only a cancel.
            AlipayTradeQueryRequest request = new AlipayTradeQueryRequest();
            request.BizContent = biz_content;
            PayLog.WriteLog(PayCategory.Pay, "支付宝LoopQuery报文：发送", biz_content);
            AlipayTradeQueryResponse response = null;
            // Sleeps 5 seconds before each of up to 10 queries, so the polling alone can wait
            // about 50 seconds. Only a SUCCESS code, compared by ordinal and case-sensitive rules,
            // with a CLOSED, SUCCESS or FINISHED status returns early. WAIT keeps polling.
            for (int count = 1; count <= 10; count++)
            {
                System.Threading.Thread.Sleep(5000);
                response = client.Execute(request);
                PayLog.WriteLog(PayCategory.Pay, "支付宝LoopQuery报文：结果", string.Format("【biz】:{0},【Code】:{1},【msg】:{2},第{3}次", biz_content, response.Code, response.errmsg, count));
                if (response != null)
                {
                    if (string.Compare(response.Code, AlipayResultCode.SUCCESS, false) == 0)    //查询调用成功，并不代表交易成功
                    {
                        if (response.TradeStatus == AlipayTradeStatus.CLOSED || response.TradeStatus == AlipayTradeStatus.SUCCES || response.TradeStatus == AlipayTradeStatus.FINISHED)
                        {
                            return response;
                        }
                    }
                }
            }

            if (response == null)
            {
                response.Code = AlipayResultCode.UNKNOWNFAIL;
                return response;
            }
            else
            {
                // After ten polls without a final status, the trade is cancelled by the OutTradeNo
                // echoed in the last response. The cancel's code, or UNKNOWNFAIL when no cancel
                // response came back, is written to CancleCode for MicroPay to read.
                IHashObject param = new HashObject();
                param["out_trade_no"] = response.OutTradeNo;           //订单支付时传入的商户订单号,与支付宝交易号不能同时为空
                AlipayTradeCancelResponse cancleRsp = PayCancel(JsonMapper.ToJson(param));
                if (cancleRsp == null)
                {
                    response.CancleCode = AlipayResultCode.UNKNOWNFAIL;
                    return response;
                }
                else
                {
                    response.CancleCode = cancleRsp.Code;
                    return response;
                }
            }
        }

        private AlipayTradeCancelResponse PayCancel(string biz_content)
        {
            // Uses the same stop rule as Cancel, but waits 5 seconds between attempts and does not
            // set result or errmsg. The raw last response is returned for the caller to judge.
            AlipayTradeCancelRequest request = new AlipayTradeCancelRequest();
            request.BizContent = biz_content;

            PayLog.WriteLog(PayCategory.Pay, "支付宝PayCancel报文：发送", biz_content);

            AlipayTradeCancelResponse response = null;
            for (int count = 1; count <= 10; count++)
            {
                response = client.Execute(request);
                PayLog.WriteLog(PayCategory.Pay, "支付宝PayCancel报文：结果", string.Format("【biz】:{0},【Code】:{1},【msg】:{2},第{3}次", biz_content, response.Code, response.errmsg, count));
                if (response != null)
                {
                    if ((response.Code == AlipayResultCode.FAIL && response.RetryFlag == "N") || response.Code == AlipayResultCode.SUCCESS)
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(5000);
                    }
                };
            }

            return response;
        }

        /// <summary>
        /// The serializer uses the property name as the JSON key, so renaming this property changes
        /// the field that Alipay receives.
        /// </summary>
        public class extend_params
        {
            public string sys_service_provider_id { get; set; }
        }
    }
}
