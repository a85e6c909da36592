namespace MelteZo.Model;

/// <summary>
/// An agreement the customer has accepted, by agreement id.
/// </summary>
public readonly struct Consent
{
    public int Id { get; }

    public Consent(int id)
    {
        Id = id;
    }
}
