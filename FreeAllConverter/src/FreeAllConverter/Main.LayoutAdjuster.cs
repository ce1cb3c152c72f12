using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using System.Collections.Generic;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.VideoUtils;
using System.Drawing;
using System.Net;
namespace FreeAllConverter
{
    public sealed partial class Main : DvsMain
    {

        /// <summary>
        /// Assigning null leaves the client with no proxy at all, which is not the same as using
        /// the system default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWebClientProxy(object e, object o)
        {
            ((WebClient)e).Proxy = (IWebProxy)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWebClientProxy(object e)
        {
            return ((WebClient)e).Proxy;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProxyCredentials(object e, object o)
        {
            ((IWebProxy)e).Credentials = (ICredentials)o;
        }

        /// <summary>
        /// DownloadFile blocks the calling thread until the transfer ends and overwrites an
        /// existing file at the target path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DownloadToFile(object e, object o, object q)
        {
            ((WebClient)e).DownloadFile((string)o, (string)q);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime ParseDateTime(object e)
        {
            // Convert.ToDateTime parses with the current culture. A null string gives
            // DateTime.MinValue, and text it cannot read throws FormatException.
            return Convert.ToDateTime((string)e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayout(object e)
        {
            ((Control)e).SuspendLayout();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetOpenFileMultiselect(object e, bool o)
        {
            ((OpenFileDialog)e).Multiselect = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRestoreDirectory(object e, bool o)
        {
            ((FileDialog)e).RestoreDirectory = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToolStripItems(object e, object o)
        {
            ((ToolStripItemCollection)e).AddRange((ToolStripItem[])o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlName(object e, object o)
        {
            ((Control)e).Name = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyLocalizedResources(object e, object o, object q)
        {
            ((System.ComponentModel.ComponentResourceManager)e).ApplyResources(o, (string)q);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddOpeningHandler(object e, object o)
        {
            ((ToolStripDropDown)e).Opening += (System.ComponentModel.CancelEventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemName(object e, object o)
        {
            ((ToolStripItem)e).Name = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToolStripItemClickHandler(object e, object o)
        {
            ((ToolStripItem)e).Click += (System.EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDefaultExtension(object e, object o)
        {
            ((FileDialog)e).DefaultExt = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddTimerTickHandler(object e, object o)
        {
            ((System.Windows.Forms.Timer)e).Tick += (System.EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlToolTip(object e, object o, object q)
        {
            ((ToolTip)e).SetToolTip((Control)o, (string)q);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseVisualStyleBackColor(object e, bool o)
        {
            ((ButtonBase)e).UseVisualStyleBackColor = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlClickHandler(object e, object o)
        {
            ((Control)e).Click += (System.EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetControlDarkDarkColor()
        {
            // System colors follow the user's current Windows color scheme, so they are read at
            // call time.
            return SystemColors.ControlDarkDark;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlBackColor(object e, Color o)
        {
            ((Control)e).BackColor = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetComboBoxDrawMode(object e, DrawMode o)
        {
            ((ComboBox)e).DrawMode = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetComboBoxDropDownStyle(object e, ComboBoxStyle o)
        {
            ((ComboBox)e).DropDownStyle = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormattingEnabled(object e, bool o)
        {
            ((ListControl)e).FormattingEnabled = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlTag(object e, object o)
        {
            ((Control)e).Tag = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddComboBoxSelectionChangeHandler(object e, object o)
        {
            ((ComboBox)e).SelectionChangeCommitted += (System.EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetTransparentColor()
        {
            // A transparent BackColor only blends with the parent on controls that support it.
            // Other controls throw when it is assigned.
            return Color.Transparent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAllowDrop(object e, bool o)
        {
            ((Control)e).AllowDrop = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddColumnHeaders(object e, object o)
        {
            ((ListView.ColumnHeaderCollection)e).AddRange((ColumnHeader[])o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetContextMenuStrip(object e, object o)
        {
            ((Control)e).ContextMenuStrip = (ContextMenuStrip)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFullRowSelect(object e, bool o)
        {
            ((ListView)e).FullRowSelect = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListViewHeaderStyle(object e, ColumnHeaderStyle o)
        {
            ((ListView)e).HeaderStyle = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHideSelection(object e, bool o)
        {
            ((ListView)e).HideSelection = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseCompatibleStateImageBehavior(object e, bool o)
        {
            ((ListView)e).UseCompatibleStateImageBehavior = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListViewView(object e, View o)
        {
            ((ListView)e).View = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddSelectedIndexChangedHandler(object e, object o)
        {
            ((ListView)e).SelectedIndexChanged += (System.EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddDragDropHandler(object e, object o)
        {
            ((Control)e).DragDrop += (DragEventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddDragEnterHandler(object e, object o)
        {
            ((Control)e).DragEnter += (DragEventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddMouseUpHandler(object e, object o)
        {
            ((Control)e).MouseUp += (MouseEventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetControlColor()
        {
            return SystemColors.Control;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetWindowColor()
        {
            return SystemColors.Window;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddLeaveHandler(object e, object o)
        {
            ((Control)e).Leave += (System.EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTextBoxReadOnly(object e, bool o)
        {
            ((TextBoxBase)e).ReadOnly = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleMode(object e, AutoScaleMode o)
        {
            ((ContainerControl)e).AutoScaleMode = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControls(object e)
        {
            // Returned as object so it can be passed straight to AddControlToCollection.
            return ((Control)e).Controls;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlToCollection(object e, object o)
        {
            ((Control.ControlCollection)e).Add((Control)o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormBorderStyle(object e, FormBorderStyle o)
        {
            ((Form)e).FormBorderStyle = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMaximizeBox(object e, bool o)
        {
            ((Form)e).MaximizeBox = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormName(object e, object o)
        {
            ((Control)e).Name = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormActivatedHandler(object e, object o)
        {
            ((Form)e).Activated += (System.EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormLoadHandler(object e, object o)
        {
            ((Form)e).Load += (System.EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormShownHandler(object e, object o)
        {
            ((Form)e).Shown += (System.EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddHelpRequestedHandler(object e, object o)
        {
            ((Control)e).HelpRequested += (HelpEventHandler)o;
        }

        /// <summary>
        /// Passing true also runs any layout that was deferred since SuspendLayout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayout(object e, bool o)
        {
            ((Control)e).ResumeLayout(o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayoutCopy(object e, bool o)
        {
            ((Control)e).ResumeLayout(o);
        }

        /// <summary>
        /// Forces an immediate layout pass, for use after ResumeLayout(false).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(object e)
        {
            ((Control)e).PerformLayout();
        }

        #region Nested type: LayoutAdjuster

        private partial class LayoutAdjuster : DVDVideoSoft.Utils.LayoutAdjusterBase
        {
            private object host;
            private bool lastThemeValue;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Init(Form e)
            {
                // base.Init must run first, because it sets the form field that host is taken from
                // here.
                base.Init(e);
                // Init, AdjustControlPositions and Adjust all cast host back to Main. The adjuster
                // is therefore only valid for a Main form.
                host = form as Main;
                Main main = (Main)host;
                // Baselines are keyed by control name. Control names must be set and unique before
                // Init runs, or two controls would overwrite each other's entries.
                initialDimensionsWidth[(string)GetControlName(main.outputFolderBox)] = GetControlWidth(main.outputFolderBox);
                // The first file list column is keyed by its header's ToString() rather than a
                // control name, so it sits in the same width table as the controls.
                initialDimensionsWidth[GetColumnHeader(GetColumns(main.fileList), 0).ToString()] = GetColumnHeaderWidth(GetColumnHeader(GetColumns(main.fileList), 0));
                initialLocations[(string)GetControlName(main.outputFolderBox)] = GetLocation(main.outputFolderBox);
                initialLocations[(string)GetControlName(main.presetCombo)] = GetLocation(main.presetCombo);
                initialDimensionsWidth[(string)GetControlName(main.presetCombo)] = GetControlWidth(main.presetCombo);
                initialLocations[(string)GetControlName(main.editPresetsButton)] = GetLocation(main.editPresetsButton);
                initialLocations[(string)GetControlName(main.categoryComboBox)] = GetLocation(main.categoryComboBox);
                initialDimensionsHeight[(string)GetControlName(main.categoryComboBox)] = GetControlHeight(main.categoryComboBox);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AdjustControlPositions(bool e)
            {
                Main main = (Main)host;
                string boxName = (string)GetControlName(main.outputFolderBox);
                // Always computed from the values stored in Init, never from current bounds, so
                // repeated calls do not add up offsets.
                if (e)
                {
                    // Moving right by 5 and shrinking by 5 keeps the right edge where it was.
                    // Example: X 100 and width 200 become X 105 and width 195, still ending at
                    // 300.
                    SetLocation(main.outputFolderBox, new Point(initialLocations[boxName].X + 5, initialLocations[boxName].Y));
                    SetControlWidth(main.outputFolderBox, initialDimensionsWidth[boxName] - 5);
                }
                else
                {
                    // Without visual styles, the box moves up 4 px and grows 4 px wider from the
                    // same left edge. Example: X 100 and width 200 end at 304.
                    SetLocation(main.outputFolderBox, new Point(initialLocations[boxName].X, initialLocations[boxName].Y - 4));
                    SetControlWidth(main.outputFolderBox, initialDimensionsWidth[boxName] + 4);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override void AdjustOnThemeChange(bool e)
            {
                Main main = (Main)host;
                // The list background is re-clipped only when the flag matches the one stored on
                // the previous call. The stored flag starts false, so a first call with true skips
                // this and only records the value.
                if (e == lastThemeValue)
                {
                    if (e)
                    {
                        // The clip is cut from the form's background image at the list's own
                        // bounds, so the list appears to show the form behind it.
                        main.fileList.SetBackground(DVDVideoSoft.Utils.GraphicsUtils.GetBitmapClip((Bitmap)GetBackgroundImage(host), GetLocation(main.fileList).X, GetLocation(main.fileList).Y, GetControlWidth(main.fileList), GetControlHeight(main.fileList)));
                    }
                    else
                    {
                        // Without visual styles, the clip starts 2 px further left than in the
                        // themed branch.
                        main.fileList.SetBackground(DVDVideoSoft.Utils.GraphicsUtils.GetBitmapClip((Bitmap)GetBackgroundImage(host), GetLocation(main.fileList).X - 2, GetLocation(main.fileList).Y, GetControlWidth(main.fileList), GetControlHeight(main.fileList)));
                        // With no form background image, the list is repainted directly so it does
                        // not keep a stale image.
                        if (GetBackgroundImage(host) == null)
                            RefreshControl(main.fileList);
                    }
                }
                lastThemeValue = e;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void AdjustOnDpiChange()
            {
                // Only DPI strictly above 96 (100% scaling) changes anything. At exactly 96 the
                // designer layout stays as it is.
                if (!(((DVDVideoSoft.AppFx.LocalizableForm)host).dpiX > 96f))
                    return;

                Main main = (Main)host;
                // Fixed height at high DPI. The combo is then shifted 4 px down from its recorded
                // top.
                main.presetCombo.PreciseHeight = 30;
                SetTop(main.presetCombo, initialLocations[(string)GetControlName(main.presetCombo)].Y + 4);
                // Sizes the button so its bottom edge matches the bottom of the category combo
                // once it is moved down 3 px on the next line. Example: combo Y 10 and height 24
                // give a bottom of 34. With button Y 12, the height is 34 - 12 - 3 = 19 and the
                // top becomes 15, so the button still ends at 34.
                SetControlHeight(main.editPresetsButton, initialLocations[(string)GetControlName(main.categoryComboBox)].Y + initialDimensionsHeight[(string)GetControlName(main.categoryComboBox)] - initialLocations[(string)GetControlName(main.editPresetsButton)].Y - 3);
                // This must use the same 3 px as the height formula above, or the bottom edges
                // drift apart.
                SetTop(main.editPresetsButton, initialLocations[(string)GetControlName(main.editPresetsButton)].Y + 3);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Adjust(bool e, bool o)
            {
                // Theme handling runs only when the second flag is set. Positions and DPI tweaks
                // run on every call, after the theme step.
                if (o)
                {
                    ((Main)host).presetCombo.OnSystemThemeChanged(((Main)host).m_bVisualStylesEnabled);
                    // The combo is told the form's visual-style state first, then the list
                    // background is updated.
                    AdjustOnThemeChange(e);
                }
                AdjustControlPositions(e);
                AdjustOnDpiChange();
            }
        }

        #endregion
    }
}
