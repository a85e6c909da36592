/*
 * Produces a localized form of a LocalizableEntity.
 */
using MelteZo.Model.Core;

namespace MelteZo.Service.Core;

public interface Multilingual
{
    LocalizableEntity Localize(LocalizableEntity entity);
}
