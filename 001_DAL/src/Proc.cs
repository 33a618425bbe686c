/*
 * Builds stored-procedure calls from a hash of values. Subclasses register each procedure
 * parameter with Add, naming the hash key that feeds it, and Run binds those parameters onto a
 * DbHelper. On the first Run for a procedure name, Run reads the parameter list from the SQL
 * Server catalog and matches each entry against the registrations to learn its type and direction.
 * It then stores the result in a static cache keyed by procedure name, and later Runs for that
 * name bind from the cache alone. BindParam reads each value through TryGetValue, validates and
 * converts it or falls back to the default, and adds it according to its direction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Carpa.Web.Script;
using System.Data;
using System.Text;

namespace DAL
{
    /// <summary>
    /// 存储过程实现类
    /// </summary>
    public abstract class Proc
    {
        /// <summary>
        /// 存储过程返回值
        /// </summary>
        public const string Str_ReturnValue = "returnValue";

        #region [Ctor]

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="procName">存储过程名称</param>
        protected Proc(string procName)
        {
            // Registrations are keyed by lower-cased parameter name; Add fills them, and Run reads
            // them only while the procedure's structure is not yet cached.
            paramDictionary = new Dictionary<string, TargetParam>();
            ReturnValues = new HashObject();
            this.Name = procName;
        }
        #endregion

        /// <summary>
        /// 获取该存储过程的名称
        /// </summary>
        public String Name { get; private set; }
       
        /// <summary>
        /// 存储过程的参数集合
        /// </summary>
        private Dictionary<string, TargetParam> paramDictionary;

        /// <summary>
        /// 添加存储过程参数
        /// </summary>
        /// <param name="paramName">在存储过程中的参数名称</param>
        /// <param name="defaulteValue">默认的参数值</param>
        /// <param name="targetName">在Hash对象中，映射成参数值的对象名</param>
        protected void Add(String paramName,String targetName, object defaulteValue = null, EmptyValidate validate = null)
        {
            // Lower-casing here and in Run makes the match against catalog names case-insensitive;
            // otherwise the name must equal the one the catalog returns, since Run looks it up
            // exactly.
            paramName = paramName.ToLower();
            // Once the procedure is cached, registration copies the cached entry, which already
            // carries type and direction; a name absent from the cache makes the indexer throw
            // KeyNotFoundException, and a repeated name makes Dictionary.Add throw.
            if (procStructCache.ContainsKey(Name))
            {
                var paramDics = procStructCache[Name];
                if (defaulteValue != null)
                {
                    // A non-null default makes a fresh entry with no type, direction or validator
                    // in place of the cached one.
                    paramDictionary.Add(paramName, new TargetParam() { TargetName = targetName, DefaultValue = defaulteValue });
                    return;
                }
                paramDictionary.Add(paramName, paramDics[paramName]);
            }
            else
                paramDictionary.Add(paramName, new TargetParam() { TargetName = targetName, DefaultValue = defaulteValue, Validate = validate });

        }
        /// <summary>
        /// 添加存储过程参数
        /// </summary>
        /// <param name="paramName">在存储过程中的参数名称</param>
        /// <param name="targetName">在Hash对象中，映射成参数值的对象名</param>
        /// <param name="input">是否为输入参数</param>
        /// <param name="defaulteValue">默认的参数值</param>
        protected void Add(String paramName, String targetName, Boolean input, object defaulteValue = null)
        {
            paramName = paramName.ToLower();
            if (procStructCache.ContainsKey(Name))
                paramDictionary.Add(paramName, procStructCache[Name][paramName]);
            else
                paramDictionary.Add(paramName, new TargetParam() { TargetName = targetName, DefaultValue = defaulteValue, Direction = input ? 2 : -1 });
        }

        /// <summary>
        /// 要返回的参数值
        /// </summary>
        public HashObject ReturnValues { get; private set; }

        /// <summary>
        /// 调用该存储过程
        /// </summary>
        /// <param name="dbHelper">DbHelper对象</param>
        /// <param name="param">参数；</param>
        public virtual void Run(DbHelper dbHelper, IHashObject param)
        {
            if (procStructCache.ContainsKey(Name))
                BindParam(dbHelper, procStructCache[Name], param);
            else
            {
                var procDictionary = new Dictionary<string, TargetParam>();
                StringBuilder sqlBuilder = new StringBuilder();
                // The join on xtype can match several systypes rows; excluding sysname drops the
                // alias row that shares nvarchar's xtype, which would otherwise repeat a parameter
                // name and make procDictionary.Add throw.
                sqlBuilder.Append("select c.name as name,c.colstat as colstat,t.name as xtype, c.length as length from syscolumns c join systypes t on c.xtype=t.xtype ");
                sqlBuilder.Append("where c.ID in (SELECT id FROM sysobjects as a WHERE OBJECTPROPERTY(id, N'IsProcedure') = 1");
                // Single quotes in the name are doubled so the name stays inside the N'...'
                // literal.
                sqlBuilder.Append(string.Format("and id = object_id(N'{0}'))  AND t.name <> 'sysname'", Name == null ? null : Name.Replace("'", "''")));
                foreach (DataRow row in dbHelper.ExecuteSQL(sqlBuilder.ToString()).Rows)
                {
                    string paramName = row["name"].ToString().ToLower();
                    // TargetParam is a struct, so target is a copy: setting its Direction and Type
                    // changes only what goes into procDictionary, never the registration itself.
                    TargetParam target;
                    // Every catalog parameter must be registered, while registered names the
                    // catalog lacks are never bound.
                    if (!paramDictionary.TryGetValue(paramName, out target))
                        throw new Exception(string.Format("{0}没有指定参数{1}", this.GetType().Name, paramName));
                    int colstat = Convert.ToInt32(row["colstat"]);
                    // Example: registered with input true (2) and colstat 4 keeps 2, giving
                    // input/output; registered with input false (-1) and colstat 4 becomes 4,
                    // giving output; colstat 0 gives a plain input.
                    target.Direction = (colstat == 4 && target.Direction == 2) ? target.Direction : colstat;
                    target.Type = GetType(row["xtype"], Convert.ToInt32(row["length"]));
                    procDictionary.Add(paramName, target);
                }
                BindParam(dbHelper, procDictionary, param);
                // The cache entry is stored only after binding succeeds, so a failed first run
                // re-reads the parameter list next time; it is a static concurrent dictionary
                // shared by every instance, and when two first runs meet, the later entry stays.
                procStructCache[Name] = procDictionary;
            }
        }

        #region [ParamValidate]

        struct TargetParam
        {
            /// <summary>
            /// 类型
            /// </summary>
            public Type Type { get; internal set; }
            /// <summary>
            /// SQL参数响应输出方式
            /// </summary>
            public int Direction { get; internal set; }
            /// <summary>
            /// 验证器
            /// </summary>
            public EmptyValidate Validate;
            /// <summary>
            /// 默认值
            /// </summary>
            public object DefaultValue { get; set; }
            /// <summary>
            /// 指定值或属性的对象名
            /// </summary>
            public string TargetName { get; set; }
         
            /// <summary>
            /// 使用验证器验证传过来的参数是否能通过。通过返回true，否则返回false
            /// </summary>
            /// <param name="value">值</param>
            /// <returns></returns>
            public bool EmptyValidate(object value)
            {
                // A missing validator accepts every value.
                return Validate == null || Validate(value);
            }
        }

        // 存储过程参数细节的缓存：<存储过程名称，<参数名称，参数细节>>
        private static ConcurrentDictionary<string, Dictionary<string, TargetParam>> procStructCache = new ConcurrentDictionary<string, Dictionary<string, TargetParam>>();

        /// <summary>
        /// 绑定存储过程参数，并执行对参数的类型转换。
        /// </summary>
        /// <param name="paramDictionary">存储过程参数集合</param>
        /// <param name="hash">HashObject对象</param>
        /// <param name="dbHelper">DbHelper对象</param>
        private static void BindParam(DbHelper dbHelper, Dictionary<string, TargetParam> paramDictionary, IHashObject hash)
        {
            // Parameters reach dbHelper in the dictionary's enumeration order.
            foreach ( var paramName in paramDictionary.Keys)
            {
                TargetParam procParam = paramDictionary[paramName];
                
                object value = null;
                // 如果这个参数收到了应有的验证
                if (TryGetValue(hash, procParam, out value) && procParam.EmptyValidate(value))
                {
                    // 转换参数类型
                    value = Convert.ChangeType(value, procParam.Type == null ? typeof(string) : procParam.Type);
                }
                else
                    value = procParam.DefaultValue;
                // Any other direction, such as an unreplaced -1, adds no parameter at all.
                switch (procParam.Direction)
                {
                    case 0:
                        dbHelper.AddParameter(paramName, value);
                        break;
                    case 2:
                        dbHelper.AddInputOutputParameter(paramName, value);
                        break;
                    case 4:
                        dbHelper.AddOutputParameter(paramName, value);
                        break;
                }
            }
        }

        /// <summary>
        /// 尝试去得一个属性的值
        /// </summary>
        /// <param name="obj">IHashObject 对象</param>
        /// <param name="target">要取得的属性值</param>
        /// <param name="value">取得的值</param>
        /// <returns>是否成功取得参数值。成功返回true，否则返回false</returns>
        private static bool TryGetValue(IHashObject obj, TargetParam target, out object value)
        {
            // A missing key returns false so BindParam uses the default; a key that is present but
            // holds null or empty text still counts as supplied.
            if (!obj.ContainsKey(target.TargetName))
            {
                value = null;
                return false;
            }
            // Emptiness is judged by ToString, so any value whose text is "" is treated like null.
            if (obj[target.TargetName] != null && obj[target.TargetName].ToString() != "")
                value = obj[target.TargetName];
            else
            {
                // Example: an int or bit parameter gets 0, a decimal gets 0m; types that are not
                // value types get null, except string, which gets "".
                value = target.Type != null && target.Type.IsValueType ? Activator.CreateInstance(target.Type) : null;
                if (target.Type == typeof(string)) value = string.Empty;
            }
            return true;
        }

        /// <summary>
        /// 把字符串解析类型。缺省为null
        /// </summary>
        /// <param name="obj">类型名</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        private static Type GetType(object obj, int length)
        {
            if (obj == null) return null;
            // Date and time types map to string, so their values are passed as text; a name not
            // listed here, such as nchar, returns null.
            switch (obj.ToString().ToLower())
            {
                case "nvarchar":
                case "varchar":
                case "date":
                case "datetime":
                case "ntext":
                case "smalldatetime":
                    return typeof(string);

                case "numeric":
                    return typeof(decimal);
                case "decimal":
                    return typeof(decimal);
                case "money":
                    return typeof(decimal);

                case "bigint":
                    return typeof(long);
                case "int":
                case "bit":
                case "smallint":
                    return typeof(int);
                // Example: char(1) maps to char, while char(10) maps to string.
                case "char":
                    if (length > 1)
                        return typeof(string);
                    else
                        return typeof(char);
                default:
                    return null;
            }
        }
        #endregion
    }
}
