/*
 * Collects a device id, name, email and optional description from UI fields and sends them as a
 * personal-data access or deletion request. SendRequest refuses when limited ad tracking is
 * enabled. Otherwise it builds PrivacyRequestParams, combining user input with app and device
 * details. The request's success or failure is reported through message dialogs on
 * DalmevanGDPRCanvas.
 */
using UnityEngine;
using UnityEngine.UI;
using Dalmevan.Sauce.Internal.GDPR.Utils;

namespace Dalmevan.Sauce.Internal.GDPR.UI
{
    public class DalmevanGDPRMailScreen : MonoBehaviour
    {
        private const string TAG = "DalmevanGDPRMailScreen";
        
        /// <summary>
        /// Set per screen instance in the Inspector; it decides the action string sent with the
        /// request.
        /// </summary>
        [SerializeField]
        private MailType _mailType;
        
        /// <summary>
        /// Its text is sent as the uuid; unlike _descriptionField, this field and the name and
        /// email fields are read without a null check.
        /// </summary>
        [SerializeField]
        private InputField _idfaField;

        /// <summary>
        /// Optional; when it is unassigned, an empty description is sent.
        /// </summary>
        [SerializeField]
        private InputField _descriptionField;
        
        [SerializeField]
        private InputField _nameField;

        [SerializeField]
        private InputField _emailField;

        private enum MailType
        {
            Modify,
            Delete
        };

        public void SendRequest()
        {
            // This check runs before any field is read, so when it returns true no request is
            // built or sent.
            if (DalmevanGDPR.HasLimitAdTrackingEnabled())
            {
                DalmevanGDPRCanvas.ShowMessageDialog("Error", "You have limited your ad tracking on your device settings. You cannot request this change.", null, "Close");
                return;
            }

            string uuid = _idfaField.text;

            string description = string.Empty;
            if (_descriptionField != null)
            {
                description = _descriptionField.text;
            }

            string fullname = _nameField.text;
            string email = _emailField.text;

            // Modify maps to "access"; every other value, which is only Delete here, maps to
            // "delete".
            string action;
            if (_mailType == MailType.Modify)
            {
                action = "access";
            }
            else
            {
                action = "delete";
            }

            // Platform, locale, app version and bundle id come from the running app rather than
            // from user input.
            PrivacyRequestParams priacyRequestParams = new PrivacyRequestParams
            {
                platform = DalmevanGDPRUtils.GetOsType(),
                email = email,
                fullname = fullname,
                action = action,
                description = description,
                locale = DalmevanGDPRUtils.GetLocale(),
                uuid = uuid,
                appVersion = DalmevanGDPRUtils.GetAppVersion(),
                bundleId = Application.identifier
            };
            
            // The first callback handles success and passes DalmevanGDPRCanvas.Close to the
            // dialog; the second handles failure.
            DalmevanGDPRAPI.PrivacyRequest(priacyRequestParams, (request) =>
                                                              {
                                                                  DalmevanGDPRCanvas.ShowMessageDialog("Success!", "Your mail has correctly been sent.", DalmevanGDPRCanvas.Close, "Close");
                                                              },
                                                              (request) =>
                                                              {
                                                                  // A failure with no error message gets a generic
                                                                  // retry notice; any non-empty message is reported as
                                                                  // an already-made request, and its text is not
                                                                  // shown.
                                                                  if (string.IsNullOrEmpty(request.errorMessage))
                                                                  {
                                                                      DalmevanGDPRCanvas.ShowMessageDialog("Error!", "An error occured, please try again later.", null, "Close");
                                                                  }
                                                                  else
                                                                  {
                                                                      DalmevanGDPRCanvas.ShowMessageDialog("Error!", "You have already requested that information.", null, "Close");
                                                                  }
                                                              });
        }
    }
}
