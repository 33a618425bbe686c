/*
 * Turns enum values into display text taken from the TextAttribute on their members. On first use
 * for an enum type it builds one name-to-text map for that type. The map is cached and reused by
 * all later calls, under a shared lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DalvoNia.Enum
{
    /// <summary>
    /// 枚举拓展类，用于获取中文
    /// </summary>
    public static class EnumExtension
    {
        /// <summary>
        /// 枚举缓存，用于缓存获取过的枚举
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> enumCache;
        /// <summary>
        /// Guards both the lookup and the insert into the shared cache, so two threads cannot build
        /// and add the same type's map at once, which would make Dictionary.Add throw.
        /// </summary>
        static readonly object cacheLock = new object();
        static Dictionary<string, Dictionary<string, string>> EnumCache
        {

            get
            {
                if (enumCache == null)
                {
                    enumCache = new Dictionary<string, Dictionary<string, string>>();
                }
                return enumCache;
            }
            set
            {
                enumCache = value;
            }
        }

        /// <summary>
        /// 获取指定枚举的中文
        /// </summary>
        /// <param name="en"></param>
        /// <returns></returns>
        public static string GetEnumText(this System.Enum en)
        {

            string s = string.Empty;
            if (en != null)
            {
                var t = en.GetType();
                var key = en.ToString();
                lock (cacheLock)
                {
                    if (!EnumCache.ContainsKey(t.FullName))
                    {
                        FieldInfo[] fis = t.GetFields();
                        var text = new Dictionary<string, string>();
                        foreach (var f in fis)
                        {
                            object[] attrs = f.GetCustomAttributes(typeof(TextAttribute), false);
                            // Only members with exactly one TextAttribute get an entry; the rest
                            // fall back to their plain name below.
                            if (attrs.Length == 1)
                            {
                                string name = (attrs[0] as TextAttribute).Value;
                                text.Add(f.Name, name);
                            }

                        }
                        EnumCache.Add(t.FullName, text);
                    }
                    if (EnumCache[t.FullName].ContainsKey(key))
                    {
                        return EnumCache[t.FullName][key];
                    }
                }

                // Falls back to ToString, so a member without text comes back as its name. So does
                // a combined flags value such as "A, B", which has no single entry.
                return key;
            }

            // Reached only for a null argument, which gives an empty string.
            return s;
        }
    }
}
