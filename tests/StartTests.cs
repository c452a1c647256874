/*
 * Checks what starting MainForm leaves behind: the window layout, the folder list and the log. It
 * also checks that a saved current folder which no longer exists is dropped, and that
 * MDUtilities.CheckAppRunningStatus detects another running copy through a lock held on a file
 * under the user's configuration folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using zeus;
using Xunit;

namespace MiFP.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsWithFolderPanelViewerAndToolsLaidOutAndLogsIt()
        {
            using (var app = new App())
            {
                Ui.Run(() =>
                {
                    Assert.Equal("MiFP", app.Form.Text);
                    var top = app.Field<TableLayoutPanel>("toptableLayoutPanel");
                    int[] widths = top.GetColumnWidths();
                    Assert.Equal(3, widths.Length);
                    // The top panel has three columns, and the middle one is wider than the left
                    // one.
                    Assert.True(widths[0] > 0 && widths[1] > widths[0] && widths[2] > 0);
                    var folders = app.Field<ListView>("directorylistView");
                    Assert.Single(folders.Items);
                    // The only folder listed is the test app's own, keyed by its path.
                    Assert.Equal(app.Folder, folders.Items[0].ImageKey);
                    Assert.Equal("Scan", app.Field<Label>("label9").Text);
                });
                // The log is read after the form has been built, so both the start and end markers
                // must already be in it.
                string log = File.ReadAllText(Log.LogFileName);
                Assert.Contains("MainForm Start", log);
                Assert.Contains("MainForm End", log);
            }
        }

        [Fact]
        public void AVanishedCurrentFolderIsDroppedAndTheStartGoesOnWhole()
        {
            string vanished = Path.Combine(Ui.Root, "vanished-" + Guid.NewGuid().ToString("N"));
            // Answering is armed before App is built, so the message shown during construction is
            // caught.
            var said = Ui.Run(() => Ui.AnswerDialogs((form, text) => false));
            using (var app = new App(vanished))
            {
                // That message is the only dialog shown, with the vanished path and the program
                // name filled in.
                Assert.Equal(new[] { string.Format(MDLocalize.GetString("Msg_DirectoryNotExist"), vanished, MDUtilities.APName) }, said);
                Ui.Run(() =>
                {
                    Assert.Empty(app.Field<ListView>("directorylistView").Items);
                    // The progress bar is hidden at the constructor's end.
                    Assert.False(app.Field<ProgressBar>("progressBar").Visible);
                });
                // The dropped folder is gone both from the saved list and as the current path.
                DirectoryBucket saved = App.SavedFolders();
                Assert.Empty(saved.list);
                Assert.Equal("", saved.currentPath);
                // Dropping the folder does not create it.
                Assert.False(Directory.Exists(vanished));
            }
        }

        [Fact]
        public void AnotherRunningInstanceIsDetected()
        {
            string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            try
            {
                // A configuration of its own, so that only the other process holds its lock.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Ui.NewFolder("config"));
                // On Unix, ApplicationData follows XDG_CONFIG_HOME, so lockFile lies inside the
                // new folder.
                string lockFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torviza", "MiFP.running");
                Directory.CreateDirectory(Path.GetDirectoryName(lockFile));
                File.WriteAllText(lockFile, "");
                // The child takes an exclusive, non-blocking lock on the file's first byte, prints
                // "held" only once it has the lock, and then sleeps 30 s.
                var holder = Process.Start(new ProcessStartInfo("python3",
                    "-c \"import fcntl,sys,time; f=open(sys.argv[1],'r+'); fcntl.lockf(f, fcntl.LOCK_EX|fcntl.LOCK_NB, 1, 0); print('held', flush=True); time.sleep(30)\" \"" + lockFile + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
                try
                {
                    // Reading the line waits until the lock is held, so the check cannot run too
                    // early.
                    Assert.Equal("held", holder.StandardOutput.ReadLine());
                    Assert.True(MDUtilities.CheckAppRunningStatus());
                }
                finally
                {
                    holder.Kill();
                }

                // A second fresh folder holds no locked file, so no other copy is seen, and this
                // check does not wait for the killed process to release its lock.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Ui.NewFolder("config"));
                Assert.False(MDUtilities.CheckAppRunningStatus());
            }
            finally
            {
                // The caller's value is restored even if a check fails.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            }
        }
    }
}
