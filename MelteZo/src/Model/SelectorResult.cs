/*
 * Carries the outcome of a selector: the chosen item and whether an extra action was asked for,
 * both fixed at construction.
 */
using MelteZo.Model.Core;

namespace MelteZo.Model;

public class SelectorResult : ISelectorResult
{
    public SelectorItem SelectedItem { get; }
    public bool WasAdditionalActionRequested { get; }

    public SelectorResult(
        SelectorItem selectedItem,
        bool wasAdditionalActionRequested)
    {
        SelectedItem = selectedItem;
        WasAdditionalActionRequested = wasAdditionalActionRequested;
    }
}
