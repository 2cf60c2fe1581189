/*
 * Covers the reflection, enum, resource and environment helpers of XFrame.Util. The nested Source,
 * Target and Settings types give ClassUtil property sets with a mismatched type and with nullable,
 * enum and list members. The Gender enum mixes EnumDescription, Description and bare members so
 * that EnumUtil and EnumHelper can be compared. The resource tests use the embedded sample.txt of
 * this test assembly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using XFrame.DB;
using XFrame.Util;
using Xunit;

namespace Security.Tests
{
    public class UtilTests
    {
        public class Source
        {
            public int Id { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Size is long here but int on Target, so CopyValues has to skip it.
            /// </summary>
            public long Size { get; set; }
        }

        public class Target
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public int Size { get; set; }
        }

        public class Settings
        {
            public int? Limit { get; set; }
            public DayOfWeek Day { get; set; }
            public int Count { get; set; }
            public IList<string> Tags { get; set; }
        }

        [Fact]
        public void TypesAndInstancesAreFoundAndValuesCopied()
        {
            var names = ClassUtil.FindTypes<IHSF>(typeof(IHSF).Assembly).Select(t => t.Name).ToList();
            // Type search includes the interface itself, while the instance search below returns
            // only the two classes.
            Assert.Equal(new[] {"HSFWeb", "HSFWin", "IHSF"}, names.OrderBy(n => n));
            Assert.Equal(new[] {"HSFWeb", "HSFWin"}, ClassUtil.FindClassInstances<IHSF>(typeof(IHSF).Assembly).Select(i => i.GetType().Name).OrderBy(n => n));

            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            var plugins = folder.CreateSubdirectory("plugins");
            // XFrame.dll is copied one level down into plugins, so the folder search must look in
            // subfolders unless it is told not to; a folder that does not exist gives an empty
            // result.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XFrame.dll"), Path.Combine(plugins.FullName, "XFrame.dll"));
            Assert.Contains("XFrame.DB.HSFWin", ClassUtil.FindTypes<IHSF>(folder.FullName).Select(t => t.FullName));
            Assert.Empty(ClassUtil.FindTypes<IHSF>(folder.FullName, false));
            Assert.Empty(ClassUtil.FindTypes<IHSF>(Path.Combine(folder.FullName, "missing")));
            folder.Delete(true);

            var target = new Target();
            Assert.True(ClassUtil.CopyValues(new Source {Id = 1, Name = "a", Size = 2}, target));
            Assert.Equal(1, target.Id);
            Assert.Equal("a", target.Name);
            // Size stays 0 because a long value is not copied to an int property, yet CopyValues
            // still reports true.
            Assert.Equal(0, target.Size);
            var settings = new Settings {Count = 3};
            // String values are parsed to the property type (nullable int, enum name), and a null
            // value resets Count from 3 to 0.
            ClassUtil.SetValues(settings, new Dictionary<string, string> {{"Limit", "5"}, {"Day", "Friday"}, {"Count", null}});
            Assert.Equal(5, settings.Limit);
            Assert.Equal(DayOfWeek.Friday, settings.Day);
            Assert.Equal(0, settings.Count);
            // GetValues4String of a fresh Settings yields a null Limit, which clears the 5 set
            // above.
            ClassUtil.SetValues(settings, ClassUtil.GetValues4String(new Settings()));
            Assert.Null(settings.Limit);
            ClassUtil.SetValues(settings, ClassUtil.GetValues(new Settings {Tags = new List<string> {"a"}}));
            Assert.Equal(new[] {"a"}, settings.Tags);
            ClassUtil.SetPropertyValue(target, "Name", "b");
            Assert.Equal("b", ClassUtil.GetPropertyValue(target, "Name"));
            Assert.Null(ClassUtil.GetPropertyValue(target, "Missing"));
            Assert.Equal("System.Collections.Generic.List<System.Int32>", ClassUtil.GetTypeName(typeof(List<int>)));
            Assert.Equal(typeof(int), ClassUtil.FindType(typeof(List<int>)));
        }

        public enum Gender
        {
            [EnumDescription("M", "男")]
            Male,

            /// <summary>
            /// An empty value makes EnumUtil fall back to the member name, as with Female below.
            /// </summary>
            [EnumDescription("", "女")]
            Female,

            [Description("未知")]
            Unknown,

            Other
        }

        [Fact]
        public void EnumValuesAndDescriptionsComeFromAttributes()
        {
            Assert.Equal("M", EnumUtil.GetValue(Gender.Male));
            Assert.Equal("男", EnumUtil.GetDescription(Gender.Male));
            Assert.Equal("Female", EnumUtil.GetValue(Gender.Female));
            Assert.Equal("未知", EnumUtil.GetDescription(Gender.Unknown));
            Assert.Equal("Other", EnumUtil.GetDescription(Gender.Other));
            Assert.Equal(Gender.Male, EnumUtil.ToEnum<Gender>("M"));
            Assert.Equal(Gender.Male, EnumUtil.ToEnum<Gender>("Male"));
            Assert.Equal(Gender.Female, EnumUtil.ToEnum(typeof(Gender), "Female"));
            Assert.Null(EnumUtil.ToEnum(typeof(Gender), "X"));

            // Options follow declaration order and use the same fallbacks for Value and
            // Description; Item holds the member itself.
            var options = EnumUtil.GetOptions<Gender>();
            Assert.Equal(new[] {"M", "Female", "Unknown", "Other"}, options.Select(o => o.Value));
            Assert.Equal(new[] {"男", "女", "未知", "Other"}, options.Select(o => o.Description));
            Assert.Equal(Gender.Unknown, options[2].Item);

            Assert.Equal("未知", EnumHelper.GetDescription(Gender.Unknown));
            // EnumHelper reads only DescriptionAttribute, so Male shows its name despite its
            // EnumDescription.
            Assert.Equal("Male", EnumHelper.GetDescription(Gender.Male));
            // Keys are descriptions and values are the numeric value as text; Unknown is the third
            // member, hence 2.
            Assert.Equal("2", EnumHelper.GetNameVlaueCollection(typeof(Gender))["未知"]);
            Assert.Equal("Other", EnumHelper.EnumToString(Gender.Other));
            // The undefined value 9 gives null here, but "9" from GetDescription.
            Assert.Null(EnumHelper.EnumToString((Gender)9));
            Assert.Equal("9", EnumHelper.GetDescription((Gender)9));
            // Numeric text parses by value, and an empty string returns the default passed in.
            // Name matching is case-sensitive, so male throws.
            Assert.Equal(Gender.Female, EnumHelper.StringToEnum<Gender>("1"));
            Assert.Equal(Gender.Other, EnumHelper.StringToEnum("", Gender.Other));
            Assert.Throws<ArgumentException>(() => EnumHelper.StringToEnum<Gender>("male"));
        }

        [Fact]
        public void ResourceOfTheCallerIsListedReadAndSaved()
        {
            const string name = "Security.Tests.Resources.sample.txt";
            // Resources are listed by their full manifest names in the calling assembly.
            Assert.Contains(name, ResourceUtil.GetFiles());
            Assert.Equal("XFrame resource", ResourceUtil.ReadFile(name));
            Assert.Equal(string.Empty, ResourceUtil.ReadFile("missing.txt"));

            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // SaveAs finds the resource by a trailing part of its name and creates the missing
            // folder one; an unknown name returns false.
            Assert.True(ResourceUtil.SaveAs("Resources.sample.txt", Path.Combine(folder, "one", "copy.txt")));
            Assert.Equal("XFrame resource", File.ReadAllText(Path.Combine(folder, "one", "copy.txt")));
            Assert.False(ResourceUtil.SaveAs("missing.txt", Path.Combine(folder, "missing.txt")));
            // SaveFiles writes each resource under the prefix with the prefix removed, giving
            // sample.txt. The shorter Resources prefix also works and creates folder two.
            Assert.True(ResourceUtil.SaveFiles("Security.Tests.Resources", folder));
            Assert.Equal("XFrame resource", File.ReadAllText(Path.Combine(folder, "sample.txt")));
            Assert.True(ResourceUtil.SaveFiles("Resources", Path.Combine(folder, "two")));
            Assert.Equal("XFrame resource", File.ReadAllText(Path.Combine(folder, "two", "sample.txt")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public async System.Threading.Tasks.Task EnvironmentFoldersAndCommands()
        {
            // Folder paths end with a separator so names can be appended directly, as the plugins
            // check below does.
            Assert.EndsWith(Path.DirectorySeparatorChar.ToString(), EnvironmentUtil.FolderPath4App);
            Assert.True(Directory.Exists(EnvironmentUtil.FolderPath4App));
            Assert.Equal(FileUtil.AppendDirectorySeparator(Path.GetDirectoryName(typeof(UtilTests).Assembly.Location)),
                         EnvironmentUtil.FolderPath4Caller);
            Assert.Equal(EnvironmentUtil.FolderPath4App + "plugins" + Path.DirectorySeparatorChar, EnvironmentUtil.FolderPath4Plugin);
            Assert.NotEmpty(EnvironmentUtil.ProcessName);
            Assert.Equal("hello world\n", EnvironmentUtil.RunCmdAndGet("echo hello world"));
            // cat ends only once standard input is at end of file. The 200000 bytes on standard
            // error exceed a typical pipe buffer. So the call returns only if input is closed and
            // standard error cannot fill up and block, and only stdout comes back. The 30 second
            // race turns a deadlock into a failure.
            var run = System.Threading.Tasks.Task.Run(() => EnvironmentUtil.RunCmdAndGet("cat; head -c 200000 /dev/zero >&2; echo done"));
            Assert.Same(run, await System.Threading.Tasks.Task.WhenAny(run, System.Threading.Tasks.Task.Delay(30000)));
            Assert.Equal("done\n", await run);
        }
    }
}
