/*
 * A wizard step that asks a signed-in user whether to turn on biometric sign-in, showing the
 * user's initials, email and full name with an icon, description and button text chosen by the
 * biometric type. The host supplies a callback through Configure, fills the translated texts with
 * ApplyLocalization and then calls Initialize with the customer and the type; Update can refresh
 * the user labels afterwards. Initialize reads the stored translated description and button
 * prefix, so if ApplyLocalization has not run first the description is empty and the button shows
 * only the sensor name. Each of the three buttons reports the choice through the one callback.
 */
using MelteZo.Model;
using MelteZo.Service.Core;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using NGettext;
using System;
using MelteZo.Model.Core;
using Action = System.Action;

namespace MelteZo.Ux;

public partial class SigninAskBiometric : WizardStep, LocalizableElement
{
    #region Fields
    /// <summary>
    /// Callback receiving (enable biometry, never ask again): the handlers below send (true,
    /// false), (false, false) or (false, true).
    /// </summary>
    private Action<bool, bool> actOnBiometryChoice;
    /// <summary>
    /// Type from the last Initialize call, returned unchanged by GetCurrentPageConfiguration.
    /// </summary>
    private BiometricAuthenticationType biometricAuthenticationType;
    private string faceIdSensorDescription;
    private string touchIdSensorDescription;
    private string enableButtonPrefix;
    #endregion

    #region Properties
    private Action<bool, bool> ActOnBiometryChoice
    {
        get => actOnBiometryChoice;
        set {
            // Delegate equality compares target and method, so assigning the same handler again
            // raises no change notification.
            if (Equals(actOnBiometryChoice, value))
                return;
            actOnBiometryChoice = value;
            OnPropertyChanged();
        }
    }

    private BiometricAuthenticationType BiometricAuthenticationType
    {
        get => biometricAuthenticationType;
        set {
            if (biometricAuthenticationType == value)
                return;
            biometricAuthenticationType = value;
            OnPropertyChanged();
        }
    }

    private string FaceIdSensorDescription
    {
        get => faceIdSensorDescription;
        set {
            if (string.Equals(faceIdSensorDescription, value, StringComparison.Ordinal))
                return;
            faceIdSensorDescription = value;
            OnPropertyChanged();
        }
    }

    private string TouchIdSensorDescription
    {
        get => touchIdSensorDescription;
        set {
            if (string.Equals(touchIdSensorDescription, value, StringComparison.Ordinal))
                return;
            touchIdSensorDescription = value;
            OnPropertyChanged();
        }
    }

    private string EnableButtonPrefix
    {
        get => enableButtonPrefix;
        set {
            if (string.Equals(enableButtonPrefix, value, StringComparison.Ordinal))
                return;
            enableButtonPrefix = value;
            OnPropertyChanged();
        }
    }
    #endregion

    public SigninAskBiometric()
    {
        InitializeComponent();
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        // Only the Touch ID description uses this name; Face ID gets its own fixed name below.
        var sensorType = DeviceInfo.Platform == DevicePlatform.iOS ? "Touch ID" : "Fingerprint";
        // One translated template serves both sensors, with {0} filled by the sensor name.
        FaceIdSensorDescription = catalog.GetString("MelteZo Mobility utilizza il {0} per permetterti di accedere più facilmente all’app", "Face ID");
        // Here the {0} is "Touch ID" on iOS and "Fingerprint" elsewhere. This string is only shown for
        // TouchId.
        TouchIdSensorDescription = catalog.GetString("MelteZo Mobility utilizza il {0} per permetterti di accedere più facilmente all’app", sensorType);
        EnableButtonPrefix = catalog.GetString("Abilita");
        DoNotAskAgain.Text = catalog.GetString("Non chiedermelo più");
        // Upper-cased after translation, so the catalog keeps the mixed-case text.
        MaybeLater.Text = catalog.GetString("Magari più tardi").ToUpper();
    }

    /// <summary>
    /// Nothing to start or stop when the step is shown or hidden.
    /// </summary>
    public override void OnAppearing()
    {
    }

    public override void OnDisappearing()
    {
    }


    #region API

    public void Configure(Action<bool, bool> actOnBiometryChoice)
    {
        ActOnBiometryChoice = actOnBiometryChoice;
    }

    public void Initialize(DisplayCustomer displayCustomer, BiometricAuthenticationType biometricAuthenticationType)
    {
        BiometricAuthenticationType = biometricAuthenticationType;
        // Face ID always wins; otherwise iOS gives "Touch ID" and other platforms "Fingerprint".
        // For example, with the prefix "Abilita", TouchId on Android gives the button text
        // "ABILITA FINGERPRINT".
        var sensorType = BiometricAuthenticationType == BiometricAuthenticationType.FaceId ? "Face ID" :
                        DeviceInfo.Platform == DevicePlatform.iOS ? "Touch ID" : "Fingerprint";
        SensorType.Text = sensorType;
        // Customer labels are set before the switch; a null customer leaves them as they were.
        Update(displayCustomer);
        switch (biometricAuthenticationType) {
            case BiometricAuthenticationType.FaceId:
                SensorIcon.IsVisible = true;
                SensorIcon.Source = ImageSource.FromFile("biometric_face_id_big_icon_b");
                SensorDescription.Text = FaceIdSensorDescription ?? string.Empty;
                EnableButton.Text = $"{EnableButtonPrefix} {sensorType}".ToUpper();
                break;
            case BiometricAuthenticationType.TouchId:
                SensorIcon.IsVisible = true;
                SensorIcon.Source = ImageSource.FromFile("biometric_finger_print_big_icon_b");
                SensorDescription.Text = TouchIdSensorDescription ?? string.Empty;
                EnableButton.Text = $"{EnableButtonPrefix} {sensorType}".ToUpper();
                break;
            // None and any unlisted value hide the icon, clear the description and show the prefix
            // alone on the button, or an empty string if no prefix was loaded.
            case BiometricAuthenticationType.None:
            default:
                SensorIcon.IsVisible = false;
                SensorDescription.Text = string.Empty;
                EnableButton.Text = EnableButtonPrefix?.ToUpper() ?? string.Empty;
                break;
        }
    }

    public void Update(DisplayCustomer displayCustomer)
    {
        if (displayCustomer == null)
            return;
        UserInitials.Text = displayCustomer.Initials;
        UserEmail.Text = displayCustomer.Email;
        UserFullname.Text = displayCustomer.FullName;
    }

    /// <summary>
    /// Before any Initialize call this is the enum's default value.
    /// </summary>
    public BiometricAuthenticationType GetCurrentPageConfiguration()
    {
        return BiometricAuthenticationType;
    }
    #endregion

    #region EventHandlers

    void HandleUseBiometry(object sender, EventArgs e)
    {
        // Enable biometry now; the question may still be asked again later.
        ActOnBiometryChoice?.Invoke(true, false);
    }

    void HandleMaybeLater(object sender, EventArgs e)
    {
        // Decline for now without suppressing future prompts.
        ActOnBiometryChoice?.Invoke(false, false);
    }

    void HandleNeverAgain(object sender, EventArgs e)
    {
        // Decline and ask the host not to show this step again.
        ActOnBiometryChoice?.Invoke(false, true);
    }
    #endregion
}
