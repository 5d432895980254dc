/*
 * Parses the command line, loads the XML config and drives one engine through either an uninstall
 * or the install sequence. It prints each phase and progress event to the console. Option files
 * and the config are read before the current folder switches to the config's folder, so their
 * paths are relative to where the installer was started. installer.log and the paths given to the
 * registry and msiexec tools resolve against the config's folder. The exit code is 2 for bad
 * usage, 1 when the last phase status is FinishedFailError, and 0 otherwise.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using IXVEVO.CommonTools.CSI;
using IXVEVO.CommonTypes.CSI;
using IXVEVO.InstallConfig.CSI;
using IXVEVO.PDUObjects.CSI;

namespace IXVEVO.Installer.CSI
{
    /// <summary>
    /// The console installer: creates the engine from the tool classes and the stand-ins, and runs
    /// install or uninstall for the PDUs of a config file. Paths in the config are relative to its
    /// folder, which is the current folder while it runs.
    /// </summary>
    public static class Program
    {
        private const string Usage = "Usage: Installer install|uninstall CONFIG [--port NAME] [--printer NAME] [--device FILE] [--install-data ARGS]";

        public static int Main(string[] args)
        {
            // After the command and config path, the rest must be name/value pairs, so the count
            // has to be even: "install c.xml --port P1" (4 arguments) passes, "install c.xml
            // --port" (3) is rejected.
            if (args.Length < 2 || args.Length % 2 != 0 || (args[0] != "install" && args[0] != "uninstall"))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Installer_NetworkPrinterPort printerPort = null;
            string printerFriendlyName = null;
            DeviceQueryData deviceQueryData = null;
            string installDataArguments = string.Empty;
            // Steps by two so args[i] is the option name and args[i + 1] its value, which the
            // even-length check guarantees exists; a repeated option keeps its last value.
            for (int i = 2; i < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        printerPort = new Installer_NetworkPrinterPort { PortName = args[i + 1] };
                        break;
                    case "--printer":
                        printerFriendlyName = args[i + 1];
                        break;
                    case "--device":
                        using (var reader = File.OpenRead(args[i + 1]))
                        {
                            deviceQueryData = (DeviceQueryData)new XmlSerializer(typeof(DeviceQueryData)).Deserialize(reader);
                        }
                        break;
                    case "--install-data":
                        installDataArguments = args[i + 1];
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }

            InstallerConfig installerConfig = InstallerConfig.Load(args[1]);
            // From here on, relative paths resolve against the config's folder; GetFullPath first
            // makes a bare name such as "c.xml" yield its folder instead of an empty string.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetFullPath(args[1])));
            // Appends to an existing log, and AutoFlush writes each line at once so the log keeps
            // what was written even if the run throws.
            using (var logWriter = new StreamWriter("installer.log", true) { AutoFlush = true })
            {
                var logger = new Logger(logWriter);
                var localizationInfo = new LocalizationInfo();
                var userErrors = new UserErrors();
                // The same logger goes to the engine and the file tool, and the same
                // LocalizationInfo to StringLookup and the engine; userErrors stays here so its
                // entries can be printed at the end.
                var engine = new SWInstallPDUEngine(logger, new ProcessStart(), new FileManipulator(logger), new RegistryManipulator(Path.Combine("stand-ins", "arp")),
                                                    installerConfig, new PDUProvider(installerConfig), new Shortcut(), new StringLookup(installerConfig, localizationInfo),
                                                    new MSIExecWrapper(Path.Combine("stand-ins", "msiexec.log")), new InstallData(installDataArguments), localizationInfo,
                                                    userErrors, new DeviceQuery(deviceQueryData), new ServiceManipulator());
                engine.PrinterPort = printerPort;
                engine.PrinterFriendlyName = printerFriendlyName;
                engine.StatusEvent += (sender, e) =>
                {
                    // The engine's event is a plain EventHandler, so its arguments are cast to
                    // StatusEventData to reach the PDU and step fields.
                    var data = (StatusEventData)e;
                    Console.WriteLine("  " + data.EventType + " " + data.PDUName + " " + data.CurrentStep + "/" + data.TotalSteps + " " + data.CurrentStatus + ": " + data.Text);
                };

                ReturnStatusType result;
                if (args[0] == "uninstall")
                {
                    result = RunPhase("Uninstall", engine.Uninstall);
                }
                else
                {
                    Console.WriteLine("Steps: PrepareToInstall " + engine.NumStepsPrepareToInstall + ", Install " + engine.NumStepsInstall + ", Cleanup " + engine.NumStepsCleanup + ", Uninstall " + engine.NumStepsUninstall);
                    result = RunPhase("PrepareToInstall", engine.PrepareToInstall);
                    // Each later phase runs only if the one before did not return
                    // FinishedFailError; FinishedFailWarning lets the sequence go on. Example:
                    // PrepareToInstall warns and critical Install fails, so non-critical Install
                    // and PostInstall are skipped and Cleanup runs.
                    if (result != ReturnStatusType.FinishedFailError)
                    {
                        result = RunPhase("Install (critical)", () => engine.Install(printerPort, true));
                    }
                    if (result != ReturnStatusType.FinishedFailError)
                    {
                        result = RunPhase("Install (non-critical)", () => engine.Install(printerPort, false));
                    }
                    if (result != ReturnStatusType.FinishedFailError)
                    {
                        result = RunPhase("PostInstall", engine.PostInstall);
                    }
                    if (result == ReturnStatusType.FinishedFailError)
                    {
                        // Cleanup's own status is not kept, so the exit code stays 1 whatever
                        // Cleanup returns.
                        RunPhase("Cleanup", engine.Cleanup);
                    }
                    Console.WriteLine("Reboot needed: " + (engine.IsRebootNeeded ? "yes" : "no"));
                }
                // Printed for both commands; each entry shows the UserError and the string key it
                // was set with.
                foreach (var error in userErrors.Errors)
                {
                    Console.WriteLine("User error: " + error.Key + " (" + error.Value + ")");
                }
                // Only FinishedFailError gives 1; a run ending in FinishedFailWarning still exits
                // 0.
                return result == ReturnStatusType.FinishedFailError ? 1 : 0;
            }
        }

        private static ReturnStatusType RunPhase(string phase, Func<ReturnStatusType> run)
        {
            // Engine events printed during the call appear between this line and the status line
            // after it.
            Console.WriteLine(phase + ":");
            ReturnStatusType result = run();
            Console.WriteLine(phase + ": " + result);
            return result;
        }
    }
}
