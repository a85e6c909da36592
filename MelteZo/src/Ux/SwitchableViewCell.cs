namespace MelteZo.Ux;

/// <summary>
/// A cell of the direction stages list while it can't be sorted (two stages or fewer): the stage
/// row with its switch icon.
/// </summary>
public class SwitchableViewCell : ViewCell
{
    public SwitchableViewCell()
    {
        View = new DirectionStageView(isSortable: false);
    }
}
