/*
 * Runs the activation dialog's license check: the entered key is sent to a subscription server on
 * a BackgroundWorker, and the result is shown to the user on the UI thread. ActivateButton_Click
 * locks the input and starts the worker. WorkFunction reads proxy settings from the registry and
 * calls the shared SubscriptionMgr, turning any exception into an ActivationResult. WorkCompleted
 * picks a message from the result codes, closes the form on success and always unlocks the input.
 * The menu items open store or site links, or show a hardware-based request code that the user can
 * copy.
 */
using System;
using System.IO;
using System.Resources;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using DVDVideoSoft.SubscriptionMgr2;
using DVDVideoSoft.AppFxApi;

namespace PremiumMembershipOffer
{
    partial class Main
    {
        /// <summary>
        /// Creates and opens the manager on first use and reuses it afterwards, so the worker
        /// thread and the request-code menu item share one instance.
        /// </summary>
        protected SubscriptionMgr GetSSManager()
        {
            if (subManager == null)
            {
                subManager = new SubscriptionMgr();
                subManager.open();
            }
            return subManager;
        }

        private void UpdateInterface()
        {
            ActivateButton.Text = DVDVideoSoft.Resources.CommonData.Activate;
            AKeyMessageLabel.Text = DVDVideoSoft.Resources.CommonData.EnterActivationKey;
            BuyMenuItem.Text = DVDVideoSoft.Resources.CommonData.BuyNow;
            // Removes the scheme prefix from the site root so the menu shows a bare address.
            AboutMenuItem.Text = string.Format(DVDVideoSoft.Resources.CommonData.GoTo, DvsUrls.CompanyWwwRoot.Replace("URL_SCHEME_PREFIX", ""));
            PasteItem.Text = DVDVideoSoft.Resources.CommonData.ShowSubscriptionRequestCode;
        }

        private void KeyField_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only characters above 'A' are uppercased, and digits and punctuation pass unchanged;
            // for example 'b' (0x62) becomes 'B', while '7' stays '7'.
            if (e.KeyChar > 'A')
                e.KeyChar = e.KeyChar.ToString().ToUpper()[0];
        }

        private void KeyField_TextChanged(object sender, EventArgs e)
        {
            // An empty field disables activation, so a blank key cannot be submitted.
            ActivateButton.Enabled = !string.IsNullOrEmpty(KeyField.Text);
        }

        private void ActivateButton_Click(object sender, EventArgs e)
        {
            // Ignores clicks while a request is in flight so the worker is never started twice.
            if (bw.IsBusy)
                return;

            // The input stays locked until WorkCompleted re-enables it.
            ActivateButton.Enabled = false;
            KeyField.Enabled = false;

            string activationKey = KeyField.Text.Trim();
            string productId = "PRODUCT_ID";
            string productParam = "PRODUCT_PARAM";
            ActivationData data = new ActivationData(activationKey, Main.machineHardwareId, "", productId, productParam, "", "");
            bw.RunWorkerAsync(data);
        }

        private void WorkFunction(object sender, DoWorkEventArgs e)
        {
            // Leaves e.Result null for an unexpected argument; WorkCompleted then shows nothing
            // and just unlocks the controls.
            if (e.Argument == null || !(e.Argument is ActivationData))
                return;

            ActivationData data = (ActivationData)e.Argument;
            try
            {
                // Proxy mode comes from the manager's registry key and defaults to 1 when the
                // value is absent; it decides whether the system-proxy or the custom-proxy value
                // names are read below.
                NetUtils.ProxyConfiguration proxyConfig = (NetUtils.ProxyConfiguration)Regedit.ReadInt(false, Programs.GetRegKey(Programs.ID.Manager), Defs.CommonPN.UseProxy.ToString(), 1);
                string subscriptionFile = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData), SubscriptionHelper.NewSubscriptionFileName);
                bool systemProxy = proxyConfig == NetUtils.ProxyConfiguration.SystemProxy;

                // With proxy mode 0 all four proxy settings are empty strings, so the server call
                // gets no proxy credentials or address.
                string proxyUser = proxyConfig != 0 ? Regedit.ReadString(false, Programs.GetRegKey(Programs.ID.Manager), systemProxy ? Defs.PN.SystemProxyUserName.ToString() : Defs.PN.ProxyUserName.ToString(), null) : "";
                string proxyPassword = proxyConfig != 0 ? Regedit.ReadString(false, Programs.GetRegKey(Programs.ID.Manager), systemProxy ? Defs.PN.SystemProxyPassword.ToString() : Defs.PN.ProxyPassword.ToString(), null) : "";
                string proxyAddress = proxyConfig != 0 ? Regedit.ReadString(false, Programs.GetRegKey(Programs.ID.Manager), systemProxy ? Defs.PN.SystemProxyAddress.ToString() : Defs.PN.ProxyAddress.ToString(), null) : "";
                string proxyPortText = proxyConfig != 0 ? Regedit.ReadString(false, Programs.GetRegKey(Programs.ID.Manager), systemProxy ? Defs.PN.SystemProxyPort.ToString() : Defs.PN.ProxyPort.ToString(), null) : "";

                int proxyPort = 80;
                int.TryParse(proxyPortText, out proxyPort);

                // Runs on the worker thread; the returned object becomes e.Result for
                // WorkCompleted, which acts only if it is an ActivationResult.
                e.Result = GetSSManager().activateSubscriptionOnServer(SubscriptionHelper.ActivationAddress, data.sActivationKey, "", data.sHardwareId, data.sProductId, "", subscriptionFile, proxyAddress, proxyPort, proxyUser, proxyPassword);
            }
            catch (SubscriptionMgrException ex)
            {
                // Keeps the manager's system and custom error codes so WorkCompleted can turn them
                // into a message.
                ActivationResult result = new ActivationResult();
                result.ErrorCode = ex.SystemError;
                result.ExtendedErrorCode = ex.CustomError;
                e.Result = result;
            }
            catch (Exception)
            {
                ActivationResult result = new ActivationResult();
                // Any other failure puts the same fixed code in both fields, so it follows the
                // normal error-message path.
                result.ErrorCode = 100001;
                result.ExtendedErrorCode = 100001;
                e.Result = result;
            }
        }

        private void WorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result is ActivationResult)
            {
                ActivationResult result = (ActivationResult)e.Result;
                // The system error takes precedence; the extended code is used only when the
                // system error is zero, e.g. ErrorCode 0 and ExtendedErrorCode 5 give code 5.
                int code = result.ErrorCode != 0 ? result.ErrorCode : result.ExtendedErrorCode;
                string message = SubscriptionHelper.GetRegistrationResultString(code);

                // Success needs both a zero code and an activation state of 1 from the web server.
                if (code == 0 && result.WebServerActivationState == 1)
                {
                    MessageBox.Show(this, message, DVDVideoSoft.Resources.CommonData.RegistrationIsComplete, MessageBoxButtons.OK);
                    try
                    {
                        // Sets a flag telling other programs that activation just happened; a
                        // registry write failure is ignored so the success path still closes the
                        // form.
                        Regedit.WriteValue(false, Programs.DVS_REG_KEY, Defs.PN.RecentlyActivated.ToString(), 1);
                    }
                    catch (Exception) { }
                    Close();
                }
                else if (code == 0 && result.WebServerActivationState == 0)
                {
                    // State 0 with no error means the server answered but refused the activation;
                    // the info value says why.
                    SubscriptionMgrDefs.SActivationInfo info = (SubscriptionMgrDefs.SActivationInfo)result.WebServerActivationInfo;
                    if (info == SubscriptionMgrDefs.SActivationInfo.HidLimit)
                    {
                        message = DVDVideoSoft.Resources.CommonData.RegLimitExceeded;
                        try
                        {
                            string subscriptionFile = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData), SubscriptionHelper.NewSubscriptionFileName);
                            // When the hardware limit is hit, the subscription file at the path
                            // passed to the server is deleted; any error during the delete is
                            // ignored.
                            File.Delete(subscriptionFile);
                        }
                        catch { }
                    }
                    else
                    {
                        message = DVDVideoSoft.Resources.CommonData.WrongActivationKey;
                    }
                    MessageBox.Show(this, message, DVDVideoSoft.Resources.CommonData.PremiumMembership, MessageBoxButtons.OK);
                }
                else
                {
                    MessageBox.Show(this, message, DVDVideoSoft.Resources.CommonData.PremiumMembership, MessageBoxButtons.OK);
                }
            }

            // Re-enabled on every path, including after Close() on success and when the worker
            // produced no result.
            ActivateButton.Enabled = true;
            KeyField.Enabled = true;
        }

        private void BuyMenuItem_Click(object sender, EventArgs e)
        {
            NetUtils.OpenStoreUrl();
        }

        private void AboutMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start(LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.CompanyRedirectUrlTemplate, false, 1));
        }

        private void PasteItem_Click(object sender, EventArgs e)
        {
            // The request code wraps the manager's packed form of the salted hardware id in a
            // fixed prefix and suffix.
            string requestCode = "REQUEST_CODE_PREFIX" + GetSSManager().packupHardwareId("HARDWARE_ID_SALT" + Main.machineHardwareId) + "REQUEST_CODE_SUFFIX";

            string copyString = DVDVideoSoft.Resources.CommonData.SubscriptionRequestCode + Environment.NewLine + requestCode + Environment.NewLine + DVDVideoSoft.Resources.CommonData.CopyItToClipboard;

            if (MessageBox.Show(this, copyString, DVDVideoSoft.Resources.CommonData.OrderPremiumSub, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                System.Windows.Forms.DataObject dataObject = new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.Text, (object)requestCode);
                // The true argument asks Windows Forms to keep the text on the clipboard after the
                // application exits.
                System.Windows.Forms.Clipboard.SetDataObject((object)dataObject, true);
            }
        }
    }
}
