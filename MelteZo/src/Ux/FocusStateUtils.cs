namespace MelteZo.Ux;

/// <summary>
/// Moves the input focus to or away from an element.
/// </summary>
public static class FocusStateUtils
{
    /// <summary>
    /// Focuses the element when isFocused is true, otherwise takes the focus away from it. An
    /// element the platform cannot focus yet (not shown, no handler) stays as it is.
    /// </summary>
    public static Task SetFocused(VisualElement element, bool isFocused)
    {
        if (isFocused)
            element.Focus();
        else
            element.Unfocus();

        return Task.CompletedTask;
    }
}
