/*
 * Pages a fully loaded DataTable in memory and wraps the slice with the standard error fields.
 */
using System;
using System.Data;
using Carpa.Web.Script;

namespace DLL.Utils
{
    /// <summary>
    /// 内存分页
    /// </summary>
    public static class TablePagerData
    {
        /// <summary>
        /// 取第page页（从0开始）的limit行，结果含errorcode、errormsg、lists、totalcount、hasnext；
        /// 超出末页时只返回"result empty"
        /// </summary>
        /// <param name="dt">全部数据</param>
        /// <param name="page">页码，从0开始</param>
        /// <param name="limit">每页行数</param>
        /// <returns></returns>
        public static IHashObject GetPagerTable(DataTable dt, int page, int limit)
        {
            IHashObject qry = new HashObject();
            int totalCount = dt == null ? 0 : dt.Rows.Count;
            // page counts from 0. With 25 rows and limit 10, page 1 starts at row 10 and page 3 at
            // row 30, past the end.
            int startindex = page * limit;
            // A missing table, an empty table or a start past the end all give errorcode 0 with
            // "result empty" and no lists, totalcount or hasnext keys.
            if (totalCount == 0 || startindex >= totalCount)
            {
                qry[Numeric.ERROR_CODE] = Numeric.NUM0;
                qry[Numeric.ERROR_MSG] = "result empty";
                return qry;
            }
            DataTable lists = dt.Clone();
            // The end is clamped to the row count, so page 2 of 25 rows with limit 10 takes rows
            // 20 to 24.
            for (int i = startindex; i < Math.Min(startindex + limit, totalCount); i++)
            {
                lists.ImportRow(dt.Rows[i]);
            }
            qry[Numeric.ERROR_CODE] = Numeric.NUM0;
            qry[Numeric.ERROR_MSG] = "";
            qry["lists"] = lists;
            qry["totalcount"] = totalCount;
            // hasnext compares the next page's start with the total. On page 1, 20 < 25 is true;
            // on page 2, 30 < 25 is false.
            qry["hasnext"] = startindex + limit < totalCount;
            return qry;
        }
    }
}
