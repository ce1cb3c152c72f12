/*
 * Provides static adapters that each take weakly typed object arguments, cast them to a concrete
 * WinForms, IO, process, threading or collection type, and forward to a single member of that
 * type. Return values come back as object or a primitive, so callers cast again on the way out.
 * None of the methods keep state or depend on call order, except where the wrapped API does, as
 * with BeginUpdate and EndUpdate. A wrong argument type raises InvalidCastException at the cast. A
 * null argument reaches the member call and usually fails there with NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Diagnostics;
using System.Threading;
using TagAdapter;
using DVDVideoSoft.Utils;
using DVDVideoSoft.Resources;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.Controls;

namespace FreeAllConverter
{
	public sealed partial class Main : DvsMain
	{
		/// <summary>
		/// Returns a non-generic IEnumerator boxed as object, so the caller must cast it back
		/// before calling MoveNext and Current.
		/// </summary>
		internal static object GetSelectedIndicesEnumerator(object indices)
		{
			return ((ListView.SelectedIndexCollection)indices).GetEnumerator();
		}

		internal static void RemoveListViewItem(object items, object item)
		{
			((ListView.ListViewItemCollection)items).Remove((ListViewItem)item);
		}

		internal static object GetSubItem(object subItems, int index)
		{
			return ((ListViewItem.ListViewSubItemCollection)subItems)[index];
		}

		/// <summary>
		/// Converts fractional seconds, so 90.5 gives one minute, thirty and a half seconds; NaN or
		/// values beyond TimeSpan's range throw instead of clamping.
		/// </summary>
		internal static TimeSpan SecondsToTimeSpan(double seconds)
		{
			return TimeSpan.FromSeconds(seconds);
		}

		internal static void SetSubItemText(object subItem, object text)
		{
			((ListViewItem.ListViewSubItem)subItem).Text = (string)text;
		}

		/// <summary>
		/// Returns the same ListViewItem instance that was added, now owned by the collection,
		/// rather than a copy.
		/// </summary>
		internal static object AddListViewItem(object items, object item)
		{
			return ((ListView.ListViewItemCollection)items).Add((ListViewItem)item);
		}

		internal static void EnsureItemVisible(object item)
		{
			((ListViewItem)item).EnsureVisible();
		}

		internal static object GetSelectedItem(object selectedItems, int index)
		{
			return ((ListView.SelectedListViewItemCollection)selectedItems)[index];
		}

		internal static int GetItemIndex(object item)
		{
			return ((ListViewItem)item).Index;
		}

		/// <summary>
		/// Any List&lt;ConversionItem&gt; or other ICollection&lt;ConversionItem&gt; passes the
		/// cast; a plain IEnumerable does not.
		/// </summary>
		internal static int GetConversionItemCount(object items)
		{
			return ((ICollection<ConversionItem>)items).Count;
		}

		internal static void ResumeControlLayout(object control)
		{
			((Control)control).ResumeLayout();
		}

		/// <summary>
		/// Passes the flag to ArrangeControls unchanged, with no check or conversion of its own.
		/// </summary>
		internal static void SetLockState(object adjuster, bool locked)
		{
			((LayoutAdjuster)adjuster).ArrangeControls(locked);
		}

		/// <summary>
		/// Returns the shared CommonData text typed as object; the other text getters below work
		/// the same way, though a few return string directly.
		/// </summary>
		internal static object GetConversionProgressText()
		{
			return CommonData.ConversionProgress;
		}

		/// <summary>
		/// Like SetLockState, forwards the bool untouched, here to AdjustControlPositions.
		/// </summary>
		internal static void SetProgressVisible(object adjuster, bool visible)
		{
			((LayoutAdjuster)adjuster).AdjustControlPositions(visible);
		}

		internal static void SetListViewBorderStyle(object listView, BorderStyle style)
		{
			((ListView)listView).BorderStyle = style;
		}

		internal static void SetTextBoxBorderStyle(object textBox, BorderStyle style)
		{
			((TextBoxBase)textBox).BorderStyle = style;
		}

		/// <summary>
		/// Compares ordinally and case-sensitively; a null first argument throws, while a null
		/// second argument just yields false.
		/// </summary>
		internal static bool StringEquals(object first, object second)
		{
			return ((string)first).Equals((string)second);
		}

		internal static bool DirectoryExists(object path)
		{
			return Directory.Exists((string)path);
		}

		internal static object CreateDirectory(object path)
		{
			return Directory.CreateDirectory((string)path);
		}

		/// <summary>
		/// Uses culture-sensitive comparison; a null sorts before any string and two nulls compare
		/// as 0, so callers should rely only on the sign.
		/// </summary>
		internal static int CompareStrings(object first, object second, bool ignoreCase)
		{
			return string.Compare((string)first, (string)second, ignoreCase);
		}

		internal static object GetExceptionMessage(object exception)
		{
			return ((Exception)exception).Message;
		}

		/// <summary>
		/// For example, PowerOf(1024, 2) returns 1048576.0; the result is a double, so large
		/// integer powers can lose precision.
		/// </summary>
		internal static double PowerOf(double x, double y)
		{
			return Math.Pow(x, y);
		}

		/// <summary>
		/// For example, ("abcdef", 2, 3) yields "cde"; a start plus length past the end throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal static object ExtractSubstring(object text, int startIndex, int length)
		{
			return ((string)text).Substring(startIndex, length);
		}

		/// <summary>
		/// Reads the size in bytes from disk; a missing file or a directory path throws
		/// FileNotFoundException.
		/// </summary>
		internal static long GetFileLength(object fileInfo)
		{
			return ((FileInfo)fileInfo).Length;
		}

		/// <summary>
		/// Returns the same builder so calls can chain; the format may use only {0} to {2}, and a
		/// {3} placeholder throws FormatException.
		/// </summary>
		internal static object AppendFormatted(object builder, object format, object arg0, object arg1, object arg2)
		{
			return ((StringBuilder)builder).AppendFormat((string)format, arg0, arg1, arg2);
		}

		/// <summary>
		/// Builds a new ListViewItem from the text and returns it, so the caller can then set its
		/// Tag or subitems.
		/// </summary>
		internal static object AddListViewItemText(object items, object text)
		{
			return ((ListView.ListViewItemCollection)items).Add((string)text);
		}

		internal static int GetTrackInfoCount(object tracks)
		{
			return ((ICollection<TrackSet.BasicTrackInfo>)tracks).Count;
		}

		internal static void ClearIntSet(object set)
		{
			((ICollection<int>)set).Clear();
		}

		internal static void SetItemTag(object item, object tag)
		{
			((ListViewItem)item).Tag = tag;
		}

		/// <summary>
		/// Shows the dialog modally with no owner window and blocks until it closes.
		/// </summary>
		internal static DialogResult ShowCommonDialog(object dialog)
		{
			return ((CommonDialog)dialog).ShowDialog();
		}

		internal static object GetSelectedFolderPath(object dialog)
		{
			return ((FolderBrowserDialog)dialog).SelectedPath;
		}

		internal static bool FocusControl(object control)
		{
			return ((Control)control).Focus();
		}

		internal static object GetOutputFolderMissingText()
		{
			return CommonData.OutputFolderNotExist;
		}

		internal static object GetInformationCaption()
		{
			return CommonData.Information;
		}

		internal static object GetNotEnoughSpaceText()
		{
			return CommonData.NotEnoughSpace;
		}

		internal static int GetBuilderLength(object builder)
		{
			return ((StringBuilder)builder).Length;
		}

		/// <summary>
		/// Returns the same builder; for example, on a length-10 builder, Remove(8, 2) drops the
		/// last two characters, the usual way to trim a trailing separator.
		/// </summary>
		internal static object RemoveBuilderRange(object builder, int startIndex, int length)
		{
			return ((StringBuilder)builder).Remove(startIndex, length);
		}

		internal static bool ContainsSelectedItem(object selectedItems, object item)
		{
			return ((ListView.SelectedListViewItemCollection)selectedItems).Contains((ListViewItem)item);
		}

		/// <summary>
		/// Suspends repainting of the list until a matching EndListUpdate; if the calls are not
		/// balanced, the list stays unpainted.
		/// </summary>
		internal static void BeginListUpdate(object listView)
		{
			((ListView)listView).BeginUpdate();
		}

		/// <summary>
		/// Removes the item from whichever ListView owns it, so unlike RemoveListViewItem no
		/// collection is needed.
		/// </summary>
		internal static void RemoveItem(object item)
		{
			((ListViewItem)item).Remove();
		}

		internal static bool IsControlFocused(object control)
		{
			return ((Control)control).Focused;
		}

		/// <summary>
		/// FocusedItem is null when no row has focus, so the result must be null-checked.
		/// </summary>
		internal static object GetFocusedItem(object listView)
		{
			return ((ListView)listView).FocusedItem;
		}

		internal static void SetItemFocused(object item, bool focused)
		{
			((ListViewItem)item).Focused = focused;
		}

		internal static void SelectControl(object control)
		{
			((Control)control).Select();
		}

		internal static void EndListUpdate(object listView)
		{
			((ListView)listView).EndUpdate();
		}

		/// <summary>
		/// A WinForms timer raises Tick on the UI thread, so stopping it here keeps Tick handlers
		/// from running further.
		/// </summary>
		internal static void StopTimer(object timer)
		{
			((System.Windows.Forms.Timer)timer).Stop();
		}

		internal static void StartTimer(object timer)
		{
			((System.Windows.Forms.Timer)timer).Start();
		}

		internal static bool IsItemSelected(object item)
		{
			return ((ListViewItem)item).Selected;
		}

		internal static int IndexOfListViewItem(object items, object item)
		{
			return ((ListView.ListViewItemCollection)items).IndexOf((ListViewItem)item);
		}

		internal static string GetPlayText()
		{
			return CommonData.Play;
		}

		internal static void SetToolStripItemText(object item, object text)
		{
			((ToolStripItem)item).Text = (string)text;
		}

		internal static object GetToolStripItemTag(object item)
		{
			return ((ToolStripItem)item).Tag;
		}

		internal static void SetMenuItemChecked(object menuItem, bool isChecked)
		{
			((ToolStripMenuItem)menuItem).Checked = isChecked;
		}

		/// <summary>
		/// Shell execute must be on to open documents through their associated program; with it
		/// off, FileName must name an executable.
		/// </summary>
		internal static void SetUseShellExecute(object startInfo, bool useShellExecute)
		{
			((ProcessStartInfo)startInfo).UseShellExecute = useShellExecute;
		}

		/// <summary>
		/// May return null when no new process is created, for example when the shell hands the
		/// file to an already running program.
		/// </summary>
		internal static object StartProcess(object startInfo)
		{
			return Process.Start((ProcessStartInfo)startInfo);
		}

		/// <summary>
		/// Shows the message with no caption and no owner window.
		/// </summary>
		internal static DialogResult ShowMessage(object text)
		{
			return MessageBox.Show((string)text);
		}

		internal static void ClearListViewItems(object items)
		{
			((ListView.ListViewItemCollection)items).Clear();
		}

		internal static void ClearArtworkMap(object artworks)
		{
			((ICollection<KeyValuePair<ArtworkType, string>>)artworks).Clear();
		}

		internal static DialogResult ShowCommonDialogOwned(object dialog, object owner)
		{
			return ((CommonDialog)dialog).ShowDialog((IWin32Window)owner);
		}

		internal static object GetSelectedFileName(object dialog)
		{
			return ((FileDialog)dialog).FileName;
		}

		internal static void WriteText(object writer, object text)
		{
			((TextWriter)writer).Write((string)text);
		}

		internal static void CloseWriter(object writer)
		{
			((TextWriter)writer).Close();
		}

		/// <summary>
		/// Returns null at end of stream, which is what a read loop should test for to stop.
		/// </summary>
		internal static object ReadTextLine(object reader)
		{
			return ((TextReader)reader).ReadLine();
		}

		/// <summary>
		/// Closing the reader also closes the stream it wraps, so it must not be read again
		/// afterward.
		/// </summary>
		internal static void CloseReader(object reader)
		{
			((TextReader)reader).Close();
		}

		internal static object GetFilesNotOpenedText()
		{
			return CommonData.FilesNotOpened;
		}

		/// <summary>
		/// Null parts count as empty, so ("a", null, "c") yields "ac".
		/// </summary>
		internal static object ConcatThreeStrings(object first, object second, object third)
		{
			return string.Concat((string)first, (string)second, (string)third);
		}

		internal static object GetWarningCaption()
		{
			return CommonData.Warning;
		}

		internal static DialogResult ShowMessageWithCaption(object text, object caption)
		{
			return MessageBox.Show((string)text, (string)caption);
		}

		internal static object GetControlText(object control)
		{
			return ((Control)control).Text;
		}

		internal static bool IsPathRooted(object path)
		{
			return Path.IsPathRooted((string)path);
		}

		internal static object GetSpecialFolderPath(Environment.SpecialFolder folder)
		{
			return Environment.GetFolderPath(folder);
		}

		/// <summary>
		/// Set in DragEnter or DragOver, the effect decides whether the cursor shows a drop as
		/// allowed.
		/// </summary>
		internal static object GetDragData(object args)
		{
			return ((DragEventArgs)args).Data;
		}

		/// <summary>
		/// Returns null when the data holds no entry in that format; for file drops the value is a
		/// string array of paths.
		/// </summary>
		internal static object GetDataFromObject(object data, object format)
		{
			return ((IDataObject)data).GetData((string)format);
		}

		internal static void EnsureItemVisibleAt(object listView, int index)
		{
			((ListView)listView).EnsureVisible(index);
		}

		internal static void SetDragEffect(object args, DragDropEffects effect)
		{
			((DragEventArgs)args).Effect = effect;
		}

		/// <summary>
		/// Maps a position in the selection to a row index; with rows 2 and 5 selected, position 1
		/// yields 5.
		/// </summary>
		internal static int GetSelectedIndexAt(object indices, int index)
		{
			return ((ListView.SelectedIndexCollection)indices)[index];
		}

		/// <summary>
		/// Returns a new item that belongs to no ListView, so it can be inserted elsewhere.
		/// </summary>
		internal static object CloneItem(object item)
		{
			return ((ListViewItem)item).Clone();
		}

		internal static void SetListViewItemAt(object items, int index, object item)
		{
			((ListView.ListViewItemCollection)items)[index] = (ListViewItem)item;
		}

		internal static int GetTimerInterval(object timer)
		{
			return ((System.Windows.Forms.Timer)timer).Interval;
		}

		internal static void CloseForm(object form)
		{
			((Form)form).Close();
		}

		/// <summary>
		/// Unlike StringEquals, the string inequality operator accepts null on either side without
		/// throwing.
		/// </summary>
		internal static bool IsNotEqual(object first, object second)
		{
			return (string)first != (string)second;
		}

		/// <summary>
		/// Shows the form modally, centred on and owned by the given window, and returns how it was
		/// closed.
		/// </summary>
		internal static DialogResult ShowFormDialog(object form, object owner)
		{
			return ((Form)form).ShowDialog((IWin32Window)owner);
		}

		internal static void SetToolStripItemEnabled(object item, bool enabled)
		{
			((ToolStripItem)item).Enabled = enabled;
		}

		internal static string GetStopText()
		{
			return CommonData.Stop;
		}

		internal static string GetOpenInExternalPlayerText()
		{
			return CommonData.OpenInExternalPlayer;
		}

		internal static object GetDropDownItems(object item)
		{
			return ((ToolStripDropDownItem)item).DropDownItems;
		}

		internal static void ClearToolStripItems(object items)
		{
			((ToolStripItemCollection)items).Clear();
		}

		internal static string GetAudioStreamsText()
		{
			return CommonData.AudioStreams;
		}

		/// <summary>
		/// Returns the created item so its Tag can be set afterward with SetToolStripItemTag.
		/// </summary>
		internal static object AddToolStripItem(object items, object text, object image, object onClick)
		{
			return ((ToolStripItemCollection)items).Add((string)text, (Image)image, (EventHandler)onClick);
		}

		internal static void SetToolStripItemTag(object item, object tag)
		{
			((ToolStripItem)item).Tag = tag;
		}

		internal static int GetIntCollectionCount(object collection)
		{
			return ((ICollection<int>)collection).Count;
		}

		internal static object GetToolStripItemAt(object items, int index)
		{
			return ((ToolStripItemCollection)items)[index];
		}

		/// <summary>
		/// Control.ControlCollection derives from ArrangedElementCollection, so this counts a
		/// container's child controls.
		/// </summary>
		internal static int GetArrangedElementCount(object elements)
		{
			return ((System.Windows.Forms.Layout.ArrangedElementCollection)elements).Count;
		}

		internal static string GetNoAudioStreamsText()
		{
			return CommonData.NoAudioStreams;
		}

		internal static bool IsToolStripItemEnabled(object item)
		{
			return ((ToolStripItem)item).Enabled;
		}

		internal static object GetProcessStartInfo(object process)
		{
			return ((Process)process).StartInfo;
		}

		internal static void SetFileName(object startInfo, object fileName)
		{
			((ProcessStartInfo)startInfo).FileName = (string)fileName;
		}

		internal static object GetFileName(object startInfo)
		{
			return ((ProcessStartInfo)startInfo).FileName;
		}

		internal static object GetCurrentThread()
		{
			return Thread.CurrentThread;
		}

		internal static object GetCurrentCulture(object thread)
		{
			return ((Thread)thread).CurrentCulture;
		}

		internal static object GetCultureName(object culture)
		{
			return ((CultureInfo)culture).Name;
		}

		internal static void SetArguments(object startInfo, object arguments)
		{
			((ProcessStartInfo)startInfo).Arguments = (string)arguments;
		}

		/// <summary>
		/// Returns false when an existing process is reused instead of a new one being started.
		/// </summary>
		internal static bool StartProcessInstance(object process)
		{
			return ((Process)process).Start();
		}

		/// <summary>
		/// Starts the named file or program and returns its Process, or null if none was created.
		/// </summary>
		internal static object StartProcessByName(object fileName)
		{
			return Process.Start((string)fileName);
		}

		internal static int AddSelectedIndex(object indices, int index)
		{
			return ((ListView.SelectedIndexCollection)indices).Add(index);
		}

		/// <summary>
		/// Works only for a thread built with a parameterized start delegate, and only once per
		/// Thread object; a second start throws ThreadStateException.
		/// </summary>
		internal static void StartThread(object thread, object parameter)
		{
			((Thread)thread).Start(parameter);
		}

		internal static object GetConnectionErrorText()
		{
			return CommonData.ConnectionError;
		}

		/// <summary>
		/// Passing the owner keeps the box modal to that window rather than to the whole
		/// application.
		/// </summary>
		internal static DialogResult ShowMessageOwned(object owner, object text, object caption)
		{
			return MessageBox.Show((IWin32Window)owner, (string)text, (string)caption);
		}

		internal static object GetCantFindTagsText()
		{
			return CommonData.CantFindTags;
		}

		/// <summary>
		/// Calls ToString on each element and treats null as empty, so {"Track ", 3, ".mp3"} yields
		/// "Track 3.mp3".
		/// </summary>
		internal static object ConcatObjects(object values)
		{
			return string.Concat((object[])values);
		}
	}
}
