/*
 * A StackLayout that shows a failure title and a retry label, both filled by ApplyLocalization;
 * callers hand in an async callback through Configure, and a tap on the retry element awaits it.
 */
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Ux;

public partial class RetryBox : StackLayout, LocalizableElement
{
    private Func<Task>? _actOnRetry;

    private Func<Task>? ActOnRetry
    {
        get => _actOnRetry;
        set
        {
            // Setting the same delegate again returns early, so no property-change notification is
            // raised.
            if (Equals(_actOnRetry, value)) { return; }

            _actOnRetry = value;
            OnPropertyChanged();
        }
    }

    public RetryBox()
    {
        InitializeComponent();
    }

    public void Configure(Func<Task>? actOnRetry)
    {
        ActOnRetry = actOnRetry;
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        Title.Text = catalog.GetString("Caricamento non riuscito");
        RetryText.Text = catalog.GetString("Riprova");
    }

    async void RetryTapped(System.Object sender, System.EventArgs e)
    {
        // Until Configure supplies a callback, or after it is given null, a tap does nothing.
        if (ActOnRetry != null)
            await ActOnRetry();
    }
}
