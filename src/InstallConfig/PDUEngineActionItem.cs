/*
 * Describes one configured action as a flat record in which ActionType picks the group of fields
 * that applies. ToString turns the type and its most telling field into the label the engine
 * writes to its log.
 */
using System.Collections.Generic;
using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.InstallConfig.CSI
{
    /// <summary>
    /// One configured action of a PDU. Only the fields of its ActionType are read.
    /// </summary>
    public class PDUEngineActionItem
    {
        /// <summary>
        /// Defaults to MSIExec, the first enum member, when the XML leaves it out.
        /// </summary>
        public PDUEngineActionType ActionType { get; set; }

        /// <summary>
        /// The action is skipped unless the toolbar is included.
        /// </summary>
        public bool DependsOnIncludeToolbar { get; set; }

        public string MSIExecCommand { get; set; }
        public bool MSIExecAppendLangParam { get; set; }
        public bool MSIExecAppendPortParam { get; set; }
        public bool MSIExecAppendTransformParam { get; set; }
        public int MSIExecTestReturnErrorCodeValue { get; set; }
        public bool MSIExecShowRebootOnError { get; set; }

        public string ProcessStartCommand { get; set; }
        public string ProcessStartArguments { get; set; }
        public bool ProcessStartWaitForReturn { get; set; }
        public bool ProcessStartCheckReturn { get; set; }
        public int ProcessStartExpectedReturn { get; set; }
        public bool ProcessStartPassInstallData { get; set; }
        /// <summary>
        /// Left null by XmlSerializer when the XML has no such element, since the property has no
        /// initializer.
        /// </summary>
        public List<DevQueryCommandLineItem> DevQueryCommandLineItems { get; set; }
        public string ProcessStartDevQueryFailArgs { get; set; }

        /// <summary>
        /// A ReturnStatusType that HandleTestAction hands back unchanged as the action's result.
        /// </summary>
        public ReturnStatusType TestCommand { get; set; }

        public string CopyFilesSourceDir { get; set; }
        public string CopyFilesToDir { get; set; }
        public string CopyFilesInclude { get; set; }
        public string CopyFilesSourceFile { get; set; }
        public string CopyFilesToFile { get; set; }

        public string DeleteFilesDir { get; set; }
        public string DeleteFilesFile { get; set; }

        public string ARPKey { get; set; }
        public string ARPPublisher { get; set; }
        public string ARPDisplayName { get; set; }

        public string ShortcutName { get; set; }
        public string ShortcutLocName { get; set; }
        /// <summary>
        /// Defaults to UserStartup, the first member, when not given.
        /// </summary>
        public ShortcutDestinationType ShortcutDestination { get; set; }
        public string ShortcutExecutuable { get; set; }
        public string ShortcutExecutuableParams { get; set; }
        public string ShortcutHoverDescription { get; set; }
        public string ShortcutLocHoverDescription { get; set; }

        public string InstallToolbarCheckCommand { get; set; }
        public string InstallToolbarCheckArguments { get; set; }

        public string ServiceName { get; set; }
        public ServiceCommandType ServiceCommand { get; set; }

        /// <summary>
        /// The action type and its main value, as shown in progress events.
        /// </summary>
        public override string ToString()
        {
            // Types without a case fall to default, which shows only the type name; DeviceQuery is
            // one such type.
            switch (ActionType)
            {
                case PDUEngineActionType.MSIExec:
                    return ActionType + ": " + MSIExecCommand;
                case PDUEngineActionType.ProcessStart:
                    return ActionType + ": " + ProcessStartCommand;
                case PDUEngineActionType.Test:
                    return ActionType + ": " + TestCommand;
                case PDUEngineActionType.CopyFiles:
                    // When both are set, the single file is shown over the folder: source file
                    // "a.msi" and folder "pkg" give "CopyFiles: a.msi".
                    return ActionType + ": " + (CopyFilesSourceFile ?? CopyFilesSourceDir);
                case PDUEngineActionType.DeleteFiles:
                    return ActionType + ": " + (DeleteFilesFile ?? DeleteFilesDir);
                case PDUEngineActionType.CreateARP:
                // Both ARP types fall through to one label built from the key.
                case PDUEngineActionType.DeleteARP:
                    return ActionType + ": " + ARPKey;
                case PDUEngineActionType.CreateShortcut:
                case PDUEngineActionType.DeleteShortcut:
                    return ActionType + ": " + ShortcutName;
                case PDUEngineActionType.InstallToolbarCheck:
                    return ActionType + ": " + InstallToolbarCheckCommand;
                case PDUEngineActionType.Service:
                    // The command comes before the name, for example "Service: Start svc".
                    return ActionType + ": " + ServiceCommand + " " + ServiceName;
                default:
                    return ActionType.ToString();
            }
        }
    }
}
