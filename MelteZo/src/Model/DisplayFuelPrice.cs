/*
 * Holds one fuel price for display binding: the amount, its update date and humanized text, an
 * obsolete flag and a currency symbol. Each setter stores a value only when it differs from the
 * current one, then raises PropertyChanged. It also names the computed FormattedPriceN3 or
 * CurrencyPerUnit that depends on the value, so bound views refresh those too.
 */
using System.ComponentModel;
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Model;

public class DisplayFuelPrice : LocalizableElement, INotifyPropertyChanged
{
    private bool _isObsoletePrice = false;
    private decimal _Price = 0;
    private DateTime _UpdateDate;
    /// <summary>
    /// Declared non-nullable but holds null until its setter runs; _CurrencySymbol is the same.
    /// </summary>
    private string _HumanizedUpdateDate = null!;
    private string _CurrencySymbol = null!;

    public event PropertyChangedEventHandler? PropertyChanged;

    public void ApplyLocalization(ICatalog catalog)
    {
    }

    public bool IsObsoletePrice
    {
        get => _isObsoletePrice;
        set
        {
            if (_isObsoletePrice == value)
                return;
            _isObsoletePrice = value;
            OnPropertyChanged("IsObsoletePrice");
        }
    }

    public decimal Price
    {
        get => _Price;
        set
        {
            // Decimal equality ignores scale, so setting 1.800m after 1.80m counts as no change
            // and raises nothing.
            if (Decimal.Equals(_Price, value))
                return;
            _Price = value;
            // FormattedPriceN3 is computed from Price, so it is announced too, or a binding on it
            // would keep the old text.
            OnPropertyChanged("FormattedPriceN3");
            OnPropertyChanged("Price");
        }
    }

    public DateTime UpdateDate
    {
        get => _UpdateDate;
        set
        {
            if (DateTime.Equals(_UpdateDate, value))
                return;
            _UpdateDate = value;
            // HumanizedUpdateDate is not derived from this value and must be set separately.
            OnPropertyChanged("UpdateDate");
        }
    }

    public string HumanizedUpdateDate
    {
        get => _HumanizedUpdateDate;
        set
        {
            if (String.Equals(_HumanizedUpdateDate, value, StringComparison.Ordinal))
                return;
            _HumanizedUpdateDate = value;
            OnPropertyChanged("HumanizedUpdateDate");
        }
    }

    public string CurrencySymbol
    {
        get => _CurrencySymbol;
        set
        {
            if (String.Equals(_CurrencySymbol, value, StringComparison.Ordinal))
                return;
            _CurrencySymbol = value;
            OnPropertyChanged("CurrencyPerUnit");
            OnPropertyChanged("CurrencySymbol");
        }
    }


    /// <summary>
    /// Three decimals in the current culture, e.g. 1.8 gives "1.800" under an English culture.
    /// </summary>
    public string FormattedPriceN3 => Price.ToString("N3");

    /// <summary>
    /// Appends a per-litre unit, e.g. "€" gives "€/l"; a null symbol gives just "/l".
    /// </summary>
    public string CurrencyPerUnit => CurrencySymbol + "/l";

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
