/*
 * Routes every database-specific choice through one IDBProvider: parameter prefix, factory, type
 * mapping, SQL text and value conversion. The provider is set with SetProvider, or else loaded
 * lazily by reflection from the DBProvider app setting. It sits in a static field shared by the
 * whole process. Each member falls back to SQL Server behaviour while no provider is available,
 * except Sysdate.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using XFrame.Data;
using XFrame.DB.Extend;

namespace XFrame.DB
{
    public static class DBUtil
    {
        private static XFrame.Data.JLogger _logger;
        public static XFrame.Data.JLogger Logger {
            get
            {
                // The logger is created on first use and reused afterwards.
                return _logger ?? (_logger=new JLogger(typeof (DBUtil)));
            }
        }

     

        private static IDBProvider _provider;
        public static IDBProvider Provider
        {
            get
            {
              if (_provider==null)
              {
                  object objDBProvider = null;
                  var assembly = string.Empty;

                      var providerString = System.Configuration.ConfigurationManager.AppSettings["DBProvider"];

                      // The setting has the form "AssemblyFile,TypeName":
                      // "Db.Ext,Db.Ext.MyProvider" loads Db.Ext.dll and creates Db.Ext.MyProvider,
                      // and any middle entries are ignored. Without a comma the assembly path
                      // stays empty and loading fails. Without the setting there is no provider.
                      if (providerString == null) return null;
                      if (providerString.IndexOf(",",System.StringComparison.OrdinalIgnoreCase) > 0)
                      {
                          var providers = providerString.Split(new string[]{","},System.StringSplitOptions.RemoveEmptyEntries);
                          if (providers.Length > 1)
                          {
                              assembly = providers[0];
                              providerString = providers[providers.Length - 1];
                              if (!assembly.EndsWith(".dll",System.StringComparison.CurrentCultureIgnoreCase))
                              {
                                  assembly = assembly + ".dll";
                              }
                          }
                      }
                      // A relative assembly file is looked up in the application's folder. Load and
                      // creation failures are logged in Logger.EMessages, and a type that is not an
                      // IDBProvider also gives null. While _provider stays null, this lookup runs
                      // again on every access.
                      try
                      {
                             var dllAssembly = System.Reflection.Assembly.LoadFile(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, assembly));
                              objDBProvider = dllAssembly.CreateInstance(providerString);
                      }
                      catch (System.Exception ex)
                      {
                          Logger.Error(ex);
                      }
                      _provider = objDBProvider as IDBProvider;
                  

              }

              return _provider;
            }
        }

        public static string ParametePrefixChar
        {
            get
            {
                if (Provider==null)
                {
                    return "@";
                }
                return Provider.ParametePrefixChar;
            }
        }

        public static string Sysdate
        {
            // Unlike the other members there is no fallback here, so with no provider this throws
            // NullReferenceException.
            get { return Provider.Sysdate; }
        }


        public static string PlusChar
        {
            get
            {
                if (Provider == null)
                {
                    return "+";
                }
                return Provider.PlusChar;
            }
        }

        public static void SetProvider(IDBProvider provider)
        {
            // Setting a provider before first use skips the configuration lookup. Passing null
            // makes the next access load from configuration again.
            _provider = provider;
        }

        public static DbProviderFactory GetFactoryInstance()
        {
            if (Provider == null)
            {
                return SqlClientFactory.Instance;
            }
            return Provider.GetFactoryInstance();
        }

        public static object GetDbType(System.Type type)
        {
            if (Provider == null)
            {
                return SqlDbType.VarChar;
            }
            return Provider.GetDbType(type);
        }

        public static IDbDataParameter GetParameter(string parameterName, object dbType)
        {
            if (Provider == null)
            {
                // The fallback adds the "@" prefix itself, so callers pass the bare name in both
                // branches.
                return new SqlParameter("@"+parameterName, (SqlDbType)dbType);
            }
            return Provider.CreateParameter(parameterName, dbType);

        }

        public static string GetSelectSql(EntityTable et, string conditionsSql, string orderSql, int startRecord, int endRecord)
        {
            if (Provider == null)
            {
                // The fallback ignores startRecord and endRecord and returns every matching row.
                // The alias this_ lets conditionsSql and orderSql refer to columns as
                // this_.Column.
                return string.Format("SELECT * FROM {0} this_ {1} {2}", et.TableName, conditionsSql, orderSql);
            }
            return Provider.GetSelectSql(et, conditionsSql, orderSql, startRecord, endRecord);
        }



        public static string GetInsertSql(string tableName, string fieldsSql, string valuesSql)
        {
            if (Provider == null)
            {
                // The select @@IDENTITY in the same batch makes a scalar execution return the
                // identity value just inserted.
                return string.Format(@"INSERT INTO {0} ({1}) VALUES ({2});
                                   select @@IDENTITY;",
                                    tableName, fieldsSql, valuesSql);
            }
            return Provider.GetInsertSql(tableName, fieldsSql, valuesSql);

        }

        public static string GetUpdateLimit(object data, EntityTable et, List<IDbDataParameter> paramers)
        {
            if (Provider == null)
            {
                // The fallback needs a property named ID, whatever its case. Its value goes into a
                // parameter added to paramers, so column Id with value 42 gives " Id=@Id".
                PropertyColumn pk = et.PropertyColumns.Values.FirstOrDefault(p => string.Equals(p.PropertyName, "ID", System.StringComparison.OrdinalIgnoreCase));
                IDbDataParameter parameter = new SqlParameter("@" + pk.ColumnName, pk.Property.GetValue(data, null));
                paramers.Add(parameter);
                return string.Format(" {0}={1}", pk.ColumnName, parameter.ParameterName);
            }
            return Provider.GetUpdateLimit(data, et, paramers);
        }

        public static object ToPropertyValue(object dbValue, PropertyInfo property)
        {
            if (Provider == null)
            {
                // Without a provider, values pass through unchanged in both directions, here and
                // in ToDbValue.
                return dbValue;
            }
            return Provider.ToPropertyValue(dbValue, property);
        }

        public static object ToDbValue(IDbDataParameter parameter, object value)
        {
            if (Provider == null)
            {
                return value;
            }
            return Provider.ToDbValue(parameter, value);
        }
    }
}
