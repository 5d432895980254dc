/*
 * Holds what every PDU engine shares: the PDU list read once from the provider, the names of
 * installed PDUs and the toolbar flag. It also has helpers to skip toolbar-dependent actions,
 * check dependencies, copy uninstall actions into cleanup and run Test and Service actions.
 * Subclasses implement the phases and properties declared abstract here. The console installer
 * calls PrepareToInstall, Install, PostInstall and, on error, Cleanup.
 */
using System;
using System.Collections.Generic;
using IXVEVO.CommonTools.CSI;
using IXVEVO.CommonTypes.CSI;
using IXVEVO.InstallConfig.CSI;

namespace IXVEVO.PDUObjects.CSI
{
    /// <summary>
    /// The base of the engines that run the PDUs through the install phases. It holds the PDUs,
    /// what was installed, and the actions every engine handles alike.
    /// </summary>
    public abstract class InstallPDUEngine
    {
        protected readonly ILogger m_logger;
        protected readonly IInstallerConfig m_installerConfig;
        private readonly IServiceManipulator m_serviceManipulator;
        /// <summary>
        /// Remembers which PDU objects already had their uninstall actions copied into cleanup, so
        /// repeated calls do not copy them twice.
        /// </summary>
        private readonly HashSet<InstallablePDU> m_pdusWithCleanupActions = new HashSet<InstallablePDU>();

        protected InstallPDUEngine(ILogger logger, IInstallerConfig installerConfig, IPDUProvider pduProvider, IServiceManipulator serviceManipulator)
        {
            m_logger = logger;
            m_installerConfig = installerConfig;
            m_serviceManipulator = serviceManipulator;
            // The provider is asked once; PDUList keeps whatever sequence it returned.
            PDUList = pduProvider.GetPDUList();
            // GetType gives the concrete subclass, so the engine the installer builds is named
            // SWInstallPDUEngine.
            PDUEngineName = GetType().Name;
        }

        public IEnumerable<InstallablePDU> PDUList { get; }

        public string PDUEngineName { get; }

        /// <summary>
        /// The names of the PDUs whose install actions succeeded.
        /// </summary>
        public List<string> InstalledPDUs { get; } = new List<string>();

        /// <summary>
        /// Set by the InstallToolbarCheck action. Until then the actions that depend on the
        /// toolbar are skipped.
        /// </summary>
        public bool IncludeToolbar { get; protected set; }

        public abstract Installer_NetworkPrinterPort PrinterPort { get; set; }
        public abstract Installer_NetworkPrinter NetworkPrinter { get; set; }
        public abstract DeviceConnectionType ConnectionType { get; set; }
        public abstract int NumStepsPrepareToInstall { get; }
        public abstract int NumStepsInstall { get; }
        public abstract int NumStepsCleanup { get; }
        public abstract int NumStepsUninstall { get; }
        public abstract bool IsRebootNeeded { get; }
        public abstract bool IsReConnect { get; set; }
        public abstract bool IsWirelessReConfig { get; set; }
        public abstract bool IsHWFirst { get; set; }
        public abstract string PrintDriverModelName { get; }
        public abstract string USBPortName { get; set; }
        public abstract DeviceConnectionType CurrentConnection { get; set; }
        public abstract DeviceQueryData DeviceData { get; }
        public abstract string PrinterFriendlyName { get; set; }

        public abstract event EventHandler StatusEvent;

        public abstract ReturnStatusType PrepareToInstall();
        public abstract ReturnStatusType Install(Installer_NetworkPrinterPort printerPort, bool criticalInstall);
        public abstract ReturnStatusType PostInstall();
        public abstract ReturnStatusType Cleanup();
        public abstract ReturnStatusType Uninstall();
        public abstract ReturnStatusType UninstallUSBSOWPrinter(string printDriverModelName, string portName);
        public abstract ReturnStatusType UninstallPrintQueues(string printDriverModelName);

        protected bool ShouldActionBeProcessed(PDUEngineActionItem action)
        {
            // Only a toolbar-dependent action is skipped, and only while IncludeToolbar is false;
            // once the check sets the flag, such actions are processed.
            if (action.DependsOnIncludeToolbar && !IncludeToolbar)
            {
                m_logger.LogInfo("Toolbar not included, skipping action: " + action);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds the PDU's uninstall actions to its cleanup actions, once for each PDU, so that
        /// Cleanup undoes a PDU that was started.
        /// </summary>
        protected void AddUninstallActionsForCleanup(InstallablePDU pdu)
        {
            // HashSet.Add answers false for a PDU already seen, making later calls no-ops; a PDU
            // without uninstall actions is not recorded. Example: 2 cleanup and 3 uninstall
            // actions give 5 cleanup actions after the first call and still 5 after a second.
            if (pdu.UninstallActions == null || !m_pdusWithCleanupActions.Add(pdu))
            {
                return;
            }
            m_logger.LogInfo("Adding uninstall actions to cleanup for PDU: " + pdu.PDUName);
            // A PDU configured without cleanup actions gets an empty list so the uninstall actions
            // can be added.
            if (pdu.CleanupActions == null)
            {
                pdu.CleanupActions = new List<PDUEngineActionItem>();
            }
            // The uninstall actions go after any configured cleanup actions and are the same item
            // objects, not copies.
            pdu.CleanupActions.AddRange(pdu.UninstallActions);
        }

        protected bool DependenciesAreMet(InstallablePDU pdu)
        {
            // Every named dependency must be in InstalledPDUs, compared by exact, case-sensitive
            // name; the first missing one is logged and ends the check, and a PDU with no
            // dependencies passes.
            foreach (string dependency in pdu.DependsOnPDUs)
            {
                if (!InstalledPDUs.Contains(dependency))
                {
                    m_logger.LogInfo("PDU " + pdu.PDUName + " not installed: it depends on " + dependency + ", which is not installed.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A Test action reports the status it names.
        /// </summary>
        protected ReturnStatusType HandleTestAction(ReturnStatusType testCommand)
        {
            // The configured status is returned as is: a TestCommand of FinishedFailWarning makes
            // the action report FinishedFailWarning.
            m_logger.LogInfo("Returning: " + testCommand);
            return testCommand;
        }

        protected ReturnStatusType HandleServiceAction(string serviceName, ServiceCommandType serviceCommand)
        {
            m_logger.LogInfo("Entry.  " + serviceCommand + " service: " + serviceName);
            // Start calls StartService; any other command, which is Stop, calls StopService.
            bool succeeded = serviceCommand == ServiceCommandType.Start
                                 ? m_serviceManipulator.StartService(serviceName)
                                 : m_serviceManipulator.StopService(serviceName);
            // A false from the service tool always becomes FinishedFailError, never a warning.
            ReturnStatusType retEnum = succeeded ? ReturnStatusType.FinishedSuccess : ReturnStatusType.FinishedFailError;
            m_logger.LogInfo("Returning: " + retEnum);
            return retEnum;
        }
    }
}
