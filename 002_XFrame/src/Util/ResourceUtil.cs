/*
 * Lists, reads and extracts resources embedded in an assembly. SaveFiles selects resources whose
 * names contain a given fragment, strips everything up to and including that fragment to form a
 * relative file name, and writes each one through SaveAs. The overloads without an assembly
 * argument use the assembly that called them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using ICSharpCode.SharpZipLib.Zip;

namespace XFrame.Util
{
	public class ResourceUtil
	{
		public static string[] GetFiles(Assembly assembly)
		{
			return assembly.GetManifestResourceNames();
		}
		
		public static string[] GetFiles()
		{
			return GetFiles(Assembly.GetCallingAssembly());
		}
		
		public static bool SaveFiles(Assembly assembly,string like,string path)
		{
			var names = GetFiles(assembly);
			bool result = true;
			foreach(string name in names)
			{
				// Matching ignores case and uses the first occurrence. For resource
				// "App.Res.img.logo.png" and like "App.Res", the remainder ".img.logo.png" loses
				// its leading dot and is saved as "img.logo.png" under path.
				int at = name.IndexOf(like,StringComparison.OrdinalIgnoreCase);
				if(at >=0)
				{
					//除去ns前缀
					var to = name.Substring(at + like.Length);
                    if(to.StartsWith("."))
                    {
                    	to=to.Substring(1);
                    }
					
					to = FileUtil.CombinePath(path,to);
					
					// One failed file makes the overall result false, but the loop keeps saving
					// the rest.
					if (!SaveAs(assembly, name, to))
						result = false;
				}
			}
			return result;
		}
		
		public static bool SaveFiles(string like, string path)
		{
			return SaveFiles(Assembly.GetCallingAssembly(), like, path);
		}
		
		
		public static bool SaveAs(Assembly assembly, string file, string to)
		{
			bool result = true;
            Stream ins = null;
            BinaryReader br = null;
            FileStream fs = null;
            BinaryWriter bw = null;
            
			// This runs outside the try, so an exception while creating the folder reaches the
			// caller instead of becoming false.
			FileUtil.CreateFolderFromFile(to);
			
			try
			{
				// A short name gets the assembly name prefixed: "a.txt" in assembly "App" becomes
				// "App.a.txt".
				if(!file.StartsWith(assembly.GetName().Name))
				{
					file = string.Format("{0}.{1}",assembly.GetName().Name , file);
				}
				
				ins = assembly.GetManifestResourceStream(file);
                if (_v.IsNotNull(ins))
                {
                    br = new BinaryReader(ins, System.Text.Encoding.Default);
                    fs = new FileStream(to, FileMode.Create);
                    bw = new BinaryWriter(fs);
                    
                    const int bfSize = 1024;
                    byte[] bf = new byte[bfSize];
                    
                    int byteread;
                    do
                    {
                        // The final pass reads zero bytes and writes nothing, which ends the loop.
                        byteread = br.Read(bf, 0, bfSize);
                        bw.Write(bf, 0, byteread);
                        bw.Flush();
                    } while (byteread > 0);

                }
                else
                {
                    result = false;
                }
			}
			catch
			{
				result = false;
			}
			finally
			{
                if (_v.IsNotNull(br))
					br.Close();
                    
				if (_v.IsNotNull(ins))
					ins.Close();
					
				if (_v.IsNotNull(bw))
					bw.Close();
				
				if (_v.IsNotNull(fs))
					fs.Close();
			}
			return result;
		}
		
		public static bool SaveAs(string file, string to)
		{
			return SaveAs(Assembly.GetCallingAssembly(), file, to);
		}
		
		public static string ReadFile(Assembly assembly, string file)
		{
			string result = string.Empty;
			Stream ins = null;
			StreamReader sr = null;
			try{	
				 // Unlike SaveAs, no assembly prefix is added, so the full resource name is
				 // needed. A missing resource yields an empty string, and exceptions propagate
				 // after the streams are closed.
				 ins = assembly.GetManifestResourceStream(file);
                if (_v.IsNotNull(ins))
                {
                    sr = new StreamReader(ins, System.Text.Encoding.Default);
                    result = sr.ReadToEnd();
                }
			}finally{
				if(_v.IsNotNull(sr))
					sr.Close();
					
				if(_v.IsNotNull(ins))
					ins.Close();
			}
			return result;
		}
		
		public static string ReadFile(string file)
		{
			return ReadFile(Assembly.GetCallingAssembly(),file);
		}
	}

}
