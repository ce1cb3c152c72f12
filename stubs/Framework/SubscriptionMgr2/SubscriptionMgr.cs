// Stand-in for the licence server's client. No network; it makes and accepts no key:
// every activation is refused, whatever the key, setting, date or caller.
using System;
using System.Net;
using System.Text;
using DVDVideoSoft.Resources;

namespace DVDVideoSoft.SubscriptionMgr2
{
    public class SubscriptionMgr
    {
        private bool opened;

        public void open()
        {
            opened = true;
        }

        public ActivationResult activateSubscriptionOnServer(string address, string key, string email, string hardwareId,
            string productId, string productParam, string subscriptionFile, string proxyAddress, int proxyPort,
            string proxyUser, string proxyPassword)
        {
            if (!opened)
                throw new SubscriptionMgrException(1, 0);
            if (!string.IsNullOrEmpty(proxyAddress))
                new WebProxy(proxyAddress, proxyPort) { Credentials = new NetworkCredential(proxyUser, proxyPassword) };
            return new ActivationResult { WebServerActivationState = 0, WebServerActivationInfo = (int)SubscriptionMgrDefs.SActivationInfo.WrongKey };
        }

        /// <summary>The request code's text: the salted hardware id, Base64-encoded.</summary>
        public string packupHardwareId(string saltedHardwareId)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(saltedHardwareId));
        }
    }

    public class ActivationData
    {
        public string sActivationKey, sHardwareId, sEmail, sProductId, sProductParam, sName, sExtra;

        public ActivationData(string key, string hardwareId, string email, string productId, string productParam, string name, string extra)
        {
            sActivationKey = key; sHardwareId = hardwareId; sEmail = email; sProductId = productId;
            sProductParam = productParam; sName = name; sExtra = extra;
        }
    }

    public class ActivationResult
    {
        public int ErrorCode;
        public int ExtendedErrorCode;
        public int WebServerActivationState;
        public int WebServerActivationInfo;
    }

    public class SubscriptionMgrException : Exception
    {
        public int SystemError;
        public int CustomError;

        public SubscriptionMgrException(int systemError, int customError)
        {
            SystemError = systemError;
            CustomError = customError;
        }
    }

    public static class SubscriptionMgrDefs
    {
        public enum SActivationInfo { None, WrongKey, HidLimit, Expired }
    }

    public static class SubscriptionHelper
    {
        public const string NewSubscriptionFileName = "subscription.dat";
        public const string ActivationAddress = "";

        public static string GetRegistrationResultString(int code)
        {
            return code == 0 ? CommonData.RegistrationIsComplete : string.Format("{0} ({1})", CommonData.WrongActivationKey, code);
        }
    }
}
