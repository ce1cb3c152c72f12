// Stand-in for the framework's membership banner: it draws its title text, nothing more.
using System.Drawing;
using System.Windows.Forms;

namespace DVDVideoSoft.Controls
{
    public class PremiumSubscription : Control
    {
        public Point GlobalLocation { get; set; }
        public bool ShowBackground { get; set; }

        public string TitleText
        {
            get { return Text; }
            set { Text = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, TitleText, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
