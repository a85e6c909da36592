/*
 * Maps a biometric sensor type to the label and image names the UI shows for it.
 */
using MelteZo.Service.Core;
using Microsoft.Maui.Devices;

namespace MelteZo.Extension
{
    public static class BiometryExtension
    {
        public static string GetSensorDescription(this BiometricAuthenticationType biometricAuthenticationType)
        {
            // FaceId gives "Face ID"; every other value, Fingerprint included, is labelled by
            // platform: "Touch ID" on iOS and "Fingerprint" elsewhere.
            return biometricAuthenticationType == BiometricAuthenticationType.FaceId
                ? "Face ID"
                : DeviceInfo.Platform == DevicePlatform.iOS ? "Touch ID" : "Fingerprint";
        }

        public static string GetSensorIconSource(this BiometricAuthenticationType biometricAuthenticationType)
        {
            if (biometricAuthenticationType == BiometricAuthenticationType.Fingerprint)
                return "biometric_fingerprint_icon.png";
            else if (biometricAuthenticationType == BiometricAuthenticationType.FaceId)
                return "biometric_face_id_icon";

            // Types other than Fingerprint and FaceId have no icon and return null, so callers
            // must handle a missing image source.
            return null;
        }

        public static string GetSensorBigIconSource(this BiometricAuthenticationType biometricAuthenticationType)
        {
            if (biometricAuthenticationType == BiometricAuthenticationType.Fingerprint)
                return "biometric_fingerprint_big_icon_b.png";
            else if (biometricAuthenticationType == BiometricAuthenticationType.FaceId)
                return "biometricFaceIdBigIconB";

            // As with the small icon, any other type gives null.
            return null;
        }
    }
}
