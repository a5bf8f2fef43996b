using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ElbeVo.Tests
{
    public class ResourceKeyTests
    {
        /// <summary>
        /// WPF can't run here, so a key that FindResource or StaticResource looks up and App.xaml
        /// doesn't define would only break Start, Pause, Stop or the tray menu at run time.
        /// </summary>
        [Fact]
        public void every_looked_up_key_is_defined_in_app_xaml()
        {
            string dir = Directory.GetCurrentDirectory();
            while (!File.Exists(Path.Combine(dir, "src", "ElbeVo", "App.xaml")))
                dir = Path.GetDirectoryName(dir);
            string src = Path.Combine(dir, "src", "ElbeVo");

            var defined = Regex.Matches(File.ReadAllText(Path.Combine(src, "App.xaml")), "x:Key=\"([^\"]+)\"")
                .Select(m => m.Groups[1].Value);

            var used = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "FindResource\\(\"([^\"]+)\"\\)"))
                .Concat(Directory.GetFiles(src, "*.xaml", SearchOption.AllDirectories)
                    .SelectMany(f => Regex.Matches(File.ReadAllText(f), "\\{StaticResource ([^}\\s]+)\\}")))
                .Select(m => m.Groups[1].Value).ToList();

            Assert.NotEmpty(used);
            Assert.Empty(used.Except(defined));
        }
    }
}
