/*
 * Drives the converter's main window through its options, preset, name-pattern, help and menu
 * paths, and checks the resulting controls, stored registry values and launched programs. Each
 * test starts a window with App.Start, reaches private handlers and fields by name through Ui, and
 * answers dialogs by passing Ui.AnswerModal a button text and a callback that edits the form
 * first. Find picks the first matching control of a type inside such a form. Programs the window
 * launches are replaced by Recorder scripts that write their arguments to a file, and Wait polls
 * for that file. Several tests write registry values or theme folders and undo them in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using FreeAllConverter;
using Xunit;

namespace Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Takes the first control of type T under the form, in the order Ui.All yields them, for
        /// which match is true. First throws InvalidOperationException when nothing matches, which
        /// fails the test. Callers pass t =&gt; true to take the first text box.
        /// </summary>
        static T Find<T>(Form form, Func<T, bool> match) where T : Control
        {
            return Ui.All(form).OfType<T>().First(match);
        }

        /// <summary>A script that records its arguments in a file, to stand for a program the window starts.</summary>
        static string Recorder(string folder, string name, out string record)
        {
            Directory.CreateDirectory(folder);
            record = Path.Combine(folder, name + ".args");
            // Any record left by an earlier run is deleted, so a record that appears later can
            // only come from this run's launch.
            File.Delete(record);
            string script = Path.Combine(folder, name + ".exe");
            // Though it ends in .exe, the file is a shell script that echoes all its arguments,
            // space separated, into the record. For example, launched with the single argument
            // en-US, the record holds en-US and a newline.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"" + record + "\"\n");
            // The script is marked executable; without this it could not be launched and no record
            // would ever appear.
            App.Run("chmod", "+x \"" + script + "\"");
            return script;
        }

        /// <summary>
        /// Polls done every 50 ms until it is true or ten seconds have passed. It then checks once
        /// more, so a condition met right at the deadline still counts, and returns false on a
        /// timeout, which callers turn into a failed assertion.
        /// </summary>
        static bool Wait(Func<bool> done)
        {
            for (DateTime end = DateTime.Now.AddSeconds(10); !done() && DateTime.Now < end; Thread.Sleep(50)) { }
            return done();
        }

        [Fact]
        public void OptionsOkWritesTheSettingsAndCancelKeepsThem()
        {
            using (var main = App.Start())
            {
                var optionsButton = Ui.Field<Button>(main, "optionsButton");
                // A new GUID suffix gives a folder that no earlier run can have stored, so the
                // equality checks below can pass only through this run's OK.
                string folder = Path.Combine(App.Media, "opt-" + Guid.NewGuid().ToString("N"));
                // The first text box of the options form is changed before Cancel is chosen, and
                // the next assertion checks that the main window's output folder did not take that
                // value.
                Ui.AnswerModal(() => optionsButton.PerformClick(), "Cancel", f => Find<TextBox>(f, t => true).Text = folder + "-cancelled");
                Assert.NotEqual(folder + "-cancelled", Ui.Field<TextBox>(main, "outputFolderBox").Text);

                Ui.AnswerModal(() => optionsButton.PerformClick(), "OK", f =>
                {
                    Find<TextBox>(f, t => true).Text = folder;
                    // The shutdown checkbox is found because its text equals the enum name
                    // Defs.PN.ShutDown, which is also the registry value name read back below.
                    Find<CheckBox>(f, c => c.Text == Defs.PN.ShutDown.ToString()).Checked = true;
                });
                Assert.Equal(folder, Ui.Field<TextBox>(main, "outputFolderBox").Text);
                // OK must both update the visible output folder and store it under App.Key. The
                // shutdown flag must read back as 1; the 0 passed in is only the default for a
                // missing value.
                Assert.Equal(folder, Regedit.ReadString(false, App.Key, Defs.PN.OutputFolder.ToString(), null));
                Assert.Equal(1, Regedit.ReadInt(false, App.Key, Defs.PN.ShutDown.ToString(), 0));
            }
        }

        [Fact]
        public void TheThemeChosenInOptionsIsLoadedAtTheNextStart()
        {
            // The Themes folder is resolved beside the assembly that holds Main, with CodeBase
            // turned into a local path.
            string themes = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Main).Assembly.CodeBase).LocalPath), "Themes");
            try
            {
                // A default theme and a Dark theme are created, each with a minimal theme.ini. The
                // options combo box is later found because it contains the Dark entry.
                foreach (string name in new[] { DvsMain.DefaultThemeId, "Dark" })
                {
                    Directory.CreateDirectory(Path.Combine(themes, name));
                    File.WriteAllText(Path.Combine(themes, name, "theme.ini"), "Borderless=0\n");
                }
                using (var main = App.Start())
                {
                    Assert.Equal(DvsMain.DefaultThemeId, Ui.Field<ThemeLoader>(main, "themeLoader").Name);
                    Ui.AnswerModal(() => Ui.Field<Button>(main, "optionsButton").PerformClick(), "OK",
                        f => Find<ComboBox>(f, c => c.Items.Contains("Dark")).SelectedItem = "Dark");
                    Assert.Equal("Dark", Ui.Field<ThemeLoader>(main, "themeLoader").Name);
                    // The first window is closed before the second start, so the final assertion
                    // reads a theme that an earlier window chose.
                    main.Close();
                }
                // The second start passes false, and its theme loader must still report Dark.
                using (var main = App.Start(false))
                    Assert.Equal("Dark", Ui.Field<ThemeLoader>(main, "themeLoader").Name);
            }
            finally
            {
                // The whole Themes folder, with both theme folders, is removed even when an
                // assertion above failed.
                Directory.Delete(themes, true);
            }
        }

        [Fact]
        public void ACultureSwitchChangesTheCategoryNamesNowAndAtTheNextStart()
        {
            using (var main = App.Start())
            {
                try
                {
                    // FinishCultureChange is invoked by name with a culture name. The first
                    // category must then appear in Russian, and the culture must be stored under
                    // the manager program's key rather than App.Key.
                    Ui.Call(main, "FinishCultureChange", "ru-RU");
                    Assert.Equal("Аудио", Ui.Field<ComboBox>(main, "categoryComboBox").Items[0]);
                    Assert.Equal("ru-RU", Regedit.ReadString(false, Programs.GetRegKey(Programs.ID.Manager), Defs.PN.CurrentCulture.ToString(), null));
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");  // as a new process starts
                    using (var next = App.Start(false))
                        Assert.Equal("Аудио", Ui.Field<ComboBox>(next, "categoryComboBox").Items[0]);
                }
                finally
                {
                    // Switching back to en-US in finally keeps later tests in English even after a
                    // failure. The check below confirms that the still-open window took the switch
                    // back.
                    Ui.Call(main, "FinishCultureChange", "en-US");
                }
                Assert.Equal("Audio", Ui.Field<ComboBox>(main, "categoryComboBox").Items[0]);
            }
        }

        [Fact]
        public void APresetAddedInTheEditorIsSelectedSavedAndReloaded()
        {
            using (var main = App.Start())
            {
                Ui.AnswerModal(() => Ui.Field<Button>(main, "editPresetsButton").PerformClick(), "OK", f =>
                {
                    // The add-as-new checkbox is found by its resource text, and the editor's
                    // first text box receives the new preset name.
                    Find<CheckBox>(f, c => c.Text == CommonData.AddAsNewPreset).Checked = true;
                    Ui.All(f).OfType<TextBox>().First().Text = "My preset";
                });
                Assert.StartsWith("My preset", Ui.Field<TextBox>(main, "presetDescriptionBox").Text);
                // The expected count of six includes the newly added preset.
                Assert.Equal(6, Ui.Field<DoubleCombo>(main, "presetCombo").Items.Count);
                main.Close();
            }
            using (var main = App.Start(false))
            {
                // After a restart, the preset list is searched for an item whose first line is the
                // new name, which shows the preset was saved.
                Assert.Contains(Ui.Field<DoubleCombo>(main, "presetCombo").Items.Cast<CustomListItem<CustomListItemRow>>(), i => i.Row.Line1 == "My preset");
            }
        }

        [Fact]
        public void TheNamePatternNamesTheOutputFiles()
        {
            using (var main = App.Start())
            {
                Ui.Call(main, "AddFiles", new List<string> { App.Tone() });
                try
                {
                    // The pattern {0}-x is entered. For the added tone, the assertion below
                    // expects the output name tone-x.mp3.
                    Ui.AnswerModal(() => Ui.Field<Button>(main, "nameFormatButton").PerformClick(), "OK", f => Find<TextBox>(f, t => true).Text = "{0}-x");
                    // GetConversionItems is called with false, and its result is cast to
                    // IList<ConversionItem>; the first item belongs to the added tone.
                    var items = (IList<ConversionItem>)Ui.Call(main, "GetConversionItems", false);
                    Assert.Equal("tone-x.mp3", Path.GetFileName(items[0].OutFilePath));
                }
                finally
                {
                    // The whole App.Key subtree is deleted, dropping the stored pattern. Passing
                    // false means no exception is thrown if the key is already gone.
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(App.Key, false);
                }
            }
        }

        [Fact]
        public void PreviewTogglesPlayAndStopAndTheTrackMenuPicksATrack()
        {
            using (var main = App.Start())
            {
                // The file holds two one-second sine streams at different pitches, each mapped as
                // its own track, so the track menu has two entries.
                string twoTracks = App.Make("two-tracks.mkv", "-f lavfi -i sine=f=300:d=1 -f lavfi -i sine=f=600:d=1 -map 0 -map 1");
                Ui.Call(main, "AddFiles", new List<string> { App.Tone(), twoTracks });
                var list = Ui.Field<ListView>(main, "fileList");
                var play = Ui.Field<ToolStripMenuItem>(main, "playMenuItem");
                // Only the first row is selected. MenuOpening is invoked with a fresh
                // CancelEventArgs before each check, so the item text reflects the current play
                // state.
                list.SelectedItems.Clear();
                list.Items[0].Selected = true;
                Ui.Call(main, "MenuOpening", null, new CancelEventArgs());
                Assert.Equal(CommonData.Play, play.Text);
                // Each click flips the item between Play and Stop, which is checked after the menu
                // opens again.
                play.PerformClick();
                Ui.Call(main, "MenuOpening", null, new CancelEventArgs());
                Assert.Equal(CommonData.Stop, play.Text);
                play.PerformClick();
                Ui.Call(main, "MenuOpening", null, new CancelEventArgs());
                Assert.Equal(CommonData.Play, play.Text);

                list.SelectedItems.Clear();
                list.Items[1].Selected = true;
                Ui.Call(main, "MenuOpening", null, new CancelEventArgs());
                // With the two-track row selected, the track submenu must list two entries, and
                // the first must start checked.
                var tracks = Ui.Field<ToolStripMenuItem>(main, "audioTrackMenu").DropDownItems.Cast<ToolStripMenuItem>().ToArray();
                Assert.Equal(2, tracks.Length);
                Assert.True(tracks[0].Checked);
                tracks[1].PerformClick();
                // Clicking the second entry must store track id 1 as the first selected audio
                // track of that row's item.
                Assert.Equal(1, ((ConversionItem)list.Items[1].Tag).Info.SelectedAudioTrackIds[0]);
            }
        }

        [Fact]
        public void HelpStartsTheLocalHelpProgramWithTheCulture()
        {
            string record;
            string folder = Path.Combine(App.Media, "help");
            // The recorder takes the converter's own name in the help folder, and AppPath under
            // App.Key is then pointed at that folder.
            Recorder(folder, "FreeAllConverter", out record);
            using (var main = App.Start())
            {
                Regedit.WriteValue(false, App.Key, "AppPath", folder);
                // HandleHelpRequested is called with the window as sender and a help event at the
                // origin point.
                Ui.Call(main, "HandleHelpRequested", main, new HelpEventArgs(System.Drawing.Point.Empty));
                Assert.True(Wait(() => File.Exists(record)));
                // The recorded arguments, with the newline trimmed, must equal the current UI
                // culture name, for example en-US.
                Assert.Equal(Thread.CurrentThread.CurrentUICulture.Name, File.ReadAllText(record).Trim());
            }
        }

        [Fact]
        public void TheProgramsMenuListsAndStartsInstalledSiblings()
        {
            string record;
            string folder = Path.Combine(App.Media, "siblings");
            // The recorder is named after the sibling's id, and its AppPath is written under that
            // sibling's own key, not App.Key.
            string sibling = Recorder(folder, Programs.ID.FreeAVIVideoConverter.ToString(), out record);
            string key = Programs.GetRegKey(Programs.ID.FreeAVIVideoConverter);
            Regedit.WriteValue(false, key, "AppPath", folder);
            try
            {
                using (var main = App.Start())
                {
                    Ui.Call(main, "MenuOpening", null, new CancelEventArgs());
                    var items = Ui.Field<ToolStripMenuItem>(main, "programsMenuItem").DropDownItems;
                    // Exactly one entry is expected. It must be tagged with the full script path,
                    // and clicking it must produce the record.
                    Assert.Equal(1, items.Count);
                    Assert.Equal(sibling, items[0].Tag);
                    items[0].PerformClick();
                    Assert.True(Wait(() => File.Exists(record)));
                }
            }
            finally
            {
                // The sibling's key is removed so that programs menus in other tests do not list
                // it.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void ThePrerequisiteCheckStartsWhenItsSettingIsOne()
        {
            string key = Programs.GetRegKey(Programs.ID.Manager), name = Defs.PN.ShowPrerequisiteForm.ToString();
            // Counts processes whose /proc/<pid>/cmdline contains PrerequisiteCheck.exe. Entries
            // that vanish or cannot be read during the scan throw and count as not matching.
            Func<int> running = () => Directory.GetDirectories("/proc").Count(d =>
            {
                try { return File.ReadAllText(Path.Combine(d, "cmdline")).Contains("PrerequisiteCheck.exe"); }
                catch (Exception) { return false; }
            });
            // The count taken before the start lets the test pass only when a new process appears,
            // whatever was already running.
            int before = running();
            try
            {
                Regedit.WriteValue(false, key, name, 1);
                using (var main = App.Start())
                    Assert.True(Wait(() => running() > before));
            }
            finally
            {
                // The setting is written back to 0, and every process whose full command line
                // matches is killed, including any started by the window.
                Regedit.WriteValue(false, key, name, 0);
                App.Run("pkill", "-f PrerequisiteCheck.exe");
            }
        }
    }
}
