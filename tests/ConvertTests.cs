/*
 * End-to-end conversion tests on the main window. Each test starts on fresh settings, sends output
 * to a new folder, adds inputs through AddFiles and picks a category and preset by index. Convert
 * then clicks the Convert button and pumps messages until the progress window completes or hides.
 * The results are checked with ffprobe. The cases cover an audio and a video preset, a name that
 * is already taken, saving into the input folder, one failing item among good ones, cancelling,
 * and a command-line launch of the real exe.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using FreeAllConverter;
using Xunit;

namespace Tests
{
    public class ConvertTests
    {
        /// <summary>
        /// A new GUID-named folder keeps tests from finding each other's outputs. The folder is set
        /// only in the provider's memory, not the registry, and is not created here; tests that
        /// write into it first create it themselves.
        /// </summary>
        static string Output(Main main)
        {
            string dir = Path.Combine(App.Media, "out-" + Guid.NewGuid().ToString("N"));
            ((PropsProvider)Ui.Call(main, "GetProvider")).set(Defs.PN.OutputFolder.ToString(), dir);
            return dir;
        }

        /// <summary>
        /// The indexes are positions in the combos: category 0 is Audio and 1 is Video, and preset
        /// counts from the top of the chosen category's list.
        /// </summary>
        static void Choose(Main main, int category, int preset)
        {
            Ui.Field<ComboBox>(main, "categoryComboBox").SelectedIndex = category;
            Ui.Field<DoubleCombo>(main, "presetCombo").SelectedIndex = preset;
        }

        /// <summary>Starts the conversion as the Convert button does and pumps messages until the progress window reports completion or hides.</summary>
        internal static FormProgress Convert(Main main, Action whileRunning = null)
        {
            while (Ui.Field<Timer>(main, "selectionTimer").Enabled) Application.DoEvents();  // the buttons follow the selection
            Ui.Field<Button>(main, "convertButton").PerformClick();
            var progress = (FormProgress)Ui.Call(main, "CreateProgressForm");
            // The 60-second limit ends the loop even when the conversion stalls, so the caller's
            // asserts fail instead of the test hanging.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (progress.DisplayMode != ProgressDisplayMode.Completed && progress.Visible && DateTime.Now < end)
            {
                Application.DoEvents();
                // The callback runs once, on the first pump after the progress value rises above
                // zero, so it acts on an item that is already converting; it is then set to null
                // so it cannot run again.
                if (whileRunning != null && progress.ProgressValue > 0) { whileRunning(); whileRunning = null; }
                System.Threading.Thread.Sleep(20);
            }
            // One last pump lets the messages sent at the end of the run be handled before the
            // caller reads the form.
            Application.DoEvents();
            return progress;
        }

        static string Probe(string file, string entry)
        {
            // nw=1:nk=1 prints bare values with no section tags or key names; a stream entry
            // prints one line per stream, so callers take the first line.
            return App.Run("ffprobe", "-v error -show_entries " + entry + " -of default=nw=1:nk=1 \"" + file + "\"").Trim();
        }

        [Fact]
        public void TwoFilesConvertWithTheAudioPresetAndWithTheVideoPreset()
        {
            using (var main = App.Start())
            {
                string dir = Output(main);
                Ui.Call(main, "AddFiles", new List<string> { App.Tone(), App.Clip() });
                // Category 0, preset 0 is the audio list's first preset, so both the WAV and the
                // MP4 input give an .mp3 named after the input.
                Choose(main, 0, 0);
                FormProgress progress = Convert(main);
                Assert.Equal(ProgressDisplayMode.Completed, progress.DisplayMode);
                Assert.Contains(CommonData.ConversionCompleted, progress.Lines);
                Assert.Equal("mp3", Probe(Path.Combine(dir, "tone.mp3"), "format=format_name"));
                // Precision 0 compares the values rounded to whole numbers, so for example 2.04
                // seconds matches the 2-second tone.
                Assert.Equal(2, double.Parse(Probe(Path.Combine(dir, "tone.mp3"), "format=duration"), CultureInfo.InvariantCulture), 0);
                Assert.True(File.Exists(Path.Combine(dir, "clip.mp3")));
                // The progress window is cleared before the second run, so that run's completion
                // is not read from the first run's lines.
                progress.HideAndClear();

                Choose(main, 1, 0);
                Convert(main);
                string video = Path.Combine(dir, "clip.mp4");
                Assert.Contains("mp4", Probe(video, "format=format_name"));
                // The first stream is the video, so its width is 640 even though the 320x240
                // source was scaled up.
                Assert.Equal("640", Probe(video, "stream=width").Split('\n')[0]);
                Assert.Equal(1, double.Parse(Probe(video, "format=duration"), CultureInfo.InvariantCulture), 0);
            }
        }

        [Fact]
        public void AnExistingOutputGetsAnIndexedName()
        {
            using (var main = App.Start())
            {
                // Choose is not called here, so the conversion uses whatever preset a fresh start
                // selects.
                string dir = Output(main);
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, "tone.mp3"), "taken");
                Ui.Call(main, "AddFiles", new List<string> { App.Tone() });
                Convert(main);
                // The file that was already there keeps its text, and the new output takes the
                // next free name, " (1)" before the extension.
                Assert.Equal("taken", File.ReadAllText(Path.Combine(dir, "tone.mp3")));
                Assert.Equal("mp3", Probe(Path.Combine(dir, "tone (1).mp3"), "format=format_name"));
            }
        }

        [Fact]
        public void SavedInTheInputFolderTheOutputTakesTheInputNameWithThePresetExtension()
        {
            using (var main = App.Start())
            {
                string dir = Output(main);
                Directory.CreateDirectory(dir);
                string input = Path.Combine(dir, "tone.wav");
                // The input is placed in the output folder, so the input folder and the output
                // folder are the same here.
                File.Copy(App.Tone(), input);
                ((PropsProvider)Ui.Call(main, "GetProvider")).set(Defs.PN.SaveInInputFolder.ToString(), true);
                Ui.Call(main, "AddFiles", new List<string> { input });
                Convert(main);
                Assert.Equal("mp3", Probe(Path.Combine(dir, "tone.mp3"), "format=format_name"));
                // The input tone.wav and the output tone.mp3 differ in extension, so no indexed
                // name is expected.
                Assert.False(File.Exists(Path.Combine(dir, "tone (1).mp3")));
            }
        }

        [Fact]
        public void AnItemThatFailsGivesThePartialResultAndItsErrorRow()
        {
            using (var main = App.Start())
            {
                string dir = Output(main);
                string gone = Path.Combine(App.Media, "gone.wav");
                // Overwriting is allowed because an earlier run can leave gone.wav in the shared
                // media folder.
                File.Copy(App.Tone(), gone, true);
                Ui.Call(main, "AddFiles", new List<string> { App.Tone(), gone, App.Clip() });
                // The file is deleted after it has been added, so only its conversion fails while
                // the items before and after it still run.
                File.Delete(gone);
                FormProgress progress = Convert(main);
                Assert.Contains(CommonData.SomeFilesFailed, progress.Lines);
                Assert.Contains(progress.Lines, l => l.StartsWith(gone));
                // Exactly one error entry is expected, for the deleted file.
                Assert.Single(((IAVConverter)Ui.Call(main, "InitializeConverter")).ErrorInfos);
                Assert.True(File.Exists(Path.Combine(dir, "clip.mp3")));
            }
        }

        [Fact]
        public void CancelStopsTheRunningItemAndTheRest()
        {
            using (var main = App.Start())
            {
                string dir = Output(main);
                // Twenty seconds at 640x480 keeps the first item converting when the cancel fires
                // at the first progress value.
                string big = App.Make("long.mp4", "-f lavfi -i testsrc=duration=20:size=640x480:rate=25 -c:v mpeg4");
                Ui.Call(main, "AddFiles", new List<string> { big, App.Tone() });
                Choose(main, 1, 0);
                FormProgress progress = Convert(main, () => Ui.Call(main, "CancelConversion"));
                Assert.False(progress.Visible);
                // Neither the partly converted first item nor the item queued behind it may be
                // left in the output folder.
                Assert.False(File.Exists(Path.Combine(dir, "long.mp4")));
                Assert.False(File.Exists(Path.Combine(dir, "tone.mp4")));
            }
        }

        [Fact]
        public void StartOnTheCommandLineConvertsWithoutAClick()
        {
            // The launched exe is a separate process and reads its settings from the registry, so
            // the output folder goes there and not into an in-memory provider.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(App.Key, false);
            string dir = Path.Combine(App.Media, "cmd-" + Guid.NewGuid().ToString("N"));
            Regedit.WriteValue(false, App.Key, Defs.PN.OutputFolder.ToString(), dir);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FreeAllConverter.exe");
            using (Process p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + App.Tone() + "\" -start") { UseShellExecute = false }))
            {
                try
                {
                    // The file is polled every 200 ms for up to 40 s; the window stays open after
                    // converting, so the process is killed in the finally block.
                    DateTime end = DateTime.Now.AddSeconds(40);
                    while (!File.Exists(Path.Combine(dir, "tone.mp3")) && DateTime.Now < end)
                        System.Threading.Thread.Sleep(200);
                    Assert.True(File.Exists(Path.Combine(dir, "tone.mp3")));
                }
                finally
                {
                    p.Kill();
                }
            }
        }
    }
}
