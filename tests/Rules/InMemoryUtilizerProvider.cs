/*
 * Implements UtilizerProvider over plain fields so store tests need no device storage. SetCustomer
 * both records the customer and makes it the current utilizer. GetUtilizer falls back to a default
 * Anonymous when nothing was set.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;

namespace MelteZo.Tests.Rules;

/// <summary>
/// Keeps the utilizer, the customers and the credentials in memory, as the device would.
/// </summary>
public class InMemoryUtilizerProvider : UtilizerProvider
{
    /// <summary>
    /// Keyed by customer Id, so setting a customer again with the same Id replaces the earlier
    /// entry.
    /// </summary>
    private readonly Dictionary<string, Customer> _customers = new();
    private Utilizer? _utilizer;
    private CustomerCredentials? _credentials;

    public Customer? GetCustomer(string customerId) =>
        _customers.TryGetValue(customerId, out var customer) ? customer : null;

    /// <summary>
    /// Returns the given customer unchanged, as if the device already held it.
    /// </summary>
    public Task<Customer> GetDeviceCustomer(Customer customer) => Task.FromResult(customer);

    public void SetCustomer(Customer customer)
    {
        _customers[customer.Id] = customer;
        _utilizer = customer;
    }

    public Task SetCustomerCredentials(CustomerCredentials customerCredentials)
    {
        _credentials = customerCredentials;
        return Task.CompletedTask;
    }

    public void SetUtilizer(Utilizer utilizer) => _utilizer = utilizer;

    /// <summary>
    /// When no utilizer was set, a default Anonymous is returned rather than null.
    /// </summary>
    public Task<Utilizer> GetUtilizer() => Task.FromResult(_utilizer ?? default(Anonymous));

    public Task<CustomerCredentials?> GetCustomerCredentials() => Task.FromResult(_credentials);

    public Task DeleteCustomerCredentials()
    {
        _credentials = null;
        return Task.CompletedTask;
    }
}
