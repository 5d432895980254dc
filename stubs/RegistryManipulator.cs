// Stand-in for the Windows registry's Add/Remove Programs entries, which cannot be had here.
// Each entry is a file named for its key, holding its values, in the folder given to it.
using System.IO;
using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.CommonTools.CSI
{
    public class RegistryManipulator : IRegistryManipulator
    {
        private readonly string m_folder;

        public RegistryManipulator(string folder)
        {
            m_folder = folder;
        }

        public ReturnStatusType CreateARP(string key, string displayName, string setupExe, string uninstallArgs, string publisher)
        {
            Directory.CreateDirectory(m_folder);
            File.WriteAllLines(EntryFile(key), new[]
            {
                "DisplayName=" + displayName,
                "UninstallString=\"" + setupExe + "\" " + uninstallArgs,
                "Publisher=" + publisher
            });
            return ReturnStatusType.FinishedSuccess;
        }

        public ReturnStatusType DeleteARP(string key)
        {
            string entryFile = EntryFile(key);
            if (!File.Exists(entryFile))
            {
                return ReturnStatusType.FinishedFailWarning;
            }
            File.Delete(entryFile);
            return ReturnStatusType.FinishedSuccess;
        }

        private string EntryFile(string key)
        {
            return Path.Combine(m_folder, key + ".arp");
        }
    }
}
