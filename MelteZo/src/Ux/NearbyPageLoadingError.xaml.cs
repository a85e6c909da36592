/*
 * Shows a localizable frame with a failure message and a retry action: Configure stores an async
 * callback, a retry tap awaits it, and ApplyLocalization fills the message from a catalog.
 */
using System.Threading.Tasks;
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Ux;

public partial class NearbyPageLoadingError: Frame, LocalizableElement
{
    private Func<Task>? retryAction;

    public NearbyPageLoadingError()
    {
        InitializeComponent();
    }
        
    private Func<Task>? ActOnRetry
    {
        get => retryAction;
        set
        {
            // Delegate equality compares target and method, so setting the same callback again
            // raises no change notification.
            if (Equals(retryAction, value))
            {
                return;
            }

            retryAction = value;
            OnPropertyChanged();
        }
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        Text.Text = catalog.GetString("Caricamento non riuscito");
    }
        
    private async void HandleRetryTapped(object? sender, EventArgs e)
    {
            
            // A tap before Configure, or after configuring null, does nothing.
            if(ActOnRetry!=null) await ActOnRetry();
    }

    internal void Configure(Func<Task>? actOnRetry)
    {
        ActOnRetry = actOnRetry;
    }

    internal Task Initialize()
    {
        return Task.CompletedTask;
    }
}
