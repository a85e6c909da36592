/*
 * Pairs a fuel type's Id with its display Name. Both are required and init-only, so they are fixed
 * once the object is built.
 */
using System.ComponentModel;

namespace MelteZo.Model;

/// <summary>
///     Code name in use by the webservices
/// </summary>
public class DisplayFuelType : INotifyPropertyChanged
{
    private readonly string _Id = null!;
    private readonly string _Name = null!;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The init accessor compares against the field, which starts null, so any non-null Id is
    /// stored; after construction it can no longer change.
    /// </summary>
    public required string Id
    {
        get => _Id;
        init
        {
            if (String.Equals(_Id, value, StringComparison.Ordinal))
                return;

            _Id = value;
            OnPropertyChanged(nameof(Id));
        }
    }

    public required string Name
    {
        get => _Name;
        init
        {
            if (String.Equals(_Name, value, StringComparison.Ordinal))
                return;

            _Name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
