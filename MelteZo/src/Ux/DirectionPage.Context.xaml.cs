/*
 * Holds the page's bindable state: an orderable list of itinerary stages, plus flags for sorting
 * and for showing EV content.
 */
using MelteZo.Model;
using MelteZo.Store;
using Microsoft.Maui.Controls;
using PropertyChanged;
using VueSharp;

namespace MelteZo.Ux
{
    public partial class DirectionPage
    {
        [AddINotifyPropertyChangedInterface]
        public class Context
        {
            public OrderableCollection<DisplayItineraryPlace> Stages { get; set; } = new();
            public bool IsSortable { get; set; }
            public bool IsShowingEv { get; set; }
            /// <summary>
            /// Computed from IsShowingEv, so the weaver raises its change notification whenever
            /// IsShowingEv is set.
            /// </summary>
            public bool IsNotShowingEv => !IsShowingEv;
        }
    }
}
