/*
 * Gives Main a set of small static helpers and a nested LayoutAdjuster. Each helper takes its
 * arguments as object, casts them to a WinForms, WebClient or resource-manager type, and does
 * exactly one property set, event subscription or call. LayoutAdjuster.Init records the starting
 * positions and sizes of several Main controls in the base class tables. Adjust then runs the
 * theme step when asked, followed by the output-folder repositioning and the high-DPI step, all
 * computed from those recorded values. Init must run on a Main form before any Adjust call, since
 * every later step reads main and the recorded entries.
 */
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
        /// An argument of the wrong runtime type throws InvalidCastException at the cast. A null
        /// client passes the cast and then throws NullReferenceException on the property set; the
        /// same holds for every helper below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWebClientProxy(object client, object proxy)
        {
            ((WebClient)client).Proxy = (IWebProxy)proxy;
        }

        /// <summary>
        /// Hands back the client's current proxy as object so callers can pass it on to
        /// SetProxyCredentials without naming IWebProxy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWebClientProxy(object client)
        {
            return ((WebClient)client).Proxy;
        }

        /// <summary>
        /// Credentials are set on the proxy object itself, so every client sharing that proxy
        /// instance uses them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProxyCredentials(object proxy, object credentials)
        {
            ((IWebProxy)proxy).Credentials = (ICredentials)credentials;
        }

        /// <summary>
        /// WebClient.DownloadFile is synchronous: it blocks the calling thread until the file is
        /// written, and a failed request throws WebException to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DownloadToFile(object client, object url, object fileName)
        {
            ((WebClient)client).DownloadFile((string)url, (string)fileName);
        }

        /// <summary>
        /// Convert.ToDateTime parses with the current culture, throws FormatException on unparsable
        /// text and returns DateTime.MinValue for a null string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime ParseDateTime(object text)
        {
            return Convert.ToDateTime((string)text);
        }

        /// <summary>
        /// Pairs with ResumeControlLayout below; layout stays suspended until a matching resume, so
        /// a missed resume leaves the control without layout passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayout(object control)
        {
            ((Control)control).SuspendLayout();
        }

        /// <summary>
        /// Only OpenFileDialog has Multiselect, so a SaveFileDialog passed here fails the cast,
        /// unlike the FileDialog helpers below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetOpenFileMultiselect(object dialog, bool multiselect)
        {
            ((OpenFileDialog)dialog).Multiselect = multiselect;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRestoreDirectory(object dialog, bool restore)
        {
            ((FileDialog)dialog).RestoreDirectory = restore;
        }

        /// <summary>
        /// newItems must really be a ToolStripItem array; an object array holding items still fails
        /// the array cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToolStripItems(object items, object newItems)
        {
            ((ToolStripItemCollection)items).AddRange((ToolStripItem[])newItems);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlName(object control, object name)
        {
            ((Control)control).Name = (string)name;
        }

        /// <summary>
        /// Looks up resources keyed by the given name prefix and applies each stored property to
        /// the component.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyLocalizedResources(object resources, object component, object name)
        {
            ((System.ComponentModel.ComponentResourceManager)resources).ApplyResources(component, (string)name);
        }

        /// <summary>
        /// The handler receives a CancelEventArgs and can set Cancel to keep the menu from opening.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddOpeningHandler(object menu, object handler)
        {
            ((ToolStripDropDown)menu).Opening += (System.ComponentModel.CancelEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemName(object item, object name)
        {
            ((ToolStripItem)item).Name = (string)name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToolStripItemClickHandler(object item, object handler)
        {
            ((ToolStripItem)item).Click += (System.EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDefaultExtension(object dialog, object extension)
        {
            ((FileDialog)dialog).DefaultExt = (string)extension;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddTimerTickHandler(object timer, object handler)
        {
            ((System.Windows.Forms.Timer)timer).Tick += (System.EventHandler)handler;
        }

        /// <summary>
        /// The tooltip text is attached per control on this ToolTip instance, and a later call for
        /// the same control replaces it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlToolTip(object toolTip, object control, object text)
        {
            ((ToolTip)toolTip).SetToolTip((Control)control, (string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseVisualStyleBackColor(object button, bool use)
        {
            ((ButtonBase)button).UseVisualStyleBackColor = use;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlClickHandler(object control, object handler)
        {
            ((Control)control).Click += (System.EventHandler)handler;
        }

        /// <summary>
        /// Read on each call, so the result follows the current system color scheme.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetControlDarkDarkColor()
        {
            return SystemColors.ControlDarkDark;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlBackColor(object control, Color color)
        {
            ((Control)control).BackColor = color;
        }

        /// <summary>
        /// Owner-draw modes leave item painting to a DrawItem handler on the combo box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetComboBoxDrawMode(object comboBox, DrawMode mode)
        {
            ((ComboBox)comboBox).DrawMode = mode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetComboBoxDropDownStyle(object comboBox, ComboBoxStyle style)
        {
            ((ComboBox)comboBox).DropDownStyle = style;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormattingEnabled(object control, bool enabled)
        {
            ((ListControl)control).FormattingEnabled = enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlTag(object control, object tag)
        {
            ((Control)control).Tag = tag;
        }

        /// <summary>
        /// SelectionChangeCommitted is raised by user selection, not by setting SelectedIndex from
        /// code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddComboBoxSelectionChangeHandler(object comboBox, object handler)
        {
            ((ComboBox)comboBox).SelectionChangeCommitted += (System.EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetTransparentColor()
        {
            return Color.Transparent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAllowDrop(object control, bool allow)
        {
            ((Control)control).AllowDrop = allow;
        }

        /// <summary>
        /// As with AddToolStripItems, headers must be a ColumnHeader array, not an object array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddColumnHeaders(object columns, object headers)
        {
            ((ListView.ColumnHeaderCollection)columns).AddRange((ColumnHeader[])headers);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetContextMenuStrip(object control, object menu)
        {
            ((Control)control).ContextMenuStrip = (ContextMenuStrip)menu;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFullRowSelect(object listView, bool fullRow)
        {
            ((ListView)listView).FullRowSelect = fullRow;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListViewHeaderStyle(object listView, ColumnHeaderStyle style)
        {
            ((ListView)listView).HeaderStyle = style;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHideSelection(object listView, bool hide)
        {
            ((ListView)listView).HideSelection = hide;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseCompatibleStateImageBehavior(object listView, bool use)
        {
            ((ListView)listView).UseCompatibleStateImageBehavior = use;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListViewView(object listView, View view)
        {
            ((ListView)listView).View = view;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddSelectedIndexChangedHandler(object listView, object handler)
        {
            ((ListView)listView).SelectedIndexChanged += (System.EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddDragDropHandler(object control, object handler)
        {
            ((Control)control).DragDrop += (DragEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddDragEnterHandler(object control, object handler)
        {
            ((Control)control).DragEnter += (DragEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddMouseUpHandler(object control, object handler)
        {
            ((Control)control).MouseUp += (MouseEventHandler)handler;
        }

        /// <summary>
        /// Both system color getters read the live scheme, so the returned colors change when the
        /// user switches themes.
        /// </summary>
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
        internal static void AddLeaveHandler(object control, object handler)
        {
            ((Control)control).Leave += (System.EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTextBoxReadOnly(object textBox, bool readOnly)
        {
            ((TextBoxBase)textBox).ReadOnly = readOnly;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleMode(object control, AutoScaleMode mode)
        {
            ((ContainerControl)control).AutoScaleMode = mode;
        }

        /// <summary>
        /// Returns the ControlCollection as object; AddControlToCollection casts it back, so the
        /// two are used together to add children.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControls(object control)
        {
            return ((Control)control).Controls;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlToCollection(object controls, object control)
        {
            ((Control.ControlCollection)controls).Add((Control)control);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormBorderStyle(object form, FormBorderStyle style)
        {
            ((Form)form).FormBorderStyle = style;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMaximizeBox(object form, bool maximizeBox)
        {
            ((Form)form).MaximizeBox = maximizeBox;
        }

        /// <summary>
        /// The cast is to Control, so this works for any control, not just forms.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormName(object form, object name)
        {
            ((Control)form).Name = (string)name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormActivatedHandler(object form, object handler)
        {
            ((Form)form).Activated += (System.EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormLoadHandler(object form, object handler)
        {
            ((Form)form).Load += (System.EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormShownHandler(object form, object handler)
        {
            ((Form)form).Shown += (System.EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddHelpRequestedHandler(object control, object handler)
        {
            ((Control)control).HelpRequested += (HelpEventHandler)handler;
        }

        /// <summary>
        /// performLayout true runs any layout pending since the suspend; false only lowers the
        /// suspend count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayout(object control, bool performLayout)
        {
            ((Control)control).ResumeLayout(performLayout);
        }

        /// <summary>
        /// Forces a layout pass right away, regardless of whether one is pending.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(object control)
        {
            ((Control)control).PerformLayout();
        }

        #region Nested type: LayoutAdjuster

        private partial class LayoutAdjuster : DVDVideoSoft.Utils.LayoutAdjusterBase
        {
            /// <summary>
            /// Set only in Init from the base form; every other method dereferences it.
            /// </summary>
            private Main main;
            /// <summary>
            /// Starts false and holds the borderless value from the previous AdjustOnThemeChange
            /// call.
            /// </summary>
            private bool lastBorderless;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Init(Form owner)
            {
                // base.Init must run first, because it sets the form field that main is taken from
                // here.
                base.Init(owner);
                // main is null for any other form, so the adjuster is only valid for a Main form.
                main = form as Main;
                // Values come from the form as it is at Init time and are keyed by control name,
                // so later steps compute from these fixed starting values and repeated Adjust
                // calls do not pile up offsets.
                initialDimensionsWidth[GetControlName(main.outputFolderBox)] = GetControlWidth(main.outputFolderBox);
                // The key for the first file-list column is the header's ToString result rather
                // than a control name.
                initialDimensionsWidth[GetColumnHeader(GetColumns(main.fileList), 0).ToString()] = GetColumnHeaderWidth(GetColumnHeader(GetColumns(main.fileList), 0));
                initialLocations[GetControlName(main.outputFolderBox)] = GetLocation(main.outputFolderBox);
                initialLocations[GetControlName(main.presetCombo)] = GetLocation(main.presetCombo);
                initialDimensionsWidth[GetControlName(main.presetCombo)] = GetControlWidth(main.presetCombo);
                initialLocations[GetControlName(main.editPresetsButton)] = GetLocation(main.editPresetsButton);
                initialLocations[GetControlName(main.categoryComboBox)] = GetLocation(main.categoryComboBox);
                // The category combo's top and height are kept so AdjustOnDpiChange can line the
                // edit button's bottom up with the combo's bottom.
                initialDimensionsHeight[GetControlName(main.categoryComboBox)] = GetControlHeight(main.categoryComboBox);
            }

            /// <summary>
            /// Only the output folder box moves; both branches start from the values recorded in
            /// Init, so the result depends only on the borderless flag.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AdjustControlPositions(bool borderless)
            {
                // Requires Init to have stored entries under this name.
                string boxName = GetControlName(main.outputFolderBox);
                if (borderless)
                {
                    // Borderless shifts the box 5 px right and narrows it by 5 px, keeping the
                    // right edge fixed: X 100 and width 200 become X 105 and width 195, still
                    // ending at 300.
                    SetLocation(main.outputFolderBox, new Point(initialLocations[boxName].X + 5, initialLocations[boxName].Y));
                    SetControlWidth(main.outputFolderBox, initialDimensionsWidth[boxName] - 5);
                }
                else
                {
                    // With a border, the box moves up 4 px and grows 4 px wider from the
                    // same left edge. Example: X 100 and width 200 end at 304.
                    SetLocation(main.outputFolderBox, new Point(initialLocations[boxName].X, initialLocations[boxName].Y - 4));
                    SetControlWidth(main.outputFolderBox, initialDimensionsWidth[boxName] + 4);
                }
            }

            /// <summary>
            /// Redraws the file list background from the form's background image, offset by border
            /// state.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override void AdjustOnThemeChange(bool borderless)
            {
                // The clip is redrawn only when the state matches the previous call. From the
                // initial false, a first call with true only records true; a second call with true
                // then draws.
                if (borderless == lastBorderless)
                {
                    if (borderless)
                    {
                        // Cuts the part of the form's background bitmap that lies under the file
                        // list, using its location and size, and sets it as the list background.
                        main.fileList.SetBackground(DVDVideoSoft.Utils.GraphicsUtils.GetBitmapClip((Bitmap)GetBackgroundImage(main), GetLocation(main.fileList).X, GetLocation(main.fileList).Y, GetControlWidth(main.fileList), GetControlHeight(main.fileList)));
                    }
                    else
                    {
                        // With a border, the clip starts 2 px further left than in the
                        // borderless branch.
                        main.fileList.SetBackground(DVDVideoSoft.Utils.GraphicsUtils.GetBitmapClip((Bitmap)GetBackgroundImage(main), GetLocation(main.fileList).X - 2, GetLocation(main.fileList).Y, GetControlWidth(main.fileList), GetControlHeight(main.fileList)));
                        // With no form background image, the list is refreshed so it repaints.
                        if (GetBackgroundImage(main) == null)
                            RefreshControl(main.fileList);
                    }
                }
                // Recorded on every call, whether or not a clip was drawn.
                lastBorderless = borderless;
            }

            /// <summary>
            /// Applies only above 96 DPI; the values derive from the Init entries, so repeated
            /// calls give the same layout.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void AdjustOnDpiChange()
            {
                // A NaN dpiX also returns here, since NaN > 96 is false.
                if (!(main.dpiX > 96f))
                    return;

                main.presetCombo.PreciseHeight = 30;
                // The preset combo sits 4 px below its recorded top.
                SetTop(main.presetCombo, initialLocations[GetControlName(main.presetCombo)].Y + 4);
                // Height spans from 3 px below the button's recorded top to the category combo's
                // bottom. Example: category Y 50, height 24, button Y 40 gives 50 + 24 - 40 - 3 =
                // 31 px.
                SetControlHeight(main.editPresetsButton, initialLocations[GetControlName(main.categoryComboBox)].Y + initialDimensionsHeight[GetControlName(main.categoryComboBox)] - initialLocations[GetControlName(main.editPresetsButton)].Y - 3);
                // With the new top at 43 and height 31, the button ends at 74, level with the
                // category combo's bottom.
                SetTop(main.editPresetsButton, initialLocations[GetControlName(main.editPresetsButton)].Y + 3);
            }

            /// <summary>
            /// Entry point: the theme step runs only when themeChanged is true, while positions and
            /// the DPI step run on every call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Adjust(bool borderless, bool themeChanged)
            {
                if (themeChanged)
                {
                    // Passes the form's visual-styles flag so the combo can restyle itself before
                    // the background is recomputed.
                    main.presetCombo.OnSystemThemeChanged(main.m_bVisualStylesEnabled);
                    AdjustOnThemeChange(borderless);
                }
                // Runs after the theme step, so each call re-derives the output box position from
                // the recorded values.
                AdjustControlPositions(borderless);
                AdjustOnDpiChange();
            }
        }

        #endregion
    }
}
