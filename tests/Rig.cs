/*
 * A test rig that builds an SWInstallPDUEngine from the concrete tool classes, logs each status
 * event as a line of text and keeps each non-Working status as a result. Tests add PDUs to Config
 * with Pdu, or with Install, which also builds and runs the engine. Build hands that Config to the
 * engine, so PDUs should be added before Build is called. Dispose restores the earlier current
 * folder and deletes the temporary one. The current folder is shared by the whole process, so the
 * assembly attribute turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXVEVO.CommonTools.CSI;
using IXVEVO.CommonTypes.CSI;
using IXVEVO.InstallConfig.CSI;
using IXVEVO.PDUObjects.CSI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.PDUObjects.Tests
{
    /// <summary>
    /// Builds the engine as the installer does, from the tool classes and the stand-ins, in a
    /// temporary folder that is the current folder while the test runs. Each PDU's data folder
    /// is "data".
    /// </summary>
    internal sealed class Rig : IDisposable
    {
        /// <summary>
        /// This is read by a field initializer, so it holds the folder from before the constructor
        /// changes it, and Dispose can return there.
        /// </summary>
        private readonly string m_previousDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// Field initializers run before the constructor body, so this folder already exists when
        /// the constructor makes it current.
        /// </summary>
        public readonly string Dir = Directory.CreateTempSubdirectory("pdu").FullName;
        public readonly UserErrors UserErrors = new UserErrors();
        public readonly List<string> Events = new List<string>();
        public readonly List<ReturnStatusType> Results = new List<ReturnStatusType>();
        /// <summary>
        /// This is read only when Build runs, so it must be set before Build is called, and it
        /// stays null if left unset.
        /// </summary>
        public DeviceQueryData DeviceData;
        public readonly InstallerConfig Config = new InstallerConfig
        {
            SupportedLanguages = { 1033, 1031 },
            ProductInfo = { ProgramGroupTitle = "Title", InstanceID = "ABC" },
            InstallationInfo = { PreloadExeString = "setup.exe", UninstallArgsString = "/uninstall", Manufacturer = "Maker" }
        };

        public Rig()
        {
            Directory.SetCurrentDirectory(Dir);
            // This relative path resolves inside Dir because the folder was changed on the line
            // before.
            Directory.CreateDirectory("data");
            // Culture-dependent text in the events then does not depend on the machine that runs
            // the tests.
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        public SWInstallPDU Pdu(string name, bool isCritical = true, params PDUEngineActionItem[] installActions)
        {
            // The actions are copied into a new list, so later changes to the caller's array do
            // not reach the PDU.
            var pdu = new SWInstallPDU { PDUName = name, PDUDataPath = "data", IsCritical = isCritical, IsSelected = true, InstallActions = new List<PDUEngineActionItem>(installActions) };
            Config.SWInstallPDUList.Add(pdu);
            return pdu;
        }

        public SWInstallPDUEngine Build(string installData = "")
        {
            var logger = new Logger(TextWriter.Null);
            var localizationInfo = new LocalizationInfo();
            // The ARP key, log file name and service name passed here are fixed, so every engine a
            // rig builds shares them.
            var engine = new SWInstallPDUEngine(logger, new ProcessStart(), new FileManipulator(logger), new RegistryManipulator("arp"), Config, new PDUProvider(Config), new Shortcut(), new StringLookup(Config, localizationInfo), new MSIExecWrapper("msiexec.log"), new InstallData(installData), localizationInfo, UserErrors, new DeviceQuery(DeviceData), new ServiceManipulator("Spooler"));
            engine.StatusEvent += (sender, e) =>
            {
                // The cast assumes every status event carries StatusEventData, and any other
                // argument type throws InvalidCastException.
                var data = (StatusEventData)e;
                // For example, step 1 of 3 of PDU "P" gives a line of the event type, then "P 1/3
                // Working", then the event text.
                Events.Add(data.EventType + " " + data.PDUName + " " + data.CurrentStep + "/" + data.TotalSteps + " " + data.CurrentStatus + " " + data.Text);
                if (data.CurrentStatus != ReturnStatusType.Working)
                {
                    Results.Add(data.CurrentStatus);
                }
            };
            return engine;
        }

        /// <summary>
        /// Runs the actions as one critical PDU's install actions, which stop at the first failure.
        /// </summary>
        public ReturnStatusType Install(params PDUEngineActionItem[] actions)
        {
            Pdu("P", true, actions);
            return Build().Install(null, true);
        }

        public static List<PDUEngineActionItem> Actions(params PDUEngineActionItem[] actions)
        {
            return new List<PDUEngineActionItem>(actions);
        }

        public static PDUEngineActionItem Test(ReturnStatusType status)
        {
            return new PDUEngineActionItem { ActionType = PDUEngineActionType.Test, TestCommand = status };
        }

        public static PDUEngineActionItem Sh(string script)
        {
            // The script becomes the single -c argument of sh inside double quotes, and the engine
            // waits for sh and checks its exit code.
            return new PDUEngineActionItem { ActionType = PDUEngineActionType.ProcessStart, ProcessStartCommand = "sh", ProcessStartArguments = "-c \"" + script + "\"", ProcessStartWaitForReturn = true, ProcessStartCheckReturn = true };
        }

        public static PDUEngineActionItem Msi(string command, int exitCode = 0)
        {
            // The given exit code, 0 unless stated, goes into MSIExecTestReturnErrorCodeValue.
            return new PDUEngineActionItem { ActionType = PDUEngineActionType.MSIExec, MSIExecCommand = command, MSIExecTestReturnErrorCodeValue = exitCode };
        }

        public static PDUEngineActionItem CopyFile(string from, string to)
        {
            return new PDUEngineActionItem { ActionType = PDUEngineActionType.CopyFiles, CopyFilesSourceFile = from, CopyFilesToFile = to };
        }

        public static PDUEngineActionItem DeleteFile(string file)
        {
            return new PDUEngineActionItem { ActionType = PDUEngineActionType.DeleteFiles, DeleteFilesFile = file };
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(m_previousDirectory);
            // The folder is deleted recursively after it stops being the current folder.
            Directory.Delete(Dir, true);
        }
    }
}
