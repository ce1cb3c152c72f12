/*
 * Sizes the main form's file list column and preset selector to fit their content.
 * ApplyColumnLayout checks whether the listed rows would overflow the file list's height and, if
 * so, narrows the first column and turns off the list's background image; otherwise it restores
 * the recorded width and the image. ArrangeControls moves the preset combo back to its recorded X
 * while keeping its right edge fixed, records its width the first time, and can hide the category
 * controls and stretch the combo over their space. Each helper casts its object argument to a
 * Windows Forms type, so a wrong type throws InvalidCastException.
 */
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using System.Drawing;
using System.Runtime.CompilerServices;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Presets;
using DVDVideoSoft.RockIdHelper;
using DVDVideoSoft.Utils;
using DVDVideoSoft.Resources;
using Microsoft.VisualBasic;
using System.Drawing.Drawing2D;

namespace FreeAllConverter
{
    public sealed partial class Main : DvsMain
    {
        /// <summary>
        /// Callback shape for reporting a file's analysis outcome: the file name, an error id and a
        /// DictHelper of details.
        /// </summary>
        private delegate void AnalysisResultHandler(string filename, int errId, DictHelper dict);

        private partial class LayoutAdjuster : LayoutAdjusterBase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ApplyColumnLayout()
            {
                // Takes column 0; the collection indexer throws if the list has no columns.
                var column = GetColumnHeader(GetColumns(main.fileList), 0);
                int itemCount = GetItemCount(GetItems(main.fileList));
                if (itemCount > 0)
                {
                    // Estimates total content height from the first row's height times the row
                    // count, e.g. 20px rows × 10 items = 200, which overflows a 180px list.
                    Rectangle rectangle = GetItemBounds(GetItem(GetItems(main.fileList), 0));
                    if (rectangle.Height * itemCount > GetControlHeight(main.fileList))
                    {
                        main.fileList.DrawBackgroundImage = false;
                        // The width is derived from the recorded initial width, not the current
                        // one, so repeated calls never shrink the column by more than 22 pixels.
                        SetColumnHeaderWidth(column, initialDimensionsWidth[column.ToString()] - 22);
                        return;
                    }
                }

                // Reached for an empty list or when all rows fit.
                main.fileList.DrawBackgroundImage = true;
                SetColumnHeaderWidth(column, initialDimensionsWidth[column.ToString()]);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ArrangeControls(bool hideCategory)
            {
                string name = GetControlName(main.presetCombo);

                // shift is how far the combo has moved from its recorded X, and subtracting it
                // from the width keeps the right edge in place. With initial X 100 and current X
                // 110, shift is -10, so the combo moves left 10 and grows 10 wider.
                int shift = initialLocations[name].X - GetLocation(main.presetCombo).X;
                SetLocation(main.presetCombo,
                    new Point(initialLocations[name].X, GetLocation(main.presetCombo).Y));
                SetSize(main.presetCombo,
                    new Size(GetSize(main.presetCombo).Width - shift, GetSize(main.presetCombo).Height));

                // Zero means no width has been recorded yet, so the width after re-anchoring is
                // stored once and reused on later calls.
                if (initialDimensionsWidth[name] == 0)
                {
                    initialDimensionsWidth[name] = GetControlWidth(main.presetCombo);
                }

                if (!hideCategory)
                {
                    return;
                }

                SetVisible(main.captionLabel, false);
                SetVisible(main.categoryComboBox, false);

                // Widens by the gap between the combo and the category combo. With a recorded
                // width of 200, the combo at 300 and the category at 150, the width becomes 350,
                // and after the move to X 150 the right edge stays at 500.
                SetControlWidth(main.presetCombo,
                    initialDimensionsWidth[name] +
                    (GetLocation(main.presetCombo).X - GetLocation(main.categoryComboBox).X));
                // The width is set before the move because it reads the combo's current X.
                SetLocation(main.presetCombo,
                    new Point(GetLocation(main.categoryComboBox).X, GetLocation(main.presetCombo).Y));
            }

            /// <summary>
            /// Each accessor below casts its object argument to the matching Windows Forms type and
            /// reads or writes a single property.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string GetControlName(object control)
            {
                return ((Control)control).Name;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetControlWidth(object control)
            {
                return ((Control)control).Width;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetColumns(object listView)
            {
                return ((ListView)listView).Columns;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetColumnHeader(object columns, int index)
            {
                // Throws ArgumentOutOfRangeException when index is outside the column collection.
                return ((ListView.ColumnHeaderCollection)columns)[index];
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetColumnHeaderWidth(object column)
            {
                return ((ColumnHeader)column).Width;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Point GetLocation(object control)
            {
                return ((Control)control).Location;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetControlHeight(object control)
            {
                return ((Control)control).Height;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetLocation(object control, Point location)
            {
                ((Control)control).Location = location;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetControlWidth(object control, int width)
            {
                ((Control)control).Width = width;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetBackgroundImage(object control)
            {
                return ((Control)control).BackgroundImage;
            }

            /// <summary>
            /// Refresh invalidates the control and repaints it at once, instead of waiting for the
            /// next paint message.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void RefreshControl(object control)
            {
                ((Control)control).Refresh();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetTop(object control, int top)
            {
                ((Control)control).Top = top;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetControlHeight(object control, int height)
            {
                ((Control)control).Height = height;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetItems(object listView)
            {
                return ((ListView)listView).Items;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetItemCount(object items)
            {
                return ((ListView.ListViewItemCollection)items).Count;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetItem(object items, int index)
            {
                // Throws ArgumentOutOfRangeException when index is outside the item collection.
                return ((ListView.ListViewItemCollection)items)[index];
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Rectangle GetItemBounds(object item)
            {
                // Bounds gives the item's rectangle in the list's client coordinates; its Height
                // is the row height used above.
                return ((ListViewItem)item).Bounds;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetColumnHeaderWidth(object column, int width)
            {
                ((ColumnHeader)column).Width = width;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Size GetSize(object control)
            {
                return ((Control)control).Size;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetSize(object control, Size size)
            {
                ((Control)control).Size = size;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetVisible(object control, bool visible)
            {
                ((Control)control).Visible = visible;
            }
        }
    }
}
