/*
 * Checks that the unhandled-exception handler writes an unsaved project to a new recovery file and
 * says where, while a saved project gets only the message and the log entry. Each field snapshots
 * something before the test runs: the recovery folder's files, the day's error log bytes, and
 * whether each folder existed. The constructor then swaps in a fresh Root and captures Trace
 * output. Dispose undoes each step, so both folders are left as they were found.
 */
using System;
using System.IO;
using System.Linq;
using Belnedex.Seacd;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Project
{
    /// <summary>
    /// The recovery save after an error the program cannot go on from (Root.UnhandledExceptionExecute, called by
    /// App on an unhandled exception): an unsaved project is written to a new file in the user's recovery
    /// folder (Root.RecoveryDirPath, fixed when Root loads), and the user is told where. The test removes
    /// what it adds there and to the day's error log.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class RecoverySaveTests : IDisposable
    {
        private readonly Root root = Root.Current;
        private readonly AppConfig config = AppConfig.Current;
        private readonly TraceMessages messages = new TraceMessages();
        private readonly bool recoveryDirExisted = Directory.Exists(Root.RecoveryDirPath);
        /// <summary>
        /// Files already present; NewRecoveryFiles subtracts these, so only files written during
        /// the test are checked or deleted.
        /// </summary>
        private readonly string[] recoveryFiles = Directory.Exists(Root.RecoveryDirPath) ? Directory.GetFiles(Root.RecoveryDirPath) : new string[0];
        private readonly string logPath = Path.Combine(Root.LogsDirPath, "Exp" + DateTime.Now.ToString("yyyyMMdd") + ".log");
        private readonly bool logsDirExisted = Directory.Exists(Root.LogsDirPath);
        private readonly byte[] log;

        public RecoverySaveTests()
        {
            // Read before any handler call can append to the log, so Dispose can write back the
            // exact old bytes.
            log = File.Exists(logPath) ? File.ReadAllBytes(logPath) : null;
            Root.Current = new Root();
            Root.Current.GeneralMasterDirPath = Path.GetTempPath();
            ShippedMasterData.Use();
            // The handler's user messages are read back from messages.Text.
            System.Diagnostics.Trace.Listeners.Add(messages);
        }

        public void Dispose()
        {
            System.Diagnostics.Trace.Listeners.Remove(messages);
            foreach (string added in NewRecoveryFiles())
            {
                File.Delete(added);
            }
            // The test's files are deleted first because a non-recursive Directory.Delete fails on
            // a folder that still holds files.
            if (!recoveryDirExisted && Directory.Exists(Root.RecoveryDirPath))
            {
                Directory.Delete(Root.RecoveryDirPath);
            }
            // Old log bytes are put back; with no old log, only the new file is removed, or the
            // whole logs folder if the test created it.
            if (log != null)
            {
                File.WriteAllBytes(logPath, log);
            }
            else if (logsDirExisted)
            {
                File.Delete(logPath);
            }
            else
            {
                Directory.Delete(Root.LogsDirPath, true);
            }
            Belnedex.Seacd.Model.Project.Current = null;
            Root.Current = root;
            AppConfig.Current = config;
        }

        private string[] NewRecoveryFiles() =>
            Directory.Exists(Root.RecoveryDirPath) ? Directory.GetFiles(Root.RecoveryDirPath).Except(recoveryFiles).ToArray() : new string[0];

        [Fact]
        public void UnhandledException_SavesTheUnsavedProjectForRecovery()
        {
            var project = ProjectFileTests.NewProject();
            var error = new InvalidOperationException("試験の例外");

            // A saved project is not written again.
            project.IsSaved = true;
            Root.UnhandledExceptionExecute(error);
            Assert.Empty(NewRecoveryFiles());
            Assert.StartsWith(Root.Title + ": 続行不能なエラーが発生しました。\n\n試験の例外\n", messages.Text);
            Assert.Contains("試験の例外", File.ReadAllText(logPath));

            // Cleared so the second call's message is checked on its own.
            messages.Text = "";
            project.IsSaved = false;
            Root.UnhandledExceptionExecute(error);
            string recovery = Assert.Single(NewRecoveryFiles());
            // Eight digits, an underscore, six digits, then the project extension.
            Assert.Matches(@"^\d{8}_\d{6}\" + Belnedex.Seacd.Model.Project.ExtensionName + "$", Path.GetFileName(recovery));
            Assert.Contains("作業中の案件を、次のファイル名で自動保存しました。", messages.Text);
            Assert.Contains(recovery, messages.Text);
            Assert.Equal(project.SerializeJson(), ProjectFileTests.ReadSavedJson(recovery));
        }
    }
}
