/*
 * Customer model that adds four bindable strings on top of DisplayCustomer: a new email, a
 * security code, a password and a new password. Every setter stores its value and raises a
 * property change notification only when the value differs from the current one.
 */
namespace MelteZo.Model
{
    public class ForgetfulCustomer : DisplayCustomer
    {
        private string newEmail;

        private string securityCode;

        private string password;

        private string newPassword;

        public string NewEmail
        {
            get => newEmail;
            set
            {
                // The static string.Equals compares ordinally and is case-sensitive. Two nulls
                // count as equal, so setting null over null raises nothing. Changing "a" to "A"
                // does notify.
                if (string.Equals(newEmail, value))
                {
                    return;
                }

                newEmail = value;
                OnPropertyChanged();
            }
        }

        public string SecurityCode
        {
            get => securityCode;
            set
            {
                if (string.Equals(securityCode, value))
                {
                    return;
                }

                securityCode = value;
                OnPropertyChanged();
            }
        }

        public string Password
        {
            get => password;
            set
            {
                if (string.Equals(password, value))
                {
                    return;
                }

                password = value;
                OnPropertyChanged();
            }
        }

        public string NewPassword
        {
            get => newPassword;
            set
            {
                if (string.Equals(newPassword, value))
                {
                    return;
                }

                newPassword = value;
                OnPropertyChanged();
            }
        }
    }
}
