// Stand-ins for the framework's list controls: the two-line preset combo and the skinned list view.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.Presets;

namespace DVDVideoSoft.Controls
{
    public class CustomListItemRow
    {
        public CustomListItemRow(string line1, string line2) { Line1 = line1; Line2 = line2; }
        public string Line1 { get; private set; }
        public string Line2 { get; private set; }
        public override string ToString() { return Line1; }
    }

    public class CustomListItem<T>
    {
        public CustomListItem(T row, object obj) { Row = row; Object = obj; }
        public T Row { get; private set; }
        public object Object { get; private set; }
        public override string ToString() { return Row.ToString(); }
    }

    public static class GuiLib
    {
        /// <summary>One combo item a preset: its name over its description.</summary>
        public static IList<CustomListItem<CustomListItemRow>> CreateCustomItemsList(IEnumerable<Preset> presets)
        {
            return presets.Select(p => new CustomListItem<CustomListItemRow>(new CustomListItemRow(p.Name, p.Description), p)).ToList();
        }
    }

    /// <summary>A drop-down list whose items show two lines.</summary>
    public class DoubleCombo : ComboBox
    {
        public bool DynamicItemHeight { get; set; }
        public Font Line1Font { get; set; }
        public Font Line2Font { get; set; }

        public int PreciseHeight
        {
            get { return ItemHeight; }
            set { ItemHeight = value; }
        }

        public void SetItems(IList<CustomListItem<CustomListItemRow>> items)
        {
            Items.Clear();
            Items.AddRange(items.Cast<object>().ToArray());
        }

        public int IndexOf(Preset preset)
        {
            for (int i = 0; i < Items.Count; i++)
                if ((Items[i] as CustomListItem<CustomListItemRow>)?.Object == preset)
                    return i;
            return -1;
        }

        public void AdjustTheme() { Invalidate(); }
        public void OnSystemThemeChanged(bool visualStylesEnabled) { Invalidate(); }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            e.ItemHeight = PreciseHeight;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            var item = e.Index >= 0 && e.Index < Items.Count ? Items[e.Index] as CustomListItem<CustomListItemRow> : null;
            if (item != null)
            {
                Font first = Line1Font ?? Font, second = Line2Font ?? Font;
                TextRenderer.DrawText(e.Graphics, item.Row.Line1, first, e.Bounds.Location, e.ForeColor);
                if ((e.State & DrawItemState.ComboBoxEdit) == 0 || e.Bounds.Height > first.Height * 2)
                    TextRenderer.DrawText(e.Graphics, item.Row.Line2, second, new Point(e.Bounds.X, e.Bounds.Y + first.Height), e.ForeColor);
            }
            e.DrawFocusRectangle();
        }
    }

    public class SkinListView : ListView
    {
        public bool DrawBackgroundImage { get; set; }

        public void SetBackground(Bitmap background)
        {
            BackgroundImage = background;
        }

        public void Refresh(bool redrawBackground)
        {
            Refresh();
        }
    }
}
