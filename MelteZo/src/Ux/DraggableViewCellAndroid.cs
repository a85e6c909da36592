namespace MelteZo.Ux;

/// <summary>
/// A cell of the direction stages list on Android while it can be sorted: the stage row with its
/// remove icon and drag handle.
/// </summary>
public class DraggableViewCellAndroid : ViewCell
{
    public DraggableViewCellAndroid()
    {
        View = new DirectionStageView(isSortable: true);
    }
}
