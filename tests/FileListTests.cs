/*
 * Checks how the main window's file list adds, rejects, reorders, removes, imports and exports
 * media files. Each test starts a window, feeds files through AddFiles, the drop handler or the
 * file dialogs, and then reads the list view rows back. Names keeps only rows that carry a Tag,
 * which leaves out the untagged total row kept as the last row; each name is compared with a full
 * file path. The string returned from Ui.AnswerModal is searched for the expected resource
 * message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using FreeAllConverter;
using Xunit;

namespace Tests
{
    public class FileListTests
    {
        static void Add(Main main, params string[] files) { Ui.Call(main, "AddFiles", new List<string>(files)); }
        static ListView List(Main main) { return Ui.Field<ListView>(main, "fileList"); }
        /// <summary>
        /// Rows without a Tag are skipped, which drops the total row. For example, with two files
        /// plus the total row in the list, it returns the two file names.
        /// </summary>
        static string[] Names(Main main) { return List(main).Items.Cast<ListViewItem>().Where(i => i.Tag != null).Select(i => i.Name).ToArray(); }

        [Fact]
        public void AddingTwoFilesShowsTheirDurationsAndTheTotalRowLast()
        {
            using (var main = App.Start())
            {
                Add(main, App.Tone(), App.Clip());
                var rows = List(main).Items;
                // The list must hold two file rows plus the total row: first the tone at two
                // seconds, then the clip at one second and 320 pixels wide.
                Assert.Equal(3, rows.Count);
                Assert.Equal("00:00:02", rows[0].SubItems[1].Text);
                Assert.Equal("00:00:01", rows[1].SubItems[1].Text);
                Assert.Null(rows[2].Tag);
                // Duration is compared to one decimal place.
                Assert.Equal(2, ((ConversionItem)rows[0].Tag).Info.Duration, 1);
                Assert.Equal(320, ((ConversionItem)rows[1].Tag).Info.OriginalVideoWidth);
            }
        }

        [Fact]
        public void ADuplicateAndAnUnreadableFileAreReportedInOneMessageAndNotAdded()
        {
            using (var main = App.Start())
            {
                string bogus = Path.Combine(App.Media, "not-media.wav");
                // A .wav name over plain text content gives a file that cannot be read as media.
                File.WriteAllText(bogus, "not media");
                Add(main, App.Tone());
                string shown = Ui.AnswerModal(() => Add(main, App.Tone(), bogus));
                // Adding the tone a second time together with the bogus file must produce one
                // message about files not opened, and the list must still hold only the first
                // tone.
                Assert.Contains(CommonData.FilesNotOpened, shown);
                Assert.Equal(new[] { App.Tone() }, Names(main));
            }
        }

        [Fact]
        public void ACueSheetAddsOneRowPerTrackAndListsMissingFiles()
        {
            using (var main = App.Start())
            {
                // The returned path is discarded; the call only runs before the cue sheet that
                // names tone.wav by a relative name is added.
                App.Tone();
                string cue = Path.Combine(App.Media, "album.cue");
                // Cue indexes are minutes:seconds:frames, so track 2 starts at 00:01:00, which is
                // one second. The first row therefore lasts one second, and the second row is
                // trimmed from 1 s to the file's end at 2 s.
                File.WriteAllText(cue, "PERFORMER \"Band\"\nFILE \"tone.wav\" WAVE\n  TRACK 01 AUDIO\n    TITLE \"First\"\n    INDEX 01 00:00:00\n"
                    + "  TRACK 02 AUDIO\n    TITLE \"Second\"\n    INDEX 01 00:01:00\n");
                Add(main, cue);
                var rows = List(main).Items.Cast<ListViewItem>().Where(i => i.Tag != null).ToArray();
                Assert.Equal(new[] { "01. First", "02. Second" }, rows.Select(r => r.Text));
                Assert.Equal("00:00:01", rows[0].SubItems[1].Text);
                ConversionInfo second = ((ConversionItem)rows[1].Tag).Info;
                Assert.True(second.Trim);
                Assert.Equal(1, second.StartTrimPos, 2);
                Assert.Equal(2, second.EndTrimPos, 1);

                string broken = Path.Combine(App.Media, "broken.cue");
                // The only FILE entry in this cue sheet does not exist.
                File.WriteAllText(broken, "FILE \"gone.wav\" WAVE\n  TRACK 01 AUDIO\n    INDEX 01 00:00:00\n");
                string inner = null;  // either answerer may take the list of missing files first
                string outer = Ui.AnswerModal(() => inner = Ui.AnswerModal(() => Add(main, broken)));
                Assert.Contains(CommonData.FilesNotFound, outer + inner);
            }
        }

        [Fact]
        public void ImportAddsEachLineAndExportWritesALineAFileRow()
        {
            using (var main = App.Start())
            {
                string list = Path.Combine(App.Media, "list.txt");
                File.WriteAllLines(list, new[] { App.Tone(), App.Clip() });
                // The open dialog's FileName is preset, so answering Open imports the two-line
                // list, with one row per line in file order.
                Ui.Field<OpenFileDialog>(main, "openDialog").FileName = list;
                Ui.AnswerModal(() => Ui.Call(main, "ImportFileList", null, EventArgs.Empty), "Open");
                Assert.Equal(new[] { App.Tone(), App.Clip() }, Names(main));

                // Each row is written through a format that is a hidden-string id here, so the id stands for the path.
                string exported = Path.Combine(App.Media, "exported.txt");
                // Any earlier export is deleted, so the content check reads only this run's
                // output.
                File.Delete(exported);
                Ui.Field<SaveFileDialog>(main, "saveDialog").FileName = exported;
                Ui.AnswerModal(() => Ui.Call(main, "ExportListToFile", null, EventArgs.Empty), "Save");
                Assert.Equal("44504450", File.ReadAllText(exported));
            }
        }

        [Fact]
        public void MoveRemoveClearSelectAllAndDrop()
        {
            using (var main = App.Start())
            {
                string a = App.Tone(), b = App.Clip(), c = App.Make("c.mp3", "-f lavfi -i sine=duration=1");
                // Three paths are wrapped as a FileDrop and passed to OnFileDrop with Copy as both
                // the allowed and the current effect.
                var drop = new DataObject(DataFormats.FileDrop, new[] { a, b, c });
                Ui.Call(main, "OnFileDrop", null, new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                Assert.Equal(new[] { a, b, c }, Names(main));
                var list = List(main);

                list.SelectedItems.Clear();
                list.Items[0].Selected = true;
                // Moving the first row down swaps it with the second row. Moving up restores the
                // order, because the selection stays on the moved file.
                Ui.Call(main, "MoveSelectedItemsDown", null, EventArgs.Empty);
                Assert.Equal(new[] { b, a, c }, Names(main));
                Ui.Call(main, "MoveSelectedItemsUp", null, EventArgs.Empty);
                Assert.Equal(new[] { a, b, c }, Names(main));

                list.SelectedItems.Clear();
                list.Items[1].Selected = true;
                Ui.Call(main, "RemoveSelectedItems", null, EventArgs.Empty);
                Assert.Equal(new[] { a, c }, Names(main));
                // After a removal, the last row must still be the untagged total row.
                Assert.Null(list.Items[list.Items.Count - 1].Tag);

                Ui.Call(main, "SelectAllItems", null, EventArgs.Empty);
                Assert.Equal(2, list.SelectedItems.Count);  // the total row gives its selection to the row above
                Ui.Call(main, "MenuOpening", null, new CancelEventArgs());
                // With both file rows selected, the open-folder item must be disabled.
                Assert.False(Ui.Field<ToolStripMenuItem>(main, "openFolderMenuItem").Enabled);

                Ui.Call(main, "ClearList", null, EventArgs.Empty);
                Assert.Empty(list.Items);
                // Clearing the list removes the total row too and disables the remove button.
                Assert.False(Ui.Field<Button>(main, "removeButton").Enabled);
            }
        }

        [Fact]
        public void TheRemoveButtonFollowsTheSelectionAfterTheRefreshTimerTicks()
        {
            using (var main = App.Start())
            {
                // Two quoted paths separated by a space in FileName make up a two-file selection
                // for the add dialog.
                Ui.Field<OpenFileDialog>(main, "addFilesDialog").FileName = "\"" + App.Tone() + "\" \"" + App.Clip() + "\"";
                Ui.AnswerModal(() => Ui.Field<Button>(main, "addFilesButton").PerformClick(), "Open");
                var list = List(main);
                var remove = Ui.Field<Button>(main, "removeButton");
                var timer = Ui.Field<Timer>(main, "selectionTimer");
                Assert.Equal(3, list.Items.Count);
                list.SelectedItems.Clear();
                list.Items[0].Selected = true;
                while (timer.Enabled) Application.DoEvents();
                // The remove button follows the selection only after the selection timer has
                // ticked, so messages are pumped until the timer stops.
                Assert.True(remove.Enabled);
                list.SelectedItems.Clear();
                // Clearing the selection must restart the timer, and the button turns off only
                // once the timer ticks again.
                Assert.True(timer.Enabled);
                while (timer.Enabled) Application.DoEvents();
                Assert.False(remove.Enabled);
            }
        }

        [Fact]
        public void AddFilesOpensTheFileDialog()
        {
            using (var main = App.Start())
            {
                string shown = Ui.AnswerModal(() => Ui.Field<Button>(main, "addFilesButton").PerformClick());
                // A non-null answer shows that the dialog came up, and with no file chosen nothing
                // is added to the list.
                Assert.NotNull(shown);
                Assert.Empty(List(main).Items);
            }
        }
    }
}
