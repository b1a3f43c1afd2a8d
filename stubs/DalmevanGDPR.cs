/*
 * Stand-in for the publisher SDK's GDPR back end and canvas. PrivacyRequest records each accepted
 * request as a line in a file under the data folder; it fails with an empty error message when
 * the email is empty, and with a message when the same uuid already asked for the same action.
 * The canvas is the prefab registered in Resources as DalmevanGDPRCanvas; Close destroys it and
 * calls the onClose given to ShowGDPRSettings. A message dialog is logged and closed at once, as
 * the stand-in's videos are watched at once: its onDialogClose, when one is given, runs then.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Dalmevan.Sauce.Internal.GDPR
{
    public class PrivacyRequestParams
    {
        public string platform;
        public string email;
        public string fullname;
        public string action;
        public string description;
        public string locale;
        public string uuid;
        public string appVersion;
        public string bundleId;
    }

    public class PrivacyRequest
    {
        public PrivacyRequestParams parameters;
        public string errorMessage;
    }

    public static class DalmevanGDPR
    {
        /// <summary>Stand-in setting: the device's limit-ad-tracking switch.</summary>
        public static bool LimitAdTracking;

        public static bool HasLimitAdTrackingEnabled()
        {
            return LimitAdTracking;
        }
    }

    public static class DalmevanGDPRAPI
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "gdpr-requests.txt"); } }

        public static void PrivacyRequest(PrivacyRequestParams parameters, Action<PrivacyRequest> onSuccess, Action<PrivacyRequest> onFailure)
        {
            var request = new PrivacyRequest { parameters = parameters };
            string key = parameters.uuid + "\t" + parameters.action;
            if (string.IsNullOrEmpty(parameters.email))
            {
                request.errorMessage = string.Empty;
                onFailure(request);
                return;
            }
            if (File.Exists(FilePath) && File.ReadAllLines(FilePath).Any(line => line.StartsWith(key + "\t")))
            {
                request.errorMessage = "Request already made for " + parameters.action;
                onFailure(request);
                return;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.AppendAllText(FilePath, key + "\t" + parameters.email + "\t" + parameters.fullname + Environment.NewLine);
            onSuccess(request);
        }
    }
}

namespace Dalmevan.Sauce.Internal.GDPR.Utils
{
    public static class DalmevanGDPRUtils
    {
        public static string GetOsType()
        {
            return "android";
        }

        public static string GetLocale()
        {
            return "en_US";
        }

        public static string GetAppVersion()
        {
            return Application.version;
        }
    }
}

namespace Dalmevan.Sauce.Internal.GDPR.UI
{
    public class DalmevanGDPRCanvas : MonoBehaviour
    {
        static DalmevanGDPRCanvas current;
        static Action onClose;

        internal static void Open(Action closed)
        {
            if (current != null)
            {
                return;
            }
            var prefab = Resources.Load<GameObject>("DalmevanGDPRCanvas");
            if (prefab == null)
            {
                Debug.LogError("DalmevanGDPRCanvas not found in Resources");
                return;
            }
            onClose = closed;
            current = UnityEngine.Object.Instantiate(prefab).GetComponent<DalmevanGDPRCanvas>();
        }

        public static void Close()
        {
            if (current == null)
            {
                return;
            }
            Destroy(current.gameObject);
            current = null;
            Action closed = onClose;
            onClose = null;
            closed?.Invoke();
        }

        public static void ShowMessageDialog(string title, string text, Action onDialogClose, string button)
        {
            Debug.Log("GDPR dialog: " + title + " " + text + " [" + button + "]");
            onDialogClose?.Invoke();
        }

        internal static void Reset()
        {
            current = null;
            onClose = null;
            DalmevanGDPR.LimitAdTracking = false;
        }
    }
}
