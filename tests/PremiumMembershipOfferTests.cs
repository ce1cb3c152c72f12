/*
 * Tests the premium membership offer window: key entry, the background activation work and its
 * completion handler, and the request-code message. Work builds an ActivationData for a key, runs
 * WorkFunction by name as a DoWork handler and returns the ActivationResult left in e.Result. That
 * result can then be passed to WorkCompleted inside a completed-worker event. Proxy values written
 * under the manager key force one failure and are reset afterwards.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Resources;
using DVDVideoSoft.SubscriptionMgr2;
using DVDVideoSoft.Utils;
using Xunit;

namespace Tests
{
    public class PremiumMembershipOfferTests
    {
        static readonly string ManagerKey = Programs.GetRegKey(Programs.ID.Manager);

        static ActivationResult Work(PremiumMembershipOffer.Main main, string key)
        {
            // Only the key varies between calls; the other ActivationData arguments stay fixed.
            var e = new DoWorkEventArgs(new ActivationData(key, "hid", "", "PRODUCT_ID", "PRODUCT_PARAM", "", ""));
            Ui.Call(main, "WorkFunction", null, e);
            return (ActivationResult)e.Result;
        }

        [Fact]
        public void KeyFieldUpperCasesLettersAndEnablesActivateOnlyWithText()
        {
            using (var main = new PremiumMembershipOffer.Main())
            {
                var field = Ui.Field<TextBox>(main, "KeyField");
                var press = new KeyPressEventArgs('a');
                Ui.Call(main, "KeyField_KeyPress", field, press);
                // Letters are upper-cased in place on the event, while digits pass through
                // unchanged.
                Assert.Equal('A', press.KeyChar);
                press = new KeyPressEventArgs('1');
                Ui.Call(main, "KeyField_KeyPress", field, press);
                Assert.Equal('1', press.KeyChar);

                // Activate is enabled for any non-empty key text and disabled again for empty
                // text.
                field.Text = "ABC-1";
                Assert.True(Ui.Field<Button>(main, "ActivateButton").Enabled);
                field.Text = "";
                Assert.False(Ui.Field<Button>(main, "ActivateButton").Enabled);
            }
        }

        [Fact]
        public void ActivateIsRefusedWithTheWrongKeyMessageAndTheControlsComeBack()
        {
            using (var main = new PremiumMembershipOffer.Main())
            {
                main.Show();
                Ui.Field<TextBox>(main, "KeyField").Text = "ABC-1";
                ActivationResult result = Work(main, "ABC-1");
                // A result with both codes at zero is the case that the completion handler must
                // answer with the wrong-key message.
                Assert.Equal(0, result.ErrorCode);
                Assert.Equal(0, result.WebServerActivationState);

                // The controls are disabled first, so the assertions below can show that
                // WorkCompleted turned them back on.
                Ui.Field<Button>(main, "ActivateButton").Enabled = false;
                Ui.Field<TextBox>(main, "KeyField").Enabled = false;
                string shown = Ui.AnswerModal(() => Ui.Call(main, "WorkCompleted", null, new RunWorkerCompletedEventArgs(result, null, false)));
                Assert.Contains(CommonData.WrongActivationKey, shown);
                Assert.True(Ui.Field<Button>(main, "ActivateButton").Enabled);
                Assert.True(Ui.Field<TextBox>(main, "KeyField").Enabled);
            }
        }

        [Fact]
        public void WorkFunctionTurnsFailuresIntoCodes()
        {
            using (var main = new PremiumMembershipOffer.Main())
            {
                // A manager that was never opened fails with its own codes.
                Ui.SetField(main, "subManager", new SubscriptionMgr());
                ActivationResult result = Work(main, "KEY");
                Assert.NotEqual(0, result.ErrorCode);
                // The code must be nonzero and must differ from the catch-all code checked next.
                Assert.NotEqual(100001, result.ErrorCode);

                // Any other failure, here a proxy address that is no host, gives 100001.
                Ui.SetField(main, "subManager", null);
                try
                {
                    // The proxy settings go under the manager key, not under a key of the offer
                    // window.
                    Regedit.WriteValue(false, ManagerKey, Defs.CommonPN.UseProxy.ToString(), 2);
                    Regedit.WriteValue(false, ManagerKey, Defs.PN.ProxyAddress.ToString(), "no host here");
                    result = Work(main, "KEY");
                    Assert.Equal(100001, result.ErrorCode);
                    Assert.Equal(100001, result.ExtendedErrorCode);
                }
                finally
                {
                    // UseProxy is reset to 0 even after a failure, so later tests do not go
                    // through the broken address.
                    Regedit.WriteValue(false, ManagerKey, Defs.CommonPN.UseProxy.ToString(), 0);
                }
            }
        }

        [Fact]
        public void RequestCodeIsShownAndYesCopiesItToTheClipboard()
        {
            using (var main = new PremiumMembershipOffer.Main())
            {
                main.Show();
                // Answering Yes to the message from PasteItem_Click must leave the request code on
                // the clipboard. That code must start with the fixed prefix and also appear in the
                // shown text.
                string shown = Ui.AnswerModal(() => Ui.Call(main, "PasteItem_Click", null, null), "Yes");
                Assert.Contains(CommonData.SubscriptionRequestCode, shown);
                string code = Clipboard.GetText();
                Assert.StartsWith("REQUEST_CODE_PREFIX", code);
                Assert.Contains(code, shown);
            }
        }
    }
}
