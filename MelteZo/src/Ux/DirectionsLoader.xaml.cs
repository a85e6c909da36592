/*
 * Loading overlay with a cancel control, shown while a route is computed: ApplyLocalization fills
 * its labels, and a tap on cancel runs the action given through Configure. Tapping before
 * Configure does nothing.
 */
using System;
using MelteZo.Model.Core;
using Microsoft.Maui.Controls;
using NGettext;

namespace MelteZo.Ux;

public partial class DirectionsLoader : AbsoluteLayout, LocalizableElement
{
    private Action _actOnCancel;

    public Action ActOnCancel
    {
        get => _actOnCancel;
        set
        {
            // Reassigning the same delegate raises no change notification.
            if (Equals(_actOnCancel, value)) return;
            _actOnCancel = value;
            OnPropertyChanged(nameof(ActOnCancel));
        }
    }

    public DirectionsLoader()
    {
        InitializeComponent();
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        // The Italian texts are the catalog lookup keys.
        Description.Text = catalog.GetString("Stiamo calcolando il percorso");
        Subdescription.Text = catalog.GetString("l’operazione potrebbe richiedere qualche secondo");
        Title.Text = catalog.GetString("Calcola percorso");
        Cancel.Text = catalog.GetString("Annulla");
    }

    public void Configure(Action actOnCancel)
    {
        ActOnCancel = actOnCancel;
    }

    public void Initialize()
    {
    }

    private void HandleCancelTapped(object sender, EventArgs e)
    {
        // Null-conditional call, so no configured action means no effect.
        ActOnCancel?.Invoke();
    }
}
