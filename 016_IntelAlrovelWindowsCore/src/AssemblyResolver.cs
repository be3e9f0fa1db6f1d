/*
 * Loads assemblies the runtime could not find by searching the folder of the executing assembly,
 * and all its subfolders, for a file named after the requested assembly. Setup hooks the handler
 * into the current AppDomain and records this assembly's own simple name; until it runs, the
 * handler is never called. A request for this assembly returns it directly. A request whose name
 * carries a two-letter culture first tries a folder named after that culture. Anything not found
 * that way falls back to a plain name search that prefers an x64 or x86 path by process bitness.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Intel.Alrovel.Windows.Core
{
    public class AssemblyResolver : IAssemblyResolver
    {
        private string _thisAssemblyName;

        public void Setup()
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            _thisAssemblyName = GetType().Assembly.GetName().Name;
        }

        Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var neededAssembly = new AssemblyName(args.Name);

            if (neededAssembly.Name == _thisAssemblyName)
                return GetType().Assembly;

            // Takes the two letters after Culture= only when a dash, comma or bar follows them, so
            // Culture=de, and Culture=zh-Hans match with group 2 as de or zh, while
            // Culture=neutral does not match and skips the culture search. The 100 ms timeout
            // makes Regex.Match throw RegexMatchTimeoutException instead of running on.
            string culturePattern = ".*(Culture)[=]([a-z][a-z])[-|,].*";
            var match = Regex.Match( args.Name, culturePattern,  RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(100));
            if(match.Success)
            {
                string lang = null;
                string country = null;
                string dir;
                string path;
                string searchPattern;

                lang = match.Groups[2].ToString();
                dir = lang;
                searchPattern = lang;

                // The test looks at the whole requested name, not only its culture part.
                if(args.Name.Contains("zh"))
                {
                    string cultureCountryPattern = ".*(Culture)[=]([A-Za-z][A-Za-z])[-|,]([A-Za-z]+)[-|,].*";
                    var match2 = Regex.Match( args.Name, cultureCountryPattern,  RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(100));

                    if(match2.Success)
                    {
                        country = match2.Groups[3].ToString();
                    } 
                    // If the second match fails, country stays null and the text becomes zh-,
                    // which maps to zh-Hant below. The comparisons are case-sensitive, and other
                    // values such as zh-TW leave dir as zh.
                    searchPattern = lang + "-" + country;
                    if(searchPattern == "zh-CN" || searchPattern == "zh-CHS" || searchPattern == "zh-Hans")
                    {
                        dir = "zh-Hans";
                    } 
                    else if (searchPattern == "zh-HK" || searchPattern == "zh-CHT" || searchPattern == "zh-Hant" || searchPattern == "zh-") 
                    {
                        dir = "zh-Hant";
                    }                     
                }

                path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string dllToSearch =  neededAssembly.Name + ".dll";

                if (path != null)
                {
                    var files = Directory.GetFiles(path, dllToSearch, SearchOption.AllDirectories);
                    // The hit must sit directly inside a folder named dir, for example
                    // ...\zh-Hans\Name.dll. If none does, control falls through to the general
                    // search below, which may pick the same file name from any folder.
                    string file = files.FirstOrDefault(x => x.Contains(@"\" + dir + @"\" + dllToSearch));
                    if (file != null) return Assembly.LoadFile(file);
                }
            }
            var filename = neededAssembly.Name + ".dll";
            var fullName = Assembly.GetExecutingAssembly().Location;
            var folder = Path.GetDirectoryName(fullName);

            if (folder != null)
            {
                var assemblies = Directory.GetFiles(folder, filename, SearchOption.AllDirectories);

                // No file with that name anywhere under the folder, so null lets the runtime
                // report the load failure.
                if (assemblies.Length == 0) return null;

                if (assemblies.Length > 1)
                {
                    // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one; the first path
                    // containing x64 or x86 anywhere in it wins.
                    if (IntPtr.Size == 8 && assemblies.Any(x => x.Contains("x64")))
                    {
                        var assembly64 = assemblies.FirstOrDefault(x => x.Contains("x64"));
                        if (!string.IsNullOrEmpty(assembly64))
                        {
                            return Assembly.LoadFile(assembly64);
                        }
                    }
                    else if (IntPtr.Size == 4 && assemblies.Any(x => x.Contains("x86")))
                    {
                        var assembly32 = assemblies.FirstOrDefault(x => x.Contains("x86"));
                        if (!string.IsNullOrEmpty(assembly32))
                        {
                            return Assembly.LoadFile(assembly32);
                        }
                    }

                }

                // A single hit, or several with no matching bitness folder: the first path in the
                // order Directory.GetFiles returned is loaded.
                return Assembly.LoadFile(assemblies[0]);
            }

            return null;

        }

    }
}
