// Stand-in for the framework's localizable forms: the main-window base class and its culture manager.
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;

namespace DVDVideoSoft.AppFx
{
    public class LocalizableForm : Form, ILocalizable
    {
        /// <summary>The form's horizontal DPI.</summary>
        public float dpiX
        {
            get { using (Graphics g = CreateGraphics()) return g.DpiX; }
        }

        public virtual void SetCulture(string culture)
        {
            BeforeSetCulture();
            AfterSetCulture();
        }

        public virtual void BeforeSetCulture() { }
        public virtual void AfterSetCulture() { }
    }

    public class DvsMain : LocalizableForm
    {
        protected LocalizationManager locMgr;

        public DvsMain()
        {
            locMgr = new LocalizationManager();
            locMgr.Add(this);
        }
    }

    /// <summary>Keeps the forms that follow the culture; ApplyCultureForAll(null) reapplies the current one.</summary>
    public class LocalizationManager
    {
        private readonly List<ILocalizable> forms = new List<ILocalizable>();

        public string CurrentCulture
        {
            get { return Thread.CurrentThread.CurrentUICulture.Name; }
        }

        public void Add(ILocalizable form)
        {
            if (form != null && !forms.Contains(form))
                forms.Add(form);
        }

        public void ApplyCultureForAll(string culture)
        {
            if (!string.IsNullOrEmpty(culture))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            }
            foreach (ILocalizable form in forms.ToArray())
                form.SetCulture(CurrentCulture);
        }
    }
}
