using MelteZo.Model;
using MelteZo.Model.Core;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

/// <summary>
/// Keeps the current utilizer, the customers known on this device and the session credentials
/// on the device, across starts.
/// </summary>
public interface UtilizerProvider
{
    /// <summary>
    /// The customer last stored on this device under that id, or null.
    /// </summary>
    Customer? GetCustomer(string customerId);

    /// <summary>
    /// The signed-in customer merged with what this device keeps for that account (favourite card,
    /// biometric choice).
    /// </summary>
    Task<Customer> GetDeviceCustomer(Customer customer);

    void SetCustomer(Customer customer);

    Task SetCustomerCredentials(CustomerCredentials customerCredentials);

    void SetUtilizer(Utilizer utilizer);

    /// <summary>
    /// The current utilizer last kept by SetUtilizer or SetCustomer, or an Anonymous when none is
    /// kept.
    /// </summary>
    Task<Utilizer> GetUtilizer();

    /// <summary>
    /// The credentials last kept by SetCustomerCredentials, or null when none are kept.
    /// </summary>
    Task<CustomerCredentials?> GetCustomerCredentials();

    /// <summary>
    /// Forgets the kept credentials, so GetCustomerCredentials gives null.
    /// </summary>
    Task DeleteCustomerCredentials();
}
