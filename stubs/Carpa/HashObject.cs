// Stand-in for the Carpa framework's hash objects (Carpa.Web.Script), written only from how this
// project calls them: a string-keyed dictionary (keys match by case, as BillDLL's "nWork"/"nwork" pair
// needs; a procedure's output values match without case, as their readers ask for them) with typed
// reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Carpa.Web.Script
{
    /// <summary>
    /// A dictionary of named values with typed reads.
    /// </summary>
    public interface IHashObject : IDictionary<string, object>
    {
        T GetValue<T>(string key);
        T GetValue<T>(string key, T defaultValue);
        IHashObject Clone();
        void CopyTo(IHashObject target);
    }

    /// <summary>
    /// A list of hash objects, e.g. the rows of a result set.
    /// </summary>
    public interface IHashObjectList : IList<IHashObject>
    {
    }

    public class HashObjectList : List<IHashObject>, IHashObjectList
    {
        public HashObjectList() { }
        public HashObjectList(IEnumerable<IHashObject> items) : base(items) { }
    }

    public class HashObject : Dictionary<string, object>, IHashObject
    {
        public HashObject() { }

        public HashObject(IDictionary<string, object> values) : base(values) { }

        public HashObject(IEqualityComparer<string> comparer) : base(comparer) { }

        /// <summary>
        /// The value under key converted to T; default(T) when the key is missing.
        /// </summary>
        public T GetValue<T>(string key)
        {
            return GetValue(key, default(T));
        }

        /// <summary>
        /// The value under key converted to T; defaultValue when the key is missing or null.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue)
        {
            object value;
            if (key == null || !TryGetValue(key, out value) || value == null || value is DBNull)
                return defaultValue;
            return (T)ConvertTo(value, typeof(T), defaultValue);
        }

        private static object ConvertTo(object value, Type type, object defaultValue)
        {
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return Convert.ToString(value);
            if (type == typeof(IHashObjectList) && value is IEnumerable)
            {
                var list = new HashObjectList();
                foreach (var item in (IEnumerable)value)
                    list.Add(item as IHashObject);
                return list;
            }
            if (type == typeof(object[]) && value is IEnumerable)
                return new ArrayList((ICollection)value).ToArray();
            if (type == typeof(byte[]) && value is string)
                return Convert.FromBase64String((string)value);
            if (value is string)
            {
                string text = ((string)value).Trim();
                if (text == "")
                    return defaultValue;
                if (type == typeof(bool) && (text == "0" || text == "1"))
                    return text == "1";
            }
            return Convert.ChangeType(value, type);
        }

        public IHashObject Clone()
        {
            return new HashObject(this);
        }

        /// <summary>
        /// Copies every entry into target, replacing entries of the same name.
        /// </summary>
        public void CopyTo(IHashObject target)
        {
            foreach (var pair in this)
                target[pair.Key] = pair.Value;
        }

        /// <summary>
        /// The columns of a row as a hash object.
        /// </summary>
        internal static HashObject FromRow(DataRow row)
        {
            var hash = new HashObject();
            foreach (DataColumn column in row.Table.Columns)
                hash[column.ColumnName] = row[column] is DBNull ? null : row[column];
            return hash;
        }
    }

    /// <summary>
    /// An error whose message is meant for the user.
    /// </summary>
    public class MessageException : Exception
    {
        public MessageException(string message) : base(message) { }
    }
}
