/*
 * Tests the GPU prerequisite window against fixed transcoder answers. Checked clears
 * SystemHelper.Answers, stores one status each for the CUDA and ATI transcoders, shows a new Main
 * and runs RunPrerequisiteCheck, so each test sees only the rows that those two statuses turn on.
 * Status is an alias for SystemHelper.ETranscoderAvailability.
 */
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoFileToIPOD_EXTERN;
using PrerequisiteCheck;
using Xunit;
using Status = DVDVideoSoft.Utils.SystemHelper.ETranscoderAvailability;

namespace Tests
{
    public class PrerequisiteCheckTests
    {
        static Main Checked(Status cuda, Status ati)
        {
            // Answers is reached through the type, so it is shared across tests, and clearing it
            // drops statuses left by earlier tests.
            SystemHelper.Answers.Clear();
            SystemHelper.Answers[EGpuTranscoder.kGpu_CUDA] = cuda;
            SystemHelper.Answers[EGpuTranscoder.kGpu_ATI] = ati;
            var main = new Main();
            main.Show();
            Ui.Call(main, "RunPrerequisiteCheck");
            return main;
        }

        [Fact]
        public void WithNoGpuTheCheckRunsOnceAfterLoadAndShowsOnlyTheNotSupportedRow()
        {
            // With Answers empty, the check must report GPU acceleration as not supported and hide
            // the driver, codec and related rows.
            SystemHelper.Answers.Clear();
            using (var main = new Main())
            {
                main.Show();
                // Showing the form starts the autostart timer; its tick runs the check and stops
                // the timer, so the check runs once.
                Assert.True(Ui.Field<Timer>(main, "m_AutostartTimer").Enabled);
                Ui.Call(main, "OnAutostartTimerTick", null, null);
                Assert.False(Ui.Field<Timer>(main, "m_AutostartTimer").Enabled);
                Assert.StartsWith(StringResources.GpuAccelerationNotSupported, Ui.Field<Label>(main, "labelGpu").Text);
                Assert.False(Ui.Field<Label>(main, "labelDrivers").Visible);
                Assert.False(Ui.Field<Label>(main, "labelCodecPack").Visible);
                Assert.False(Ui.Field<LinkLabel>(main, "linkLabelKLite").Visible);
            }
        }

        /// <summary>
        /// Each row gives the two statuses, the control to inspect, whether that control must be
        /// visible, and a vendor name the GPU label must contain.
        /// </summary>
        [Theory]
        [InlineData(Status.kNoDriverFound, Status.kNoGPUsFound, "labelDrivers", true, "NVIDIA")]
        [InlineData(Status.kNoGPUsFound, Status.kNoDriverFound, "linkLabelDrivers", true, "AMD")]
        [InlineData(Status.kNoGPUsFound, Status.kNoAmdCodecs, "linkLabelCodecPack", true, "AMD")]
        [InlineData(Status.kNoGPUsFound, Status.kNoKLite, "labelKLiteNote", false, "AMD")]
        [InlineData(Status.kNoGPUsFound, Status.kNoKLite32, "labelKLiteNote", true, "AMD")]
        [InlineData(Status.kReady, Status.kNoGPUsFound, "labelCodecPack", false, "NVIDIA")]
        [InlineData(Status.kNoGPUsFound, Status.kReady, "labelKLite", true, "AMD")]
        public void EachStatusShowsItsRows(Status cuda, Status ati, string row, bool visible, string vendor)
        {
            using (Main main = Checked(cuda, ati))
            {
                Assert.Contains(vendor, Ui.Field<Label>(main, "labelGpu").Text);
                Assert.Equal(visible, Ui.Field<Control>(main, row).Visible);
            }
        }

        [Fact]
        public void DriversLinkCarriesTheVendorUrlAndThePollRedrawsOnceOnAChange()
        {
            using (Main main = Checked(Status.kNoDriverFound, Status.kNoGPUsFound))
            {
                // The drivers link must carry a vendor address, and the codec pack link must carry
                // one containing Codec.
                Assert.Contains("nvidia", (string)Ui.Field<LinkLabel>(main, "linkLabelDrivers").Links[0].LinkData);
                Assert.Contains("Codec", (string)Ui.Field<LinkLabel>(main, "linkLabelCodecPack").Links[0].LinkData);
                Timer poll = Ui.Field<Timer>(main, "m_StatusTimer");
                poll.Start();
                // A tick with unchanged statuses keeps polling. After the CUDA status becomes
                // ready, the next tick must stop the timer and hide the drivers link.
                Ui.Call(main, "OnStatusTimerTick", null, null);
                Assert.True(poll.Enabled);

                SystemHelper.Answers[EGpuTranscoder.kGpu_CUDA] = Status.kReady;
                Ui.Call(main, "OnStatusTimerTick", null, null);
                Assert.False(poll.Enabled);
                Assert.False(Ui.Field<LinkLabel>(main, "linkLabelDrivers").Visible);
            }
        }

        [Fact]
        public void ShowAgainCheckboxStartsCheckedAndOneClickWritesZero()
        {
            using (var main = new Main())
            {
                var box = Ui.Field<CheckBox>(main, "checkBoxShowPrerequisite");
                string key = Programs.GetRegKey(Programs.ID.Manager), name = Defs.PN.ShowPrerequisiteForm.ToString();
                Assert.True(box.Checked);
                main.Show();
                // OnClick is invoked on the checkbox itself, which unchecks it, and this must
                // write 0. Setting Checked back to true must write 1. The -1 default keeps a
                // missing value from passing either check.
                Ui.Call(box, "OnClick", System.EventArgs.Empty);
                Assert.Equal(0, Regedit.ReadInt(false, key, name, -1));
                box.Checked = true;
                Assert.Equal(1, Regedit.ReadInt(false, key, name, -1));
            }
        }
    }
}
