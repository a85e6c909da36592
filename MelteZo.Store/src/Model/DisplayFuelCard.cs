/*
 * Holds one fuel card for display and turns its raw fields into masked card numbers, formatted
 * text, a text colour and status flags for a bound view. Each stored property ignores an equal
 * value, stores the new one, then raises PropertyChanged for every computed property that reads it
 * before its own name, so derived bindings refresh along with the source.
 */
using System.ComponentModel;
using System.Globalization;
using MelteZo.Store;
using Microsoft.Maui.Graphics;

namespace MelteZo.Model;

public class DisplayFuelCard : INotifyPropertyChanged
{
    /// <summary>
    /// Id, CardNumber, ExpiryDate, Status and AvailableAmount are init-only and fixed after
    /// construction; BusinessName, LicensePlate, Pin and IsHybrid can change later and notify on
    /// each real change.
    /// </summary>
    public required string Id
    {
        get;
        init
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.Id);
        }
    }

    public required string BusinessName
    {
        get;
        set 
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.BusinessName);
        }
    }

    public required string CardNumber
    { 
        get;
        init
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;

            field = value;
            
            // The three masked forms are recomputed from CardNumber on every read, so they must be
            // announced here or bound labels keep the old mask.
            OnPropertyChanged(PropertyChangedArgs.ObfuscatedCardNumber);
            OnPropertyChanged(PropertyChangedArgs.ReducedCardNumber);
            OnPropertyChanged(PropertyChangedArgs.CollapsedCardNumber);
            OnPropertyChanged(PropertyChangedArgs.CardNumber);
        }
    }

    public required string LicensePlate
    { 
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.LicensePlate);
        }
    }

    public DateTime ExpiryDate
    {
        get;
        init
        {
            if (DateTime.Equals(field, value)) return;
            
            field = value;
            
            OnPropertyChanged(PropertyChangedArgs.FormattedExpiryDate);
            OnPropertyChanged(PropertyChangedArgs.ExpiryDate);
        }
    }

    public FuelCardStatus Status
    {
        get;
        init
        {
            // Compares through the getter, which reads the same backing field; a status change
            // fans out to every flag and the colour derived from it.
            if (Status == value) return;
            
            field = value;
            
            OnPropertyChanged(PropertyChangedArgs.IsBlocked);
            OnPropertyChanged(PropertyChangedArgs.TextColor);
            OnPropertyChanged(PropertyChangedArgs.IsActive);
            OnPropertyChanged(PropertyChangedArgs.NotIsActive);
            OnPropertyChanged(PropertyChangedArgs.IsSuspended);
            OnPropertyChanged(PropertyChangedArgs.IsPendingAuthorization);
            OnPropertyChanged(PropertyChangedArgs.Status);
        }
    }
    
    public decimal AvailableAmount
    {
        get;
        init
        {
            if (decimal.Equals(field, value)) return;
            
            field = value;
            
            OnPropertyChanged(PropertyChangedArgs.FormattedAvailableAmount);
            OnPropertyChanged(PropertyChangedArgs.AvailableAmount);
        }
    }

    public string? Pin
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.Pin);
        }
    }

    public bool IsHybrid
    {
        get;
        set
        {
            if (IsHybrid == value) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.IsHybrid);
        }
    }

    public bool IsBlocked => Status == FuelCardStatus.Blocked;

    public bool IsActive => Status == FuelCardStatus.Active;

    /// <summary>
    /// Always the inverse of IsActive, so it is true for blocked, suspended and pending cards
    /// alike.
    /// </summary>
    public bool NotIsActive => Status != FuelCardStatus.Active;

    public bool IsSuspended => Status == FuelCardStatus.Suspended;

    public bool IsPendingAuthorization => Status == FuelCardStatus.PendingAuthorization;
    /// <summary>
    /// Black text for a blocked card, white for every other status.
    /// </summary>
    public Color TextColor => IsBlocked ? Colors.Black : Colors.White;
    /// <summary>
    /// Two-digit month, a literal dot, then the year without century or leading zero, so March 2027
    /// gives "03.27".
    /// </summary>
    public string FormattedExpiryDate => ExpiryDate.ToString(format: @"MM.y");

    /// <summary>
    /// Keeps the first two and last four characters, e.g. "7012345678901234" becomes "70
    /// ••••••••••• 1234"; null or empty gives an empty string, and a non-empty number needs at
    /// least four characters for the slices to be in range.
    /// </summary>
    public string ObfuscatedCardNumber 
        => string.IsNullOrEmpty(CardNumber) ? string.Empty : $@"{CardNumber.AsSpan(0, 2)} ••••••••••• {CardNumber.AsSpan(CardNumber.Length-4)}";

    /// <summary>
    /// Current culture decides the separator, so 12.5 shows as "12.50" or "12,50", with no currency
    /// sign.
    /// </summary>
    public string FormattedAvailableAmount
        => AvailableAmount.ToString(format: @"0.00", CultureInfo.CurrentCulture);

    /// <summary>
    /// Last four only: the example number gives "•• 1234".
    /// </summary>
    public string ReducedCardNumber 
        => string.IsNullOrEmpty(CardNumber) ? string.Empty : $@"•• {CardNumber.AsSpan(CardNumber.Length-4)}";

    /// <summary>
    /// First two joined to three dots, then the last four: "70••• 1234".
    /// </summary>
    public string CollapsedCardNumber
        => string.IsNullOrEmpty(CardNumber) ? string.Empty : $@"{CardNumber.AsSpan(0, 2)}••• {CardNumber.AsSpan(CardNumber.Length-4)}";

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }
}
