/*
 * Handles the file list's context menu and related actions of the main form: it enables menu items
 * by the current selection, fills the external-programs submenu, previews audio, opens help and
 * looks up tags for a file. Tag lookup starts a worker thread that analyzes the file while a modal
 * waiting form is shown. The worker reports through HandleAnalysisResult, which moves to the UI
 * thread with Invoke, applies tags to the matching list item and closes the waiting form held in
 * gettingTagsForm. A download helper with optional proxy settings sits alongside.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using DVDVideoSoft;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Utils;
using DVDVideoSoft.Resources;
using DVDVideoSoft.RockIdHelper;

namespace FreeAllConverter
{
	public sealed partial class Main : DvsMain
	{
        #region ContextMenu

        private void BuildProgramMenu()
        {
            // The submenu is built once; a non-empty list means it is already filled, so entries
            // are not added twice. If no program is found, it stays empty and the lookup repeats
            // on the next opening.
            if (programsMenuItem.DropDownItems.Count != 0)
                return;

            foreach (Programs.ID id in new List<Programs.ID> { 
                                            Programs.ID.FreeAVIVideoConverter,
                                            Programs.ID.FreeVideoToTabletPCConverter,
                                            Programs.ID.FreeVideoToiPhoneConverter
                                           })
            {
                String strServicePath = null;
                // A failing path lookup is swallowed so one missing program does not stop the
                // others; a null or empty path skips that entry.
                try
                {
                    strServicePath = Programs.GetAppPath(id.ToString());
                }
                catch { }
                
                if (String.IsNullOrEmpty(strServicePath))
                    continue;
                
                // The program path goes into Tag so the shared OpenInExternalApp handler knows
                // which program to launch.
                programsMenuItem.DropDownItems.Add(
                    Programs.GetHumanName(id), null, OpenInExternalApp).Tag = strServicePath;
            }
        }

		private void MenuOpening (object sender, CancelEventArgs e)
		{
			// Opening the folder and editing tags need exactly one selected item; tag editing also
			// follows the toolbar button's state.
			openFolderMenuItem.Enabled = (fileList.SelectedItems.Count == 1);
			editTagsMenuItem.Enabled = (openFolderMenuItem.Enabled && editTagsButton.Enabled);
			// Exporting, clearing, removing and choosing an audio track need only a non-empty
			// list, whatever is selected.
			exportListMenuItem.Enabled = (0 < fileList.Items.Count);

			clearListMenuItem.Enabled = exportListMenuItem.Enabled;
			removeMenuItem.Enabled = exportListMenuItem.Enabled;
			audioTrackMenu.Enabled = exportListMenuItem.Enabled;

			bool bOneSelected = (fileList.SelectedItems.Count == 1);
			UpdateMenuState(bOneSelected);
			BuildAudioTrackMenu(bOneSelected);

			BuildProgramMenu();
		}

		private void SelectAllItems(object sender, System.EventArgs e)
		{
	        foreach (ListViewItem lvi in fileList.Items)
                lvi.Selected = true;
		}

		private void OnFileListMouseClick(object sender, MouseEventArgs e)
		{
			// Acts only when a click leaves nothing selected in a non-empty list; it then selects
			// the last item, e.g. index 4 of 5 items.
			if (fileList.SelectedIndices.Count != 0)
				return;

			if (fileList.Items.Count <= 0)
				return;

			fileList.SelectedIndices.Add(fileList.Items.Count - 1);
		}

        #endregion

		private void OnSelectionTimerTick(object sender, EventArgs e)
		{
			// Stopping first makes the timer fire once per start, so RefreshItems runs once
			// instead of repeating.
			selectionTimer.Stop();
			RefreshItems();
		}

		private void PlayPreviewAudio(object sender, EventArgs e)
		{
			Log.Debug(Resources2.ResourceIds.GetString(5202));

			// Uses the first selected index and expects at least one selection; the item's Name is
			// the path given to the player or the shell.
			string str = fileList.Items[fileList.SelectedIndices[0]].Name;

			if (AudioFormat.IsPlayable(str))
			{
				// Works as a toggle: if a preview is already open, this click closes it and
				// returns.
				if (audioPlayer.IsOpen)
				{
					audioPlayer.Close();
					return;
				}

				audioPlayer.Open(str);
				if (audioPlayer.IsOpen)
					audioPlayer.Play(false);

				Log.Debug(Resources2.ResourceIds.GetString(5268));
			}
			else
			{
				// Files the built-in player cannot play go to the system's default application,
				// after any running preview is closed.
				if (audioPlayer.IsOpen)
					audioPlayer.Close();

				Process.Start(str);
			}
		}

		private void OpenHelpPage(object sender, EventArgs e)
		{
			Process process = new Process();
			// If the program exists locally, it is started with the UI culture name as its
			// argument; otherwise a web page is opened.
			process.StartInfo.FileName = Programs.GetAppPath(appAsmName);

			if (File.Exists(process.StartInfo.FileName))
			{
				process.StartInfo.Arguments = Thread.CurrentThread.CurrentUICulture.Name;
				process.Start();
				return;
			}

			// The URL is the company root, plus a locale segment when one is found for the UI
			// culture, plus the program page path.
			StringBuilder url = new StringBuilder(DvsUrls.CompanyRootUrl);
			string localeId = LocaleUtils.GetDvsLocaleId(Thread.CurrentThread.CurrentUICulture.Name, false);
			if (!String.IsNullOrEmpty(localeId))
				url.AppendFormat(Resources2.ResourceIds.GetString(5192), localeId);

			url.Append(Programs.GetProgramPageUrlSubstring(Programs.ID.FreeDVDVideoConverter));
			Process.Start(url.ToString());
		}

		private void ReportLog(object sender, EventArgs e)
		{
			Functions.RunLogReport();
		}

		private void OnIgnoredEvent(object sender, EventArgs e)
		{
		}

        #region BeforeReadInfo

        private void EditSelectedTags()
        {
            IList<ConversionItem> items = GetConversionItems(true);

            // Takes the first returned item and expects at least one; the converted output is
            // preferred when it exists on disk, else the input file.
            string filePath = File.Exists(items[0].OutFilePath) ? items[0].OutFilePath : items[0].InputFilePath;
            ShowTagsDialog(filePath);
        }

        private void CheckAutoTags(string filePath)
        {
            int read = 0;

            if (!File.Exists(filePath))
                return;

            RockIdHelper helper = new RockIdHelper();
            DictHelper dict = new DictHelper();
            // Analyze fills dict and returns a status code, which goes unchanged to
            // HandleAnalysisResult.
            read = helper.Analyze(filePath, dict);

            HandleAnalysisResult(filePath, read, dict);
        }

        private void AnalyzeFileThread(Object filePath)
        {
            CheckAutoTags(filePath as String);
        }

		private void ShowTagsDialog(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }

            // Analysis runs on another thread because ShowModal blocks here; the worker's Invoke
            // call is served by the modal form's message loop, and UpdateTagsForm then closes that
            // form.
            Thread workThread = new Thread(AnalyzeFileThread);
            workThread.Start(filePath);

            gettingTagsForm = new GettingTagsForm(GetTagsFormAdvanced());

            gettingTagsForm.ShowModal(Path.GetFileName(filePath));
		}

        #endregion

        #region AfterReadInfo

        private void HandleAnalysisResult(String filePath, int result, DictHelper data)
        {
            // On the worker thread it re-invokes itself on the UI thread, so form and list updates
            // run there while the worker waits.
            if (InvokeRequired)
            {
                Invoke(new AnalysisResultHandler(HandleAnalysisResult), new object[] { filePath, result, data });
                return;
            }

            // The waiting form is closed first, whatever the result.
            UpdateTagsForm(filePath, data);

            // A result of 0 ends here with no message and no log entry.
            if (result == 0)
                return;

            // NotFound and other nonzero codes show a message, except 1289 and 1288, which are
            // only logged; every nonzero result is logged with the file path.
            if (result == RockIdHelper.NotFound)
                MessageBox.Show(GetTagsForm(), Strings.TagsNotFoundMessage, Strings.AppTitle);
            else if (result != 1289 && result != 1288)
                MessageBox.Show(GetTagsForm(), Strings.TagsServiceErrorMessage, Strings.AppTitle);

            Log.Error(Resources2.ResourceIds.GetString(5334) + filePath + Resources2.ResourceIds.GetString(5380) + result);
        }

        private void UpdateTagsForm(String filePath, DictHelper data)
        {
            TagsInfo fi = FindTagsForFile(filePath);

            if (fi != null && data != null)
            {
                // While the advanced tags form is visible, the tags go into a new TagsInfo built
                // from the found one instead of the item's own object.
                if (GetTagsFormAdvanced().Visible)
                    fi = new TagsInfo(fi);

                ApplyRockIdTags(filePath, data, fi);
            }

            if (gettingTagsForm != null)
                gettingTagsForm.CloseForm();
        }

        private TagsInfo FindTagsForFile(String filePath)
        {
            foreach (ConversionItem ci in GetConversionItems(true))
            {
                // Compares with the output path first, then the input path, each only if that file
                // exists; returns null when nothing matches or Info is not a TagsInfo.
                if (File.Exists(ci.OutFilePath) && filePath == ci.OutFilePath)
                    return ci.Info as TagsInfo;
                else if (File.Exists(ci.InputFilePath) && filePath == ci.InputFilePath)
                    return ci.Info as TagsInfo;
            }
            return null;
        }

        private ProxyOptions GetProxyOptions()
        {
            string strValue = null;
            int nPort = 0;

            // A nonzero return from the settings lookup counts as failure and leaves the address
            // null; the port read here is not passed on.
            if (SystemHelper.GetProxySettings(out strValue, out nPort) != 0)
                strValue = null;

            return new ProxyOptions(strValue);
        }

        private bool DownloadFile(string url, string fileName, ProxyOptions proxyOptions = null)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // Without proxy options (the default null) the download goes without a proxy.
                    if (proxyOptions != null && !proxyOptions.IsEmpty())
                    {
                        // The proxy takes its address and port from the given options.
                        client.Proxy = new WebProxy(proxyOptions.m_strAddress, proxyOptions.m_nPort);

                        client.Proxy.Credentials = new NetworkCredential("<PROXY_USER>", "<PROXY_PASSWORD>");
                    }

                    client.DownloadFile(url, fileName);
                }

                // Returns true only after a completed download; any exception is logged and turned
                // into false, so callers must check the result.
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Download is aborted : " + e.ToString());
                return false;
            }
        }

        #endregion
    }
}
