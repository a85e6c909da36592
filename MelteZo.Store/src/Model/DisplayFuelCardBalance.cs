/*
 * Holds one card's balance for display: raw amounts, a monthly limit and an update time, plus
 * euro-suffixed text, a remaining-share percentage and localized tip strings. Setters skip equal
 * values and announce every computed property depending on the changed field before the field
 * itself. The tips are filled only by ApplyLocalization, which reads the formatted values at that
 * moment.
 */
using System.ComponentModel;
using System.Globalization;
using MelteZo.Store;
using MelteZo.Model.Core;

namespace MelteZo.Model;

public class DisplayFuelCardBalance : LocalizableElement, INotifyPropertyChanged
{
    public string? FuelCardId
    {
        get; 
        set 
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.FuelCardId);
        }
    }

    public decimal AvailableAmount
    {
        get;
        set
        {
            if (decimal.Equals(field, value)) return;

            field = value;

            // ProgressValue reads both AvailableAmount and ConsumedAmount, so both setters must
            // raise it.
            OnPropertyChanged(PropertyChangedArgs.ProgressValue);
            OnPropertyChanged(PropertyChangedArgs.FormattedAvailableAmount);
            OnPropertyChanged(PropertyChangedArgs.AvailableAmount);
        }
    }

    public decimal ConsumedAmount
    {
        get;
        set
        {
            if (decimal.Equals(field, value)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.ProgressValue);
            OnPropertyChanged(PropertyChangedArgs.FormattedConsumedAmount);
            OnPropertyChanged(PropertyChangedArgs.ConsumedAmount);
        }
    }

    public decimal MonthlyLimit
    {
        get;
        set
        {
            if (decimal.Equals(field, value)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.FormattedMonthlyLimit);
            OnPropertyChanged(PropertyChangedArgs.MonthlyLimit);
        }
    }

    public DateTime BalanceUpdateDateTime
    {
        get;
        set
        {
            if (DateTime.Equals(field, value)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.FormattedBalanceUpdateDateTime);
            OnPropertyChanged(PropertyChangedArgs.BalanceUpdateDateTime);
        }
    }

    public string? AvailableAmountTip
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            
            field = value;
            
            OnPropertyChanged(PropertyChangedArgs.AvailableAmountTip);
        }
    }

    public string? ConsumedAmountTip
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.ConsumedAmountTip);
        }
    }

    public string? MonthlyLimitTip
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            
            field = value;
            
            OnPropertyChanged(PropertyChangedArgs.MonthlyLimitTip);
        }
    }

    public string? BalanceUpdateDateTimeTip
    { 
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.BalanceUpdateDateTimeTip);
        }
    }

    /// <summary>
    /// "d" is the current culture's short date pattern; the time of day is dropped.
    /// </summary>
    public string FormattedBalanceUpdateDateTime => BalanceUpdateDateTime.ToString(format: @"d");

    /// <summary>
    /// No space before the euro sign: 12.5 becomes "12.50€" with a dot separator.
    /// </summary>
    public string FormattedAvailableAmount => AvailableAmount.ToString(@"0.00", CultureInfo.CurrentCulture) + @"€";

    /// <summary>
    /// Same number without the currency sign; FormatBalanceWithCurrency returns the suffixed form.
    /// </summary>
    public string FormatBalance() => AvailableAmount.ToString(@"0.00", CultureInfo.CurrentCulture);

    public string FormatBalanceWithCurrency() => FormattedAvailableAmount;

    public string FormattedConsumedAmount => ConsumedAmount.ToString(@"0.00", CultureInfo.CurrentCulture)+ @"€";

    public string FormattedMonthlyLimit
        => MonthlyLimit.ToString(format: @"0.00", CultureInfo.CurrentCulture) + @"€";

    /// <summary>
    /// Percentage of the total still available: available 300 and consumed 100 give 100 -
    /// 100/400*100 = 75; with both at zero the division is 0/0 and the result is NaN.
    /// </summary>
    public double ProgressValue
        => 100.00 - (Convert.ToDouble(ConsumedAmount) / (Convert.ToDouble(AvailableAmount)
            + Convert.ToDouble(ConsumedAmount))) * 100.00;
    
    /// <summary>
    /// Tips are snapshots: later changes to MonthlyLimit or BalanceUpdateDateTime do not refresh
    /// MonthlyLimitTip or BalanceUpdateDateTimeTip, so this must run again after such changes or a
    /// catalog switch. The Italian texts are the catalog lookup keys, {0} is filled by the
    /// catalog's formatting and the &lt;b&gt; tags pass through as markup.
    /// </summary>
    public void ApplyLocalization(NGettext.ICatalog catalog)
    {
        MonthlyLimitTip = catalog.GetString("Limite mese <b>{0}</b>", FormattedMonthlyLimit);
        BalanceUpdateDateTimeTip = catalog.GetString("Saldo aggiornato al <b>{0}</b>", FormattedBalanceUpdateDateTime);
        // ToUpper applies the current culture's casing to the translated text.
        AvailableAmountTip = catalog.GetString("Saldo disponibile").ToUpper();
        ConsumedAmountTip = catalog.GetString("Saldo utilizzato").ToUpper();
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }
}
