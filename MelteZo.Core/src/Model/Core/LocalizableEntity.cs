namespace MelteZo.Model.Core;

/// <summary>
/// Marks a domain value whose texts Multilingual.Localize may translate; unlike LocalizableElement
/// it applies no catalog itself.
/// </summary>
public interface LocalizableEntity
{
}
