/*
 * Drives the engine's phases across several PDUs: PrepareToInstall, the critical and non-critical
 * Install passes, PostInstall, Cleanup and Uninstall, plus the step counts and progress events.
 * The tests check how a failing action's status combines with its PDU's IsCritical flag, where a
 * critical failure ends a phase in error and a non-critical one in a warning. rig.Results holds
 * the status of each action that finished, in order, which shows where a phase or PDU stopped.
 */
using System.IO;
using IXVEVO.CommonTypes.CSI;
using IXVEVO.InstallConfig.CSI;
using Xunit;
using static IXVEVO.PDUObjects.Tests.Rig;

namespace IXVEVO.PDUObjects.Tests
{
    public class PhaseTests
    {
        private const ReturnStatusType Success = ReturnStatusType.FinishedSuccess;
        private const ReturnStatusType Warning = ReturnStatusType.FinishedFailWarning;
        private const ReturnStatusType Error = ReturnStatusType.FinishedFailError;

        [Fact]
        public void PrepareToInstall_RunsEachPdusActions_AndAFlaggedMsiFailureSetsTheRebootError()
        {
            using var rig = new Rig();
            File.WriteAllText("data/a.txt", "a");
            // MSIExecWrapper reports Error for 1603; with MSIExecShowRebootOnError set, the
            // failure also records strRebootAndRestart under SI_POSTINSTALL_REBOOT.
            PDUEngineActionItem failingMsi = Msi("/i b.msi", 1603);
            failingMsi.MSIExecShowRebootOnError = true;
            rig.Pdu("A").PrepareToInstallActions = Actions(CopyFile("data/a.txt", "out/a.txt"));
            // B is non-critical, so its failure gives a warning and C still runs; the Test after
            // the failing MSI is not run, as only three results are recorded.
            rig.Pdu("B", false).PrepareToInstallActions = Actions(failingMsi, Test(Success));
            rig.Pdu("C").PrepareToInstallActions = Actions(CopyFile("data/a.txt", "out/c.txt"));

            Assert.Equal(Warning, rig.Build().PrepareToInstall());
            Assert.Equal(new[] { Success, Error, Success }, rig.Results);
            Assert.True(File.Exists("out/c.txt"));
            Assert.Equal("strRebootAndRestart", rig.UserErrors.Errors[UserError.SI_POSTINSTALL_REBOOT]);
        }

        /// <summary>
        /// Runs PrepareToInstall over one PDU per pair, all named P, and returns the phase status
        /// with the number of recorded results, so a test sees both the outcome and where the phase
        /// stopped.
        /// </summary>
        private static string Prepare(params (bool IsCritical, PDUEngineActionItem Action)[] pdus)
        {
            using var rig = new Rig();
            foreach (var (isCritical, action) in pdus)
            {
                rig.Pdu("P", isCritical).PrepareToInstallActions = Actions(action);
            }
            return rig.Build().PrepareToInstall() + " after " + rig.Results.Count;
        }

        [Fact]
        public void PrepareToInstall_ACriticalFailureOrAnExceptionEndsInError_ANonCriticalOneInWarning()
        {
            // With no PDUs the phase succeeds without running anything.
            Assert.Equal("FinishedSuccess after 0", Prepare());
            // The non-critical error alone would give a warning; the critical error then ends the
            // phase, so the third PDU never runs.
            Assert.Equal("FinishedFailError after 2", Prepare((false, Test(Error)), (true, Test(Error)), (true, Test(Success))));
            // A warning from a critical PDU does not stop the phase, which runs all three and ends
            // in warning.
            Assert.Equal("FinishedFailWarning after 3", Prepare((false, Test(Error)), (true, Test(Warning)), (true, Test(Success))));
            var missingProgram = new PDUEngineActionItem { ActionType = PDUEngineActionType.ProcessStart, ProcessStartCommand = "no-such-program" };
            // A program that cannot be started ends the phase in error when its PDU is critical,
            // and no result is recorded for it.
            Assert.Equal("FinishedFailError after 1", Prepare((false, Test(Error)), (true, missingProgram)));
        }

        [Fact]
        public void Install_RunsCriticalThenNonCriticalSelectedPdus_WhoseDependenciesAreInstalled()
        {
            using var rig = new Rig();
            // Addon is added before Core, though it depends on it.
            rig.Pdu("Addon", false, Test(Success)).DependsOnPDUs.Add("Core");
            rig.Pdu("Core", true, Test(Success));
            rig.Pdu("Orphan", false, Test(Success)).DependsOnPDUs.Add("Missing");
            rig.Pdu("Unselected", false, Test(Success)).IsSelected = false;
            var engine = rig.Build();

            // The critical pass runs only Core, since the other three PDUs are non-critical.
            Assert.Equal(Success, engine.Install(null, true));
            Assert.Equal(new[] { "Core" }, engine.InstalledPDUs);
            // The non-critical pass installs Addon because Core is now installed; Orphan depends
            // on a PDU that does not exist and Unselected is not selected, so neither runs.
            Assert.Equal(Success, engine.Install(null, false));
            Assert.Equal(new[] { "Core", "Addon" }, engine.InstalledPDUs);
        }

        [Fact]
        public void Install_ACriticalFailureStopsThePass_ANonCriticalOneWarnsAndGoesOn()
        {
            using var rig = new Rig();
            rig.Pdu("Broken", true, Test(Error), Test(Success));
            rig.Pdu("Later", true, Test(Success));
            rig.Pdu("Flaky", false, Test(Warning));
            rig.Pdu("Fine", false, Test(Success));
            var engine = rig.Build();

            // Broken fails critically, so its second action and Later are never run.
            Assert.Equal(Error, engine.Install(null, true));
            // Flaky's warning counts as a non-critical failure: the pass warns, goes on to Fine,
            // and only Fine is recorded as installed.
            Assert.Equal(Warning, engine.Install(null, false));
            Assert.Equal(new[] { "Fine" }, engine.InstalledPDUs);
            Assert.Equal(new[] { Error, Warning, Success }, rig.Results);
        }

        [Fact]
        public void PostInstall_RunsEveryActionOfTheSelectedPdus_AndWarnsOnAFailure()
        {
            using var rig = new Rig();
            File.WriteAllText("data/a.txt", "a");
            rig.Pdu("A").PostInstallActions = Actions(Test(Error), CopyFile("data/a.txt", "out/a.txt"));
            var unselected = rig.Pdu("B");
            unselected.IsSelected = false;
            unselected.PostInstallActions = Actions(CopyFile("data/a.txt", "out/b.txt"));

            // A's failing Test does not stop A's copy, and the unselected B runs nothing.
            Assert.Equal(Warning, rig.Build().PostInstall());
            Assert.True(File.Exists("out/a.txt"));
            Assert.False(File.Exists("out/b.txt"));
        }

        [Fact]
        public void Cleanup_UndoesOnceEachPduThatWasStarted()
        {
            using var rig = new Rig();
            File.WriteAllText("data/a.txt", "a");
            // Started fails at its second action after the copy, and since it is critical the pass
            // stops before NotStarted.
            var started = rig.Pdu("Started", true, CopyFile("data/a.txt", "out/a.txt"), Test(Error));
            started.PrepareToInstallActions = Actions(Test(Success));
            started.UninstallActions = Actions(DeleteFile("out/a.txt"));
            rig.Pdu("NotStarted", true, Test(Success)).UninstallActions = Actions(Test(Error));
            var engine = rig.Build();
            engine.PrepareToInstall();
            engine.Install(null, true);

            // Only Started counts as a cleanup step; its uninstall action removes out/a.txt, and
            // the failing uninstall action of NotStarted is not run, so Cleanup succeeds.
            Assert.Equal(1, engine.NumStepsCleanup);
            Assert.Equal(Success, engine.Cleanup());
            Assert.False(File.Exists("out/a.txt"));
        }

        [Fact]
        public void InstallThenUninstall_CopiesStartsLinksRegistersAndRunsTheMsi_ThenUndoesIt()
        {
            using var rig = new Rig();
            File.WriteAllText("data/readme.txt", "hi");
            var shortcut = new PDUEngineActionItem { ActionType = PDUEngineActionType.CreateShortcut, ShortcutName = "App", ShortcutDestination = ShortcutDestinationType.UserAllPrograms, ShortcutExecutuable = "installed/readme.txt" };
            // The echo writes started.txt into data/, the folder the process runs in, which is why
            // the uninstall deletes data/started.txt.
            var pdu = rig.Pdu("App", true, CopyFile("data/readme.txt", "installed/readme.txt"), Sh("echo started > started.txt"), shortcut, new PDUEngineActionItem { ActionType = PDUEngineActionType.CreateARP }, Msi("/i app.msi"));
            pdu.UninstallActions = Actions(
                Msi("/x app.msi"),
                new PDUEngineActionItem { ActionType = PDUEngineActionType.DeleteARP },
                new PDUEngineActionItem { ActionType = PDUEngineActionType.DeleteShortcut, ShortcutName = "App", ShortcutDestination = ShortcutDestinationType.UserAllPrograms },
                new PDUEngineActionItem { ActionType = PDUEngineActionType.DeleteFiles, DeleteFilesDir = "installed" },
                DeleteFile("data/started.txt"));
            var engine = rig.Build();

            Assert.Equal(Success, engine.PrepareToInstall());
            Assert.Equal(Success, engine.Install(null, true));
            Assert.Equal(new[] { "App" }, engine.InstalledPDUs);
            Assert.True(File.Exists("installed/readme.txt"));
            Assert.True(File.Exists("data/started.txt"));
            Assert.True(File.Exists("IXVEVO/Title/App.lnk"));
            Assert.True(File.Exists("arp/{ABC}.arp"));

            // Uninstall runs on a freshly built engine and still undoes everything the install
            // did.
            Assert.Equal(Success, rig.Build().Uninstall());
            // Both MSI runs are in the log, in order, because each call appends a line to it.
            Assert.Equal(new[] { "data/> msiexec.exe /i app.msi", "data/> msiexec.exe /x app.msi" }, File.ReadAllLines("msiexec.log"));
            Assert.False(Directory.Exists("installed"));
            Assert.False(File.Exists("data/started.txt"));
            Assert.False(File.Exists("arp/{ABC}.arp"));
            Assert.False(Directory.Exists("IXVEVO"));
        }

        [Fact]
        public void Uninstall_RunsEveryAction_AndWarnsOnAFailure()
        {
            using var rig = new Rig();
            File.WriteAllText("data/a.txt", "a");
            rig.Pdu("A").UninstallActions = Actions(DeleteFile("data/a.txt"), Test(Error));
            rig.Pdu("B").UninstallActions = Actions(Test(Success));

            // A's failing action after its delete does not stop B's action; every action runs and
            // the phase warns.
            Assert.Equal(Warning, rig.Build().Uninstall());
            Assert.Equal(new[] { Success, Error, Success }, rig.Results);
        }

        [Fact]
        public void StepCountsAndProgressEvents_ReportEachStepWorkingThenItsResult()
        {
            using var rig = new Rig();
            var pdu = rig.Pdu("A", true, Test(Success), Test(Error));
            pdu.PrepareToInstallActions = Actions(Test(Success));
            pdu.UninstallActions = Actions(Test(Success));
            rig.Pdu("B", false, Test(Success)).CleanupActions = Actions(Test(Success));
            var engine = rig.Build();

            // The counts are A's one prepare action, the three install actions of A and B, B's one
            // cleanup action and A's one uninstall action.
            Assert.Equal(new[] { 1, 3, 1, 1 }, new[] { engine.NumStepsPrepareToInstall, engine.NumStepsInstall, engine.NumStepsCleanup, engine.NumStepsUninstall });
            // Each step raises a Working event and then one with its result, numbered within its
            // PDU; A's failure ends the pass, and B, being non-critical, raises no events in the
            // critical pass.
            engine.Install(null, true);
            Assert.Equal(new[]
            {
                "Install A 1/2 Working Test: FinishedSuccess",
                "Install A 1/2 FinishedSuccess Test: FinishedSuccess",
                "Install A 2/2 Working Test: FinishedFailError",
                "Install A 2/2 FinishedFailError Test: FinishedFailError"
            }, rig.Events);
        }
    }
}
