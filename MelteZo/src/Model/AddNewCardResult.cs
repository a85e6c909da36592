/*
 * Carries whether an attempt to add a new card succeeded.
 */
namespace MelteZo.Model;

public class AddNewCardResult
{
    public bool WasCardAdded { get; }
    
    public AddNewCardResult(bool wasCardAdded)
    {
        WasCardAdded = wasCardAdded;
    }
}
