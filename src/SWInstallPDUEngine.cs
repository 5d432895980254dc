/*
 * Runs the software-install side of an installer. Each phase method walks this engine's PDUList
 * (prepare, install, post-install, cleanup, uninstall) and hands each configured action to
 * ProcessAction. ProcessAction picks a handler by action type: it runs msiexec or another process,
 * copies or deletes files, writes or removes an ARP registry entry, or creates or deletes a
 * shortcut. Each handler returns a ReturnStatusType, and each phase folds these into one result: a
 * critical PDU can stop a phase at FinishedFailError, while other failures become
 * FinishedFailWarning. ProcessAction fires StatusEvent before and after every action it handles,
 * so a listener can track progress. The state shared across calls is the reboot flag, PrinterPort,
 * and the base-class IncludeToolbar and InstalledPDUs members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.CommonTools.CSI;
using IXVEVO.CommonTypes.CSI;
using IXVEVO.InstallConfig.CSI;

namespace IXVEVO.PDUObjects.CSI
{
    /// <summary>
    /// An InstallPDUEngine that handles software PDUs only. Its printer-specific entry points
    /// UninstallUSBSOWPrinter and UninstallPrintQueues return FinishedFailError and do nothing
    /// else, and PrintDriverModelName always returns null.
    /// </summary>
    public class SWInstallPDUEngine : InstallPDUEngine
    {
        /// <summary>
        /// Collaborators passed to the constructor and kept for the engine's whole life. All file,
        /// registry, process, shortcut, string, error and msiexec work below goes through one of
        /// them. The exceptions are the Environment and Path calls that build folder paths and the
        /// Directory.GetCurrentDirectory calls used only in log lines.
        /// </summary>
        private readonly IRegistryManipulator m_registryManipulator;
        private readonly IFileManipulator m_fileManipulator;
        private readonly IProcessStart m_processStart;
        private readonly IShortcut m_shortcut;
        private readonly IStringLookup m_stringLookup;
        private readonly IMSIExecWrapper m_msiExecWrapper;
        private readonly IInstallData m_installData;
        private readonly ILocalizationInfo m_localizationInfo;
        private readonly IUserErrors m_userErrors;
        private readonly IDeviceQuery m_deviceQuery;
        /// <summary>
        /// Set to true only in HandleMSIExecAction, when the wrapper reports SuccessRebootRequired,
        /// and never set back to false in this class. Once any MSI action in any phase asks for a
        /// reboot, IsRebootNeeded stays true for the rest of the engine's life.
        /// </summary>
        private bool m_isRebootNeeded;

        /// <summary>
        /// The logger, installer config, PDU provider and service manipulator go to the base
        /// constructor; the rest are stored here. m_installerConfig comes from the base class, so
        /// it can be read only after base(...) has run. m_localizationInfo is the same object whose
        /// LCID HandleMSIExecAction later reads for LANG= and for the transform file name.
        /// </summary>
        public SWInstallPDUEngine(ILogger logger, IProcessStart processStart, IFileManipulator fileManipulator, IRegistryManipulator registryManipulator, IInstallerConfig installerConfig, IPDUProvider pduProvider, IShortcut shortcut, IStringLookup stringLookup, IMSIExecWrapper msiExecWrapper, IInstallData installData, ILocalizationInfo localizationInfo, IUserErrors userErrors, IDeviceQuery deviceQuery, IServiceManipulator serviceManipulator)
            : base(logger, installerConfig, pduProvider, serviceManipulator)
        {
            m_registryManipulator = registryManipulator;
            m_processStart = processStart;
            m_fileManipulator = fileManipulator;
            m_shortcut = shortcut;
            m_stringLookup = stringLookup;
            m_msiExecWrapper = msiExecWrapper;
            m_installData = installData;
            m_localizationInfo = localizationInfo;
            m_userErrors = userErrors;
            m_deviceQuery = deviceQuery;

            // Done after base class init because supported languages will be set then.
            m_localizationInfo.SupportedLanguages = m_installerConfig.SupportedLanguages;
        }

        /// <summary>
        /// Read by HandleMSIExecAction when an action asks for a PORT= argument. If it is null, or
        /// its PortName is empty, the argument is left out and the msiexec command still runs.
        /// </summary>
        public override Installer_NetworkPrinterPort PrinterPort { get; set; }

        public override Installer_NetworkPrinter NetworkPrinter { get; set; }

        public override DeviceConnectionType ConnectionType { get; set; }

        /// <summary>
        /// Each NumSteps property recomputes its total on every read by adding up action counts
        /// across all PDUs in PDUList. The total includes unselected PDUs and actions that
        /// ShouldActionBeProcessed will skip, so it can exceed the number of steps reported through
        /// StatusEvent. Example: install lists of 2, 3 and null give NumStepsInstall = 5.
        /// </summary>
        public override int NumStepsPrepareToInstall
        {
            get { return GetPrepareToInstallSteps(); }
        }

        public override int NumStepsInstall
        {
            get { return GetInstallSteps(); }
        }

        public override int NumStepsCleanup
        {
            get { return GetCleanupSteps(); }
        }
        public override int NumStepsUninstall
        {
            get { return GetUninstallSteps(); }
        }

        /// <summary>
        /// Exposes m_isRebootNeeded; see that field for when it becomes true.
        /// </summary>
        public override bool IsRebootNeeded
        {
            get { return m_isRebootNeeded; }
        }

        public override bool IsReConnect { get; set; }
        public override bool IsWirelessReConfig { get; set; }
        public override bool IsHWFirst { get; set; }

        /// <summary>
        /// This engine has no print driver, so the name is always null.
        /// </summary>
        public override string PrintDriverModelName
        {
            get { return null; }
        }

        public override string USBPortName { get; set; }

        public override DeviceConnectionType CurrentConnection { get; set; }


        /// <summary>
        /// Each read logs a line and runs a new query through m_deviceQuery, keyed by
        /// PrinterFriendlyName, so two reads mean two queries. HandleProcessStartAction reads it
        /// once into a local and uses that result for every command-line item.
        /// </summary>
        public override DeviceQueryData DeviceData
        {
            get
            {
                m_logger.LogInfo("Querying device data...");
                return m_deviceQuery.GetDeviceQueryData(PrinterFriendlyName);
            }
        }

        #region Events
        /// <summary>
        /// Raised only through FireStatusEvent, with the engine name as sender. ProcessAction fires
        /// it twice for each action: once with Working before the handler runs and once with the
        /// handler's result.
        /// </summary>
        public override event EventHandler StatusEvent;
        #endregion

        /// <summary>
        /// Runs each PDU's PrepareToInstall actions in list order, whether or not the PDU is
        /// selected. A FinishedFailError in a critical PDU stops the pass and is returned. A
        /// failure in a non-critical PDU is recorded, the pass moves on, and the result ends as
        /// FinishedFailWarning. An exception anywhere in the loop ends the pass with
        /// FinishedFailError.
        /// </summary>
        public override ReturnStatusType PrepareToInstall()
        {
            m_logger.LogInfo("Entry.");
            // A pass with nothing to do, or a null PDUList, reports success.
            ReturnStatusType retEnum = ReturnStatusType.FinishedSuccess;
            // Remembers that some non-critical PDU failed, because a later successful action
            // resets retEnum and the failure would otherwise be lost. Example: non-critical PDU A
            // fails and leaves FinishedFailWarning; PDU B then succeeds and sets FinishedSuccess;
            // this flag turns the final result back into FinishedFailWarning.
            bool nonCriticalFailureObserved = false;
            try
            {

                if (PDUList != null)
                {
                    foreach (InstallablePDU pdu in PDUList)
                    {
                        // A PDU whose action list is null or empty is skipped entirely: no
                        // uninstall actions are registered for cleanup and no status event is
                        // fired for it.
                        if (pdu.PrepareToInstallActions != null)
                        {
                            int numSteps = pdu.PrepareToInstallActions.Count;
                            bool isCritical = pdu.IsCritical;
                            if (numSteps > 0)
                            {
                                //Since we are going to process actions, add an uninstall action for this PDU
                                //  so Cleanup can be proper.
                                AddUninstallActionsForCleanup(pdu);

                                m_logger.LogInfo("Processing PrepareToInstall actions for PDU: " + pdu.PDUName);

                                // One status object per PDU, starting at step 0 of numSteps.
                                // ProcessAction raises CurrentStep and sets the status on the
                                // object it is given before each StatusEvent.
                                var sed = new StatusEventData(StatusEventType.PrepareToInstall, string.Empty,
                                                              ReturnStatusType.Started,
                                                              false, PDUEngineName, pdu.PDUName, 0, 0,
                                                              numSteps);

                                foreach (PDUEngineActionItem action in pdu.PrepareToInstallActions)
                                {
                                    // ShouldActionBeProcessed comes from the base class. An action
                                    // it filters out never reaches ProcessAction, so no step is
                                    // counted or reported for it.
                                    if (ShouldActionBeProcessed(action))
                                    {
                                        // Process this action.
                                        ReturnStatusType actionReturn = ProcessAction(action, sed, pdu.PDUDataPath,
                                                                                      isCritical);

                                        // A non-critical PDU's failure leaves FinishedFailWarning
                                        // here, so the next PDU is judged by its own actions.
                                        if (actionReturn.Equals(ReturnStatusType.FinishedSuccess))
                                        {
                                            retEnum = actionReturn;
                                        }
                                        else if (actionReturn.Equals(ReturnStatusType.FinishedFailError))
                                        {
                                            m_logger.LogInfo("Error detected while processing PrepareToInstall actions for PDU: " + pdu.PDUName);
                                            // The reboot-and-restart user error is recorded only
                                            // for a failed action marked MSIExecShowRebootOnError.
                                            // The error goes through m_userErrors, and the loop
                                            // still breaks out below.
                                            if (action.MSIExecShowRebootOnError)
                                            {
                                                m_logger.LogInfo("Action configured to show Reboot error message.");
                                                m_userErrors.SetError(UserError.SI_POSTINSTALL_REBOOT, "strRebootAndRestart");
                                            }
                                            retEnum = actionReturn;
                                            //We are breaking out of the current PDU action list since we hit an error.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // A skipped action counts as success. This also clears a
                                        // FinishedFailWarning left by an earlier non-critical PDU,
                                        // which is why nonCriticalFailureObserved keeps its own
                                        // record of that failure.
                                        retEnum = ReturnStatusType.FinishedSuccess;
                                    }
                                }
                                m_logger.LogInfo("Done processing PrepareToInstall actions for PDU: " + pdu.PDUName);

                                // Deal with failures in process of actions.
                                if (retEnum.Equals(ReturnStatusType.FinishedFailError))
                                {
                                    // Report failure immediate for Critical PDUs.
                                    if (pdu.IsCritical)
                                    {
                                        // Breaking here skips every remaining PDU in the list.
                                        // Those PDUs run no PrepareToInstall actions and get no
                                        // uninstall actions registered for cleanup.
                                        m_logger.LogInfo("Error encountered processing Prepare-to-Install action in Critical PDU.");
                                        m_logger.LogInfo("FailError being returned immediately.");
                                        break;
                                    }
                                    
                                    m_logger.LogInfo("Error encountered processing Prepare-to-Install action in Non-Critical PDU.");
                                    m_logger.LogInfo("FailWarning will being returned after other actions have finished.");
                                    nonCriticalFailureObserved = true;
                                    retEnum = ReturnStatusType.FinishedFailWarning;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A null PDUList is not an error; the method returns FinishedSuccess.
                    m_logger.LogWarning("PDUList for this engine is empty.  Nothing to do.");
                }
            }
            catch (Exception e)
            {
                m_logger.LogError("Exception caught during 'PrepareToInstall' for engine = " + PDUEngineName + ":  " + e.Message);
                // Any exception ends the pass with FinishedFailError, including one from a
                // handler, from the base-class helpers, or from a failed element cast. The check
                // below keeps that value even when a non-critical failure was seen earlier.
                retEnum = ReturnStatusType.FinishedFailError;
            }

            // A non-critical failure anywhere in the pass makes the result FinishedFailWarning,
            // unless a critical break or a caught exception left FinishedFailError.
            if (nonCriticalFailureObserved && !retEnum.Equals(ReturnStatusType.FinishedFailError))
                retEnum = ReturnStatusType.FinishedFailWarning;

            m_logger.LogInfo("Returning: " + retEnum);
            return retEnum;
        }

        /// <summary>
        /// Runs the Install actions of the selected PDUs whose IsCritical equals criticalInstall. A
        /// caller runs critical PDUs with true and the rest with false, so each call handles a
        /// single criticality. A PDU whose dependencies are not met is skipped without recording
        /// any failure.
        /// </summary>
        public override ReturnStatusType Install(Installer_NetworkPrinterPort printerPort, bool criticalInstall)
        {
            m_logger.LogInfo("Entry.  criticalInstall = " + criticalInstall);
            ReturnStatusType retEnum = ReturnStatusType.FinishedSuccess;
            bool nonCriticalFailureObserved = false;
            try
            {

                if (PDUList != null)
                {
                    // The foreach casts each element to SWInstallPDU. An element of another type
                    // throws InvalidCastException, and the catch below turns that into
                    // FinishedFailError.
                    foreach (SWInstallPDU pdu in PDUList)
                    {
                        //only perform action if the PDU is selected
                        if (pdu.IsSelected)
                        {
                            //Only execute if this PDU matches the criticalInstall flag,
                            //so critical PDUs will get executed first, then the non-critical
                            if (pdu.IsCritical.Equals(criticalInstall))
                            {
                                if (pdu.InstallActions != null)
                                {
                                    int numSteps = pdu.InstallActions.Count;
                                    if (numSteps > 0)
                                    {
                                        //Confirm the dependencies have been met and needed PDUs installed
                                        if (DependenciesAreMet(pdu))
                                        {
                                            //Since we are going to process actions, add an uninstall action for this PDU
                                            //  so Cleanup can be proper.
                                            AddUninstallActionsForCleanup(pdu);

                                            m_logger.LogInfo("Processing Install actions for PDU: " + pdu.PDUName);

                                            var sed = new StatusEventData(StatusEventType.Install, string.Empty,
                                                                          ReturnStatusType.Started,
                                                                          false, PDUEngineName, pdu.PDUName, 0, 0,
                                                                          numSteps);

                                            // The install actions are actually executed below.
                                            retEnum = ProcessInstallActions(pdu.InstallActions, sed, pdu.PDUDataPath, pdu.IsCritical);

                                            // ProcessInstallActions returns only FinishedSuccess
                                            // or FinishedFailError, so the else branch means
                                            // success. Within one call every PDU has the same
                                            // criticality. A critical pass therefore never sets
                                            // nonCriticalFailureObserved, and a critical failure
                                            // reaches the caller as FinishedFailError.
                                            if (retEnum.Equals(ReturnStatusType.FinishedFailError))
                                            {
                                                // Report failure immediate for Critical PDUs.
                                                if (pdu.IsCritical) 
                                                {
                                                    m_logger.LogInfo("Error encountered processing install action in Critical PDU.");
                                                    m_logger.LogInfo("FailError being returned immediately.");
                                                    break;
                                                }

                                                m_logger.LogInfo("Error encountered processing install action in Non-Critical PDU.");
                                                nonCriticalFailureObserved = true;
                                            }
                                            else //Pdu was successfully installed
                                            {
                                                // A PDU is recorded only when its install actions
                                                // succeed, which includes the case where
                                                // ShouldActionBeProcessed filtered out every action
                                                // and nothing ran. A PDU skipped for unmet
                                                // dependencies or an empty action list is never
                                                // added.
                                                InstalledPDUs.Add(pdu.PDUName);
                                            }

                                            m_logger.LogInfo("Done processing Install actions for PDU: " + pdu.PDUName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    m_logger.LogWarning("PDUList for this engine is empty.  Nothing to do.");
                }
            }
            catch (Exception e)
            {
                m_logger.LogError("Exception caught during 'Install' for engine = " + PDUEngineName + ":  " + e.Message);
                retEnum = ReturnStatusType.FinishedFailError;
            }

            // In a non-critical pass this turns any per-PDU failure into FinishedFailWarning. It
            // applies even when the last PDU succeeded or an exception later set
            // FinishedFailError. Example: non-critical A fails and B succeeds; retEnum is
            // FinishedSuccess from B, then becomes FinishedFailWarning here.
            if (nonCriticalFailureObserved)
                retEnum = ReturnStatusType.FinishedFailWarning;

            m_logger.LogInfo("Returning (criticalInstall = "+criticalInstall+"): " + retEnum);
            return retEnum;
        }

        /// <summary>
        /// Runs the PostInstall actions of every selected PDU, critical or not, and never stops
        /// early. Each action has its own try/catch, so a failing or throwing action is logged and
        /// the next one still runs. When the loop completes, the result is either FinishedSuccess
        /// or FinishedFailWarning.
        /// </summary>
        public override ReturnStatusType PostInstall()
        {
            m_logger.LogInfo("Entry.");
            var retEnum = ReturnStatusType.FinishedSuccess;
            bool nonCriticalFailureObserved = false;
            if (PDUList != null)
            {
                foreach (SWInstallPDU pdu in PDUList)
                {
                    // only perform action if the PDU is selected
                    if (pdu.IsSelected)
                    {
                        if (pdu.PostInstallActions != null)
                        {
                            if (pdu.PostInstallActions.Count > 0)
                            {
                                m_logger.LogInfo("Processing PostInstall actions for PDU: " + pdu.PDUName);

                                var sed = new StatusEventData(StatusEventType.PostInstall, string.Empty,
                                                              ReturnStatusType.Started,
                                                              false, PDUEngineName, pdu.PDUName, 0, 0,
                                                              pdu.PostInstallActions.Count);

                                // The actions are performed in ProcessAction();
                                foreach (PDUEngineActionItem action in pdu.PostInstallActions)
                                {
                                    try
                                    {
                                        if (ShouldActionBeProcessed(action))
                                        {
                                            // The last argument is false, so MSI actions run here
                                            // never get the retry that ProcessInstallActions
                                            // enables for critical PDUs.
                                            retEnum = ProcessAction(action, sed, pdu.PDUDataPath, false);
                                            if (!retEnum.Equals(ReturnStatusType.FinishedSuccess))
                                            {
                                                m_logger.LogInfo("Non-success observed processing post install action:  " + action.ActionType + ", returned: " + retEnum);
                                                //We need to keep going if an error is returned here.
                                                nonCriticalFailureObserved = true;
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        m_logger.LogError("Exception caught during 'PostInstall' for engine = " + PDUEngineName + ":  " + e.Message);
                                        // An exception inside one action stays here: it is logged,
                                        // the phase is marked as failed, and the next action still
                                        // runs.
                                        retEnum = ReturnStatusType.FinishedFailError;
                                        //Since we hit an error, set the flag for us to return the proper enum to the main app.
                                        nonCriticalFailureObserved = true;
                                    }
                                }
                                m_logger.LogInfo("Done processing PostInstall actions for PDU: " + pdu.PDUName);
                            }
                        }
                    }
                }
            }
            else
            {
                m_logger.LogWarning("PDUList for this engine is empty in PostInstall.  Nothing to do.");
            }

            if (nonCriticalFailureObserved)
                retEnum = ReturnStatusType.FinishedFailWarning;

            m_logger.LogInfo("Returning: " + retEnum);
            return retEnum;
        }

        /// <summary>
        /// Runs every CleanupActions entry of every PDU, in the order PDUList already holds, with
        /// no IsSelected or ShouldActionBeProcessed check. A failed action is logged, the loop
        /// keeps going, and the result becomes FinishedFailWarning. An exception that escapes the
        /// loop gives FinishedFailError, but even that becomes FinishedFailWarning if a failure was
        /// seen before it.
        /// </summary>
        public override ReturnStatusType Cleanup()
        {
            m_logger.LogInfo("Entry.");
            var retEnum = ReturnStatusType.FinishedSuccess;
            bool nonCriticalFailureObserved = false;

            try
            {
                if (PDUList != null)
                {
                    //The PDUList, called SWInstallPDUList, will already be sorted based on the cleanup sorting.
                    foreach (SWInstallPDU pdu in PDUList)
                    {
                        if (pdu.CleanupActions != null)
                        {
                            int numSteps = pdu.CleanupActions.Count;
                            if (numSteps > 0)
                            {
                                m_logger.LogInfo("Processing Cleanup actions for PDU: " + pdu.PDUName);

                                var sed = new StatusEventData(StatusEventType.CleanUp, string.Empty,
                                                              ReturnStatusType.Started,
                                                              false, PDUEngineName, pdu.PDUName, 0, 0,
                                                              numSteps);

                                foreach (PDUEngineActionItem action in pdu.CleanupActions)
                                {
                                    //The actions are performed in ProcessAction();
                                    retEnum = ProcessAction(action, sed, pdu.PDUDataPath, false);

                                    if (!retEnum.Equals(ReturnStatusType.FinishedSuccess))
                                    {
                                        m_logger.LogInfo("Non-success observed processing cleanup action:  " + action.ActionType + ", returned: " + retEnum);
                                        //We need to keep going if an error is returned here.
                                        nonCriticalFailureObserved = true;
                                    }
                                }
                                m_logger.LogInfo("Done processing Cleanup actions for PDU: " + pdu.PDUName);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logger.LogError("Exception caught during 'Cleanup' for engine = " + PDUEngineName + ":  " + e.Message);
                retEnum = ReturnStatusType.FinishedFailError;
            }

            if (nonCriticalFailureObserved)
                retEnum = ReturnStatusType.FinishedFailWarning;

            m_logger.LogInfo("Returning: " + retEnum);
            return retEnum;
        }

        /// <summary>
        /// Works like Cleanup but over UninstallActions: every action of every PDU runs, and
        /// failures are logged and become FinishedFailWarning. After the loop it tries to remove
        /// the product's Start menu folders, and it does this even after an exception.
        /// </summary>
        public override ReturnStatusType Uninstall()
        {
            m_logger.LogInfo("Entry.");
            var retEnum = ReturnStatusType.FinishedSuccess;
            bool nonCriticalFailureObserved = false;

            try
            {
                if (PDUList != null)
                {
                    //The PDUList, called SWInstallPDUList, will already be sorted based on the uninstall sorting.
                    //so iterate through the list in order
                    foreach (SWInstallPDU pdu in PDUList)
                    {
                        if (pdu.UninstallActions != null)
                        {
                            int numSteps = pdu.UninstallActions.Count;
                            if (numSteps > 0)
                            {
                                m_logger.LogInfo("Processing Uninstall actions for PDU: " + pdu.PDUName);

                            var sed = new StatusEventData(StatusEventType.UnInstall, string.Empty,
                                                          ReturnStatusType.Started,
                                                          false, PDUEngineName, pdu.PDUName, 0, 0,
                                                          numSteps);

                            // retEnum keeps only the most recent action's result. An earlier
                            // failure reaches the caller through nonCriticalFailureObserved, not
                            // through retEnum.
                            foreach (PDUEngineActionItem action in pdu.UninstallActions)
                            {
                                //The actions are performed in ProcessAction();
                                retEnum = ProcessAction(action, sed, pdu.PDUDataPath, false);

                                if (!retEnum.Equals(ReturnStatusType.FinishedSuccess))
                                {
                                    m_logger.LogInfo("Non-success observed processing uninstall action:  " + action.ActionType + ", returned: " + retEnum);
                                    //We need to keep going if an error is returned here.
                                    nonCriticalFailureObserved = true;
                                }
                            }

                            m_logger.LogInfo("Done processing Uninstall actions for PDU: " + pdu.PDUName);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logger.LogError("Exception caught during 'Uninstall' for engine = " + PDUEngineName + ":  " + e.Message);
                retEnum = ReturnStatusType.FinishedFailError;
            }

            // This is the same parent folder path that CreateShortcutFolderPath returns for
            // UserPrograms. UserAllPrograms shortcuts sit one level deeper, under
            // ProgramGroupTitle.
            var programGroupPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "IXVEVO");
            m_logger.LogInfo("Deleting IXVEVO programs entries if folders are empty");
            // The product group folder is removed first, and its parent "IXVEVO" folder is tried
            // only if that removal reported success. The parent can only be empty once its child
            // is gone.
            if (m_fileManipulator.DeleteDirIfEmpty(Path.Combine(programGroupPath, m_installerConfig.ProductInfo.ProgramGroupTitle)))
            {
                m_logger.LogInfo("Deleting " + programGroupPath);
                m_fileManipulator.DeleteDirIfEmpty(programGroupPath);
            }

            if (nonCriticalFailureObserved)
                retEnum = ReturnStatusType.FinishedFailWarning;

            m_logger.LogInfo("Returning: " + retEnum);
            return retEnum;
        }

        /// <summary>
        /// This engine does not support the operation: it returns FinishedFailError and does
        /// nothing else.
        /// </summary>
        public override ReturnStatusType UninstallUSBSOWPrinter(string printDriverModelName, string portName)
        {
            m_logger.LogInfo("UninstallUSBSOWPrinter not supported in SWInstallEngine. Returning FinishedFailError");
            return ReturnStatusType.FinishedFailError;
        }

        /// <summary>
        /// This engine does not support the operation: it returns FinishedFailError and does
        /// nothing else.
        /// </summary>
        public override ReturnStatusType UninstallPrintQueues(string printDriverModelName)
        {
            m_logger.LogInfo("UninstallPrintQueues not supported in SWInstallEngine. Returning FinishedFailError");
            return ReturnStatusType.FinishedFailError;
        }

        #region Properties
        /// <summary>
        /// The key for every device query made through DeviceData; the caller sets it.
        /// </summary>
        public override string PrinterFriendlyName { get; set; }
        #endregion

        #region Internal methods
        /// <summary>
        /// Adds up PrepareToInstallActions counts over every PDU and skips null lists; a null
        /// PDUList gives 0.
        /// </summary>
        private int GetPrepareToInstallSteps()
        {
            int steps = 0;
            if (PDUList != null)
            {
                foreach (InstallablePDU pdu in PDUList)
                {
                    if (pdu.PrepareToInstallActions != null)
                    {
                        steps += pdu.PrepareToInstallActions.Count;
                    }
                }
            }
            return steps;
        }

        /// <summary>
        /// Counts the install actions of all PDUs. Each Install call runs only the selected PDUs of
        /// one criticality, so a single call can report fewer steps than this total.
        /// </summary>
        private int GetInstallSteps()
        {
            int steps = 0;
            if (PDUList != null)
            {
                foreach (InstallablePDU pdu in PDUList)
                {
                    if (pdu.InstallActions != null)
                    {
                        steps += pdu.InstallActions.Count;
                    }
                }
            }
            return steps;
        }

        private int GetCleanupSteps()
        {
            int steps = 0;
            if (PDUList != null)
            {
                foreach (InstallablePDU pdu in PDUList)
                {
                    if (pdu.CleanupActions != null)
                    {
                        steps += pdu.CleanupActions.Count;
                    }
                }
            }
            return steps;
        }

        private int GetUninstallSteps()
        {
            int steps = 0;
            if (PDUList != null)
            {
                foreach (InstallablePDU pdu in PDUList)
                {
                    if (pdu.UninstallActions != null)
                    {
                        steps += pdu.UninstallActions.Count;
                    }
                }
            }
            return steps;
        }

        /// <summary>
        /// Runs one PDU's install actions in order and stops at the first one that does not return
        /// FinishedSuccess, reporting FinishedFailError whatever that action returned. A filtered
        /// action leaves the result unchanged, so a list where nothing runs returns
        /// FinishedSuccess. Example: A returns success, B returns FinishedFailWarning; C never
        /// runs, and the result is FinishedFailError.
        /// </summary>
        private ReturnStatusType ProcessInstallActions(List<PDUEngineActionItem> installActions, StatusEventData sed, string pduDataPath, bool isCriticalPDU)
        {
            ReturnStatusType passFailEnum = ReturnStatusType.FinishedSuccess;

            //Certain MSIExec commands are non-optional components for critical PDUs, especially MSIExec_TestComponents.
            //If these fail, a reboot often addresses.  Therefore, this setting will alert the 
            //MSIExecWrapper to attempt on cleanup, then retry, under some repeatable conditions.
            //This is not configurable through the installerConfig, since the PDUEngine makes this determination.
            var retryMsiOn1638Error = isCriticalPDU;

            //Iterate through all InstallAction entries and process based on their type
            foreach (PDUEngineActionItem action in installActions)
            {
                if (ShouldActionBeProcessed(action))
                {
                    //The actions are performed in ProcessAction();
                    //Pass in the isCriticalPDU so we only retry MSIExec on-1638 for critical PDUs.
                    ReturnStatusType actionReturn = ProcessAction(action, sed, pduDataPath, retryMsiOn1638Error);

                    if (actionReturn.Equals(ReturnStatusType.FinishedSuccess))
                    {
                        passFailEnum = actionReturn;
                    }
                    else
                    {
                        m_logger.LogInfo("Error detected while processing Install actions");
                        passFailEnum = ReturnStatusType.FinishedFailError;
                        break;
                    }
                }
            }
            return passFailEnum;
        }

        /// <summary>
        /// Passes one action to its handler according to ActionType and brackets it with two
        /// StatusEvent reports. pduDataPath goes to the msiexec, process-start and toolbar-check
        /// handlers as their path argument. retryMsiOn1638Error is used only by MSIExec actions.
        /// When sed is null, no events fire, but the action still runs.
        /// </summary>
        private ReturnStatusType ProcessAction(PDUEngineActionItem action, StatusEventData sed, string pduDataPath, bool retryMsiOn1638Error)
        {
            //it will be useful to inform about steps at a high level now even though they may be dilineated by command later
            //(e.g. ProcessStart may actually start up two or more processes
            if (sed != null)
            {
                sed.CurrentStep += 1;                           // Doing one step now.
                sed.Text = action.ToString();    // Status shows the broke-down action.
                sed.CurrentStatus = ReturnStatusType.Working;   // Currently we are 'working' with this install issue.
                FireStatusEvent(PDUEngineName, sed);            // Report status each phase.
            }

            //Process the action based on the type of enum specified in XML
            ReturnStatusType actionStatus;
            switch (action.ActionType)
            {
                case PDUEngineActionType.MSIExec:
                    m_logger.LogInfo("MSIExec action received.");
                    // The action's MSI flags decide which of LANG=, PORT= and TRANSFORMS= are
                    // appended to the command; see HandleMSIExecAction.
                    actionStatus = HandleMSIExecAction(pduDataPath, action.MSIExecCommand, action.MSIExecAppendLangParam, action.MSIExecTestReturnErrorCodeValue, action.MSIExecAppendPortParam, action.MSIExecAppendTransformParam, retryMsiOn1638Error);
                    break;
                case PDUEngineActionType.ProcessStart:
                    m_logger.LogInfo("ProcessStart action received.");
                    // The device-query items and the fail arguments let the process arguments be
                    // built from live device data; see HandleProcessStartAction.
                    actionStatus = HandleProcessStartAction(pduDataPath, action.ProcessStartCommand, action.ProcessStartArguments, action.ProcessStartWaitForReturn, action.ProcessStartCheckReturn, action.ProcessStartExpectedReturn, action.ProcessStartPassInstallData, action.DevQueryCommandLineItems, action.ProcessStartDevQueryFailArgs);
                    break;
                case PDUEngineActionType.Test:
                    m_logger.LogInfo("Test action received.");
                    actionStatus = HandleTestAction(action.TestCommand);
                    break;
                case PDUEngineActionType.CopyFiles:
                    m_logger.LogInfo("CopyFiles action received.");
                    actionStatus = HandleCopyFilesAction(action.CopyFilesSourceDir, action.CopyFilesToDir, action.CopyFilesInclude, action.CopyFilesSourceFile, action.CopyFilesToFile);
                    break;
                case PDUEngineActionType.DeleteFiles:
                    m_logger.LogInfo("DeleteFiles action received.");
                    actionStatus = HandleDeleteFilesAction(action.DeleteFilesDir, action.DeleteFilesFile);
                    break;
                case PDUEngineActionType.CreateARP:
                    m_logger.LogInfo("CreateARP action received.");
                    actionStatus = HandleCreateARPAction(action.ARPKey, action.ARPPublisher, action.ARPDisplayName);
                    break;
                case PDUEngineActionType.DeleteARP:
                    m_logger.LogInfo("DeleteARP action received.");
                    actionStatus = HandleDeleteARPAction(action.ARPKey);
                    break;
                case PDUEngineActionType.CreateShortcut:
                    m_logger.LogInfo("CreateShortcut action received.");
                    actionStatus = HandleCreateShortcutAction(action.ShortcutName, action.ShortcutLocName, action.ShortcutDestination, action.ShortcutExecutuable, action.ShortcutExecutuableParams, action.ShortcutHoverDescription, action.ShortcutLocHoverDescription);
                    break;
                case PDUEngineActionType.DeleteShortcut:
                    m_logger.LogInfo("DeleteShortcut action received.");
                    actionStatus = HandleDeleteShortcutAction(action.ShortcutName, action.ShortcutLocName, action.ShortcutDestination);
                    break;
                case PDUEngineActionType.InstallToolbarCheck:
                    m_logger.LogInfo("HandleInstallToolbarCheck action received.");
                    actionStatus = HandleInstallToolbarCheckAction(pduDataPath, action.InstallToolbarCheckCommand,
                                                                   action.InstallToolbarCheckArguments);
                    break;
                case PDUEngineActionType.Service:
                    m_logger.LogInfo("Service action received.");
                    actionStatus = HandleServiceAction(action.ServiceName, action.ServiceCommand);
                    break;
                case PDUEngineActionType.DeviceQuery:
                    m_logger.LogInfo("DeviceQuery action received.");
                    // A DeviceQuery action does no work here and always reports success.
                    actionStatus = HandleDeviceQueryAction();
                    break;
                default:
                    // An action type with no case here fails. During Install that also stops the
                    // rest of the PDU's actions.
                    actionStatus = ReturnStatusType.FinishedFailError;
                    m_logger.LogInfo("Unsupported ActionType (For this Engine): " + action.ActionType);
                    m_logger.LogInfo("  Returning an Error.");
                    break;
            }

            // Reporting after the handler lets listeners see the action's final status on the same
            // step number. CurrentStep is not raised a second time.
            if (sed != null)
            {
                sed.CurrentStatus = actionStatus;                       // The pass/fail of this action.
                FireStatusEvent(PDUEngineName, sed);                    // Report status each phase.
            }
            return actionStatus;
        }

        /// <summary>
        /// Removes a shortcut and never fails the phase: missing input, an empty folder path and a
        /// failed delete all log a warning and return FinishedSuccess. The link file name is the
        /// localized name when shortcutLocName resolves, otherwise shortcutName, with ".lnk" added.
        /// The folder and levelsToSort both come from shortcutDestination.
        /// </summary>
        private ReturnStatusType HandleDeleteShortcutAction(string shortcutName, string shortcutLocName,ShortcutDestinationType shortcutDestination)
        {
            m_logger.LogInfo("HandleDeleteShortcutAction for: " + shortcutName);

            //Validate argument(s)
            if (string.IsNullOrEmpty(shortcutName))
            {
                m_logger.LogWarning("shortcutName null or empty.");
                return ReturnStatusType.FinishedSuccess;
            }
            if (shortcutDestination.IsNull())
            {
                m_logger.LogWarning("shortcutDestination is null."); 
                return ReturnStatusType.FinishedSuccess;
            }

            //( shortcutName may be overwritten if we get a localized name).
            string linkName;
            // Look for the localized string - if not found, use the shortcutName in the XML.
            string shortcutNameLocalized = m_stringLookup.GetString(shortcutLocName);

            if (!string.IsNullOrEmpty(shortcutNameLocalized))
            {
                linkName = shortcutNameLocalized;
                m_logger.LogInfo("Using localized string for shortcut name: " + linkName);
            }
            else
            {
                m_logger.LogWarning("Unable to retrieve a localized string for " + shortcutLocName + ", so using shortcutName: " + shortcutName);
                linkName = shortcutName;
            }
            // Example: a lookup that returns "Printer Help" gives "Printer Help.lnk"; an empty
            // lookup with shortcutName "Help" gives "Help.lnk". Both shortcut handlers build the
            // name the same way, so the same action values produce the same file name.
            linkName = linkName + ".lnk";

            //Figure out the FolderPath based on shortcutDestination
            string folderPath = CreateShortcutFolderPath(shortcutDestination);
            // CreateShortcutFolderPath returns an empty string for an unknown destination, a
            // missing ProgramGroupTitle, or an exception, and each of these is treated as nothing
            // to delete.
            if (string.IsNullOrEmpty(folderPath))
            {
                m_logger.LogWarning("Create shortcut failed: folderPath was null or empty");
                return ReturnStatusType.FinishedSuccess;
            }

            // The level tells DeleteShortcut how many folders under the target belong to this
            // product. 2 covers IXVEVO\ProgramGroupTitle and 1 covers IXVEVO.
            var levelsToSort = DetermineFolderLevel(shortcutDestination);

            //Call into the Shortcut object to handle the deletion
            if (m_shortcut.DeleteShortcut(folderPath, linkName, levelsToSort))
            {
                m_logger.LogInfo("Successfully deleted shortcut: FolderPath = " + folderPath + ", LinkName = "
                                 + linkName);
                return ReturnStatusType.FinishedSuccess;
            }

            m_logger.LogWarning("Delete shortcut failed: FolderPath = " + folderPath + ", LinkName = " + linkName);
            return ReturnStatusType.FinishedSuccess; //Don't fail the Install, just warn
        }

        /// <summary>
        /// Creates a shortcut in the folder chosen by shortcutDestination. Like the delete handler,
        /// it always returns FinishedSuccess. Invalid input, a "nop" executable, an empty folder
        /// path and a failed create are all logged and passed over, so a shortcut problem never
        /// stops a phase.
        /// </summary>
        private ReturnStatusType HandleCreateShortcutAction(string shortcutName, string shortcutLocName, ShortcutDestinationType shortcutDestination, string shortcutExecutuable, string shortcutExecutuableParams, string shortcutHoverDescription, string shortcutLocHoverDescription)
        {
            m_logger.LogInfo("HandleCreateShortcutAction for: " + shortcutName);

            //validate our args...
            if (string.IsNullOrEmpty(shortcutName))
            {
                m_logger.LogWarning("shortcutName null or empty.");
                return ReturnStatusType.FinishedSuccess;
            }
            if (shortcutDestination.IsNull())
            {
                m_logger.LogWarning("shortcutDestination is null.");
                return ReturnStatusType.FinishedSuccess;
            }
            if (string.IsNullOrEmpty(shortcutExecutuable))
            {
                m_logger.LogWarning("shortcutExecutuable null or empty.");
                return ReturnStatusType.FinishedSuccess;
            }
            // "nop" in any letter case marks an action that should do nothing. It is checked after
            // the empty check, so an empty executable is logged as missing rather than as a no-op.
            if (shortcutExecutuable.Equals("nop", StringComparison.OrdinalIgnoreCase))
            {
                m_logger.LogInfo("NOP CreateShortcut received.  No action taken.");
                return ReturnStatusType.FinishedSuccess;
            }

            //Figure out LinkName, use shortcutName, and if possible, the localized version
            //(shortcutName may be overwritten if we get a localized name.
            string linkName;
            // Look for the localized string - if not found, use the shortcutName in the XML.
            string shortcutNameLocalized = m_stringLookup.GetString(shortcutLocName);

            if (!string.IsNullOrEmpty(shortcutNameLocalized))
            {
                linkName = shortcutNameLocalized;
                m_logger.LogInfo("Found " + shortcutLocName + ". Using localized string for shortcut name: " + linkName);
            }
            else
            {
                m_logger.LogWarning("Unable to retrieve a localized string for " + shortcutLocName + ", so using shortcutName: " + shortcutName);
                linkName = shortcutName;
            }

            // Look for the localized string - if not found, use the shortcutHoverDescription.
            string shortcutHoverDescriptionLoc = m_stringLookup.GetString(shortcutLocHoverDescription);
            // The hover text falls back in three steps: the localized string for
            // shortcutLocHoverDescription, then the literal shortcutHoverDescription, then an
            // empty string. A missing description never stops the shortcut from being created.
            string hoverDescription;

            if (!string.IsNullOrEmpty(shortcutHoverDescriptionLoc))
            {
                hoverDescription = shortcutHoverDescriptionLoc;
                m_logger.LogInfo("Using localized string for shortcut hover description: " + hoverDescription);
            }
            else if (!string.IsNullOrEmpty(shortcutHoverDescription))
            {
                hoverDescription = shortcutHoverDescription;
                m_logger.LogWarning("Unable to retrieve a localized string for " + shortcutLocHoverDescription + ", so using shortcutHoverDescription: " + shortcutHoverDescription);
            }
            else
            {
                hoverDescription = string.Empty;
                m_logger.LogWarning("No HoverDescription provided for shortcut: " + shortcutName);
            }

            // ".lnk" is added after the name is chosen, so both the localized strings and
            // shortcutName hold the bare name and the extension is added exactly once.
            linkName = linkName + ".lnk";

            //Figure out the FolderPath based on shortcutDestination
            string folderPath = CreateShortcutFolderPath(shortcutDestination);

            if (string.IsNullOrEmpty(folderPath))
            {
                m_logger.LogWarning("Create shortcut failed: folderPath was null or empty");
                return ReturnStatusType.FinishedSuccess;
            }

            //Call into the Shortcut object to handle the creation
            if (m_shortcut.CreateShortcut(folderPath, linkName, shortcutExecutuable, shortcutExecutuableParams, hoverDescription))
            {
                m_logger.LogInfo("Successfully created shortcut: FolderPath = " + folderPath + ", LinkName = "
                                 + linkName + ", Exe = " + shortcutExecutuable);
                return ReturnStatusType.FinishedSuccess;
            }

            m_logger.LogWarning("Create shortcut failed: FolderPath = " + folderPath + ", LinkName = " + linkName + ", Exe = "+shortcutExecutuable);
            //Notify of the error, but don't fail.  This is common if the upgrade was released for windows7 and the upgrade
            //was installed on windows XP.
            return ReturnStatusType.FinishedSuccess;
        }

        /// <summary>
        /// Removes an ARP entry through the registry manipulator. An empty arpKey falls back to the
        /// InstanceID wrapped in braces; for example, InstanceID "ABC-1" gives "{ABC-1}". If
        /// InstanceID is also empty, the action fails with FinishedFailError.
        /// </summary>
        private ReturnStatusType HandleDeleteARPAction(string arpKey)
        {
            m_logger.LogInfo("ARPKey: " + arpKey);

            ReturnStatusType retEnum;
            string arpKeyToUse;

            if (!string.IsNullOrEmpty(arpKey))
            {
                arpKeyToUse = arpKey;
            }
            else
            {
                if (string.IsNullOrEmpty(m_installerConfig.ProductInfo.InstanceID))
                {
                    m_logger.LogError("InstanceID not specified in InstallerConfig, cannot DeleteARP");
                    retEnum = ReturnStatusType.FinishedFailError;
                    return retEnum;
                }
                arpKeyToUse = "{" + m_installerConfig.ProductInfo.InstanceID + "}";
                m_logger.LogInfo("Key using default: " + arpKeyToUse);
            }

            // A default key is always wrapped in braces, so only an explicit arpKey of "nop" can
            // reach the no-op branch.
            if (arpKeyToUse.Equals("nop", StringComparison.OrdinalIgnoreCase))
            {
                m_logger.LogInfo("NOP DeleteARP Key received.  No action taken.");
                retEnum = ReturnStatusType.FinishedSuccess;
            }
            else
            {
                retEnum = m_registryManipulator.DeleteARP(arpKeyToUse);

                //Since DeleteARP may be called by preinstall, we can't fail if the key doesn't exist.
                if (retEnum.Equals(ReturnStatusType.FinishedFailWarning))
                {
                    // Only FinishedFailWarning is turned into success here; FinishedFailError and
                    // any other value from DeleteARP are returned unchanged.
                    retEnum = ReturnStatusType.FinishedSuccess;
                }
            }
            m_logger.LogInfo("Returning: " + retEnum);
            return retEnum;
        }

        /// <summary>
        /// Writes an ARP entry. The key, display name and publisher come from the action when it
        /// gives them and from the installer config otherwise. PreloadExeString and
        /// UninstallArgsString from InstallationInfo are passed along too, and both must be
        /// non-empty or the action fails. Example: empty arpKey and arpDisplayName, InstanceID
        /// "ABC-1" and ProgramGroupTitle "Tools" give key "{ABC-1}" and display name "Tools".
        /// </summary>
        private ReturnStatusType HandleCreateARPAction(string arpKey, string arpPublisher, string arpDisplayName)
        {
            m_logger.LogInfo("ARPKey: " + arpKey);
            m_logger.LogInfo("ARPDisplayName: " + arpDisplayName);
            m_logger.LogInfo("ARPPublisher: " + arpPublisher);

            ReturnStatusType retEnum;
            string arpKeyToUse = "";
            string arpDisplayNameToUse = "";
            string publisherToUse = "";

            if (!string.IsNullOrEmpty(arpKey))
            {
                arpKeyToUse = arpKey;
            }
            else
            {
                if (string.IsNullOrEmpty(m_installerConfig.ProductInfo.InstanceID))
                {
                    m_logger.LogError("InstanceID not specified in InstallerConfig, cannot CreateARP");
                    retEnum = ReturnStatusType.FinishedFailError;
                    return retEnum;
                }
                arpKeyToUse = "{" + m_installerConfig.ProductInfo.InstanceID + "}";
                m_logger.LogInfo("Key using default: " + arpKeyToUse);
            }

            if (arpKeyToUse.Equals("nop", StringComparison.OrdinalIgnoreCase))
            {
                m_logger.LogInfo("NOP CreateARP Key received.  No action taken.");
                retEnum = ReturnStatusType.FinishedSuccess;
            }
            else
            {
                // Both strings are read here but checked only after the display name and publisher
                // are chosen. A missing ProgramGroupTitle therefore returns its own error before
                // these are looked at.
                string setupExeString = m_installerConfig.InstallationInfo.PreloadExeString;
                string uninstallCommandLine = m_installerConfig.InstallationInfo.UninstallArgsString;

                if (!string.IsNullOrEmpty(arpDisplayName))
                {
                    arpDisplayNameToUse = arpDisplayName;
                }
                else
                {
                    // Default if they didn't send the DisplayName
                    if (string.IsNullOrEmpty(m_installerConfig.ProductInfo.ProgramGroupTitle))
                    {
                        m_logger.LogError("ProgramGroupTitle not specified in InstallerConfig, cannot CreateARP");
                        retEnum = ReturnStatusType.FinishedFailError;
                        return retEnum;
                    }
                    arpDisplayNameToUse = m_installerConfig.ProductInfo.ProgramGroupTitle;
                    m_logger.LogInfo("DisplayName using default: " + arpDisplayNameToUse);
                }

                // Publisher can be sent in the xml too.
                // But if it isn't sent, we want to use a default.
                if (!string.IsNullOrEmpty(arpPublisher))
                {
                    publisherToUse = arpPublisher;
                }
                else
                {
                    // Default manufacturer if missing
                    if (m_installerConfig.InstallationInfo.Manufacturer == null ||
                        m_installerConfig.InstallationInfo.Manufacturer.Length == 0)
                    {
                        // A missing Manufacturer only produces a warning; a fixed publisher string
                        // is used and the action continues.
                        m_logger.LogWarning("Manufacturer not specified in InstallerConfig, using Example Devices");
                        publisherToUse = "Example Devices";
                    }
                    else
                    {
                        publisherToUse = m_installerConfig.InstallationInfo.Manufacturer;
                        m_logger.LogInfo("Publisher using default: " + publisherToUse);
                    }
                }

                // CreateARP's result is returned unchanged. When this runs from Install, any value
                // other than FinishedSuccess fails the PDU, because ProcessInstallActions treats
                // every non-success as FinishedFailError.
                if (setupExeString != null && setupExeString.Length > 0 &&
                    uninstallCommandLine != null && uninstallCommandLine.Length > 0)
                {
                    retEnum = m_registryManipulator.CreateARP(arpKeyToUse, arpDisplayNameToUse,
                                                              setupExeString, uninstallCommandLine, publisherToUse);
                }
                else
                {
                    retEnum = ReturnStatusType.FinishedFailError;
                    m_logger.LogError("Could not create Arp, UninstallExeString not valid: " + setupExeString);
                    m_logger.LogError("Could not create Arp, UninstallArgsString not valid: " + uninstallCommandLine);
                }
            }
            return retEnum;
        }

        /// <summary>
        /// Copies either one file or a directory filtered by copyFilesInclude. It returns
        /// FinishedFailError when neither set of arguments is complete or when the copy reports
        /// false. "nop" is recognised only in copyFilesSourceDir.
        /// </summary>
        private ReturnStatusType HandleCopyFilesAction(string copyFilesSourceDir, string copyFilesToDir, string copyFilesInclude, string copyFilesSourceFile, string copyFilesToFile)
        {
            m_logger.LogInfo("CopyFilesSourceDir: " + copyFilesSourceDir);
            m_logger.LogInfo("CopyFilesToDir: " + copyFilesToDir);
            m_logger.LogInfo("CopyFilesInclude: " + copyFilesInclude);
            m_logger.LogInfo("CopyFilesSourceFile: " + copyFilesSourceFile);
            m_logger.LogInfo("CopyFilesToFile: " + copyFilesToFile);

            ReturnStatusType retEnum;
            if (copyFilesSourceDir != null && copyFilesSourceDir.Equals("nop", StringComparison.OrdinalIgnoreCase))
            {
                m_logger.LogInfo("NOP CopyFiles command received.  No action taken.");
                retEnum = ReturnStatusType.FinishedSuccess;
            }
            else
            {
                bool copyFilesWasSuccessful = false;

                //Single file copy takes priority if it is specified.  Otherwise, make sure they have Dir,ToDir,Include
                if (copyFilesSourceFile != null && copyFilesSourceFile.Length > 0 && copyFilesToFile != null &&
                    copyFilesToFile.Length > 0)
                {
                    // The single-file copy wins whenever both source and target file names are
                    // given, even if all three directory arguments are also set; the directory
                    // copy then does not run.
                    copyFilesWasSuccessful = m_fileManipulator.Copy(copyFilesSourceFile, copyFilesToFile);
                }
                else if (copyFilesSourceDir != null && copyFilesSourceDir.Length > 0 && copyFilesToDir != null &&
                         copyFilesToDir.Length > 0 && copyFilesInclude != null && copyFilesInclude.Length > 0)
                {
                    copyFilesWasSuccessful = m_fileManipulator.Copy(copyFilesSourceDir, copyFilesToDir, copyFilesInclude);
                }
                else
                {
                    // With no complete set of arguments the success flag stays false, so this ends
                    // as FinishedFailError, not as a no-op.
                    m_logger.LogError("Improper CopyFiles Specified, files not Copied.");
                }

                //Now determine return status based on file copies
                if (copyFilesWasSuccessful)
                {
                    retEnum = ReturnStatusType.FinishedSuccess;
                }
                else
                {
                    retEnum = ReturnStatusType.FinishedFailError;
                }
            }
            return retEnum;
        }

        /// <summary>
        /// Deletes one file, or otherwise a whole directory. It fails when neither argument is set
        /// or when the manipulator reports false. A "nop" dir skips everything, even when file is
        /// set.
        /// </summary>
        private ReturnStatusType HandleDeleteFilesAction(string dir, string file)
        {
            m_logger.LogInfo("DeleteFilesDir: " + dir);
            m_logger.LogInfo("DeleteFilesFile: " + file);

            ReturnStatusType retEnum;
            if (dir != null && dir.Equals("nop", StringComparison.OrdinalIgnoreCase))
            {
                m_logger.LogInfo("NOP DeleteFilesDir command received.  No action taken.");
                retEnum = ReturnStatusType.FinishedSuccess;
            }
            else
            {
                bool deleteFilesWasSuccessful = false;

                //Try to delete the file if specified. (Default uninstall behavior)
                if (file != null && file.Length > 0)
                {
                    // file takes priority: when both arguments are given, only the file is deleted
                    // and dir is left alone.
                    deleteFilesWasSuccessful = m_fileManipulator.DeleteFile(file);
                }
                else if (dir != null && dir.Length > 0)
                {
                    deleteFilesWasSuccessful = m_fileManipulator.DeleteDir(dir, false);
                }
                else
                {
                    m_logger.LogError("Improper DeleteFiles Specified, files not Deleted.");
                }

                //Now determine return status based on file deletions
                if (deleteFilesWasSuccessful)
                {
                    retEnum = ReturnStatusType.FinishedSuccess;
                }
                else
                {
                    retEnum = ReturnStatusType.FinishedFailError;
                }
            }
            return retEnum;
        }

        /// <summary>
        /// Builds the msiexec arguments from command plus optional parameters and runs them through
        /// m_msiExecWrapper with the expected error code and the retry flag. The wrapper's
        /// MSIReturnStatusType is then mapped back to ReturnStatusType. Parameters are appended in
        /// a fixed order, LANG, then PORT, then TRANSFORMS, each after one space. Example: "/i
        /// a.msi", LCID 1033, PortName "P1", transform present gives "/i a.msi LANG=1033 PORT=P1
        /// TRANSFORMS=1033.mst".
        /// </summary>
        private ReturnStatusType HandleMSIExecAction(string path, string command, bool appendLangParam, int testReturnErrorCodeValue, bool appendPortParam, bool appendTransformParam, bool retryOn1638Error)
        {
            // Return the boundary condition.
            ReturnStatusType retEnum = ReturnStatusType.FinishedFailError;
            m_logger.LogInfo("MSIExec command: " + command);

            // The whole command is upper-cased before the comparison, so "nop" or "Nop" skips
            // msiexec, but "nop " with a trailing space does not.
            if (command.ToUpperInvariant().Equals("NOP"))
            {
                m_logger.LogInfo("NOP MSIExec command received.  No action taken.");
                retEnum = ReturnStatusType.FinishedSuccess;
            }
            else
            {
                var commandSb = new System.Text.StringBuilder(command); //save original command passed in

                m_logger.LogInfo("appendLangParam = " + appendLangParam);
                if (appendLangParam)
                {
                    //Add LCID...
                    commandSb.Append(" ").Append("LANG=").Append(m_localizationInfo.LCID);
                    m_logger.LogInfo("Command line arguments updated to include LCID.");
                }

                // PORT= is added only when PrinterPort and its PortName are both set. Otherwise
                // the gap is logged and the command runs without it.
                if (appendPortParam)
                {
                    m_logger.LogInfo("We were asked to append the port name to the command line.");

                    if (PrinterPort != null)
                    {
                        if (!string.IsNullOrEmpty(PrinterPort.PortName))
                        {
                            commandSb.Append(" ").Append("PORT=").Append(PrinterPort.PortName);
                            m_logger.LogInfo("Command line arguments updated to include Portname.");
                        }
                        else
                        {
                            m_logger.LogInfo("Portname is null or empty.  PORT parameter not appended.");
                        }
                    }
                    else
                    {
                        m_logger.LogInfo("We were asked to append the Port Name, but we can't because the PrinterPort is null");
                    }
                }

                m_logger.LogInfo("appendTransformParam = " + appendTransformParam);
                if (appendTransformParam)
                {
                    if (path != null)
                    {
                        // The transform file path is path with "<LCID>.mst" appended directly and
                        // no separator added, so path must end in a directory separator for the
                        // file to be found. Example: path "C:\pkg\" with LCID 1033 tests
                        // "C:\pkg\1033.mst". Only the bare file name goes on the command line.
                        int lcid = m_localizationInfo.LCID;
                        //the transform file needs to be in the same path as msi file.
                        var fileSb = new System.Text.StringBuilder(path);
                        fileSb.Append(lcid).Append(".mst");
                        string fileToTest = fileSb.ToString();

                        // A missing transform file only produces a warning, so the action does not
                        // fail over it.
                        if (m_fileManipulator.Exists(fileToTest))
                        {
                            string transform = lcid + ".mst";
                            commandSb.Append(" ").Append("TRANSFORMS=")
                                     .Append(transform);
                            m_logger.LogInfo("Command line arguments updated to include TRANSFORMS.");
                        }
                        else
                        {
                            m_logger.LogWarning("Transform File does not exist, so don't include so we don't cause a Fail");
                            m_logger.LogInfo("Determined Path for Transform to be: " + fileToTest);
                        }
                    }
                    else
                    {
                        m_logger.LogError("We were asked to include TRANSFORMS, but cannot due to the PDUDataPath not being set for this PDUEngine.");
                    }
                }

                //copy back the to the command string now that we've manipulated it.
                command = commandSb.ToString();

                m_logger.LogInfo("Current Directory: = " + Directory.GetCurrentDirectory());
                m_logger.LogInfo("Setting up ProcessStart:  ");
                m_logger.LogInfo("   path = " + path);
                m_logger.LogInfo("   command = msiexec.exe");
                m_logger.LogInfo("   arguments = " + command);
                // Only the three listed wrapper results change retEnum; any other value leaves the
                // FinishedFailError set at the top of the method.
                switch (m_msiExecWrapper.MSIExecAction(path, command, testReturnErrorCodeValue, retryOn1638Error))
                {
                    case MSIReturnStatusType.Success:
                        retEnum = ReturnStatusType.FinishedSuccess;
                        break;
                    // A reboot request still counts as success for this action. Its only other
                    // effect is setting m_isRebootNeeded, which IsRebootNeeded exposes.
                    case MSIReturnStatusType.SuccessRebootRequired:
                        m_isRebootNeeded = true;
                        retEnum = ReturnStatusType.FinishedSuccess;
                        break;
                    case MSIReturnStatusType.Error:
                        retEnum = ReturnStatusType.FinishedFailError;
                        break;
                }
            }

            return retEnum;
        }

        /// <summary>
        /// Starts an external process with arguments built in up to three steps. First, device data
        /// is appended for each DevQueryCommandLineItem, or the arguments are replaced by
        /// startDevQueryFailArgs when the query fails. Then the install data arguments are added,
        /// and finally one trailing space is trimmed. The result is FinishedFailError only when the
        /// process is waited for, its return value is checked, and that value differs from
        /// expectedReturnValue. Every other outcome, including a NOP command, is FinishedSuccess.
        /// </summary>
        private ReturnStatusType HandleProcessStartAction(string path, string command, string arguments, bool waitForReturn, bool checkReturn, int expectedReturnValue, bool passInstallData, List<DevQueryCommandLineItem> commandLineItemsList, string startDevQueryFailArgs)
        {
            ReturnStatusType retEnum = ReturnStatusType.FinishedSuccess; // Default to true.

            m_logger.LogInfo("CreateProcess command: " + command);

            m_logger.LogInfo("Current Directory: = " + Directory.GetCurrentDirectory());
            m_logger.LogInfo("Setting up ProcessStart:  ");
            m_logger.LogInfo("   path = " + path);
            m_logger.LogInfo("   command = " + command);

            //Process the Command Line Item List
            if (commandLineItemsList.IsNotNull() && commandLineItemsList.Count > 0)
            {
                // Reading DeviceData once means one device query per action, shared by every
                // command-line item below.
                DeviceQueryData queryData = DeviceData;
                if (queryData.IsNotNull() && queryData.IsQueryComplete && queryData.WasQuerySuccessful)
                {
                    m_logger.LogInfo("Device Query complete and successful");
                    // The space lets each item be appended in the form parameter, space, value,
                    // space. Null arguments stay null here, and the concatenation below treats
                    // null as an empty string.
                    if (arguments.IsNotNull() && !arguments.EndsWith(" "))
                    {
                        arguments += " "; //Add ' ' separator to end of the args if doesn't exist
                    }

                    //Iterate through the commandLine items to create new command line
                    foreach (DevQueryCommandLineItem commandLineItem in commandLineItemsList)
                    {
                        // Each item name picks one field of queryData and appends the
                        // CommandLineParameter, a space, the value and a space, with the value in
                        // double quotes when ValueRequiresQuotes is true. Example: arguments "/s",
                        // item ModelID with parameter "-m", quotes on and MakeAndModel X 100 give
                        // /s -m "X 100" plus a trailing space, which is trimmed before the process
                        // starts.
                        switch (commandLineItem.DeviceQueryItemName)
                        {
                            // ModelID reads queryData.MakeAndModel, the same field the
                            // MakeAndModel item uses.
                            case "ModelID":
                                m_logger.LogInfo("   ModelID = " + queryData.MakeAndModel);
                                if (commandLineItem.ValueRequiresQuotes.Equals(true))
                                {
                                    m_logger.LogInfo("   ModelID Parameter = " + commandLineItem.CommandLineParameter + " \"" + queryData.MakeAndModel + "\"");
                                    arguments = arguments + commandLineItem.CommandLineParameter + " \"" + queryData.MakeAndModel + "\" ";
                                }
                                else
                                {
                                    m_logger.LogInfo("   ModelID Parameter = " + commandLineItem.CommandLineParameter + " " + queryData.MakeAndModel);
                                    arguments = arguments + commandLineItem.CommandLineParameter + " " + queryData.MakeAndModel + " ";
                                }
                                break;
                            case "MakeAndModel":
                                m_logger.LogInfo("   MakeAndModel = " + queryData.MakeAndModel);
                                if (commandLineItem.ValueRequiresQuotes.Equals(true))
                                {
                                    m_logger.LogInfo("   MakeAndModel Parameter = " + commandLineItem.CommandLineParameter + " \"" + queryData.MakeAndModel + "\"");
                                    arguments = arguments + commandLineItem.CommandLineParameter + " \"" + queryData.MakeAndModel + "\" ";
                                }
                                else
                                {
                                    m_logger.LogInfo("   MakeAndModel Parameter = " + commandLineItem.CommandLineParameter + " " + queryData.MakeAndModel);
                                    arguments = arguments + commandLineItem.CommandLineParameter + " " + queryData.MakeAndModel + " ";
                                }

                                break;
                            case "MakeAndModelBase":
                                m_logger.LogInfo("   MakeAndModelBase = " + queryData.MakeAndModelBase);
                                if (commandLineItem.ValueRequiresQuotes.Equals(true))
                                {
                                    m_logger.LogInfo("   MakeAndModelBase Parameter = " + commandLineItem.CommandLineParameter + " \"" + queryData.MakeAndModelBase + "\"");
                                    arguments = arguments + commandLineItem.CommandLineParameter + " \"" + queryData.MakeAndModelBase + "\" ";
                                }
                                else
                                {
                                    m_logger.LogInfo("   MakeAndModelBase Parameter = " + commandLineItem.CommandLineParameter + " " + queryData.MakeAndModelBase);
                                    arguments = arguments + commandLineItem.CommandLineParameter + " " + queryData.MakeAndModelBase + " ";
                                }

                                break;
                            case "MakeAndModelFirmwareDownload":
                                m_logger.LogInfo("   MakeAndModelFirmwareDownload = " + queryData.MakeAndModelFirmwareDownload);
                                if (commandLineItem.ValueRequiresQuotes.Equals(true))
                                {
                                    m_logger.LogInfo("   MakeAndModelFirmwareDownload Parameter = " + commandLineItem.CommandLineParameter + " \"" + queryData.MakeAndModelFirmwareDownload + "\"");
                                    arguments = arguments + commandLineItem.CommandLineParameter + " \"" + queryData.MakeAndModelFirmwareDownload + "\" ";
                                }
                                else
                                {
                                    m_logger.LogInfo("   MakeAndModelFirmwareDownload Parameter = " + commandLineItem.CommandLineParameter + " " + queryData.MakeAndModelFirmwareDownload);
                                    arguments = arguments + commandLineItem.CommandLineParameter + " " + queryData.MakeAndModelFirmwareDownload + " ";
                                }

                                break;
                            case "ProductNumber":
                                m_logger.LogInfo("   ProductNumber = " + queryData.ProductNumber);
                                if (commandLineItem.ValueRequiresQuotes.Equals(true))
                                {
                                    m_logger.LogInfo("   ProductNumber Parameter = " + commandLineItem.CommandLineParameter + " \"" + queryData.ProductNumber + "\"");
                                    arguments = arguments + commandLineItem.CommandLineParameter + " \"" + queryData.ProductNumber + "\" ";
                                }
                                else
                                {
                                    m_logger.LogInfo("   ProductNumber Parameter = " + commandLineItem.CommandLineParameter + " " + queryData.ProductNumber);
                                    arguments = arguments + commandLineItem.CommandLineParameter + " " + queryData.ProductNumber + " ";
                                }

                                break;
                            case "SerialNo":
                                m_logger.LogInfo("   SerialNumber = " + queryData.SerialNumber);
                                if (commandLineItem.ValueRequiresQuotes.Equals(true))
                                {
                                    m_logger.LogInfo("   SerialNumber Parameter = " + commandLineItem.CommandLineParameter + " \"" + queryData.SerialNumber + "\"");
                                    arguments = arguments + commandLineItem.CommandLineParameter + " \"" + queryData.SerialNumber + "\" ";
                                }
                                else
                                {
                                    m_logger.LogInfo("   SerialNumber Parameter = " + commandLineItem.CommandLineParameter + " " + queryData.SerialNumber);
                                    arguments = arguments + commandLineItem.CommandLineParameter + " " + queryData.SerialNumber + " ";
                                }

                                break;
                            case "ServiceID":
                                m_logger.LogInfo("   ServiceID = " + queryData.ServiceID);
                                if (commandLineItem.ValueRequiresQuotes.Equals(true))
                                {
                                    m_logger.LogInfo("   ServiceID Parameter = " + commandLineItem.CommandLineParameter + " \"" + queryData.ServiceID + "\"");
                                    arguments = arguments + commandLineItem.CommandLineParameter + " \"" + queryData.ServiceID + "\" ";
                                }
                                else
                                {
                                    m_logger.LogInfo("   ServiceID Parameter = " + commandLineItem.CommandLineParameter + " " + queryData.ServiceID);
                                    arguments = arguments + commandLineItem.CommandLineParameter + " " + queryData.ServiceID + " ";
                                }

                                break;
                            case "FwRevision":
                                m_logger.LogInfo("   FwRevision = " + queryData.FwRevision);
                                if (commandLineItem.ValueRequiresQuotes.Equals(true))
                                {
                                    m_logger.LogInfo("   FwRevision Parameter = " + commandLineItem.CommandLineParameter + " \"" + queryData.FwRevision.Value + "\"");
                                    // The argument formats the revision with the pattern M/d/yyyy,
                                    // while the log line above writes Value without that pattern.
                                    arguments = arguments + commandLineItem.CommandLineParameter + " \"" + queryData.FwRevision.Value.ToString("M/d/yyyy") + "\" ";
                                }
                                else
                                {
                                    m_logger.LogInfo("   FwRevision Parameter = " + commandLineItem.CommandLineParameter + " " + queryData.FwRevision.Value);
                                    arguments = arguments + commandLineItem.CommandLineParameter + " " + queryData.FwRevision.Value.ToString("M/d/yyyy") + " ";
                                }

                                break;
                            // An unknown item name appends nothing and leaves the result at
                            // success, so a misspelled name in the XML drops that argument without
                            // failing the action.
                            default:
                                retEnum = ReturnStatusType.FinishedSuccess;
                                m_logger.LogInfo("Unsupported Parameter (For this PDU): " + commandLineItem.DeviceQueryItemName);
                                m_logger.LogInfo("  Returning an FinishedSuccess - not doing commandline manipulation.");
                                break;
                        }
                    }
                }
                else // query not complete, causing the use of alt args (for v15.8)
                {
                    // When the query is null, incomplete or unsuccessful, the whole arguments
                    // string is replaced by startDevQueryFailArgs if one is given; a null
                    // fail-args value keeps the original arguments. Only one of the three messages
                    // below is logged, chosen in that order.
                    if (startDevQueryFailArgs.IsNotNull())
                    {
                        arguments = startDevQueryFailArgs;
                    }
                    string queryErrorMessage = null;
                    if (queryData.IsNull())
                    {
                        queryErrorMessage = string.Format("queryData is null, setting arguments to startDevQueryFailArgs: {0}",arguments);
                    }
                    else if (!queryData.IsQueryComplete)
                    {
                        queryErrorMessage = string.Format("query for data from device did NOT complete, setting arguments to startDevQueryFailArgs: {0}", arguments);
                    }
                    else if (!queryData.WasQuerySuccessful)
                    {
                        queryErrorMessage = string.Format("query for data from device was NOT successful, setting arguments to startDevQueryFailArgs: {0}", arguments);
                    }
                    if (queryErrorMessage.IsNotNull())
                    {
                        m_logger.LogError(queryErrorMessage);
                    }
                }
            }
            else
            {
                m_logger.LogInfo("No DevQueryCommandLineItem items");
            }

            // This code adds no separator before the install data. When device items ran, the
            // trailing space they left separates it. Otherwise it joins the previous text directly
            // unless InstallDataArguments itself starts with a space.
            if (passInstallData)
            {
                arguments += m_installData.InstallDataArguments;
            }
            m_logger.LogInfo("   arguments = " + arguments);

            // A NOP command has still gone through device querying and argument building above, so
            // its log lines show the arguments that would have been used.
            if (command.ToUpperInvariant().Equals("NOP"))
            {
                m_logger.LogInfo("NOP CreateProcess command received.  No action taken.");
            }
            else
            {
                m_logger.LogInfo("Calling processStart.Start()...");
                // Only one trailing space is removed, the one left by the last appended item or
                // already present on the arguments.
                if (arguments.IsNotNull() && arguments.EndsWith(" "))
                {
                    arguments = arguments.Remove((arguments.Length - 1));
                }
                m_processStart.Setup(path, command, arguments);
                m_processStart.Start();
                // checkReturn matters only when waitForReturn is true. A process that is not
                // waited for always counts as success once it has been started.
                if (waitForReturn)
                {
                    m_processStart.WaitForCompletion();
                    if (checkReturn)
                    {
                        // check to make sure we got the value expected...
                        int retVal = m_processStart.GetReturnValue();
                        if (retVal.Equals(expectedReturnValue))
                        {
                            m_logger.LogInfo(command + " returned expected value: " + retVal);
                        }
                        else
                        {
                            m_logger.LogError(command + " failed.  return value: " + retVal);
                            retEnum = ReturnStatusType.FinishedFailError;
                        }
                    }
                    else
                    {
                        m_logger.LogInfo("Not checking return value.");
                    }
                }
                else
                {
                    m_logger.LogInfo("Not waiting for return.");
                }
            }
            m_logger.LogInfo("Returning: " + retEnum);
            return retEnum;
        }

        /// <summary>
        /// Called if the XML specified an Install Toolbar Check action
        /// </summary>
        private ReturnStatusType HandleInstallToolbarCheckAction(string path, string command, string arguments)
        {
            m_logger.LogInfo("Setting up HandleInstallToolbarCheck:  ");
            m_logger.LogInfo("Current Directory: = " + Directory.GetCurrentDirectory());
            m_logger.LogInfo("   path = " + path);
            m_logger.LogInfo("   command = " + command);
            m_logger.LogInfo("   arguments = " + arguments);
            // Setup runs before the NOP check, so m_processStart holds these values even when
            // nothing is started.
            m_processStart.Setup(path, command, arguments);

            if (command.ToUpperInvariant().Equals("NOP"))
            {
                m_logger.LogInfo("HandleInstallToolbarCheckAction: NOP command received.  No action taken.");
                // A NOP command counts as permission: IncludeToolbar becomes true without running
                // anything.
                IncludeToolbar = true;
            }
            else
            {
                m_logger.LogInfo("HandleInstallToolbarCheckAction: Calling processStart.Start()...");

                // By design, we need to indicate success even in an Error Case, because the Install Toolbar Variable will cotnrol
                // whether to include the Toolbar or not.

                try
                {
                    m_processStart.Start();
                    m_processStart.WaitForCompletion();
                    // check to make sure we got the value expected...
                    int retVal = m_processStart.GetReturnValue();
                    // Exit code 0 sets IncludeToolbar to true; any other code, or an exception
                    // while starting or waiting, sets it to false. The action reports success in
                    // every case, so the decision reaches later steps only through IncludeToolbar.
                    if (retVal.Equals(0)) //ExceptionInstall returns Success, need to expand to know if user wants to include toolbar.
                    {
                        m_logger.LogInfo(command + " returned expected value in HandleInstallToolbarCheckAction: " + retVal);
                        m_logger.LogInfo("     Setting IncludeToolbar = true");
                        IncludeToolbar = true;
                    }
                    else
                    {
                        m_logger.LogInfo(command + " failed.  Return value in HandleInstallToolbarCheckAction: " + retVal);
                        m_logger.LogInfo("     Setting IncludeToolbar = false");
                        IncludeToolbar = false;
                    }
                }
                catch (Exception e)
                {
                    m_logger.LogError("Exception caught while launching Toolbar wrapper: " + e.Message);
                    m_logger.LogInfo("This execption will just be logged, and not returned as an error.");
                    m_logger.LogInfo("IncludeToolbar set to false.");
                    IncludeToolbar = false;
                }
            }

            m_logger.LogInfo("HandleInstallToolbarCheckAction returning: " + ReturnStatusType.FinishedSuccess);
            //Always indicate success.  If the toolbar is not there when we check for IncludeToolbar == true,
            //we will not attempt to install EE (exceptions Engine)
            return ReturnStatusType.FinishedSuccess;
        }

        /// <summary>
        /// Maps a destination to a folder path and returns an empty string on failure; both
        /// shortcut handlers treat an empty path as nothing to do and still report success.
        /// UserAllPrograms sits one level below UserPrograms: the Programs folder, then the shared
        /// parent folder, then ProgramGroupTitle.
        /// </summary>
        private string CreateShortcutFolderPath(ShortcutDestinationType shortcutDestination)
        {
            switch (shortcutDestination)
            {
                case ShortcutDestinationType.UserStartup:
                    return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);

                case ShortcutDestinationType.UserAllPrograms:
                    // The product folder needs a title. Without one, no path is returned, which
                    // keeps shortcuts out of the bare IXVEVO folder.
                    if (string.IsNullOrEmpty(m_installerConfig.ProductInfo.ProgramGroupTitle))
                    {
                        m_logger.LogWarning("ProductInfo.ProgramGroupTitle null or empty.");
                        return string.Empty;
                    }
                    try
                    {
                        return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "IXVEVO"),
                                            m_installerConfig.ProductInfo.ProgramGroupTitle);
                    }
                    catch (Exception e)
                    {
                        m_logger.LogWarning("Exception thrown while creating FolderPath:" + e);
                        return string.Empty;
                    }

                case ShortcutDestinationType.UserPrograms:
                    try
                    {
                        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "IXVEVO");
                    }
                    catch (Exception e)
                    {
                        m_logger.LogWarning("Exception thrown while creating FolderPath:" + e);
                        return string.Empty;
                    }

                case ShortcutDestinationType.AllUsersDesktop:
                    return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDesktopDirectory);

                // An enum value with no case here logs an error and returns an empty string, which
                // the callers turn into a skipped shortcut.
                default:
                    m_logger.LogError("Invalid value in XML for shortcutDestination: " + shortcutDestination);
                    return string.Empty;
            }
        }

        //Determine folder level to sort based on the shortcut destination
        private int DetermineFolderLevel(ShortcutDestinationType shortcutDestination)
        {
            // Gives the folder depth passed to DeleteShortcut. It matches the number of folders
            // CreateShortcutFolderPath adds under the system folder for the same destination: 2
            // for the parent folder plus the program group, 1 for the parent alone, and 0 for
            // Startup and the common desktop.
            switch (shortcutDestination)
            {
                case ShortcutDestinationType.UserAllPrograms: // IXVEVO\ProductName
                    return 2;

                case ShortcutDestinationType.UserPrograms: // IXVEVO only
                    return 1;

                case ShortcutDestinationType.UserStartup:
                case ShortcutDestinationType.AllUsersDesktop:
                    return 0;

                default:
                    m_logger.LogError("Invalid value in XML for shortcutDestination: " + shortcutDestination);
                    m_logger.LogError("Returning 0 for shortcut folder level");
                    return 0;
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached. Otherwise the handlers run synchronously on
        /// the calling thread, with the engine name as sender.
        /// </summary>
        private void FireStatusEvent(string sender, StatusEventData statusData)
        {
            if (StatusEvent != null)
                StatusEvent(sender, statusData);
        }

        /// <summary>
        /// Reports success without querying the device. Device data is fetched on demand through
        /// DeviceData when a ProcessStart action has command-line items.
        /// </summary>
        private ReturnStatusType HandleDeviceQueryAction()
        {
            ReturnStatusType retEnum = ReturnStatusType.FinishedSuccess;
            m_logger.LogInfo("Returning: " + retEnum);
            return retEnum;
        }
        #endregion
    }
}
