/*
 * Wraps each shift data-access call in a result hash. On success the hash has errorcode 0 and the
 * data under fixed keys, and any exception becomes errorcode 3 with the exception message. All
 * methods share one static LeoWorkDAL instance. InitLeoWork yields the work number and unique id
 * that GetWorkNum, UpdateLeoWork and GetWorkNumInfo then take as inputs.
 */
using System;
using System.Data;
using DAL.LeoWork;
using Carpa.Web.Script;

namespace DLL.LeoWork
{
    public class LeoWorkDLL
    {
        /// <summary>
        /// Single DAL instance shared by every caller of these static methods.
        /// </summary>
        private static LeoWorkDAL dal = new LeoWorkDAL();

        /// <summary>
        /// 描述：新增班次
        /// </summary>
        public static IHashObject InitLeoWork(string dbName, string menid, string menname,
            string posid, string operatorid, string onworkdate)
        {
            IHashObject returnValue = new HashObject();
            try
            {
                // The DAL result's id is exposed as worknum and its uniqueid is kept under the
                // same name, so callers read worknum rather than id.
                IHashObject result = dal.InitLeoWork(dbName,menid,menname,posid,operatorid,onworkdate);

                returnValue["errorcode"] = 0;
                returnValue["errormsg"] = "";
                returnValue["worknum"] = result.GetValue<string>("id");
                returnValue["uniqueid"] = result.GetValue<string>("uniqueid");
                return returnValue;
            }
            catch (Exception ex)
            {
                returnValue["errorcode"] = 3;
                returnValue["errormsg"] = ex.Message;
                return returnValue;
            }
        }

        public static IHashObject GetWorkNum(string dbName, string uniqueID)
        {
            IHashObject returnValue = new HashObject();
            try
            {
                var workNum = dal.GetWorkNum(dbName, uniqueID);

                returnValue["errorcode"] = 0;
                returnValue["errormsg"] = "";
                returnValue["worknum"] = workNum;
                return returnValue;
            }
            catch (Exception ex)
            {
                returnValue["errorcode"] = 3;
                returnValue["errormsg"] = ex.Message;
                return returnValue;
            }
        }

        public static IHashObject UpdateLeoWork(string dbName, string offwork, string uniqueID)
        {
            IHashObject returnValue = new HashObject();
            try
            {
                // Whatever the DAL returns is passed through unchanged under the key retrunvalue,
                // spelled exactly as here.
                var retrunvalue = dal.UpdateLeoWork(dbName, offwork, uniqueID);

                returnValue["errorcode"] = 0;
                returnValue["errormsg"] = "";
                returnValue["retrunvalue"] = retrunvalue;
                return returnValue;
            }
            catch (Exception ex)
            {
                returnValue["errorcode"] = 3;
                returnValue["errormsg"] = ex.Message;
                return returnValue;
            }
        }


        public static IHashObject GetWorkNumInfo(string dbName, string worknum
            , string onwork, string offwork, string workuniqueid, string operatorid)
        {
            IHashObject returnValue = new HashObject();
            try
            {
                // On success the DAL's own hash is returned with four nested results added, so its
                // keys come from the DAL and no errorcode is set here. Only the exception path
                // builds a fresh errorcode/errormsg hash.
                IHashObject obj = dal.GetWorkNumInfo(dbName, worknum);

                IHashObject objywbillcount = dal.GetYWBillCount(dbName, worknum);
                // onwork and offwork are used only by this total, while workuniqueid and
                // operatorid also scope the two calls after it. If any of these five calls throws,
                // none of the partial results are returned.
                IHashObject objhypaytotal = dal.GetHYPayTotal(dbName, onwork, offwork, workuniqueid, operatorid);
                IHashObject objfwxmcztotal = dal.GetFWXMCZTotal(dbName, workuniqueid, operatorid);

                var atypeData = dal.GetAtypeData(dbName, worknum, workuniqueid,operatorid);

                obj["ywbillcount"] = objywbillcount;
                obj["hypaytotal"] = objhypaytotal;
                obj["fwxmcztotal"] = objfwxmcztotal;
                obj["atypedata"] = atypeData;
                return obj;
            }
            catch (Exception ex)
            {
                returnValue["errorcode"] = 3;
                returnValue["errormsg"] = ex.Message;
                return returnValue;
            }
        }

    }
}
