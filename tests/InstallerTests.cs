/*
 * Runs the installer's command-line entry point end to end on a config written as XML: an install
 * with a port argument, the uninstall that undoes it, and an install whose critical MSI action
 * fails.
 */
using System.IO;
using IXVEVO.Installer.CSI;
using Xunit;

namespace IXVEVO.PDUObjects.Tests
{
    public class InstallerTests
    {
        /// <summary>
        /// Builds a config with one selected critical PDU that copies data/a.txt to out/a.txt and
        /// then runs an MSI whose extra fields are spliced in as raw XML, and whose uninstall
        /// deletes out/a.txt.
        /// </summary>
        private static string Config(string msiExecFields)
        {
            return "<InstallerConfig><ProductInfo><ProgramGroupTitle>Title</ProgramGroupTitle></ProductInfo><SWInstallPDUList><SWInstallPDU>"
                   + "<PDUName>P</PDUName><PDUDataPath>data</PDUDataPath><IsCritical>true</IsCritical><IsSelected>true</IsSelected><InstallActions>"
                   + "<PDUEngineActionItem><ActionType>CopyFiles</ActionType><CopyFilesSourceFile>data/a.txt</CopyFilesSourceFile><CopyFilesToFile>out/a.txt</CopyFilesToFile></PDUEngineActionItem>"
                   + "<PDUEngineActionItem><ActionType>MSIExec</ActionType><MSIExecCommand>/i p.msi</MSIExecCommand>" + msiExecFields + "</PDUEngineActionItem>"
                   + "</InstallActions><UninstallActions>"
                   + "<PDUEngineActionItem><ActionType>DeleteFiles</ActionType><DeleteFilesFile>out/a.txt</DeleteFilesFile></PDUEngineActionItem>"
                   + "</UninstallActions></SWInstallPDU></SWInstallPDUList></InstallerConfig>";
        }

        [Fact]
        public void Installer_InstallsAndUninstallsAConfig_AndCleansUpAfterACriticalFailure()
        {
            using var rig = new Rig();
            File.WriteAllText("data/a.txt", "a");
            File.WriteAllText("config.xml", Config("<MSIExecAppendPortParam>true</MSIExecAppendPortParam>"));

            // Main returns 0 on success, and the --port value reaches the MSI command line because
            // MSIExecAppendPortParam is set.
            Assert.Equal(0, Program.Main(new[] { "install", "config.xml", "--port", "PORT1" }));
            Assert.True(File.Exists("out/a.txt"));
            Assert.Equal(new[] { "data/> msiexec.exe /i p.msi PORT=PORT1" }, File.ReadAllLines("stand-ins/msiexec.log"));
            Assert.Equal(0, Program.Main(new[] { "uninstall", "config.xml" }));
            Assert.False(File.Exists("out/a.txt"));

            // MSIExecWrapper reports Error for any return value other than 0 or 3010, so the MSI
            // fails in the critical PDU, Main returns 1 and the file copied earlier in that PDU is
            // removed again.
            File.WriteAllText("config.xml", Config("<MSIExecTestReturnErrorCodeValue>1603</MSIExecTestReturnErrorCodeValue>"));
            Assert.Equal(1, Program.Main(new[] { "install", "config.xml" }));
            Assert.False(File.Exists("out/a.txt"));
        }
    }
}
