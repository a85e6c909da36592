/*
 * Persists the app's user state as JSON strings in MAUI Preferences under four keys: the anonymous
 * utilizer, a map of customers by id, the current customer's id and the session credentials. The
 * customers map is rewritten whole on every SetCustomer, and storing a customer also makes that
 * customer current. Storing an anonymous utilizer clears the current id but keeps the map.
 * GetUtilizer reads these keys back, preferring the current customer and falling back to the
 * anonymous one.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using Newtonsoft.Json;

namespace MelteZo.Provider;

/// <summary>
/// Keeps the utilizer, every customer signed in on this device (by id) and the session
/// credentials in MAUI Preferences, as JSON.
/// </summary>
public class UtilizerProviderPreferences : UtilizerProvider
{
    private const string AnonymousKey = "Anonymous";
    private const string CustomersKey = "Customers";
    private const string CurrentCustomerIdKey = "CurrentCustomerId";
    private const string CustomerCredentialsKey = "CustomerCredentials";

    public Customer? GetCustomer(string customerId) =>
        GetCustomers().TryGetValue(customerId, out var customer) ? customer : null;

    /// <summary>
    /// Keeps the favourite card and the biometric choice this device holds for the account.
    /// </summary>
    public Task<Customer> GetDeviceCustomer(Customer customer)
    {
        // Only the device-held settings are copied onto the given customer; when this device has
        // no record of the id, the customer comes back unchanged.
        if (GetCustomer(customer.Id) is { } deviceCustomer)
        {
            customer = customer.WithCurrentCardId(deviceCustomer.CurrentCardId);

            // The biometric choice is copied only when the stored customer has one, so a null
            // ShouldUseBiometricLogin leaves the incoming values as they are.
            if (deviceCustomer.ShouldUseBiometricLogin is { } shouldUseBiometricLogin)
                customer = customer.WithBiometricConfiguration(shouldUseBiometricLogin, deviceCustomer.DeniesUseOfBiometricLogin);
        }

        return Task.FromResult(customer);
    }

    public void SetCustomer(Customer customer)
    {
        var customers = GetCustomers();
        // Indexer assignment adds a new id or replaces the stored customer with the same id.
        customers[customer.Id] = customer;

        Preferences.Set(CustomersKey, JsonConvert.SerializeObject(customers));
        Preferences.Set(CurrentCustomerIdKey, customer.Id);
    }

    public Task SetCustomerCredentials(CustomerCredentials customerCredentials)
    {
        Preferences.Set(CustomerCredentialsKey, JsonConvert.SerializeObject(customerCredentials));
        return Task.CompletedTask;
    }

    public void SetUtilizer(Utilizer utilizer)
    {
        if (utilizer is Customer customer)
        {
            SetCustomer(customer);
            return;
        }

        Preferences.Set(AnonymousKey, JsonConvert.SerializeObject(utilizer));
        Preferences.Remove(CurrentCustomerIdKey);
    }

    public Task<Utilizer> GetUtilizer()
    {
        var currentCustomerId = Preferences.Get(CurrentCustomerIdKey, null);
        var anonymous = Preferences.Get(AnonymousKey, null);

        // A current id whose customer is missing from the map falls back to the anonymous entry,
        // and with no anonymous JSON stored, default(Anonymous) is returned.
        Utilizer utilizer = currentCustomerId != null && GetCustomer(currentCustomerId) is { } customer
            ? customer
            : anonymous == null ? default(Anonymous) : JsonConvert.DeserializeObject<Anonymous>(anonymous);

        return Task.FromResult(utilizer);
    }

    public Task<CustomerCredentials?> GetCustomerCredentials()
    {
        var customerCredentials = Preferences.Get(CustomerCredentialsKey, null);

        return Task.FromResult(customerCredentials == null
            ? (CustomerCredentials?)null
            : JsonConvert.DeserializeObject<CustomerCredentials>(customerCredentials));
    }

    public Task DeleteCustomerCredentials()
    {
        Preferences.Remove(CustomerCredentialsKey);
        return Task.CompletedTask;
    }

    private static Dictionary<string, Customer> GetCustomers()
    {
        var customers = Preferences.Get(CustomersKey, null);

        // A missing key gives an empty map, so the first SetCustomer starts from nothing.
        return customers == null
            ? new Dictionary<string, Customer>()
            : JsonConvert.DeserializeObject<Dictionary<string, Customer>>(customers)!;
    }
}
