/*
 * Shows a fixed dialog that reports whether GPU-accelerated transcoding can run and which
 * prerequisites are missing. After the form loads, a one-shot autostart timer runs the check. The
 * check probes kGpu_CUDA first and falls back to kGpu_ATI, keeps the chosen transcoder and its
 * probe result in shared fields, and renders them through ShowStatus. Clicking a download link
 * opens it and starts a one-second status timer. That timer re-probes the chosen transcoder,
 * re-renders once the result differs from the stored one, and then stops. ShowStatus picks one
 * layout per status, shows or hides rows of label, link and icon, and sizes the form to end below
 * the last visible row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Diagnostics;

using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoFileToIPOD_EXTERN;

namespace PrerequisiteCheck
{
    public class Main : DvsMain
    {

        /// <summary>
        /// These URLs become LinkData on the link labels and are opened by the click handlers.
        /// AMDURL goes with a kGpu_ATI result and NVIDIAURL with a kGpu_CUDA result.
        /// </summary>
        const string AMDURL = "http://www2.ati.com/drivers/auto/amddriverdownloader.exe";
        const string NVIDIAURL = "http://www.nvidia.com/Download/Scan.aspx?lang=en-us";
        const string ATIURL = "http://www2.ati.com/drivers/12-6_vista_win7_32-64_xcode.exe";
        const string FREECODECPACKURL = "http://www.codecs.example/r/FreeCodecPack.html";

        /// <summary>
        /// Transcoder chosen by RunPrerequisiteCheck, or kGpu_None when neither probe qualified.
        /// The status timer probes it, and every value other than kGpu_ATI selects the
        /// StringResources.NVIDIA text in the labels.
        /// </summary>
        EGpuTranscoder m_transcoder;
        /// <summary>
        /// Status currently on screen; each status-timer tick compares a fresh probe against it.
        /// </summary>
        SystemHelper.ETranscoderAvailability m_gpuStatus;
        /// <summary>
        /// Counts status-timer ticks and is reset to zero when a changed status is rendered.
        /// </summary>
        int m_nCounter = 0;
        /// <summary>
        /// Form height captured in Main_Load after culture resources are applied.
        /// </summary>
        int m_nOldHeight;

        private IContainer components;
        private Label labelGpu;
        private Label labelDrivers;
        private Label labelCodecPack;
        private LinkLabel linkLabelCodecPack;
        private LinkLabel linkLabelDrivers;
        private Label labelBottomPanel;
        private Button buttonClose;
        private Timer m_AutostartTimer;
        private Timer m_StatusTimer;
        private Label labelTitle;
        private Label labelHeaderPanel;
        private LinkLabel linkLabelInfo;
        private PictureBox pictureBoxGpu;
        private PictureBox pictureBoxDrivers;
        private PictureBox pictureBoxCodecPack;
        private Label labelNote;
        private CheckBox checkBoxShowPrerequisite;
        private PictureBox pictureBoxKLite;
        private LinkLabel linkLabelKLite;
        private Label labelKLite;
        private Label labelKLiteNote;

        public Main()
        {
            InitializeComponent();
            // Adds one link starting at character 0 whose length is the URL's character count,
            // with the URL as LinkData for linkLabelCodecPack_LinkClicked to pass to
            // Process.Start.
            linkLabelCodecPack.Links.Add(0, FREECODECPACKURL.Length, FREECODECPACKURL);
        }

        private void OnAutostartTimerTick(object sender, EventArgs e)
        {
            // Disabling the timer first makes the check run once; each further tick would probe
            // again and add another link to linkLabelDrivers.
            m_AutostartTimer.Enabled = false;
            RunPrerequisiteCheck();
        }

        /// <summary>
        /// Returns true only when the probe that was used reports kReady. For example, a CUDA probe
        /// returning kNoDriverFound selects kGpu_CUDA and renders the driver-warning layout. A CUDA
        /// probe returning kNoGPUsFound followed by an ATI probe returning kNoAmdCodecs selects
        /// kGpu_ATI and renders the codec-pack warning.
        /// </summary>
        private bool RunPrerequisiteCheck()
        {
            m_transcoder = EGpuTranscoder.kGpu_None;
            // Every CUDA result except kNoGPUsFound, kUnsupported and kUnknown counts as a hit,
            // including kNoDriverFound.
            m_gpuStatus = SystemHelper.GetTranscoderAvailability(EGpuTranscoder.kGpu_CUDA);
            if (SystemHelper.ETranscoderAvailability.kNoGPUsFound == m_gpuStatus
                || SystemHelper.ETranscoderAvailability.kUnsupported == m_gpuStatus
                || SystemHelper.ETranscoderAvailability.kUnknown == m_gpuStatus)
            {
                m_gpuStatus = SystemHelper.GetTranscoderAvailability(EGpuTranscoder.kGpu_ATI);
                // m_transcoder stays kGpu_None when the kGpu_ATI probe also returns kUnsupported or
                // kUnknown, and then no driver link is added.
                if (SystemHelper.ETranscoderAvailability.kUnsupported != m_gpuStatus
                    && SystemHelper.ETranscoderAvailability.kUnknown != m_gpuStatus)
                {
                    // A kNoGPUsFound result from the ATI probe also reaches this line. The
                    // transcoder then becomes kGpu_ATI while ShowStatus renders the not-supported
                    // layout.
                    m_transcoder = EGpuTranscoder.kGpu_ATI;
                    linkLabelDrivers.Links.Add(0, AMDURL.Length, AMDURL);
                }
            }
            else
            {
                m_transcoder = EGpuTranscoder.kGpu_CUDA;
                linkLabelDrivers.Links.Add(0, NVIDIAURL.Length, NVIDIAURL);
            }

            // The result of the probe that was used is rendered and kept in m_gpuStatus, which
            // the status timer compares against.
            ShowStatus(m_gpuStatus);
            return SystemHelper.ETranscoderAvailability.kReady == m_gpuStatus;
        }

        private string GetGpuSupportedText()
        {
            // kGpu_CUDA and kGpu_None both fill the template with the StringResources.NVIDIA text.
            return string.Format(StringResources.GpuAccelerationIsSupported_template, 
                ((EGpuTranscoder.kGpu_ATI == m_transcoder) ? StringResources.AMD : StringResources.NVIDIA));
        }

        private void AdjustPosAccordingToGpuStatus(Label oLastLabel)
        {
            // The height is the bottom of the last visible row plus footer space: 118 when
            // labelNote is empty and 153 otherwise. For example, labelDrivers.Bottom 120 with an
            // empty note gives 238.
            int nHeight = oLastLabel.Bottom + ((String.IsNullOrEmpty(labelNote.Text)) ? 118 : 153);
            // Differences of 4 or less are ignored. With a current height of 240 and a computed
            // 238, the form keeps 240.
            if (Math.Abs(nHeight - Height) > 4)
                Height = nHeight;
        }

        private static void AlignIcon(PictureBox oIcon, Label oLabel, int nOffset)
        {
            // Centres the icon vertically on the label using integer division, then shifts it.
            // Label top 50, label height 13 and icon height 16 give 50 - 3/2 = 49, plus nOffset.
            oIcon.Top = oLabel.Top - (oIcon.Height - oLabel.Height) / 2 + nOffset;
        }

        private void ShowStatus(SystemHelper.ETranscoderAvailability status)
        {
            Text = StringResources.GpuPrerequisiteCheck;
            labelTitle.Text = StringResources.PrerequisiteCheck;

            // Not-supported layout: only the GPU row stays, showing a warning, and every later row
            // is hidden.
            if (SystemHelper.ETranscoderAvailability.kNoGPUsFound == status
                || SystemHelper.ETranscoderAvailability.kUnsupported == status
                || SystemHelper.ETranscoderAvailability.kUnknown == status)
            {
                int nOffset = 0;
                // When dpiX exceeds 96 the text is split over two lines and the icon moves down 1.
                // Otherwise it stays on one line and the icon moves up 4.
                if (this.dpiX > 96f)
                {
                    labelGpu.Text = string.Format("{0}\n{1}", StringResources.GpuAccelerationNotSupported, StringResources.AccelerationNotAvailable);
                    nOffset = 1;
                }
                else
                {
                    labelGpu.Text = string.Format("{0} {1}", StringResources.GpuAccelerationNotSupported, StringResources.AccelerationNotAvailable);
                    nOffset = -4;
                }
                pictureBoxGpu.Image = PrerequisiteCheck.Properties.Resources.Warning;
                AlignIcon(pictureBoxGpu, labelGpu, nOffset);

                labelDrivers.Visible = false;
                linkLabelDrivers.Visible = false;
                pictureBoxDrivers.Visible = false;
                labelCodecPack.Visible = false;
                linkLabelCodecPack.Visible = false;
                pictureBoxCodecPack.Visible = false;
                labelKLite.Visible = false;
                linkLabelKLite.Visible = false;
                pictureBoxKLite.Visible = false;
                labelKLiteNote.Visible = false;
                // Clearing the note makes AdjustPosAccordingToGpuStatus use the smaller 118
                // margin.
                labelNote.Text = "";
                AdjustPosAccordingToGpuStatus(labelGpu);
                return;
            }

            // GPU row shows OK and the drivers row shows a warning with its download link. The
            // codec and K-Lite rows are hidden, so the form ends below labelDrivers.
            if (SystemHelper.ETranscoderAvailability.kNoDriverFound == status)
            {
                // The three supported-GPU branches and the kReady layout set AutoSize before
                // changing the text; the not-supported branch does not.
                labelGpu.AutoSize = true;
                labelGpu.Text = GetGpuSupportedText();
                pictureBoxGpu.Image = PrerequisiteCheck.Properties.Resources.Ok;

                labelDrivers.Text = string.Format(StringResources.DriversNotUpToDate_template, 
                    (EGpuTranscoder.kGpu_ATI == m_transcoder) ? StringResources.AMD : StringResources.NVIDIA);
                labelDrivers.Visible = true;
                linkLabelDrivers.Visible = true;
                pictureBoxDrivers.Image = PrerequisiteCheck.Properties.Resources.Warning;
                pictureBoxDrivers.Visible = true;
                AlignIcon(pictureBoxDrivers, labelDrivers, 0);

                labelCodecPack.Visible = false;
                linkLabelCodecPack.Visible = false;
                pictureBoxCodecPack.Visible = false;
                labelKLite.Visible = false;
                linkLabelKLite.Visible = false;
                pictureBoxKLite.Visible = false;
                labelKLiteNote.Visible = false;
                AdjustPosAccordingToGpuStatus(labelDrivers);
                return;
            }

            // Drivers are current, and the codec-pack row shows a warning with the link that the
            // constructor attached.
            if (SystemHelper.ETranscoderAvailability.kNoAmdCodecs == status)
            {
                labelGpu.AutoSize = true;
                labelGpu.Text = GetGpuSupportedText();
                pictureBoxGpu.Image = PrerequisiteCheck.Properties.Resources.Ok;

                labelDrivers.Text = string.Format(StringResources.DriversUpToDate_template, 
                    (EGpuTranscoder.kGpu_ATI == m_transcoder) ? StringResources.AMD : StringResources.NVIDIA);
                labelDrivers.Visible = true;
                linkLabelDrivers.Visible = false;
                pictureBoxDrivers.Image = PrerequisiteCheck.Properties.Resources.Ok;
                pictureBoxDrivers.Visible = true;
                AlignIcon(pictureBoxDrivers, labelDrivers, 0);

                labelCodecPack.Text = string.Format(StringResources.CodecPackOutOfDate_template,
                    StringResources.FreeCodecPack);
                labelCodecPack.Visible = true;
                linkLabelCodecPack.Visible = true;
                pictureBoxCodecPack.Image = PrerequisiteCheck.Properties.Resources.Warning;
                pictureBoxCodecPack.Visible = true;
                AlignIcon(pictureBoxCodecPack, labelCodecPack, 0);

                labelKLite.Visible = false;
                linkLabelKLite.Visible = false;
                pictureBoxKLite.Visible = false;
                labelKLiteNote.Visible = false;
                AdjustPosAccordingToGpuStatus(labelCodecPack);
                return;
            }

            // GPU, drivers and codec pack show OK, and the K-Lite row shows a warning with its
            // link. kNoKLite32 also shows a note line.
            if (SystemHelper.ETranscoderAvailability.kNoKLite == status
                || SystemHelper.ETranscoderAvailability.kNoKLite32 == status)
            {
                labelGpu.AutoSize = true;
                labelGpu.Text = GetGpuSupportedText();
                pictureBoxGpu.Image = PrerequisiteCheck.Properties.Resources.Ok;

                labelDrivers.Text = string.Format(StringResources.DriversUpToDate_template, 
                    (EGpuTranscoder.kGpu_ATI == m_transcoder) ? StringResources.AMD : StringResources.NVIDIA);
                labelDrivers.Visible = true;
                linkLabelDrivers.Visible = false;
                pictureBoxDrivers.Image = PrerequisiteCheck.Properties.Resources.Ok;
                pictureBoxDrivers.Visible = true;
                AlignIcon(pictureBoxDrivers, labelDrivers, 0);

                labelCodecPack.Text = String.Format(StringResources.CodecPackUpToDate_template, StringResources.FreeCodecPack);
                labelCodecPack.Visible = true;
                linkLabelCodecPack.Visible = false;
                pictureBoxCodecPack.Image = PrerequisiteCheck.Properties.Resources.Ok;
                pictureBoxCodecPack.Visible = true;
                AlignIcon(pictureBoxCodecPack, labelCodecPack, 0);

                labelKLite.Text = string.Format(StringResources.CodecPackOutOfDate_template, "K-Lite");
                labelKLite.Visible = true;
                linkLabelKLite.Visible = true;

                if (SystemHelper.ETranscoderAvailability.kNoKLite32 == status)
                {
                    labelKLiteNote.Visible = true;
                    labelKLiteNote.Text = StringResources.KLite64Note;
                    // Places the note directly under labelKLite at the same left edge. The form
                    // height is still measured from labelKLite.
                    labelKLiteNote.Location = new Point(labelKLite.Left, labelKLite.Top + labelKLite.Height);
                }
                else
                {
                    labelKLiteNote.Visible = false;
                }

                pictureBoxKLite.Image = PrerequisiteCheck.Properties.Resources.Warning;
                pictureBoxKLite.Visible = true;
                AlignIcon(pictureBoxKLite, labelKLite, 0);
                AdjustPosAccordingToGpuStatus(labelKLite);
                return;
            }

            // Any status not handled above leaves every control as it was.
            if (SystemHelper.ETranscoderAvailability.kReady != status)
                return;

            // On kReady the codec and K-Lite rows appear only for kGpu_ATI. For any other
            // transcoder the form ends below the drivers row.
            bool bAti = (EGpuTranscoder.kGpu_ATI == m_transcoder);

            labelGpu.AutoSize = true;
            labelGpu.Text = GetGpuSupportedText();
            pictureBoxGpu.Image = PrerequisiteCheck.Properties.Resources.Ok;

            labelDrivers.Text = string.Format(StringResources.DriversUpToDate_template, 
                bAti ? StringResources.AMD : StringResources.NVIDIA);
            labelDrivers.Visible = true;
            linkLabelDrivers.Visible = false;
            pictureBoxDrivers.Image = PrerequisiteCheck.Properties.Resources.Ok;
            pictureBoxDrivers.Visible = true;
            AlignIcon(pictureBoxDrivers, labelDrivers, 0);

            labelCodecPack.Text = String.Format(StringResources.CodecPackUpToDate_template, StringResources.FreeCodecPack);
            labelCodecPack.Visible = bAti;
            linkLabelCodecPack.Visible = false;
            pictureBoxCodecPack.Image = PrerequisiteCheck.Properties.Resources.Ok;
            pictureBoxCodecPack.Visible = bAti;
            // Icons are aligned even on hidden rows, so their positions are already set if a later
            // render shows them.
            AlignIcon(pictureBoxCodecPack, labelCodecPack, 0);

            labelKLite.Text = String.Format(StringResources.CodecPackUpToDate_template, "K-Lite");
            labelKLite.Visible = bAti;
            linkLabelKLite.Visible = false;
            labelKLiteNote.Visible = false;
            pictureBoxKLite.Image = PrerequisiteCheck.Properties.Resources.Ok;
            pictureBoxKLite.Visible = bAti;
            AlignIcon(pictureBoxKLite, labelKLite, 0);

            labelNote.Text = "";
            AdjustPosAccordingToGpuStatus(bAti ? labelKLite : labelDrivers);
        }

        private void OnStatusTimerTick(object sender, EventArgs e)
        {
            ++m_nCounter;
            // m_transcoder is used here, so a kGpu_None result from the first check is polled with that
            // value.
            SystemHelper.ETranscoderAvailability nCurrentStatus = SystemHelper.GetTranscoderAvailability(m_transcoder);
            // An unchanged status keeps the timer polling at its 1000 ms interval.
            if (nCurrentStatus == m_gpuStatus)
                return;

            // Polling stops at the first change. Clicking another download link restarts it.
            m_StatusTimer.Stop();
            m_nCounter = 0;
            ShowStatus(nCurrentStatus);
            // m_gpuStatus is updated after rendering, so later ticks compare against the status
            // now on screen.
            m_gpuStatus = nCurrentStatus;
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Stopping the timer first prevents another probe tick while the application exits.
            m_StatusTimer.Stop();
            Application.Exit();
        }

        private void Main_Load(object sender, EventArgs e)
        {
            // Culture resources are applied before the height is recorded. The check then runs on
            // the autostart timer's first tick, after Load has returned.
            locMgr.ApplyCultureForAll(null);
            m_nOldHeight = Height;
            m_AutostartTimer.Enabled = true;
        }

        private void linkLabelDrivers_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Polling starts before the page opens, so an install done from that page is picked up
            // within about a second of the probe reporting it.
            m_StatusTimer.Start();
            Process.Start(e.Link.LinkData as string);
        }

        private void linkLabelCodecPack_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            m_StatusTimer.Start();
            Process.Start(e.Link.LinkData as string);
        }

        private void linkLabelInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Unlike the download links, this link does not start the status timer.
            Process.Start(e.Link.LinkData as string);
        }

        private void linkLabelKLite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            m_StatusTimer.Start();
            Process.Start(e.Link.LinkData as string);
        }

        private void checkBoxShowPrerequisite_CheckedChanged(object sender, EventArgs e)
        {
            // Stores 1 when checked and 0 when unchecked under the ShowPrerequisiteForm name in
            // the key that Programs.GetRegKey returns.
            Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.Manager), Defs.PN.ShowPrerequisiteForm.ToString(), checkBoxShowPrerequisite.Checked ? 1 : 0);
        }

        protected override void Dispose(bool disposing)
        {
            // components owns both timers because they were constructed with it, so disposing it
            // releases them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, registers both timers in components and applies localized
        /// resources. It also wires the event handlers and sets the status timer to 1000 ms.
        /// AutoScaleMode is None, so the form does no automatic scaling, and sizes come from
        /// resources, the dpiX branch in ShowStatus and AdjustPosAccordingToGpuStatus.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Main));
            this.labelGpu = new Label();
            this.labelDrivers = new Label();
            this.labelCodecPack = new Label();
            this.linkLabelCodecPack = new LinkLabel();
            this.linkLabelDrivers = new LinkLabel();
            this.labelBottomPanel = new Label();
            this.buttonClose = new Button();
            this.m_AutostartTimer = new Timer(this.components);
            this.m_StatusTimer = new Timer(this.components);
            this.labelTitle = new Label();
            this.labelHeaderPanel = new Label();
            this.linkLabelInfo = new LinkLabel();
            this.labelNote = new Label();
            this.pictureBoxCodecPack = new PictureBox();
            this.pictureBoxDrivers = new PictureBox();
            this.pictureBoxGpu = new PictureBox();
            this.checkBoxShowPrerequisite = new CheckBox();
            this.pictureBoxKLite = new PictureBox();
            this.linkLabelKLite = new LinkLabel();
            this.labelKLite = new Label();
            this.labelKLiteNote = new Label();
            ((ISupportInitialize)(this.pictureBoxCodecPack)).BeginInit();
            ((ISupportInitialize)(this.pictureBoxDrivers)).BeginInit();
            ((ISupportInitialize)(this.pictureBoxGpu)).BeginInit();
            ((ISupportInitialize)(this.pictureBoxKLite)).BeginInit();
            this.SuspendLayout();
            // 
            // labelGpu
            // 
            resources.ApplyResources(this.labelGpu, "labelGpu");
            this.labelGpu.Name = "labelGpu";
            // 
            // labelDrivers
            // 
            resources.ApplyResources(this.labelDrivers, "labelDrivers");
            this.labelDrivers.Name = "labelDrivers";
            // 
            // labelCodecPack
            // 
            resources.ApplyResources(this.labelCodecPack, "labelCodecPack");
            this.labelCodecPack.Name = "labelCodecPack";
            // 
            // linkLabelCodecPack
            // 
            resources.ApplyResources(this.linkLabelCodecPack, "linkLabelCodecPack");
            this.linkLabelCodecPack.LinkColor = Color.FromArgb(0, 157, 226);
            this.linkLabelCodecPack.Name = "linkLabelCodecPack";
            this.linkLabelCodecPack.TabStop = true;
            this.linkLabelCodecPack.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelCodecPack_LinkClicked);
            // 
            // linkLabelDrivers
            // 
            resources.ApplyResources(this.linkLabelDrivers, "linkLabelDrivers");
            this.linkLabelDrivers.LinkColor = Color.FromArgb(0, 157, 226);
            this.linkLabelDrivers.Name = "linkLabelDrivers";
            this.linkLabelDrivers.TabStop = true;
            this.linkLabelDrivers.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelDrivers_LinkClicked);
            // 
            // labelBottomPanel
            // 
            resources.ApplyResources(this.labelBottomPanel, "labelBottomPanel");
            this.labelBottomPanel.BackColor = Color.FromArgb(238, 240, 242);
            this.labelBottomPanel.Name = "labelBottomPanel";
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            // 
            // m_AutostartTimer
            // 
            this.m_AutostartTimer.Tick += new EventHandler(this.OnAutostartTimerTick);
            // 
            // m_StatusTimer
            // 
            this.m_StatusTimer.Interval = 1000;
            this.m_StatusTimer.Tick += new EventHandler(this.OnStatusTimerTick);
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // labelHeaderPanel
            // 
            resources.ApplyResources(this.labelHeaderPanel, "labelHeaderPanel");
            this.labelHeaderPanel.BackColor = Color.FromArgb(238, 240, 242);
            this.labelHeaderPanel.Name = "labelHeaderPanel";
            // 
            // linkLabelInfo
            // 
            resources.ApplyResources(this.linkLabelInfo, "linkLabelInfo");
            this.linkLabelInfo.LinkColor = Color.FromArgb(0, 157, 226);
            this.linkLabelInfo.Name = "linkLabelInfo";
            this.linkLabelInfo.TabStop = true;
            this.linkLabelInfo.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelInfo_LinkClicked);
            // 
            // labelNote
            // 
            resources.ApplyResources(this.labelNote, "labelNote");
            this.labelNote.Name = "labelNote";
            // 
            // pictureBoxCodecPack
            // 
            this.pictureBoxCodecPack.BackColor = Color.Transparent;
            this.pictureBoxCodecPack.Image = global::PrerequisiteCheck.Properties.Resources.Ok;
            resources.ApplyResources(this.pictureBoxCodecPack, "pictureBoxCodecPack");
            this.pictureBoxCodecPack.Name = "pictureBoxCodecPack";
            this.pictureBoxCodecPack.TabStop = false;
            // 
            // pictureBoxDrivers
            // 
            this.pictureBoxDrivers.BackColor = Color.Transparent;
            this.pictureBoxDrivers.Image = global::PrerequisiteCheck.Properties.Resources.Warning;
            resources.ApplyResources(this.pictureBoxDrivers, "pictureBoxDrivers");
            this.pictureBoxDrivers.Name = "pictureBoxDrivers";
            this.pictureBoxDrivers.TabStop = false;
            // 
            // pictureBoxGpu
            // 
            this.pictureBoxGpu.BackColor = Color.Transparent;
            this.pictureBoxGpu.Image = global::PrerequisiteCheck.Properties.Resources.Ok;
            resources.ApplyResources(this.pictureBoxGpu, "pictureBoxGpu");
            this.pictureBoxGpu.Name = "pictureBoxGpu";
            this.pictureBoxGpu.TabStop = false;
            // 
            // checkBoxShowPrerequisite
            // 
            resources.ApplyResources(this.checkBoxShowPrerequisite, "checkBoxShowPrerequisite");
            this.checkBoxShowPrerequisite.Name = "checkBoxShowPrerequisite";
            this.checkBoxShowPrerequisite.UseVisualStyleBackColor = true;
            this.checkBoxShowPrerequisite.CheckedChanged += new EventHandler(this.checkBoxShowPrerequisite_CheckedChanged);
            // 
            // pictureBoxKLite
            // 
            this.pictureBoxKLite.BackColor = Color.Transparent;
            this.pictureBoxKLite.Image = global::PrerequisiteCheck.Properties.Resources.Ok;
            resources.ApplyResources(this.pictureBoxKLite, "pictureBoxKLite");
            this.pictureBoxKLite.Name = "pictureBoxKLite";
            this.pictureBoxKLite.TabStop = false;
            // 
            // linkLabelKLite
            // 
            resources.ApplyResources(this.linkLabelKLite, "linkLabelKLite");
            this.linkLabelKLite.LinkColor = Color.FromArgb(0, 157, 226);
            this.linkLabelKLite.Name = "linkLabelKLite";
            this.linkLabelKLite.TabStop = true;
            this.linkLabelKLite.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelKLite_LinkClicked);
            // 
            // labelKLite
            // 
            resources.ApplyResources(this.labelKLite, "labelKLite");
            this.labelKLite.Name = "labelKLite";
            // 
            // labelKLiteNote
            // 
            resources.ApplyResources(this.labelKLiteNote, "labelKLiteNote");
            this.labelKLiteNote.Name = "labelKLiteNote";
            // 
            // Main
            // 
            this.AcceptButton = this.buttonClose;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.CancelButton = this.buttonClose;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelKLiteNote);
            this.Controls.Add(this.checkBoxShowPrerequisite);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.linkLabelKLite);
            this.Controls.Add(this.linkLabelInfo);
            this.Controls.Add(this.linkLabelDrivers);
            this.Controls.Add(this.linkLabelCodecPack);
            this.Controls.Add(this.pictureBoxKLite);
            this.Controls.Add(this.pictureBoxCodecPack);
            this.Controls.Add(this.pictureBoxDrivers);
            this.Controls.Add(this.pictureBoxGpu);
            this.Controls.Add(this.labelHeaderPanel);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelBottomPanel);
            this.Controls.Add(this.labelCodecPack);
            this.Controls.Add(this.labelDrivers);
            this.Controls.Add(this.labelGpu);
            this.Controls.Add(this.labelKLite);
            this.Controls.Add(this.labelNote);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Main";
            this.Load += new System.EventHandler(this.Main_Load);
            ((ISupportInitialize)(this.pictureBoxCodecPack)).EndInit();
            ((ISupportInitialize)(this.pictureBoxDrivers)).EndInit();
            ((ISupportInitialize)(this.pictureBoxGpu)).EndInit();
            ((ISupportInitialize)(this.pictureBoxKLite)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
