/*
 * Wraps a value in a UTF-8 application/json HTTP response; strings and chars are sent as-is and
 * unquoted, and any other object is serialized first.
 */
using Carpa.Web.Ajax;
using System;
using System.Net.Http;
using System.Text;
using System.Web;

namespace DalvoNia
{
	public class ResultToJson
	{
		public static HttpResponseMessage toJson(Object obj, bool toLower = true)
		{
			String str;
			if (obj is String || obj is char)
			{
				str = obj.ToString();
			}
			else
			{
				str = JavaScriptSerializer.CreateInstance().Serialize(obj);
			}

			return new HttpResponseMessage { Content = new StringContent(str, Encoding.GetEncoding("UTF-8"), "application/json") };
		}
	}
}
