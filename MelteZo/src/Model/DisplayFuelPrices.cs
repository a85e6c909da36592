/*
 * Groups the optional display prices of six fuel kinds for one station with localized labels for
 * four of them, notifying bound views of each change. Setters skip values equal to the current
 * one. The gasoline, diesel, GPL and methane setters also announce the matching Has... flag.
 * ApplyLocalization fills the labels from an NGettext catalog. IsNull reports whether no price is
 * set at all.
 */
using System.ComponentModel;
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Model;

/// <summary>
///     Fuel prices for a specified fuel station. All properties are set to null if no prices are set.
/// </summary>
public class DisplayFuelPrices : LocalizableElement, INotifyPropertyChanged
{
    /// <summary>
    /// A price stays null when the station has none for that fuel; the Has... flags and IsNull read
    /// these fields.
    /// </summary>
    private DisplayFuelPrice? _GasolinePrice;
    private DisplayFuelPrice? _SuperGasolinePrice;
    private DisplayFuelPrice? _DieselPrice;
    private DisplayFuelPrice? _SuperDieselPrice;
    private DisplayFuelPrice? _GplPrice;
    private DisplayFuelPrice? _MethanePrice;
    private string? _LocalizedGasolineName;
    private string? _LocalizedDieselName;
    private string? _LocalizedGplName;
    private string? _LocalizedMethaneName;

    public event PropertyChangedEventHandler? PropertyChanged;

    public DisplayFuelPrice? GasolinePrice
    {
        get => _GasolinePrice;
        set
        {
            // object.Equals accepts null on either side, so clearing an already-null price raises
            // nothing.
            if (object.Equals(_GasolinePrice, value))
                return;
            _GasolinePrice = value;
            // HasGasolinePrice is derived from GasolinePrice, so it is raised too.
            OnPropertyChanged("HasGasolinePrice");
            OnPropertyChanged("GasolinePrice");
        }
    }

    public DisplayFuelPrice? SuperGasolinePrice
    {
        get => _SuperGasolinePrice;
        set
        {
            if (object.Equals(_SuperGasolinePrice, value))
                return;
            _SuperGasolinePrice = value;
            // Only this property is announced, because no flag depends on the super variants.
            OnPropertyChanged("SuperGasolinePrice");
        }
    }

    public DisplayFuelPrice? DieselPrice
    {
        get => _DieselPrice;
        set
        {
            if (object.Equals(_DieselPrice, value))
                return;
            _DieselPrice = value;
            OnPropertyChanged("HasDieselPrice");
            OnPropertyChanged("DieselPrice");
        }
    }

    public DisplayFuelPrice? SuperDieselPrice
    {
        get => _SuperDieselPrice;
        set
        {
            if (object.Equals(_SuperDieselPrice, value))
                return;
            _SuperDieselPrice = value;
            OnPropertyChanged("SuperDieselPrice");
        }
    }

    public DisplayFuelPrice? GplPrice
    {
        get => _GplPrice;
        set
        {
            if (object.Equals(_GplPrice, value))
                return;
            _GplPrice = value;
            OnPropertyChanged("HasGplPrice");
            OnPropertyChanged("GplPrice");
        }
    }


    public DisplayFuelPrice? MethanePrice
    {
        get => _MethanePrice;
        set
        {
            if (object.Equals(_MethanePrice, value))
                return;
            _MethanePrice = value;
            OnPropertyChanged("HasMethanePrice");
            OnPropertyChanged("MethanePrice");
        }
    }


    public string? LocalizedGasolineName
    {
        get => _LocalizedGasolineName;
        set
        {
            // Ordinal comparison, so labels that differ only in case count as a change and are
            // announced.
            if(String.Equals(_LocalizedGasolineName, value, StringComparison.Ordinal))
                return;

            _LocalizedGasolineName = value;
            OnPropertyChanged("LocalizedGasolineName");
        }
    }

    public string? LocalizedDieselName
    {
        get => _LocalizedDieselName;
        set
        {
            if(String.Equals(_LocalizedDieselName, value, StringComparison.Ordinal))
                return;

            _LocalizedDieselName = value;
            OnPropertyChanged("LocalizedDieselName");
        }
    }

    public string? LocalizedGplName
    {
        get => _LocalizedGplName;
        set
        {
            if(String.Equals(_LocalizedGplName, value, StringComparison.Ordinal))
                return;

            _LocalizedGplName = value;
            OnPropertyChanged("LocalizedGplName");
        }
    }

    public string? LocalizedMethaneName
    {
        get => _LocalizedMethaneName;
        set
        {
            if (string.Equals(_LocalizedMethaneName, value, StringComparison.Ordinal))
                return;

            _LocalizedMethaneName = value;
            OnPropertyChanged("LocalizedMethaneName");
        }
    }

    /// <summary>
    /// True whenever a price object exists, even one with Price zero or IsObsoletePrice set.
    /// </summary>
    public bool HasGasolinePrice => GasolinePrice != null!;

    public bool HasDieselPrice => DieselPrice != null!;

    public bool HasGplPrice => GplPrice != null!;

    public bool HasMethanePrice => MethanePrice != null!;


    /// <summary>
    /// Looks up each fixed key in the catalog and upper-cases the result with the current culture,
    /// while the GPL label is used as returned. Each label setter notifies only when the text
    /// changes, so calling this again with the same catalog raises nothing.
    /// </summary>
    public void ApplyLocalization(ICatalog catalog)
    {
        LocalizedGasolineName = catalog.GetString("Benzina").ToUpper(System.Globalization.CultureInfo.CurrentCulture);
        LocalizedDieselName = catalog.GetString("Diesel").ToUpper(System.Globalization.CultureInfo.CurrentCulture);
        LocalizedGplName = catalog.GetString("GPL");
        LocalizedMethaneName = catalog.GetString("Metano").ToUpper(System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// True only when all six prices are null, including the two super variants that have no Has...
    /// flag; any single set price makes it false.
    /// </summary>
    public bool IsNull()
    {
        return GasolinePrice == null &&
               SuperGasolinePrice == null &&
               DieselPrice == null &&
               SuperDieselPrice == null &&
               GplPrice == null &&
               MethanePrice == null;
    }

    /// <summary>
    /// Runs the handlers synchronously on the caller's thread; with no subscribers it does nothing.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
