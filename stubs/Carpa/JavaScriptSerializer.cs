// Stand-in for the Carpa framework's JSON serializer (Carpa.Web.Ajax), written from its callers;
// it hands the work on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Script;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Carpa.Web.Ajax
{
    /// <summary>
    /// Marks a type that is handed to the web client.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class WebTypeAttribute : Attribute
    {
    }

    /// <summary>
    /// JSON in and out: objects become HashObject, arrays object[]; a DataTable is written as an
    /// array of row objects.
    /// </summary>
    public class JavaScriptSerializer
    {
        public static JavaScriptSerializer CreateInstance()
        {
            return new JavaScriptSerializer();
        }

        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public T Deserialize<T>(string json)
        {
            var settings = new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal, DateParseHandling = DateParseHandling.None };
            JToken token = JsonConvert.DeserializeObject<JToken>(json, settings);
            object value = ToObject(token);
            if (value == null || value is T)
                return (T)value;
            return token.ToObject<T>();
        }

        private static object ToObject(JToken token)
        {
            if (token == null)
                return null;
            switch (token.Type)
            {
                case JTokenType.Object:
                    var hash = new HashObject();
                    foreach (var property in ((JObject)token).Properties())
                        hash[property.Name] = ToObject(property.Value);
                    return hash;
                case JTokenType.Array:
                    return token.Select(ToObject).ToArray();
                case JTokenType.Integer:
                    long number = token.Value<long>();
                    return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
