namespace MelteZo;

/// <summary>
/// The blank page the app window opens with, until the router mounts the root component.
/// </summary>
public class MainPage : ContentPage
{
}
