/*
 * A localizable place record with its geocoder, id, name, city and street as strings.
 */
using System;

namespace MelteZo.Model.Core;

public interface Address : LocalizableEntity
{
    String Geocoder { get; }

    string Id { get; }

    string Name { get; }

    String City { get; }

    String Street { get; }
}
