/*
 * Shows a frame telling the user that location is unavailable, with captions translated through a
 * gettext catalog. A host wires it up by passing two async callbacks to Configure; the close and
 * activate tap handlers then await those callbacks. Initialize does no work and returns an already
 * completed task.
 */
using System;
using System.Threading.Tasks;
using MelteZo.Model.Core;
using Microsoft.Maui.Controls;
using NGettext;

namespace MelteZo.Ux
{
  public partial class NearbyPageNoLocalization : Frame, LocalizableElement
  {
    public NearbyPageNoLocalization()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Looks up both captions in the catalog, keyed by their source strings, so it must run after
    /// InitializeComponent has created the named controls.
    /// </summary>
    public void ApplyLocalization(ICatalog catalog)
    {
      Text.Text = catalog.GetString("Localizzazione non disponibile, cerca per nome negozio o indirizzo");
      ActivateLocalization.Text = catalog.GetString("Attiva localizzazione");
    }

    Func<bool, Task> closeNoLocalizationAction;
    Func<bool, Task> ActOnCloseNoLocalization
    {
      get => closeNoLocalizationAction;
      set
      {
        // Skips PropertyChanged when the same delegate is assigned again; delegates compare equal
        // when target and method match.
        if (Equals(closeNoLocalizationAction, value))
          return;

        closeNoLocalizationAction = value;
        OnPropertyChanged();
      }
    }

    Func<Task> activateLocalizationAction;
    Func<Task> ActOnActivateLocalization
    {
      get => activateLocalizationAction;
      set
      {
        if (Equals(activateLocalizationAction, value))
          return;

        activateLocalizationAction = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Until this runs, both callbacks are null and every tap does nothing.
    /// </summary>
    internal void Configure(Func<bool, Task> actOnCloseNoLocalization, Func<Task> actOnActivateLocalization)
    {
      ActOnCloseNoLocalization = actOnCloseNoLocalization;
      ActOnActivateLocalization = actOnActivateLocalization;
    }

    internal Task Initialize() => Task.CompletedTask;

    /// <summary>
    /// Always passes true to the close callback.
    /// </summary>
    async void HandleCloseTapped(object sender, EventArgs e)
    {
      if (ActOnCloseNoLocalization != null)
        await ActOnCloseNoLocalization(true);
    }

    async void HandleActivateLocalizationTapped(object sender, EventArgs e)
    {
      if (ActOnActivateLocalization != null)
        await ActOnActivateLocalization();
    }
  }
}
