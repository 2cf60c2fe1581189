/*
 * Resolves facts about the running environment: the application directory, the directory of
 * whichever assembly reads FolderPath4Caller, a plugins folder under the application directory,
 * the machine's IPv4 addresses, the process or IIS application pool name, and the standard output
 * of a shell command. The application and plugin paths, the address list and the process name are
 * kept in static fields after they are worked out, so later reads reuse them. The caller path is
 * worked out anew on every read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using _c = XFrame.Util.ValueConverter;

namespace XFrame.Util
{
    /// <summary>
    /// 与当前基础环境相关的工具类
    /// </summary>
    public static class EnvironmentUtil
    {
        /// <summary>
        /// 当前主体应用目录
        /// </summary>
        public static string FolderPath4App
        {
            get
            {
                // Lookup order is entry, calling, then executing assembly; the entry assembly can
                // be null when the process was not started from a managed executable. An empty
                // result is returned without being stored.
                if (_v.IsEmpty(_folderPath4App))
                {
                    var assembly = Assembly.GetEntryAssembly();
                    if (_v.IsNull(assembly))
                    {
                        assembly = Assembly.GetCallingAssembly();
                    }
                    if (_v.IsNull(assembly))
                    {
                        assembly = Assembly.GetExecutingAssembly();
                    }
                    if (_v.IsNull(assembly))
                    {
                        return string.Empty;
                    }
                    // The trailing separator lets callers append names directly, as
                    // FolderPath4Plugin does with "plugins".
                    _folderPath4App = FileUtil.AppendDirectorySeparator(Path.GetDirectoryName(assembly.Location));
                }
                return _folderPath4App;
            }
        }

        /// <summary>
        /// 当前调用本工具类的目录（调用FolderPath属性时生效）
        /// </summary>
        public static string FolderPath4Caller
        {
            get
            {
                // GetCallingAssembly yields the assembly whose code read this property, so
                // libraries in different folders get different paths; this is why the value is not
                // cached.
                var assembly = Assembly.GetCallingAssembly();
                if (_v.IsNull(assembly))
                {
                    assembly = Assembly.GetEntryAssembly();
                }
                if (_v.IsNull(assembly))
                {
                    assembly = Assembly.GetExecutingAssembly();
                }
                if (_v.IsNull(assembly))
                {
                    return string.Empty;
                }
                return FileUtil.AppendDirectorySeparator(Path.GetDirectoryName(assembly.Location));
            }
        }
        
        /// <summary>
        /// 插件目录
        /// </summary>
        public static string FolderPath4Plugin
        {
            get
            {
                if (_v.IsEmpty(_folderPath4Plugin))
                {
                    // Built from FolderPath4App, so an application folder of C:\app\ gives
                    // C:\app\plugins before FileUtil.AppendDirectorySeparator is applied.
                    _folderPath4Plugin = FileUtil.AppendDirectorySeparator(FolderPath4App + "plugins");
                }
                return _folderPath4Plugin;
            }
        }

        private static string _folderPath4App = string.Empty;
        private static string _folderPath4Plugin = string.Empty;

        /// <summary>
        /// Cached result of InternalIP. It stays empty when no IPv4 address is found, and then the
        /// next read looks again.
        /// </summary>
        private static string _internalIp;

        /// <summary>
        /// 获取本机内网IP
        /// </summary>
        public static string InternalIP
        {
            get
            {
                // 此处只获取IPv4地址

                if (string.IsNullOrEmpty(_internalIp))
                {
                    var defaultIp = string.Empty;
                    var ips = new System.Collections.Generic.List<string>();
                    var iphostentry = Dns.GetHostEntry(Dns.GetHostName());
                    foreach (var ipa in iphostentry.AddressList)
                    {
                        // Only IPv4 addresses are considered. Those matching any of the three
                        // Define LAN patterns are collected, and the last one matching none is
                        // kept as a fallback.
                        if (ipa.AddressFamily == AddressFamily.InterNetwork)
                        {
                            string ip = ipa.ToString();
                            if (Define.REGEX_IP_LAN_A.IsMatch(ip) || Define.REGEX_IP_LAN_B.IsMatch(ip) || Define.REGEX_IP_LAN_C.IsMatch(ip))
                            {
                                ips.Add(ip);
                            }
                            else
                            {
                                defaultIp = ip;
                            }
                        }
                    }
                    ips.Sort(delegate(string ip1, string ip2)
                                {
                                    var ips1 = ip1.Split('.');
                                    var ips2 = ip2.Split('.');
                                    for (var i = 0; i < 4; i++)
                                    {
                                        var i1 = 0;
                                        if (i < ips1.Length)
                                        {
                                            i1 = _c.ToInt(ips1[i]);
                                        }
                                        var i2 = 0;
                                        if (i < ips2.Length)
                                        {
                                            i2 = _c.ToInt(ips2[i]);
                                        }
                                        if (i2 > i1)
                                        {
                                            return 1;
                                        }
                                        if (i1 > i2)
                                        {
                                            return -1;
                                        }
                                    }
                                    return 0;
                                });
                    if (ips.Count == 0 && string.IsNullOrEmpty(defaultIp) == false)
                    {
                        ips.Add(defaultIp);
                    }
                    _internalIp = string.Join(";", ips.ToArray());
                }
                return _internalIp;
            }
        }

        private static string _processName;

        /// <summary>
        /// 进程名称
        /// </summary>
        public static string ProcessName
        {
            get
            {
                // The name is cached only once it is non-empty. If both lookups fail or yield
                // nothing, the next read tries again, and the returned value can be null.
                if (!string.IsNullOrEmpty(_processName))
                {
                    return _processName;
                }
                // The application pool variable is checked first, so under IIS the pool name is
                // returned rather than the worker process name. Exceptions from either lookup are
                // swallowed.
                try
                {
                    //IIS
                    _processName = Environment.GetEnvironmentVariable("APP_POOL_ID", EnvironmentVariableTarget.Process);
                }
                catch { }
                if (!string.IsNullOrEmpty(_processName))
                {
                    return _processName;
                }
                try
                {
                    //默认
                    _processName = Process.GetCurrentProcess().ProcessName;
                }
                catch { }
                return _processName;
            }
        }

        /// <summary>
        /// 执行cmd命令并取得返回值
        /// </summary>
        /// <param name="instruct"></param>
        /// <returns></returns>
        public static string RunCmdAndGet(string instruct)
        {
            // The text runs through cmd.exe /c, so the command shell parses it and exits when the
            // command ends; only standard output is returned.
            var p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;

            p.StartInfo.Arguments = "/c " + instruct;

            p.Start();
            // Nothing is written to standard input, so it is closed; standard error is read in the
            // background, so a full pipe never stops the command.
            p.StandardInput.Close();
            p.BeginErrorReadLine();

            // Standard output is read to the end before WaitForExit, so the child is not left
            // blocked on a full output pipe while this method waits for it to exit.
            var res = p.StandardOutput.ReadToEnd();

            p.WaitForExit();
            // Close frees the process resources after exit; the output was already read into res,
            // so the returned text is unaffected.
            p.Close();

            return res;
        }
    }
}
