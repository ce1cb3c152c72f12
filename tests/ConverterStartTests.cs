/*
 * Tests of startup and settings. They check that the category and preset combos are filled from
 * the presets file and follow each other. They check that the chosen category and preset survive a
 * close and a restart with the registry kept, and how leaving the output folder box handles
 * missing, relative and empty entries. Two tests launch the real exe under mono: one with no
 * ffmpeg on PATH, and one that starts it twice while single-instance mode is on.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Utils;
using Xunit;

namespace Tests
{
    public class ConverterStartTests
    {
        [Fact]
        public void StartFillsTheCombosFromThePresetsFile()
        {
            using (var main = App.Start())
            {
                var category = Ui.Field<ComboBox>(main, "categoryComboBox");
                var preset = Ui.Field<DoubleCombo>(main, "presetCombo");
                Assert.Equal(new[] { "Audio", "Video" }, category.Items.Cast<string>());
                // The audio category lists five presets and the video category lists three, and
                // the description box shows the selected preset.
                Assert.Equal(5, preset.Items.Count);
                Assert.StartsWith("MP3 192 kbit/s", Ui.Field<TextBox>(main, "presetDescriptionBox").Text);

                // Setting SelectedIndex raises the change handling at once, so the preset list and
                // the description are already updated on the next line.
                category.SelectedIndex = 1;
                Assert.Equal(3, preset.Items.Count);
                Assert.StartsWith("MP4 640x360", Ui.Field<TextBox>(main, "presetDescriptionBox").Text);
            }
        }

        [Fact]
        public void TheChosenCategoryAndPresetAreSavedOnCloseAndRestored()
        {
            using (var main = App.Start())
            {
                Ui.Field<ComboBox>(main, "categoryComboBox").SelectedIndex = 1;
                Ui.Field<DoubleCombo>(main, "presetCombo").SelectedIndex = 2;
                // Closing the window is what saves the choices; the second Start passes false so
                // the key and presets file are kept.
                main.Close();
            }
            using (var main = App.Start(false))
            {
                Assert.Equal(1, Ui.Field<ComboBox>(main, "categoryComboBox").SelectedIndex);
                Assert.Equal(2, Ui.Field<DoubleCombo>(main, "presetCombo").SelectedIndex);
            }
        }

        [Fact]
        public void LeavingTheOutputFolderBoxRestoresRelativeEntriesAndCreatesMissingFolders()
        {
            using (var main = App.Start())
            {
                var box = Ui.Field<TextBox>(main, "outputFolderBox");
                string missing = Path.Combine(App.Media, "out-" + Guid.NewGuid().ToString("N"));
                box.Text = missing;
                // The handler is called directly with the box as sender, standing in for the user
                // leaving the box.
                Ui.Call(main, "ValidateOutputFolder", box, EventArgs.Empty);
                string saved = box.Text;
                // StartsWith because the saved text may carry an ending after the typed folder.
                Assert.StartsWith(missing, saved);
                Assert.True(Directory.Exists(saved));
                // Validation writes the folder to the registry right away, not only on close.
                Assert.Equal(saved, Regedit.ReadString(false, App.Key, Defs.PN.OutputFolder.ToString(), null));

                // The saved folder comes back (with the ending the code appends, a hidden-string id here).
                box.Text = "relative/folder";
                // A relative entry is not accepted, and the last saved folder comes back.
                Ui.Call(main, "ValidateOutputFolder", box, EventArgs.Empty);
                Assert.StartsWith(saved, box.Text);
                // An empty entry also brings back the last saved folder.
                box.Text = "";
                Ui.Call(main, "ValidateOutputFolder", box, EventArgs.Empty);
                Assert.StartsWith(saved, box.Text);
            }
        }

        [Fact]
        public void WithoutTheConverterToolsTheStartShowsItsErrorDialogInsteadOfCrashing()
        {
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(App.Key, false);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FreeAllConverter.exe");
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardError = true };
            // With no ffmpeg reachable, the start has to fail its check for the converter tools.
            psi.EnvironmentVariables["PATH"] = "/nonexistent";  // no ffmpeg, as on a machine without it
            using (Process start = Process.Start(psi))
            {
                // The error dialog keeps the process waiting; an escaped exception ends it at once.
                bool exited = start.WaitForExit(10000);
                // Exiting within 10 s counts as a crash. The process is killed when it is still
                // waiting, and its error output becomes the assert message.
                if (!exited) start.Kill();
                Assert.False(exited, start.StandardError.ReadToEnd());
            }
        }

        [Fact]
        public void WithAllowMultipleInstancesZeroASecondLaunchHandsOverAndExits()
        {
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(App.Key, false);
            // A value of 0 turns on single-instance mode, so a second launch is expected to hand
            // over to the running one.
            Regedit.WriteValue(false, App.Key, Defs.PN.AllowMultipleInstances.ToString(), 0);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FreeAllConverter.exe");
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false };
            using (Process first = Process.Start(psi))
            {
                try
                {
                    // Six seconds lets the first instance finish starting before the second one is
                    // launched.
                    Thread.Sleep(6000);
                    Assert.False(first.HasExited);
                    using (Process second = Process.Start(psi))
                    {
                        // The second launch must end within 15 s with exit code 0, and the first
                        // must still be running afterwards.
                        Assert.True(second.WaitForExit(15000));
                        Assert.Equal(0, second.ExitCode);
                    }
                    Assert.False(first.HasExited);
                }
                finally
                {
                    first.Kill();
                    // The key is deleted again so that no later test inherits single-instance
                    // mode.
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(App.Key, false);
                }
            }
        }
    }
}
