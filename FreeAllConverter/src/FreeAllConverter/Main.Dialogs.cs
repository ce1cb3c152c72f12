/*
 * Handles the main window's file-list reordering, timed closing, the preferences dialog,
 * name-format and tag dialogs, the play and audio-track context menus, and the preset editor. For
 * preferences, current settings are copied into the shared provider, the extender is notified
 * before and after the options dialog, and settings are written to the registry only when the
 * dialog returns OK. Preset editing replaces the preset collection, saves it, rebuilds both combo
 * boxes and then restores the earlier selection. Most handlers read the first selected item of
 * fileList, the propman and props property stores and GetProvider().
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;

using DVDVideoSoft.Controls;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Presets;
using DVDVideoSoft.PresetEditor;

using DVDVideoSoft.Utils;

using ListViewItem          = System.Windows.Forms.ListViewItem;

namespace FreeAllConverter
{
    public sealed partial class Main : DvsMain
    {
#region events
        /// <summary>
        /// Shifts every selected row down one position by swapping it with the row below it. The
        /// move is refused once the last selected index exceeds Items.Count - 3, so with 10 items
        /// index 7 can move but index 8 cannot.
        /// </summary>
        void MoveSelectedItemsDown(object sender, EventArgs e)
        {
            int count = fileList.SelectedIndices.Count;
            if (count != 0 && fileList.SelectedIndices[count - 1] > fileList.Items.Count - 3)
            {
                fileList.Focus();
                return;
            }

            // BeginUpdate and EndUpdate suspend redrawing of the list, so the swaps show as a
            // single change.
            fileList.BeginUpdate();
            // Runs from the highest selected index downward, because each swap only changes
            // selection at or above its own index. The lower entries of the live SelectedIndices
            // collection therefore stay valid, so a selection of {3,4} becomes {4,5}.
            for (int i = count - 1; i >= 0; i--)
            {
                int index = fileList.SelectedIndices[i];

                // Clones are assigned because a ListViewItem that is already in the list cannot
                // also be placed at a second position.
                ListViewItem item = fileList.Items[index].Clone() as ListViewItem;
                fileList.Items[index] = fileList.Items[index + 1].Clone() as ListViewItem;
                fileList.Items[index + 1] = item;

                fileList.Focus();
                fileList.Items[index].Selected = false;
                fileList.Items[index + 1].Focused = true;
                fileList.Items[index + 1].Selected = true;
                fileList.Items[index + 1].EnsureVisible();
            }
            fileList.EndUpdate();
        }

        void OnCloseTimerTick(object sender, EventArgs e)
        {
            // Accumulates the timer's Interval in milliseconds per tick; for example a 500 ms
            // interval and a closeDelay of 3000 close the form on the seventh tick, when the
            // total reaches 3500.
            elapsedTime += (sender as Timer).Interval;
            if (elapsedTime > closeDelay)
                Close();
        }

        void OnShowPreferences(object sender, EventArgs args)
        {
            if(Log.IsDebugEnabled)
                Log.Debug(Resources2.ResourceIds.GetString(4916));

            // The iTunes check runs only when the property is non-empty and differs from both
            // resource strings. In every other case, ITunesInstalled is reported as false.
            string playlistEnabled = propman[iTunesPlaylistEnabled_PN];
            if (!String.IsNullOrEmpty(playlistEnabled)
                && playlistEnabled != Resources2.ResourceIds.GetString(4960)
                && playlistEnabled != Resources2.ResourceIds.GetString(4974))
                GetProvider().set(OptionsForm.ITunesInstalled_PN, CheckItunesInstalled());
            else
                GetProvider().set(OptionsForm.ITunesInstalled_PN, false);

            GetProvider().set(DVDVideoSoft.AppFxApi.Defs.PN.AvailableThemes.ToString(), availableThemes);
            GetProvider().set(DVDVideoSoft.AppFxApi.Defs.PN.CurrentTheme.ToString(), themeLoader != null ? themeLoader.Name : "");
            GetProvider().set(DVDVideoSoft.AppFxApi.Defs.PN.CurrentCulture.ToString(), locMgr.CurrentCulture);
            GetProvider().set(DVDVideoSoft.AppFxApi.Defs.PN.VersionStr.ToString(), versionStr);
            // The log level is read from the Logger subkey under the application's registry root
            // and defaults to 4 when no value is found.
            GetProvider().set(DVDVideoSoft.AppFxApi.Defs.PN.LogLevel.ToString(),
                Regedit.ReadInt(false, Path.Combine(Programs.DVS_REG_ROOT, DVDVideoSoft.AppFxApi.Defs.PN.Logger.ToString()), DVDVideoSoft.AppFxApi.Defs.PN.LogLevel.ToString(), 4));

            GetOptionsForm();

            if(Log.IsTraceEnabled)
                Log.Trace(Resources2.ResourceIds.GetString(4980));

            // The extender is notified before the dialog opens, so it can adjust the provider's
            // values first.
            appExtender.DoAction(Defs.ACT.BeforeConfigurationChanged, this, GetProvider(), null, null);

            // Registry persistence and the ConfigurationChanged notification happen only on OK.
            if (GetOptionsForm().ShowModal(GetProvider()) == DialogResult.OK)
            {
                if(Log.IsTraceEnabled)
                    Log.Trace(Resources2.ResourceIds.GetString(5070));

                appExtender.DoAction(Defs.ACT.ConfigurationChanged, this, GetProvider(), null, null);

                ((DVDVideoSoft.Utils.IPropsSaveToHelper)GetProvider()).saveTo(new RegistryPropsWriter(appRegKey));
            }

            // Options are reapplied even when the dialog is cancelled.
            ApplyOptions();

            if(Log.IsDebugEnabled)
                Log.Debug(Resources2.ResourceIds.GetString(5148));
        }

        void OnNameFormatClick(object sender, EventArgs e)
        {
            // The current preset's extension is passed in before the dialog is shown.
            GetNameFormatForm().Extension = GetPresetExtension();
            GetNameFormatForm().ShowDialog(this);
        }

        void OnEditTagsClick(object sender, EventArgs e)
        {
            IList<ConversionInfo> infos = GetConversionInfos(true);

            // Auto-tagging stays off unless the property exists and holds a true value. When it is
            // on, the advanced tag form is used instead of the plain one.
            bool autoTagging = false;
            if (propman.ContainsKey(UI_EnableAutoTagging_PN))
                autoTagging = DVDVideoSoft.Utils.FormattingFunctions.IsTrueValue(propman[UI_EnableAutoTagging_PN]);

            bool result;
            if (autoTagging)
                result = GetTagsFormAdvanced().ShowModal(this, infos, false);
            else
                result = GetTagsForm().ShowModal(this, infos);

            // Edited tags are written back only when the form reports success.
            if (result)
                AssignConversionInfos(infos);
        }
#endregion

        /// <summary>
        /// Shows or hides the play item and its separator. When the first selected file is
        /// playable, the label is Stop while the player is open and Play otherwise; for any other
        /// file the label offers an external player.
        /// </summary>
        void UpdateMenuState(bool visible)
        {
            playMenuItem.Visible = visible;

            if (fileList.SelectedItems.Count > 0 && AudioFormat.IsPlayable(fileList.SelectedItems[0].Text))
            {
                if (audioPlayer.IsOpen)
                    playMenuItem.Text = GetStopText();
                else
                    playMenuItem.Text = GetPlayText();
            }
            else
                playMenuItem.Text = GetOpenInExternalPlayerText();

            menuSeparator.Visible = visible;
        }

        /// <summary>
        /// Fills the audio track menu for the selected conversion item
        /// </summary>
        /// <param name="enable">true to fill the menu; if false the menu is only cleared</param>
        void BuildAudioTrackMenu(bool enable)
        {
            // The menu is cleared first, so a disabled call still leaves no stale tracks behind.
            audioTrackMenu.DropDownItems.Clear();

            if (!enable)
                return;

            // When enable is true, at least one item must be selected and its Tag must hold a
            // ConversionItem.
            ConversionItem       item =
                (ConversionItem)fileList.SelectedItems[0].Tag;
            TrackSet             trackSet = item.TrackSet as TrackSet;

            if (trackSet.Tracks.Count == 0)
            {
                audioTrackMenu.Text = GetNoAudioStreamsText();
                audioTrackMenu.Visible = false;
                return;
            }

            audioTrackMenu.Text = GetAudioStreamsText();
            audioTrackMenu.Visible = true;

            //build menu of audio tracks
            foreach (TrackSet.BasicTrackInfo track in trackSet.Tracks)
            {
                // Each menu item's Tag stores the track's InternalIndex, which is compared below
                // with the selected track ids.
                audioTrackMenu.DropDownItems.Add(
                    track.Name, null, OnAudioTrackClick
                ).Tag = track.InternalIndex;
            }

            ConversionInfo       info   = (ConversionInfo) item.Info;

            // Only the first selected audio track id is checked in the menu.
            if (info.SelectedAudioTrackIds.Length <= 0)
                return;

            for (int audioTrackIndex = 0; audioTrackIndex < audioTrackMenu.DropDownItems.Count; audioTrackIndex++)
            {
                ToolStripMenuItem miAudioTrack = audioTrackMenu.DropDownItems[audioTrackIndex] as ToolStripMenuItem;

                if (miAudioTrack.Tag != null && (int) miAudioTrack.Tag == info.SelectedAudioTrackIds[0])
                    miAudioTrack.Checked = true;
            }
        }

        void OnPresetEditClick(object sender, EventArgs e)
        {
            IPresetEditor dlg = GetPresetEditor();
            if (dlg == null)
                return;

            // Both indices are captured before the combo boxes are rebuilt, so the selection can
            // be restored afterwards.
            int catIndex = categoryComboBox.SelectedIndex;
            int index = presetCombo.SelectedIndex;

            props.set(dlg.Capability_PN, InitializeConverter().GetCapability());

            // The extender is passed only when it is not a DummyExtender and the property has not
            // been set yet.
            if (!(appExtender is DummyExtender) && !props.containsKey(dlg.AppExtender_PN))
                props.set(dlg.AppExtender_PN, appExtender);

            dlg.Init(Presets);

            // When no preset is selected, the editor starts from a new empty Preset.
            Preset current = presetCombo.SelectedItem != null
                ? (presetCombo.SelectedItem as CustomListItem<CustomListItemRow>).Object as Preset
                : new Preset();

            Preset preset;
            // If the dialog is cancelled, the presets and combo boxes are left unchanged.
            if (!dlg.ShowModal(this, props, current, out preset))
                return;

            Presets = dlg.GetPresetCollection();

            Presets.Save();

            FillPresetList(categoryComboBox.SelectedIndex);

            categoryComboBox.Items.Clear();
            foreach (string name in Presets.Categories)
                categoryComboBox.Items.Add(name);

            // When the category count has shrunk below the saved index, the selection falls back
            // to the first category.
            if (catIndex >= categoryComboBox.Items.Count)
                catIndex = 0;

            FillCategoryList();

            categoryComboBox.SelectedIndex = catIndex;

            // A saved index is restored only when it is still in range and above 0. Otherwise the
            // first preset is selected, or -1 when the list is empty.
            if (index < presetCombo.Items.Count && index > 0)
                presetCombo.SelectedIndex = index;
            else
                presetCombo.SelectedIndex = presetCombo.Items.Count > 0 ? 0 : -1;

            presetCombo.Refresh();
            categoryComboBox.Refresh();

            // A preset returned by the editor takes precedence over the restored index.
            if (preset != null)
                SelectPreset(preset);
        }
    }
}
