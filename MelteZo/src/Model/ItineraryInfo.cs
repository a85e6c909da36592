/*
 * Immutable value pairing an EV display flag with an itinerary place. The constructor copies
 * isEvItinerary into IsShowingEv.
 */
namespace MelteZo.Model
{
    public readonly struct ItineraryInfo
    {
        public bool IsShowingEv { get; }

        public DisplayItineraryPlace ItineraryPlace { get; }


        public ItineraryInfo(bool isEvItinerary, DisplayItineraryPlace itineraryPlace)
        {
            IsShowingEv = isEvItinerary;
            ItineraryPlace = itineraryPlace;
        }
    }
}
