namespace MelteZo.Model;

/// <summary>
/// A term the customer is asked to accept at sign-up; mandatory ones must be accepted to go on.
/// </summary>
public readonly struct Agreement
{
    public int Id { get; }
    public int OrderId { get; }
    public string Text { get; }
    public bool IsManadatory { get; }

    public Agreement(int id, int orderId, string text, bool isManadatory)
    {
        Id = id;
        OrderId = orderId;
        Text = text;
        IsManadatory = isManadatory;
    }
}
