/*
 * Result of asking for an itinerary: the itinerary if one was produced, plus flags for whether the
 * user cancelled or an exception was raised.
 */
namespace MelteZo.Model;

public readonly struct ItineraryInput
{
    public Itinerary? Itinerary { get; }
    public bool DidUserCancel { get; }
    public bool WasExceptionRaised { get; }

    public ItineraryInput(Itinerary? itinerary, bool didUserCancel, bool wasExceptionRaised)
    {
        Itinerary = itinerary;
        DidUserCancel = didUserCancel;
        WasExceptionRaised = wasExceptionRaised;
    }
}
