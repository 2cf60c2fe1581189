/*
 * Static path and file-system helpers that are thin wrappers over System.IO, each adding at most
 * one guard: no doubled separator, no folder creation when a file path has no folder part, and an
 * empty list instead of an exception when the searched directory is missing.
 */
using System.Collections.Generic;
using System.IO;

namespace XFrame.Util
{
    /// <summary>
    /// 文件及目录
    /// </summary>
    public static class FileUtil
    {
        public static string AppendDirectorySeparator(string path)
        {
            // Only the platform separator counts here, so on Linux "logs" becomes "logs/" while
            // "logs/" comes back unchanged.
            if (path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return path;
            }
            return path + Path.DirectorySeparatorChar;
        }

        public static string CombinePath(string path, string name)
        {
            return Path.Combine(path, name);
        }

        /// <summary>
        /// 创建文件所在的目录
        /// </summary>
        public static void CreateFolderFromFile(string file)
        {
            // For a bare name such as "a.txt" this is an empty string, which
            // Directory.CreateDirectory would reject with an exception.
            var folder = Path.GetDirectoryName(file);
            if (_v.IsNotEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        public static bool ExistsFile(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// 查找目录下的文件, 目录不存在时为空
        /// </summary>
        public static List<FileInfo> FindFiles(string path, string pattern, bool recursive)
        {
            var files = new List<FileInfo>();
            var folder = new DirectoryInfo(path);
            if (folder.Exists)
            {
                files.AddRange(folder.GetFiles(pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
            }
            return files;
        }
    }
}
