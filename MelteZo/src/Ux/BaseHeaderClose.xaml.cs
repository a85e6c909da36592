using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

/// <summary>
/// A page header: the title in the middle and a close icon on the left, whose tap raises
/// HandleBack.
/// </summary>
public partial class BaseHeaderClose : ContentView
{
    public BaseHeaderClose()
    {
        InitializeComponent();
    }

    public event EventHandler? HandleBack;

    public string Title
    {
        get => TitleLabel.Text;
        set => TitleLabel.Text = value;
    }

    private void HandleCloseTapped(object sender, TappedEventArgs e)
    {
        HandleBack?.Invoke(this, e);
    }
}
