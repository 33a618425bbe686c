/*
 * Provides two helpers. One rebuilds a DataTable from selected rows. The other stamps an error
 * code and message on a result object and serializes it as a JSON HTTP response.
 */
using System.Data;
using System.Net.Http;
using System.Text;
using Carpa.Web.Ajax;
using Carpa.Web.Script;

namespace DLL.Utils
{
    /// <summary>
    /// 通用帮助方法
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// DataRow数组转DataTable（列与原表相同）
        /// </summary>
        /// <param name="rows">DataTable.Select的结果</param>
        /// <param name="table">Select的原表：无行时返回其空结构</param>
        /// <returns>无行且未给原表时返回无列的空表</returns>
        public static DataTable ToDataTable(DataRow[] rows, DataTable table = null)
        {
            // With no rows there is no row to take a schema from, so the optional source table
            // supplies the columns. Clone copies structure only.
            if (rows.Length == 0)
                return table == null ? new DataTable() : table.Clone();
            // When rows exist, the schema comes from the first row's own table and the table
            // argument is not used.
            DataTable dt = rows[0].Table.Clone();
            foreach (DataRow row in rows)
            {
                // ImportRow copies values and row state into the new table, and the source rows
                // stay in their own table.
                dt.ImportRow(row);
            }
            return dt;
        }

        /// <summary>
        /// 写入错误码和错误信息，返回JSON
        /// </summary>
        /// <param name="result">返回结果</param>
        /// <param name="code">错误码</param>
        /// <param name="msg">错误信息</param>
        /// <returns></returns>
        public static HttpResponseMessage ToErrorJson(IHashObject result, ErrorCode code, string msg)
        {
            // The caller's result object is changed in place before serialization. The response
            // keeps the default 200 status, so failure shows only through errorcode.
            result[Numeric.ERROR_CODE] = (int)code;
            result[Numeric.ERROR_MSG] = msg;
            string str = JavaScriptSerializer.CreateInstance().Serialize(result);
            return new HttpResponseMessage { Content = new StringContent(str, Encoding.GetEncoding("UTF-8"), "application/json") };
        }
    }
}
