/*
 * Submits a secret code typed into an input field and reports the result on the Information script
 * channel. OnSubmitButton checks the format locally, shows progress and starts registration. The
 * later OnCompleted callback from Licensing shows a localized success or error popup and hides the
 * progress display.
 */
using UnityEngine;
using UnityEngine.UI;

using CalmScript;
using ObteNex;
using System;

using Localization;

public class SecretCodePopup : MonoBehaviour
{
    [SerializeField]
    private InputField secretCodeInput = null;

    private ScriptChannel informationChannel;

    void Start()
    {
        informationChannel = ScriptChannel.FindOrCreate("Information");
        Licensing licensing = Licensing.Instance;
        licensing.OnCompleted += Licensing_OnCompleted;
    }

    /// <summary>
    /// Also runs for the success that Licensing raises when it restores a saved license, if this
    /// popup has subscribed by then.
    /// </summary>
    private void Licensing_OnCompleted(bool successful, string message, int value)
    {
        if (successful)
        {
            string successMessage = Localization.Localization.LT("SUCCESS_LICENSE_REGISTRATION");
            informationChannel.Broadcast("InformationPopup", successMessage, CustomEnums.InformationTypes.info);
        }
        else
        {
            // Holds the localization key for the generic failure until one of the branches below
            // replaces it with localized text.
            string failMessage = "FAILED_LICENSE_REGISTRATION";

            if (string.Equals(message, "LICENSE_EXHAUSTED"))
            {
                failMessage = Localization.Localization.LT("LICENSE_EXHAUSTED");
            }
            else if (string.Equals(message, "INVALID_LICENSE"))
            {
                failMessage = Localization.Localization.LT("INVALID_LICENSE");
            }
            else
            {
                failMessage = Localization.Localization.LT(failMessage);
            }

            informationChannel.Broadcast("InformationPopup", failMessage, CustomEnums.InformationTypes.error);
            Debug.LogErrorFormat("Failed to register license. (Error: {0})", failMessage);
        }

        // Sent on both outcomes to close the progress display that OnSubmitButton opened.
        informationChannel.Broadcast("HideProgress");
    }

    void OnDestroy()
    {
        Licensing licensing = Licensing.Instance;
        licensing.OnCompleted -= Licensing_OnCompleted;
    }

    /// <summary>
    /// Processing secretkey-trigger
    /// </summary>
    public void OnSubmitButton()
    {
        Licensing licensing = Licensing.Instance;

        string licenseKey = secretCodeInput.text;
        bool isLicenseValid = licensing.ValidateLicenseKey(licenseKey);

        // A wrongly formatted key is reported as a warning and never reaches the backend.
        if (!isLicenseValid)
        {
            string message = Localization.Localization.LT("INCORRECT_LICENSE_FORMAT");
            informationChannel.Broadcast("InformationPopup", message, CustomEnums.InformationTypes.warning);
        }
        else
        {
            string message = Localization.Localization.LT("REGISTERING_LICENSE");
            informationChannel.Broadcast("DisplayProgress", message);

            licensing.RegisterLicenseKey(licenseKey);
        }
    }
}
