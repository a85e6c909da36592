/*
 * A contract for elements that re-translate themselves from an NGettext catalog.
 */
using NGettext;

namespace MelteZo.Model.Core;

public interface LocalizableElement
{
    void ApplyLocalization(ICatalog catalog);
}
