// Stand-in for the Syroot.Windows.IO.KnownFolders package (not served here): only the Downloads
// folder that 016's FileManager reads. The path is the user's profile folder plus "Downloads".
using System;

namespace Syroot.Windows.IO
{
    public class KnownFolder
    {
        internal KnownFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public static class KnownFolders
    {
        public static KnownFolder Downloads => new KnownFolder(
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"));
    }
}
