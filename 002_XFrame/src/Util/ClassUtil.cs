/*
 * Reflection helpers that load assemblies, find and create types that derive from a given parent,
 * move property values between objects and name-keyed dictionaries, read assembly metadata and
 * attributes, and resolve types from names. Most discovery overloads end in FindTypes(Assembly,
 * Type), which filters FindTypes(Assembly) through CheckInherit and FindParentClass.
 * FindClassInstances then passes the matching types through CanCreate and Create. Most load,
 * create and invoke failures are caught and passed to the lazily built Logger, so callers get
 * null, a default value, or an empty or partial list instead of an exception. Two pieces of static
 * state are shared: the logger and the name-to-type cache used by FindType(string).
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using System.Runtime.InteropServices;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using XFrame.Data;
using _c = XFrame.Util.ValueConverter;

namespace XFrame.Util
{
    /// <summary>
    /// 如果支持插件式的设计，则该类中的各个方法可以作为插件的模板
    /// </summary>
    public static class ClassUtil
    {
        #region 常量定义

        //文件
        private const string PATTERN_OF_DLL = "*.dll";
     

        #endregion

        #region 属性定义

        /// <summary>
        /// Backing field for Logger, filled on first read of the property instead of when the class
        /// is initialised.
        /// </summary>
        private static XFrame.Data.JLogger m_logger;

        public static XFrame.Data.JLogger Logger
        {
            get
            {
                // The logger is built for typeof(ClassUtil) the first time this check finds the
                // field unset, and later reads reuse it.
                if (_v.IsNull(m_logger))
                {
                    m_logger = new XFrame.Data.JLogger(typeof(ClassUtil));
                }
                return m_logger;
            }
        }

   

        /// <summary>
        /// 获取类型定义字符串 (包含泛型)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetTypeName(Type type)
        {
            // For a constructed generic type, FullName carries the arity marker and
            // assembly-qualified arguments, for example List`1[[System.Int32, ...]]. The code
            // below cuts that part off and rebuilds it in C#-like form.
            string name = type.FullName;

            int pos = name.IndexOf("`");

            // The name is rebuilt only when the type is generic and a backtick was found after the
            // first character; otherwise FullName is returned unchanged.
            if (type.IsGenericType && pos > 0)
            {
                name = name.Substring(0, pos);

                Type[] types = type.GetGenericArguments();

                name += "<";

                for (int i = 0; i < types.Length; i++)
                {
                    if (i > 0)
                    {
                        name += ", ";
                    }
                    // Arguments are named through a recursive call, so nesting is expanded. For
                    // example, Dictionary<string, List<int>> becomes
                    // System.Collections.Generic.Dictionary<System.String,
                    // System.Collections.Generic.List<System.Int32>>.
                    name += GetTypeName(types[i]);
                }

                name += ">";
            }

            return name;
        }

        /// <summary>
        /// 获取类型定义字符串 (包含泛型)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetTypeName<T>(T value)
        {
            // The type comes from GetType<T>, so the runtime type of value is named when there is
            // one, not only the declared T.
            return GetTypeName(GetType<T>(value));
        }

        /// <summary>
        /// 获取数据类型
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Type GetType<T>(T value)
        {
            // When value passes the check, its runtime type is returned, and this can be more
            // derived than T. For example, GetType<object>("a") gives String, while a value that
            // fails the check falls back to typeof(T).
            if (_v.IsNotNull(value))
            {
                return value.GetType();
            }
            else
            {
                return typeof(T);
            }

        }

        /// <summary>
        /// 创建类型实例
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object Create(Type type)
        {
            try
            {
                // Activator.CreateInstance needs a constructor it can call without arguments. Any
                // exception, including a missing constructor or one thrown by the constructor, is
                // logged and turned into a null result.
                return Activator.CreateInstance(type);
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// 创建类型实例
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T Create<T>()
        {
            try
            {
                // On failure the exception is logged and default(T) is returned. That is null for
                // reference types and the zero value for value types, so a failed create of int
                // cannot be told apart from a real 0.
                return Activator.CreateInstance<T>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return default(T);
        }

        /// <summary>
        /// 创建类型实例
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object Create(string fileName, string type)
        {
            try
            {
                // The file is loaded by path. Assembly.CreateInstance looks the type up by full
                // name and returns null, without throwing, when no type of that name is in the
                // assembly.
                Assembly  assembly = Assembly.LoadFrom(fileName);
                //根据完整类型名称进行实例化
                return assembly.CreateInstance(type);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// 创建类型实例
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object Create(string fileName, Type type)
        {
            // Only the full name of type is used, so the instance comes from whichever type has
            // that name in the loaded file, not from type itself.
            return Create(fileName, type.FullName);
        }

        /// <summary>
        /// 查找给定组件（Assembly）中的类
        /// </summary>
        /// <param name="assembly">组件（Assembly）对象</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes(Assembly assembly)
        {
            List<Type> retResult = new List<Type>();

            // A rejected assembly gives an empty list instead of an exception.
            if (_v.IsNotNull(assembly))
            {
                try
                {
                    retResult.AddRange(assembly.GetTypes());
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    // Types that did load are still returned.
                    if (ex is ReflectionTypeLoadException)
                        retResult.AddRange(((ReflectionTypeLoadException)ex).Types.Where(t => t != null));
                }
            }

            return retResult;
        }

        /// <summary>
        /// 查找给定组件（Assembly）中的类
        /// </summary>
        /// <param name="fileName">组件（Assembly）文件名称</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes(string fileName)
        {
            try
            {
                // If the file cannot be loaded, the error is logged and an empty list is returned,
                // the same result as a file with no types.
                Assembly assembly = Assembly.LoadFrom(fileName);

                return FindTypes(assembly);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return new List<Type>();
        }

        /// <summary>
        /// 查找给定组件（Assembly）中的指定父类的所有类型
        /// </summary>
        /// <param name="assembly">组件（Assembly）对象</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes(Assembly assembly, System.Type parent)
        {
            List<Type> retResult = new List<Type>();

            // Every type of the assembly is taken first, including any recovered after a partial
            // load failure, and is then filtered by inheritance.
            List<Type> types = FindTypes(assembly);

            foreach (Type tmp in types)
            {
                // CheckInherit also accepts parent itself, plus abstract classes and interfaces
                // that derive from it, so the result can hold types that cannot be created;
                // FindClassInstances filters those out later.
                if (CheckInherit(tmp, parent))
                {
                    retResult.Add(tmp);
                }
            }

            return retResult;
        }

        /// <summary>
        /// 查找给定组件（Assembly）中的指定父类的所有类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assembly">组件（Assembly）对象</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes<T>(Assembly assembly)
        {
            Type parent = typeof(T);

            return FindTypes(assembly, parent);
        }

        /// <summary>
        /// 查找指定目录下的指定父类的所有类型
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="pattern">类文件匹配符 (Eg:*.dll)</param>
        /// <param name="recursive">查找子目录</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes(string path, string pattern, System.Type parent, bool recursive)
        {
            List<Type> retResult = new List<Type>();

            // FileUtil.FindFiles supplies the candidate files for pattern under path, and
            // recursive decides whether subdirectories are searched.
            List<FileInfo> files = FileUtil.FindFiles(path, pattern, recursive);

            foreach (FileInfo file in files)
            {
                // Each file is loaded and scanned inside its own try, so a file that is not a
                // loadable assembly is logged and skipped while the rest still add their types.
                try
                {
                    Assembly assembly = Assembly.LoadFrom(file.FullName);

                    retResult.AddRange(FindTypes(assembly, parent));
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }

            return retResult;
        }

        /// <summary>
        /// 查找指定目录下的指定父类的所有类型
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="pattern">类文件匹配符 (Eg:*.dll)</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes(string path, string pattern, System.Type parent)
        {
            // This overload always searches subdirectories.
            return FindTypes(path, pattern, parent, true);
        }

        /// <summary>
        /// 查找指定目录下的指定父类的所有类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">路径</param>
        /// <param name="pattern">类文件匹配符 (Eg:*.dll)</param>
        /// <param name="recursive">查找子目录</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes<T>(string path, string pattern, bool recursive)
        {
            Type parent = typeof(T);

            return FindTypes(path, pattern, parent, recursive);
        }

        /// <summary>
        /// 查找指定目录下的指定父类的所有类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">路径</param>
        /// <param name="pattern">类文件匹配符 (Eg:*.dll)</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes<T>(string path, string pattern)
        {
            return FindTypes<T>(path, pattern, true);
        }

        /// <summary>
        /// 查找指定目录下的指定父类的所有类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">路径</param>
        /// <param name="recursive">查找子目录</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes<T>(string path, bool recursive)
        {
            Type parent = typeof(T);

            // The file pattern is fixed to the "*.dll" constant; only the parent type and
            // recursion come from the caller.
            return FindTypes(path, PATTERN_OF_DLL, parent, recursive);
        }

        /// <summary>
        /// 查找指定目录下的指定父类的所有类型
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes(string path, System.Type parent)
        {
            // path may name one assembly file or a directory. A file that loads is scanned alone.
            // If loading it throws, the error is logged and control falls through to the directory
            // search below with the same path.
            if(FileUtil.ExistsFile(path))
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(path);

                    return FindTypes(assembly, parent);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }

            // This is reached both for a path that the ExistsFile check rejects and after a failed
            // file load; it searches recursively for "*.dll" files.
            return FindTypes(path, PATTERN_OF_DLL, parent, true);
        }

        /// <summary>
        /// 查找指定目录下的指定父类的所有类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">路径</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes<T>(string path)
        {
            return FindTypes(path, typeof(T));
        }

        /// <summary>
        /// 在调用者组件(Assembly)下查找指定父类的所有类型
        /// </summary>
        /// <param name="parent">父类</param>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes(Type parent)
        {
            // GetCallingAssembly is evaluated here, so it is the assembly of the code that called
            // FindTypes(Type).
            return FindTypes(Assembly.GetCallingAssembly(), parent);
        }

        /// <summary>
        /// 在调用者组件(Assembly)下查找指定父类的所有类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>查找结果集</returns>
        public static List<Type> FindTypes<T>()
        {
            // GetCallingAssembly is evaluated inside this method, so the search runs over the
            // assembly of whoever called FindTypes<T>(), not over this class's assembly.
            return FindTypes<T>(Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// 查找类型的实例化对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="types">类型集合</param>
        /// <returns></returns>
        public static List<T> FindClassInstances<T>(List<Type> types) where T:class
        {
            List<T> retResult = new List<T>();

            foreach (Type type in types)
            {
                // CanCreate drops non-public, abstract and interface types. For example, from
                // [IPlugin, PluginBase (abstract), MyPlugin] only MyPlugin is created.
                if(CanCreate(type))
                {
                    // Create returns null when construction fails, and the as-cast gives null when
                    // the object is not a T. The check below then leaves either case out of the
                    // result.
                    T temp = Create(type) as T;

                    if (_v.IsNotNull(temp))
                    {
                        retResult.Add(temp);
                    }
                }
            }


            return retResult;
        }

        /// <summary>
        /// 从给定组件（Assembly）中查找指定的父类或者其本身，并进行实例化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assembly">组件(Assembly)对象</param>
        /// <returns>查找实例结果</returns>
        public static List<T> FindClassInstances<T>(Assembly assembly) where T : class
        {
            // Types are first narrowed to those that CheckInherit links to T, then instantiated by
            // the list overload.
            List<Type> types = FindTypes <T>(assembly);

            return FindClassInstances<T>(types);
        }

        /// <summary>
        /// 从调用者组件(Assembly)中查找指定的父类或者其本身，并进行实例化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>查找实例结果</returns>
        public static List<T> FindClassInstances<T>() where T : class
        {
            // As in FindTypes<T>(), the calling assembly is taken inside this method, so it is the
            // assembly of the code calling FindClassInstances<T>().
            return FindClassInstances<T>(Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// 查找指定目录中的所有的符合指定类型的类，并进行实例化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">路径</param>
        /// <param name="pattern">类文件匹配符 (Eg:*.class)</param>
        /// <param name="recursive">查找子目录</param>
        /// <returns>实例化结果集</returns>
        public static List<T> FindClassInstances<T>(String path, string pattern, bool recursive) where T : class
        {
            // Files matching pattern under path are scanned, subdirectories only when recursive is
            // true, and the types found are then instantiated.
            List<Type> types = FindTypes<T>(path, pattern, recursive);

            return FindClassInstances<T>(types);
        }

        /// <summary>
        /// 查找指定目录中的所有的符合指定类型的类，并进行实例化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">路径</param>
        /// <param name="pattern">类文件匹配符 (Eg:*.class)</param>
        /// <returns>实例化结果集</returns>
        public static List<T> FindClassInstances<T>(String path, string pattern) where T : class
        {
            // This delegates to the FindTypes<T> overload that always searches subdirectories.
            List<Type> types = FindTypes<T>(path, pattern);

            return FindClassInstances<T>(types);
        }

        /// <summary>
        /// 查找指定目录中的所有的符合指定类型的类，并进行实例化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">路径</param>
        /// <param name="recursive">查找子目录</param>
        /// <returns>实例化结果集</returns>
        public static List<T> FindClassInstances<T>(String path, bool recursive) where T : class
        {
            // The pattern is fixed to "*.dll", so only recursion is chosen by the caller.
            List<Type> types = FindTypes<T>(path, PATTERN_OF_DLL, recursive);

            return FindClassInstances<T>(types);
        }

        /// <summary>
        /// 查找指定目录中的所有的符合指定类型的类，并进行实例化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">路径</param>
        /// <returns>实例化结果集</returns>
        public static List<T> FindClassInstances<T>(String path) where T : class
        {
            // path may be a single assembly file or a directory; see FindTypes(string, Type) for
            // how the two are told apart.
            List<Type> types = FindTypes<T>(path);

            return FindClassInstances<T>(types);
        }

        
        /// <summary>
        /// 检查类异步是否继承(实现)指定的父类型(接口)
        /// </summary>
        /// <param name="source"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static bool CheckInherit(Type source, Type parent)
        {
            // The answer is yes exactly when FindParentClass returns a type; the matched type
            // itself is discarded here.
            Type type = FindParentClass(source, parent);

            return _v.IsNotNull(type);
        }

        /// <summary>
        /// 查找指定类型的父类型
        /// </summary>
        /// <param name="source"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static Type FindParentClass(Type source,Type parent)
        {
            // GetInterfaces returns every interface the type implements, including those inherited
            // through base classes, so an indirect implementation also matches.
            Type[] interfaces = source.GetInterfaces();

            foreach (Type type in interfaces)
            {
                // A match needs both the GUID and the full name to agree, not reference equality.
                // As a result, a type loaded again from another copy of the same assembly still
                // counts as the parent when both values agree.
                if (type.GUID == parent.GUID && type.FullName == parent.FullName)
                {
                    return type;
                }
            }

            // The walk starts at source itself, so every type counts as inheriting from itself. It
            // ends before System.Object, or when BaseType gives null, as it does for interfaces.
            for (Type temp = source; _v.IsNotNull(temp) && temp != typeof(object); temp = temp.BaseType)
            {
                if (temp.GUID == parent.GUID && temp.FullName == parent.FullName)
                {
                    return temp;
                }
            }

            return null;
        }

        /// <summary>
        /// 检查类型是否可创建
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool CanCreate(Type source)
        {
            // Type.IsPublic is false for nested types, even nested public ones, which report
            // IsNestedPublic instead. Types declared inside another class are therefore never
            // treated as creatable here.
            return source.IsPublic && !source.IsAbstract && !source.IsInterface;
        }

        /// <summary>
        /// 检查类型是否可创建并能转换到指定的父类或接口
        /// </summary>
        /// <param name="source"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static bool CanCreate(Type source, Type parent)
        {
            // Both the inheritance test and the creatability test must pass; the inheritance test
            // runs first.
            return CheckInherit(source, parent) && CanCreate(source);
        }
        


        /// <summary>
        /// 调用指定方法
        /// </summary>
        /// <param name="item"></param>
        /// <param name="methodName"></param>
        /// <returns></returns>
        public static object Invoke(object item, string methodName)
        {
            try
            {
                // GetMethod(string) finds only public methods. A missing name makes method null,
                // and the Invoke below then throws; several overloads with the name raise
                // AmbiguousMatchException. Both are caught, logged and returned as null.
                MethodInfo method = item.GetType().GetMethod(methodName);

                // No arguments are passed, so only parameterless methods can succeed. A void
                // method also yields null, the same as a failure.
                return method.Invoke(item, null);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return null;
        }

      

        #endregion

        #region 类型与属性

        /// <summary>
        /// 获取指定类型的属性名称
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string[] GetPropertyNames(Type type)
        {
            List<string> retResult = new List<string>();

            // GetProperties returns public properties, both instance and static.
            PropertyInfo[] properties = type.GetProperties();

            foreach(PropertyInfo property in properties)
            {
                // The filter is on the property's type, not the property. A property whose type is
                // nested or non-public is left out even if the property itself is public.
                if (property.PropertyType.IsPublic)
                {
                    retResult.Add(property.Name);
                }
            }

            return retResult.ToArray();
        }

        /// <summary>
        /// 获取属性保存
        /// </summary>
        /// <param name="data"></param>
        /// <returns>以类的属性名称为KEY，属性值为HashTable，不为object的目的主要方便文件和数据库保存</returns>
        public static Dictionary<string, object> GetValues(object data)
        {
            Dictionary<string, object> retResult = new Dictionary<string, object>();

            if (_v.IsNotNull(data))
            {
                PropertyInfo[] properties = data.GetType().GetProperties();

                foreach (PropertyInfo property in properties)
                {
                    // Indexers are skipped because GetValue with a null index list would throw for
                    // them, and write-only properties are skipped because they have no getter.
                    if (property.PropertyType.IsPublic && property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        object value = property.GetValue(data, null);

                        // Values are stored as they are, including null; the string form is
                        // produced only by GetValues4String.
                        retResult.Add(property.Name, value);
                    }
                }
            }

            return retResult;
        }

        /// <summary>
        /// 获取属性保存(String)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetValues4String(object data)
        {
            Dictionary<string, string> retResult = new Dictionary<string, string>();

            // The same selection rules as GetValues apply, so both dictionaries always have the
            // same keys.
            Dictionary<string, object> values = GetValues(data);

            foreach (KeyValuePair<string, object> vv in values)
            {
                // Each value goes through ValueConverter.ToString, so the result holds text that
                // SetValues can parse back.
                retResult.Add(vv.Key, _c.ToString(vv.Value));
            }

            return retResult;
        }

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="data"></param>
        /// <param name="values"></param>
        public static void SetValues(object data, Dictionary<string, object> values)
        {
            if (_v.IsNotNull(data))
            {
                PropertyInfo[] properties = data.GetType().GetProperties();

                foreach (PropertyInfo property in properties)
                {
                    // Only writable properties with a public property type are candidates;
                    // everything else on the object is left unchanged.
                    if (property.PropertyType.IsPublic && property.CanWrite)
                    {
                        // Properties with no matching key are left untouched, and keys that match
                        // no property are ignored.
                        if (values.ContainsKey(property.Name))
                        {
                            // A nullable property takes its underlying type, a value of that type is set
                            // as it is, an enum is parsed from its name or number, and null, or the empty
                            // text that GetValues4String gives for it, leaves a value type at its default.
                            object rawValue = values[property.Name];
                            // Example: for an int? Age with the value "42", targetType is Int32.
                            // The string is not an Int32 and not an enum, so Convert.ChangeType
                            // gives 42. For an enum property with the value "Red", Enum.Parse
                            // picks the member of that name.
                            Type targetType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                            object value = rawValue == null || (targetType != typeof(string) && "".Equals(rawValue)) ? null
                                : targetType.IsInstanceOfType(rawValue) ? rawValue
                                : targetType.IsEnum ? Enum.Parse(targetType, rawValue.ToString())
                                : Convert.ChangeType(rawValue, targetType);

                            // Conversion errors such as FormatException or InvalidCastException
                            // are not caught. They end the call with earlier properties already
                            // set and later ones unchanged.
                            property.SetValue(data, value, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="data"></param>
        /// <param name="values"></param>
        public static void SetValues(object data, Dictionary<string, string> values)
        {
            Dictionary<string, object> temp = new Dictionary<string, object>();

            foreach (KeyValuePair<string, string> vv in values)
            {
                // Each string is stored as an object, so the main overload's parsing path handles
                // it; the source keys are unique, so Add cannot collide.
                temp.Add(vv.Key, vv.Value);
            }

            SetValues(data, temp);
        }

        #endregion

        #region 组件和文件信息

        /// <summary>
        /// 组件类型
        /// </summary>
        public enum AssemblyTypeEnum
        {
            /// <summary>
            /// Chooses which item GetAssemblyInfo reads. CreateDate comes from the assembly file's
            /// last write time rather than from an attribute.
            /// </summary>
            Title,
            Guid,
            Product,
            Company,
            Version,
            CreateDate
        }

        /// <param name="assemblyType"></param>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static string GetAssemblyInfo(AssemblyTypeEnum assemblyType, Assembly assembly)
        {
            // A rejected assembly gives null, while a found assembly that lacks the requested
            // attribute gives the empty string set below.
            if (_v.IsNull(assembly))
            {
                return null;
            }

            string info = "";

            object[] objs = null;

            switch (assemblyType)
            {
                case AssemblyTypeEnum.Guid:
                    // Only GuidAttribute is read with inherit set to true.
                    // Assembly.GetCustomAttributes ignores that flag, so it behaves like the other
                    // cases.
                    objs = assembly.GetCustomAttributes(typeof(GuidAttribute), true);
                    if (objs.Length > 0)
                    {
                        // When several attributes are present, only the first one returned is
                        // used.
                        info = ((GuidAttribute)objs[0]).Value.ToString();
                    }
                    break;
                case AssemblyTypeEnum.Title: //GetAssemblyTitle
                    objs = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                    if (objs.Length > 0)
                    {
                        info = ((AssemblyTitleAttribute)objs[0]).Title;
                    }
                    break;
                case AssemblyTypeEnum.Company:
                    objs = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                    if (objs.Length > 0)
                    {
                        info = ((AssemblyCompanyAttribute)objs[0]).Company;
                    }
                    break;
                case AssemblyTypeEnum.Product:
                    objs = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                    if (objs.Length > 0)
                    {
                        info = ((AssemblyProductAttribute)objs[0]).Product;
                    }
                    break;
                case AssemblyTypeEnum.Version: //GetAssemblyVersion
                    // The compiler normally consumes AssemblyVersionAttribute instead of keeping
                    // it as an attribute. The fallback to the version in the assembly name is
                    // therefore the usual source of the value.
                    objs = assembly.GetCustomAttributes(typeof(AssemblyVersionAttribute), false);
                    if (objs.Length > 0)
                    {
                        info = ((AssemblyVersionAttribute)objs[0]).Version;
                    }
                    else
                    {
                        info = assembly.GetName().Version.ToString();
                    }
                    break;
                case AssemblyTypeEnum.CreateDate:
                    // The date comes from GetAssemblyDate and is turned into text by
                    // ValueConverter.Format.
                    info = _c.Format(GetAssemblyDate(assembly));
                    break;
            }

            return info;
        }

        /// <summary>
        /// 获取信息类型
        /// </summary>
        /// <param name="assemblyType"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetAssemblyInfo(AssemblyTypeEnum assemblyType, Type type)
        {
            // The metadata comes from the assembly that defines type.
            return GetAssemblyInfo(assemblyType, type.Assembly);
        }

        /// <summary>
        /// 获取信息类型
        /// </summary>
        /// <param name="assemblyType"></param>
        /// <returns></returns>
        public static string GetAssemblyInfo(AssemblyTypeEnum assemblyType)
        {
            // Assembly.GetEntryAssembly can be null under some hosts, and the main overload then
            // returns null.
            return GetAssemblyInfo(assemblyType, Assembly.GetEntryAssembly());
        }


        /// <summary>
        /// 获取组件标题
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetAssemblyTitle(Type type)
        {
            return GetAssemblyInfo(AssemblyTypeEnum.Title, type);
        }

        /// <summary>
        /// 获取组件标题
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static string GetAssemblyTitle(Assembly assembly)
        {
            return GetAssemblyInfo(AssemblyTypeEnum.Title, assembly);
        }

        /// <summary>
        /// 获取版本号和创建日期
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static string GetFullVersion(Assembly assembly)
        {
            return string.Format("{0} [{1}]", GetAssemblyInfo(AssemblyTypeEnum.Version, assembly), GetAssemblyInfo(AssemblyTypeEnum.CreateDate, assembly));
        }

        /// <summary>
        /// 获取版本号和创建日期
        /// </summary>
        /// <returns></returns>
        public static string GetFullVersion()
        {
            // This uses the entry assembly, which may be null under some hosts.
            return GetFullVersion(Assembly.GetEntryAssembly());
        }

        /// <summary>
        /// 获取标题(根据调用函数查找)
        /// </summary>
        /// <returns></returns>
        public static string GetAssemblyTitle4Caller()
        {
            // The title is read from the entry assembly, not from the caller's assembly.
            return GetAssemblyTitle(Assembly.GetEntryAssembly());
        }

        /// <summary>
        /// 获取组件标题
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetAssemblyTitle(object type)
        {
            // A rejected object gives the empty string instead of the null that GetAssemblyInfo
            // returns for a missing assembly.
            if (_v.IsNull(type))
            {
                return "";
            }
            return GetAssemblyTitle(type.GetType());
        }

        /// <summary>
        /// 获取组件的时间
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static DateTime GetAssemblyDate(Assembly assembly)
        {
           
            try
            {
                // An assembly loaded from bytes has an empty Location, and GetLastWriteTime then
                // throws, so the current time is returned. A path to a file that no longer exists
                // does not throw; it yields the API's fixed placeholder time.
                return System.IO.File.GetLastWriteTime(assembly.Location);
            }
            catch
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// 获取组件的时间
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static DateTime GetAssemblyDate(Type type)
        {
            return GetAssemblyDate(type.Assembly);
        }

        /// <summary>
        /// 获取组件的位置
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetAssemblyPath(Type type)
        {
            // The result is the folder that holds the type's assembly file, not the file path
            // itself.
            return Path.GetDirectoryName(type.Assembly.Location);
        }

        /// <summary>
        /// 获取组件的位置
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetAssemblyPath(object type)
        {
            // A rejected object gives the empty string; otherwise the folder of its runtime type's
            // assembly is returned.
            if (_v.IsNull(type))
            {
                return "";
            }

            return GetAssemblyPath(type.GetType());
        }

        #endregion

        #region 属性和特性

        /// <summary>
        /// 获取类型的属性集
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static AttributeCollection GetAttributes(Type type)
        {
            // TypeDescriptor may add attributes from registered type description providers, so the
            // result can differ from Type.GetCustomAttributes.
            return TypeDescriptor.GetAttributes(type);
        }

        /// <summary>
        /// 获取类型的指定特性
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static T GetAttribute<T>(Type type) where T:Attribute
        {
            AttributeCollection attributes = TypeDescriptor.GetAttributes(type);

            foreach (Attribute attribute in attributes)
            {
                // The is-test also accepts subclasses of T. The first match in the collection's
                // order is returned, and null when there is none.
                if (attribute is T)
                {
                    return attribute as T;
                }
            }

            return null;
        }

        public static string GetAttribute4XmlDescription(Type type)
        {
            // The first DescriptionAttribute seen through TypeDescriptor supplies the text, and
            // the empty string is returned when there is none.
            DescriptionAttribute atbDescription = GetAttribute<DescriptionAttribute>(type);

            if (_v.IsNotNull(atbDescription))
            {
                return atbDescription.Description;
            }

            return "";
        }

        /// <summary>
        /// 查找包含指定特性的属性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Dictionary<PropertyInfo, T> FindPropertiesByAttribute<T>(Type type) where T : Attribute
        {
            Dictionary<PropertyInfo, T> retResult = new Dictionary<PropertyInfo, T>();

            foreach (PropertyInfo properyInfo in type.GetProperties())
            {
                // Attributes are read with inherit set to true. Properties that carry no T are
                // left out of the result.
                Object[] objs = properyInfo.GetCustomAttributes(typeof(T), true);

                foreach (Object temp in objs)
                {
                    Attribute atb = (Attribute)temp;

                    // Only the first T found on a property is kept, so a property with several T
                    // attributes maps to one of them.
                    if (atb is T && !retResult.ContainsKey(properyInfo))
                    {
                        retResult.Add(properyInfo, (T)atb);
                    }
                }

            }

            return retResult;
        }

        public static List<T> FindAttributes<T>(Type type) where T : Attribute
        {
            List<T> retResult = new List<T>();

            // inherit set to true also collects T attributes declared on base classes of type, as
            // long as the attribute allows inheritance.
            Object[] objs = type.GetCustomAttributes(typeof(T), true);

            foreach (Object temp in objs)
            {
                Attribute atb = (Attribute)temp;

                if (atb is T)
                {
                    retResult.Add((T)atb);
                }
            }

            return retResult;
        }

        public static List<T> FindAttributes<T>(FieldInfo fieldInfo) where T : Attribute
        {
            List<T> retResult = new List<T>();

            // Every T on the field is returned, in the order GetCustomAttributes yields them; an
            // empty list means none.
            Object[] objs = fieldInfo.GetCustomAttributes(typeof(T), true);

            foreach (Object temp in objs)
            {
                Attribute atb = (Attribute)temp;

                if (atb is T)
                {
                    retResult.Add((T)atb);
                }
            }

            return retResult;
        }

        #endregion

        #region 程序集相关方法

        /// <summary>
        /// 查找程序集中依赖的程序集
        /// </summary>
        /// <param name="assembly"></param>
        private static void FindReferencedAssemblies(Assembly assembly, List<Assembly> assemblies)
        {
            // The helper adds to the caller's list, so several calls can share one result. Only
            // direct references are loaded; references of references are not followed.
            if (_v.IsNull(assembly))
            {
                return;
            }

            AssemblyName[] names = assembly.GetReferencedAssemblies();

            foreach (AssemblyName name in names)
            {
                Assembly refFile;
                try
                {
                    // The assembly is loaded by identity through the normal probing rules. Only
                    // FileNotFoundException is caught, so other load errors such as
                    // BadImageFormatException reach the caller.
                    refFile = System.Reflection.Assembly.Load(name);
                }
                catch (FileNotFoundException ex)
                {
                    // A dependency that is not present is skipped.
                    Logger.Error(ex);
                    continue;
                }

                // The Contains check skips an assembly already in the shared list, so a reference
                // from several sources appears once.
                if (!assemblies.Contains(refFile))
                {
                    assemblies.Add(refFile);
                }
             
            }
        }

        /// <summary>
        /// 查找程序集中依赖的程序集
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static List<Assembly> FindReferencedAssemblies(Assembly assembly)
        {
            List<Assembly> retResult = new List<Assembly>();

            // The assembly itself is not added, only what it references.
            FindReferencedAssemblies(assembly,retResult);

            return retResult;
        }

        /// <summary>
        /// 查找所有类的引用
        /// </summary>
        /// <returns></returns>
        public static List<Assembly> FindReferencedAssemblies()
        {
            List<Assembly> assemblies = new List<Assembly>();

            MethodBase method = null;
            int pos = 0;
            do
            {
                // Each stack frame is built without file and line info; pos counts up from this
                // method's own frame toward the outermost caller.
                System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(pos++, false);
                method = frame.GetMethod();
                // Past the top of the stack, GetMethod returns null, which ends the loop. Every
                // method along the call chain adds the references of its module's assembly.
                if (_v.IsNotNull(method))
                {
                    FindReferencedAssemblies(method.Module.Assembly, assemblies);
                }
            }
            while (_v.IsNotNull(method));

            // The entry, calling and executing assemblies are also scanned, so their references
            // are covered even when the stack walk missed them. Only their references are added,
            // not the assemblies themselves.
            FindReferencedAssemblies(Assembly.GetEntryAssembly(), assemblies);

            FindReferencedAssemblies(Assembly.GetCallingAssembly(), assemblies);

            FindReferencedAssemblies(Assembly.GetExecutingAssembly(), assemblies);

            return assemblies;
        }

        /// <summary>
        /// 查找所有类的引用文件
        /// </summary>
        /// <returns></returns>
        public static List<String> FindReferencedFiles(Assembly assembly)
        {
            List<String> retResult = new List<String>();

            List<Assembly> refFiles = FindReferencedAssemblies(assembly);

            foreach (Assembly file in refFiles)
            {
                // Files are kept unique by Location. Assemblies loaded from bytes all share an
                // empty Location and collapse into one empty entry.
                if (!retResult.Contains(file.Location))
                {
                    retResult.Add(file.Location);
                }
            }

            return retResult;
        }

        /// <summary>
        /// 查找所有类的引用文件
        /// </summary>
        /// <returns></returns>
        public static List<String> FindReferencedFiles()
        {
            List<String> retResult = new List<String>();

            List<Assembly> refFiles = FindReferencedAssemblies();

            foreach (Assembly file in refFiles)
            {
                // Same Location-based uniqueness as the single-assembly overload, applied to the
                // stack-wide reference set.
                if (!retResult.Contains(file.Location))
                {
                    retResult.Add(file.Location);
                }
            }

            return retResult;
        }



        #endregion

        #region 通过属性赋值或者读取


        /// <summary>
        /// 获取列表数据类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Type GetGenericParameterType<T>(IList<T> value)
        {
            // The result is the static element type, so it is the same for a null list and for a
            // list of derived items. An IList<object> holding strings gives Object.
            return typeof(T);
        }

        /// <summary>
        /// 获取列表数据类型定义
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetGenericParameterTypeName<T>(IList<T> value)
        {
            // The name is built by GetTypeName, so generic element types come out in the expanded
            // angle-bracket form.
            return GetTypeName(typeof(T));
        }

        /// <summary>
        /// 获取对象的属性值
        /// </summary>
        /// <param name="data"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        public static object GetPropertyValue(object data, string property)
        {
            if (!_v.IsNull(data))
            {
                Type type = data.GetType();

                try
                {
                    // GetProperty(string) is case-sensitive and finds public members only. Any
                    // exception, from an ambiguous name or from the getter, is swallowed, so null
                    // means missing, failed or a real null value.
                    PropertyInfo info = type.GetProperty(property);

                    if (info != null)
                    {
                        return info.GetValue(data, null);
                    }
                }
                catch
                {
                }
            }

            return null;
        }


        /// <summary>
        /// 设置对象的属性值
        /// </summary>
        /// <param name="data"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        public static void SetPropertyValue(object data, string property, object value)
        {
            if (!_v.IsNull(data))
            {
                Type type = data.GetType();

                try
                {
                    // A read-only property or a value of the wrong type throws inside SetValue.
                    // Like a missing property, that is silently ignored, so the caller cannot tell
                    // whether the write happened.
                    PropertyInfo info = type.GetProperty(property);

                    if (info != null)
                    {
                        info.SetValue(data, value,null);
                    }
                }
                catch
                {
                }
            }

        }

        /// <summary>
        /// 从类source中拷贝数据到类target
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static bool CopyValues(object source, object target)
        {
            // The default path matches properties by name and exact type, not by reusing the
            // source's PropertyInfo.
            return CopyValues(source, target, false);
        }

        /// <summary>
        /// 从类source中拷贝数据到类target
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static bool CopyValues(object source, object target, bool isSameType)
        {
            // false means a null argument or an exception while copying. An exception midway
            // leaves the properties before it already copied to target.
            bool retResult = true;

            if (_v.IsNull(source) || _v.IsNull(target))
            {
                return false;
            }
            try
            {

                if (isSameType)
                {

                    // The source's PropertyInfo objects are used on target, so target must be the
                    // same type or derived from it; otherwise SetValue throws and the method
                    // returns false.
                    foreach (PropertyInfo info in source.GetType().GetProperties())
                    {
                        if (info.CanRead && info.CanWrite && info.GetIndexParameters().Length == 0)
                        {
                            info.SetValue(target, info.GetValue(source, null), null);
                        }
                    }
                }
                else
                {
                    // Source properties are indexed by name, and each writable, non-indexer
                    // property of target looks up its partner there.
                    Dictionary<string, PropertyInfo> sources = GetProperties(source.GetType());

                    foreach (PropertyInfo info in target.GetType().GetProperties())
                    {
                        if (info.CanWrite && info.GetIndexParameters().Length == 0)
                        {
                            if (sources.ContainsKey(info.Name))
                            {
                                // Types must be exactly equal, so int and int? are not copied into
                                // each other. Names with no counterpart on the source are skipped.
                                if (info.PropertyType == sources[info.Name].PropertyType && sources[info.Name].CanRead)
                                {
                                    info.SetValue(target, sources[info.Name].GetValue(source, null), null);
                                }
                            }
                        }
                    }

                }

            }
            catch (Exception )
            {
                retResult = false;
            }

            return retResult;
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Dictionary<string, PropertyInfo> GetProperties(Type t)
        {
            Dictionary<string, PropertyInfo> tList = new Dictionary<string, PropertyInfo>();

            foreach (PropertyInfo info in t.GetProperties())
            {
                // Dictionary.Add throws on a repeated name. This happens when GetProperties
                // returns two properties of the same name, for example one hidden with new in a
                // derived class.
                tList.Add(info.Name, info);
            }

            return tList;
        }
        #endregion

        #region 查找类型

        /// <summary>
        /// The cache is keyed by the exact requested text. Only names resolved through the assembly
        /// scan are stored, and failed lookups are never cached.
        /// </summary>
        private static ConcurrentDictionary<string, Type> m_CacheTypes = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// 查找类型,如果是<->或者[],那么数据类型名称即定义的名称,如果需要有assembly的信息则使用"string, BPS85"
        /// 主要用于List<int>、List<string>、int[]、int[][]、string[]等
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Type FindType(Type type)
        {
            if (_v.IsNotNull(type))
            {
                // For arrays, every "[]" is stripped from the ValueConverter.Type2String form and
                // the rest is resolved by name. As a result, int[] and int[][] both map to the
                // same element type.
                if (type.IsArray)
                {
                    string typename = _c.Type2String(type).Replace ("[]","");

                    return FindType(typename);
                }
                if (type.IsGenericType)
                {
                    // A generic type maps to its first type argument: List<int> gives Int32, and
                    // Dictionary<string, int> gives String.
                    Type[] gtypes = type.GetGenericArguments();

                    return gtypes[0];
                }
            }

            // Non-array, non-generic types are returned unchanged, and a null input comes back as
            // null.
            return type;
        }

        /// <summary>
        /// 查找类型
        /// </summary>
        /// <param name="strType"></param>
        /// <returns></returns>
        public static Type FindType(string strType)
        {
            // A cache hit skips the whole assembly scan.
            if (m_CacheTypes.ContainsKey(strType))
            {
                return m_CacheTypes[strType];
            }

            Type type = null;

            try
            {
                // A name with a comma is compared with ValueConverter.Type2String of each type in
                // each loaded assembly, and the first match wins. That scan loads the full type
                // list of every assembly, which is why its result is cached.
                if (strType.Contains(","))
                {
                    Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();

                    for (int i = 0; i < asms.Length; i++)
                    {
                        List<Type> types = FindTypes(asms[i]);
                        foreach (Type t in types)
                        {
                            if (_c.Type2String(t) == strType)
                            {
                                type = t;
                                m_CacheTypes[strType] = type;
                                // This break only leaves the inner loop; the null check below then
                                // leaves the assembly loop.
                                break;
                            }
                        }
                        if (type != null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Type.GetType with a name that is not assembly-qualified looks only in the
                    // calling assembly and the core library. It returns null when the type is not
                    // found, and that result is not cached.
                    type = Type.GetType(strType);

                }

                
            }
            catch (Exception ex)
            {
                // Any failure is logged and yields null, or the type already matched if the
                // exception came after it.
                Logger.Error(ex);
            }



            return type;
        }

        #endregion

        
    }
}
