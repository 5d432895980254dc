// Stand-in for Windows shell links, which cannot be had here. A link is a small text file
// holding its target, parameters and description.
using System.IO;

namespace IXVEVO.CommonTools.CSI
{
    public class Shortcut : IShortcut
    {
        public bool CreateShortcut(string folder, string linkName, string exe, string parameters, string description)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, linkName), new[]
            {
                "Target=" + exe,
                "Parameters=" + parameters,
                "Description=" + description
            });
            return true;
        }

        public bool DeleteShortcut(string folder, string linkName, int levels)
        {
            string link = Path.Combine(folder, linkName);
            if (!File.Exists(link))
            {
                return false;
            }
            File.Delete(link);
            return true;
        }
    }
}
