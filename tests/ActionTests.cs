/*
 * Exercises one action type at a time through a Rig: MSI command lines and the reboot flag,
 * process starts with device-query and install-data arguments, file copy and delete, Add/Remove
 * Programs entries, shortcuts, the toolbar check, services and device data. Each test builds a
 * Rig, writes its input files under data/, runs the actions of one or more PDUs and then checks
 * the returned status with the files and logs the actions left. Actions whose command or folder is
 * nop or NOP are expected to be skipped, leaving no trace.
 */
using System;
using System.IO;
using IXVEVO.CommonTypes.CSI;
using IXVEVO.InstallConfig.CSI;
using Xunit;
using static IXVEVO.PDUObjects.Tests.Rig;

namespace IXVEVO.PDUObjects.Tests
{
    public class ActionTests
    {
        private const ReturnStatusType Success = ReturnStatusType.FinishedSuccess;
        private const ReturnStatusType Error = ReturnStatusType.FinishedFailError;

        [Fact]
        public void MSIExec_AppendsLangPortAndTransforms_FlagsTheReboot_AndSkipsNop()
        {
            using var rig = new Rig();
            // Creates the transform file that the expected TRANSFORMS=1033.mst argument names.
            File.WriteAllText("data/1033.mst", "");
            PDUEngineActionItem withParams = Msi("/i a.msi");
            withParams.MSIExecAppendLangParam = withParams.MSIExecAppendPortParam = withParams.MSIExecAppendTransformParam = true;
            // The 3010 given to b.msi is the one value MSIExecWrapper maps to
            // SuccessRebootRequired, which is what the IsRebootNeeded asserts expect to turn the
            // flag on.
            rig.Pdu("P", true, withParams, Msi("/i b.msi", 3010), Msi("nop"));
            var engine = rig.Build();
            var port = new Installer_NetworkPrinterPort { PortName = "IP_10" };
            engine.PrinterPort = port;

            Assert.False(engine.IsRebootNeeded);
            Assert.Equal(Success, engine.Install(port, true));
            // Each log line is the PDU data path, then the command; the appended parameters follow
            // in LANG, PORT, TRANSFORMS order, and the nop action writes no line, so there are two
            // lines and not three.
            Assert.Equal(new[] { "data/> msiexec.exe /i a.msi LANG=1033 PORT=IP_10 TRANSFORMS=1033.mst", "data/> msiexec.exe /i b.msi" }, File.ReadAllLines("msiexec.log"));
            Assert.True(engine.IsRebootNeeded);
        }

        /// <summary>
        /// Writes a script into the data folder that prints each argument it gets on its own line
        /// into args.txt, then returns a ProcessStart action that runs it and waits for it, with
        /// -fallback as the arguments to use when the device query did not complete. Since the
        /// tests read data/args.txt, the script is expected to run with the data folder as its
        /// working directory.
        /// </summary>
        private static PDUEngineActionItem WriteArgs(string arguments)
        {
            File.WriteAllText("data/args.sh", "#!/bin/sh\nprintf '%s\\n' \"$@\" > args.txt\n");
            // Outside Windows the script needs the user execute bit, or starting it would fail.
            if (!OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode("data/args.sh", UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            }
            return new PDUEngineActionItem { ActionType = PDUEngineActionType.ProcessStart, ProcessStartCommand = "args.sh", ProcessStartArguments = arguments, ProcessStartWaitForReturn = true, ProcessStartDevQueryFailArgs = "-fallback" };
        }

        [Fact]
        public void ProcessStart_AddsTheDeviceQueryValuesAndTheInstallData()
        {
            using var rig = new Rig();
            // The SerialNo item below reads SerialNumber, and the FwRevision date is expected back
            // in the short form that args.txt lists.
            rig.DeviceData = new DeviceQueryData { IsQueryComplete = true, WasQuerySuccessful = true, MakeAndModel = "Maker X1", SerialNumber = "S1", FwRevision = new DateTime(2024, 3, 5) };
            var action = WriteArgs("-a");
            action.ProcessStartPassInstallData = true;
            // Each item adds its parameter and then its value after the action's own -a; the
            // MakeAndModel value, with its space, still arrives as a single argument because it is
            // quoted, and the Unknown item names no query field and adds nothing.
            action.DevQueryCommandLineItems = new()
            {
                new DevQueryCommandLineItem { DeviceQueryItemName = "MakeAndModel", CommandLineParameter = "-m", ValueRequiresQuotes = true },
                new DevQueryCommandLineItem { DeviceQueryItemName = "SerialNo", CommandLineParameter = "-s" },
                new DevQueryCommandLineItem { DeviceQueryItemName = "FwRevision", CommandLineParameter = "-f" },
                new DevQueryCommandLineItem { DeviceQueryItemName = "Unknown", CommandLineParameter = "-u" }
            };
            rig.Pdu("P", true, action);

            // The -i 7 handed to Build is expected last in args.txt, after the device-query
            // values, because the action passes the install data.
            Assert.Equal(Success, rig.Build("-i 7").Install(null, true));
            Assert.Equal(new[] { "-a", "-m", "Maker X1", "-s", "S1", "-f", "3/5/2024", "-i", "7" }, File.ReadAllLines("data/args.txt"));
        }

        [Fact]
        public void ProcessStart_WithoutACompletedDeviceQuery_UsesTheFallbackArguments()
        {
            using var rig = new Rig();
            var action = WriteArgs("-a");
            action.DevQueryCommandLineItems = new() { new DevQueryCommandLineItem { DeviceQueryItemName = "SerialNo", CommandLineParameter = "-s" } };

            // With no device data given, the query does not complete, so the action's own -a is
            // dropped and only -fallback is passed.
            Assert.Equal(Success, rig.Install(action));
            Assert.Equal(new[] { "-fallback" }, File.ReadAllLines("data/args.txt"));
        }

        [Fact]
        public void ProcessStart_ChecksTheExitCode_AndSkipsNop()
        {
            // The first action passes because its expected return is set to the 3 the shell exits
            // with; the second would fail like the plain Sh("exit 3") in the second rig, but its
            // NOP command makes it a skipped step.
            PDUEngineActionItem expectsThree = Sh("exit 3");
            expectsThree.ProcessStartExpectedReturn = 3;
            PDUEngineActionItem nop = Sh("exit 3");
            nop.ProcessStartCommand = "NOP";
            using (var rig = new Rig())
            {
                Assert.Equal(Success, rig.Install(expectsThree, nop));
            }
            using (var rig = new Rig())
            {
                Assert.Equal(Error, rig.Install(Sh("exit 3")));
            }
        }

        [Fact]
        public void CopyFilesAndDeleteFiles_CopyTheIncludedFilesOfAFolder_DeleteAFolder_AndFailOnAMissingSource()
        {
            using (var rig = new Rig())
            {
                // A copy whose source file does not exist ends the install in error.
                Assert.Equal(Error, rig.Install(CopyFile("data/missing.txt", "out/missing.txt")));
            }
            using var rig2 = new Rig();
            File.WriteAllText("data/a.txt", "a");
            File.WriteAllText("data/b.log", "b");

            // The copy takes only the *.txt files of data; the nop copy and NOP delete are
            // skipped, and deleting data removes the whole folder, so it has to come after the
            // copy that reads from it.
            Assert.Equal(Success, rig2.Install(
                new PDUEngineActionItem { ActionType = PDUEngineActionType.CopyFiles, CopyFilesSourceDir = "data", CopyFilesToDir = "out", CopyFilesInclude = "*.txt" },
                new PDUEngineActionItem { ActionType = PDUEngineActionType.CopyFiles, CopyFilesSourceDir = "nop" },
                new PDUEngineActionItem { ActionType = PDUEngineActionType.DeleteFiles, DeleteFilesDir = "data" },
                new PDUEngineActionItem { ActionType = PDUEngineActionType.DeleteFiles, DeleteFilesDir = "NOP" }));
            Assert.True(File.Exists("out/a.txt"));
            Assert.False(File.Exists("out/b.log"));
            Assert.False(Directory.Exists("data"));
        }

        [Fact]
        public void CreateARPAndDeleteARP_TakeTheKeyDisplayNameAndPublisherFromTheConfig_UnlessGiven()
        {
            using (var rig = new Rig())
            {
                // The first CreateARP gives no key, name or publisher, so the expected {ABC} file
                // takes them from the config; DeleteARP of Never finds no entry and
                // RegistryManipulator reports a warning, yet the install still succeeds.
                Assert.Equal(Success, rig.Install(
                    new PDUEngineActionItem { ActionType = PDUEngineActionType.CreateARP },
                    new PDUEngineActionItem { ActionType = PDUEngineActionType.CreateARP, ARPKey = "K2", ARPDisplayName = "Shown", ARPPublisher = "Pub" },
                    new PDUEngineActionItem { ActionType = PDUEngineActionType.DeleteARP, ARPKey = "Never" }));
                // The uninstall string quotes the setup program and follows it with the uninstall
                // arguments.
                Assert.Equal(new[] { "DisplayName=Title", "UninstallString=\"setup.exe\" /uninstall", "Publisher=Maker" }, File.ReadAllLines("arp/{ABC}.arp"));
                Assert.Equal(new[] { "DisplayName=Shown", "UninstallString=\"setup.exe\" /uninstall", "Publisher=Pub" }, File.ReadAllLines("arp/K2.arp"));
            }
            using (var rig = new Rig())
            {
                // With no Manufacturer, the publisher falls back to Example Devices.
                rig.Config.InstallationInfo.Manufacturer = null;
                Assert.Equal(Success, rig.Install(new PDUEngineActionItem { ActionType = PDUEngineActionType.CreateARP, ARPKey = "K" }));
                Assert.Equal("Publisher=Example Devices", File.ReadAllLines("arp/K.arp")[2]);
            }
            using (var rig = new Rig())
            {
                // Without an InstanceID there is no default key, and CreateARP fails the install.
                rig.Config.ProductInfo.InstanceID = null;
                Assert.Equal(Error, rig.Install(new PDUEngineActionItem { ActionType = PDUEngineActionType.CreateARP }));
            }
        }

        [Fact]
        public void Shortcuts_UseTheLocalizedNameOrFallBack_InEachProgramsDestination()
        {
            using var rig = new Rig();
            // strApp has a string for 1031 and one for 1033; the expected file name Application
            // shows the 1033 string is the one picked.
            rig.Config.Strings.Add(new LocalizedString { Key = "strApp", LCID = 1031, Value = "Anwendung" });
            rig.Config.Strings.Add(new LocalizedString { Key = "strApp", LCID = 1033, Value = "Application" });
            // Tool names a localized string that does not exist, so its link is named after
            // ShortcutName; the nop shortcut is skipped, which the count of two entries in IXVEVO
            // confirms.
            var pdu = rig.Pdu("P", true,
                new PDUEngineActionItem { ActionType = PDUEngineActionType.CreateShortcut, ShortcutName = "App", ShortcutLocName = "strApp", ShortcutDestination = ShortcutDestinationType.UserAllPrograms, ShortcutExecutuable = "app.exe", ShortcutExecutuableParams = "-x", ShortcutHoverDescription = "Runs" },
                new PDUEngineActionItem { ActionType = PDUEngineActionType.CreateShortcut, ShortcutName = "Tool", ShortcutLocName = "strMissing", ShortcutDestination = ShortcutDestinationType.UserPrograms, ShortcutExecutuable = "tool.exe" },
                new PDUEngineActionItem { ActionType = PDUEngineActionType.CreateShortcut, ShortcutName = "Nop", ShortcutDestination = ShortcutDestinationType.UserPrograms, ShortcutExecutuable = "nop" });
            // The App delete repeats the ShortcutLocName so the link is found under its localized
            // name, Application.lnk.
            pdu.UninstallActions = Actions(
                new PDUEngineActionItem { ActionType = PDUEngineActionType.DeleteShortcut, ShortcutName = "App", ShortcutLocName = "strApp", ShortcutDestination = ShortcutDestinationType.UserAllPrograms },
                new PDUEngineActionItem { ActionType = PDUEngineActionType.DeleteShortcut, ShortcutName = "Tool", ShortcutDestination = ShortcutDestinationType.UserPrograms });
            var engine = rig.Build();

            Assert.Equal(Success, engine.Install(null, true));
            // UserAllPrograms links go under a folder named for the program group title, Title,
            // while UserPrograms links go straight into IXVEVO, and .lnk is appended to each name.
            Assert.Equal(new[] { "Target=app.exe", "Parameters=-x", "Description=Runs" }, File.ReadAllLines("IXVEVO/Title/Application.lnk"));
            Assert.True(File.Exists("IXVEVO/Tool.lnk"));
            Assert.Equal(2, Directory.GetFileSystemEntries("IXVEVO").Length);
            Assert.Equal(Success, engine.Uninstall());
            // After both links are deleted the emptied folders are expected to be gone, IXVEVO
            // included.
            Assert.False(Directory.Exists("IXVEVO"));
        }

        /// <summary>
        /// Each row may put an InstallToolbarCheck before an action marked DependsOnIncludeToolbar:
        /// with no check the action is expected not to run, a command exiting 0 or a NOP lets it
        /// run, and a non-zero exit or a program that cannot be started skips it, while the install
        /// succeeds in every row.
        /// </summary>
        [Theory]
        [InlineData(null, null, false)]
        [InlineData("sh", "-c \"exit 0\"", true)]
        [InlineData("sh", "-c \"exit 1\"", false)]
        [InlineData("NOP", null, true)]
        [InlineData("no-such-program", null, false)]
        public void InstallToolbarCheck_DecidesWhetherTheActionsThatDependOnTheToolbarRun(string checkCommand, string checkArguments, bool toolbarActionRuns)
        {
            using var rig = new Rig();
            File.WriteAllText("data/a.txt", "a");
            PDUEngineActionItem toolbarAction = CopyFile("data/a.txt", "out/toolbar.txt");
            toolbarAction.DependsOnIncludeToolbar = true;
            var check = new PDUEngineActionItem { ActionType = PDUEngineActionType.InstallToolbarCheck, InstallToolbarCheckCommand = checkCommand, InstallToolbarCheckArguments = checkArguments };

            // A null checkCommand means no check action at all, not a check with a null command.
            Assert.Equal(Success, checkCommand == null ? rig.Install(toolbarAction) : rig.Install(check, toolbarAction));
            Assert.Equal(toolbarActionRuns, File.Exists("out/toolbar.txt"));
        }

        [Fact]
        public void ServiceTestAndDeviceQuery_AnswerWhatTheyDid()
        {
            PDUEngineActionItem Service(ServiceCommandType command, string name) =>
                new PDUEngineActionItem { ActionType = PDUEngineActionType.Service, ServiceCommand = command, ServiceName = name };
            using (var rig = new Rig())
            {
                // Spooler is expected to be listed as running already, and Fax is started before
                // it is stopped, so both stops succeed; the DeviceQuery action succeeds even with
                // no device data.
                Assert.Equal(Success, rig.Install(Service(ServiceCommandType.Stop, "Spooler"), Service(ServiceCommandType.Start, "Fax"), Service(ServiceCommandType.Stop, "Fax"),
                                                  Test(Success), new PDUEngineActionItem { ActionType = PDUEngineActionType.DeviceQuery }));
            }
            using (var rig = new Rig())
            {
                // Stopping a service that is not running fails, and the install ends in error.
                Assert.Equal(Error, rig.Install(Service(ServiceCommandType.Stop, "NotRunning")));
            }
        }

        [Fact]
        public void DeviceData_QueriesThePrinter_AndThePrinterUninstallsRefuse()
        {
            using var rig = new Rig();
            rig.DeviceData = new DeviceQueryData { IsQueryComplete = true, SerialNumber = "S1" };
            var engine = rig.Build();
            // DeviceData queries the printer named here and answers with the SerialNumber given to
            // the Rig.
            engine.PrinterFriendlyName = "Printer";

            Assert.Equal("S1", engine.DeviceData.SerialNumber);
            // Both printer uninstall calls are expected to return an error.
            Assert.Equal(Error, engine.UninstallUSBSOWPrinter("Model", "USB001"));
            Assert.Equal(Error, engine.UninstallPrintQueues("Model"));
        }
    }
}
