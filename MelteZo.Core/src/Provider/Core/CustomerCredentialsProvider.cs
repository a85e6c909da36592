/*
 * Account operations. Each returns a CallResult, and some also return nullable data.
 */
using MelteZo.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

public interface CustomerCredentialsProvider
{
    /// <summary>
    /// Customer and credentials are nullable, so callers check the CallResult before using them.
    /// </summary>
    Task<(CallResult, Customer?, CustomerCredentials?)> GetAuthenticatedUser(string email, string password);

    Task<(CallResult, Customer?)> SignupCustomer(string email, string password, string firstName, string lastName, IEnumerable<int> optedInAgreementIds, IEnumerable<int> optedOutAgreementIds);

    /// <summary>
    /// This takes the security code sent after SignupCustomer.
    /// </summary>
    Task<CallResult> ConfirmSignupCustomerEmail(string email, string securityCode);

    Task<CallResult> RequestPasswordRecovery(string email);

    /// <summary>
    /// Recovery takes three calls: RequestPasswordRecovery, then this confirmation, then
    /// SaveNewPassword with the same securityCode.
    /// </summary>
    Task<CallResult> ConfirmRecoverPasswordCustomerEmail(string email, string securityCode);

    Task<CallResult> SaveNewPassword(string email, string password, string securityCode);

    Task<CallResult> ResendSecurityCode(string email);

    Task<CallResult> ChangeEmail(string customerId, string newEmail);

    /// <summary>
    /// This confirms a pending ChangeEmail with a security code.
    /// </summary>
    Task<CallResult> ConfirmChangeEmail(string customerId, string securityCode);

    Task<CallResult> ChangePassword(string customerId, string oldPassword, string newPassword);

    /// <summary>
    /// Unlike the other profile operations, this one is keyed by email, not customerId.
    /// </summary>
    Task<CallResult> Signout(string email);

    Task<CallResult> DeleteProfile(string customerId);
}
