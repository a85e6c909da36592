/*
 * String checks for email, an arbitrary pattern, six-digit security codes and seventeen-digit card
 * numbers. The fixed patterns come from source-generated regexes.
 */
using System.Text.RegularExpressions;

namespace MelteZo.Extension
{
    public static partial class ValidationExtensions
    {
        public static bool IsValidEmail(this string email)
        {
            var valid = true;

            try
            {
                // A null email skips the parse and counts as valid. An empty or malformed string
                // makes MailAddress throw, so it returns false.
                if (email != null)
                {
                    _ = new System.Net.Mail.MailAddress(email);
                }
            }
            catch
            {
                valid = false;
            }

            return valid;
        }

        public static bool IsValidMatch(this string inputString, string regEx)
        {
            // Returns false for a null pattern or null or empty input. Regex.IsMatch is
            // unanchored, so the pattern needs ^ and $ to test the whole string.
            return regEx != null && !string.IsNullOrEmpty(inputString) && Regex.IsMatch(inputString, regEx);
        }

        public static bool IsValidSecurityCode(this string securityCode)
        {
            // Without RegexOptions.ECMAScript, \d also matches non-ASCII Unicode digits, so such
            // digits pass as well as 0 to 9.
            return !string.IsNullOrEmpty(securityCode) && SecurityCodeRegex().IsMatch(securityCode);
        }

        public static bool IsValidCardNumber(this string cardNumber)
        {
            return !string.IsNullOrEmpty(cardNumber) && CardNumberRegex().IsMatch(cardNumber);
        }

        /// <summary>
        /// Matches exactly six digits.
        /// </summary>
        [GeneratedRegex(@"^\d{6}$")]
        private static partial Regex SecurityCodeRegex();
        /// <summary>
        /// Matches exactly seventeen digits.
        /// </summary>
        [GeneratedRegex(@"^\d{17}$")]
        private static partial Regex CardNumberRegex();
    }
}
