namespace MelteZo.Ux;

/// <summary>
/// A cell of the direction stages list on iOS while it can be sorted: the stage row with its remove
/// icon and drag handle.
/// </summary>
public class DraggableViewCellIos : ViewCell
{
    public DraggableViewCellIos()
    {
        View = new DirectionStageView(isSortable: true);
    }
}
