/*
 * Tests reading, editing and looking up audio tags for a row in the main window. Tagged makes a
 * one-second file with title, artist, album, date and track metadata. WithRow starts a window,
 * adds one file and pumps messages until the selection timer stops, so the row is ready before any
 * dialog opens. Info reads the ConversionInfo behind a row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Utils;
using FreeAllConverter;
using Xunit;

namespace Tests
{
    public class TagTests
    {
        static string Tagged()
        {
            return App.Make("tagged.mp3", "-f lavfi -i sine=duration=1 -metadata title=Song -metadata artist=Band -metadata album=Record -metadata date=2001 -metadata track=3");
        }

        static ConversionInfo Info(Main main, int row) { return ((ConversionItem)Ui.Field<ListView>(main, "fileList").Items[row].Tag).Info; }

        static Main WithRow(string file)
        {
            var main = App.Start();
            Ui.Call(main, "AddFiles", new List<string> { file });
            while (Ui.Field<Timer>(main, "selectionTimer").Enabled) Application.DoEvents();
            return main;
        }

        [Fact]
        public void AddingATaggedFileReadsItsTags()
        {
            using (var main = WithRow(Tagged()))
            {
                ConversionInfo info = Info(main, 0);
                // Track is compared as the integer 3, and the other tags are compared as strings.
                Assert.Equal(new object[] { "Song", "Band", "Record", "2001", 3 }, new object[] { info.Title, info.Artist, info.Album, info.Year, info.Track });
            }
        }

        [Fact]
        public void AnEditInTheTagDialogIsAppliedToTheRowAndWrittenIntoTheConvertedFile()
        {
            using (var main = WithRow(Tagged()))
            {
                string dir = Path.Combine(App.Media, "tags-" + Guid.NewGuid().ToString("N"));
                ((PropsProvider)Ui.Call(main, "GetProvider")).set(Defs.PN.OutputFolder.ToString(), dir);
                Ui.AnswerModal(() => Ui.Field<Button>(main, "editTagsButton").PerformClick(), "OK",
                    form => Ui.Field<TextBox>(form, "title").Text = "Edited");
                Assert.Equal("Edited", Info(main, 0).Title);
                Assert.Equal("Band", Info(main, 0).Artist);

                // After ConvertTests.Convert, TagLib reads the written file to show that the
                // edited title reached it and the unchanged artist was kept.
                ConvertTests.Convert(main);
                using (TagLib.File file = TagLib.File.Create(Path.Combine(dir, "tagged.mp3")))
                {
                    Assert.Equal("Edited", file.Tag.Title);
                    Assert.Equal("Band", file.Tag.FirstPerformer);
                }
            }
        }

        [Fact]
        public void AutoTagsFillTheRowFromTheServiceAndReportNotFound()
        {
            using (var main = WithRow(Tagged()))
            {
                // The advanced dialog's auto-tags button fills its fields; OK applies them to the row.
                Info(main, 0).Title = null;
                Info(main, 0).Album = null;
                Ui.AnswerModal(() => Ui.Field<Button>(main, "editTagsButton").PerformClick(), "OK",
                    form => Ui.All(form).OfType<Button>().First(b => b.Text == DVDVideoSoft.Resources.CommonData.AutoTags).PerformClick());
                Assert.Equal("Song", Info(main, 0).Title);
                Assert.Equal("Record", Info(main, 0).Album);
            }
            using (var main = WithRow(App.Tone()))
            {
                // For the plain tone, which has no tags, EditSelectedTags must show the not-found
                // message.
                string shown = Ui.AnswerModal(() => Ui.Call(main, "EditSelectedTags"));
                Assert.Contains(FreeAllConverter.Strings.TagsNotFoundMessage, shown);
            }
        }
    }
}
