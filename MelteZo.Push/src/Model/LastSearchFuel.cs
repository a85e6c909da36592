/*
 * Trigger holding a timestamp, a product string and a sequence of brands; the sequence reference
 * is kept as given, so a deferred query passed in runs again on each enumeration.
 */
namespace MelteZo.Push.Model;

public class LastSearchFuel : TriggerBase
{
    public LastSearchFuel(DateTime timestamp, string product, IEnumerable<string> brand) : base(timestamp)
    {
        Product = product;
        Brand = brand;
    }

    public string Product { get; }

    public IEnumerable<string> Brand { get; }
}
