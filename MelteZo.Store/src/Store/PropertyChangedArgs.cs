/*
 * Keeps one PropertyChangedEventArgs per property name that raises change notifications; each is
 * created once, when the class is first used, and shared by every sender. The args carry only the
 * name and no sender, so the same instance can be passed from any object whose property has that
 * name, and from several threads. Binding engines compare the name string with the bound path, so
 * each string has to be spelled exactly like the property. The fields are in alphabetical order,
 * and each field's name equals its string.
 */
using System.ComponentModel;

namespace MelteZo.Store;

/// <summary>
/// Shared event-args instances for the store's states and display models, so a change allocates
/// nothing. Each string must match its property name exactly, or bindings ignore the event.
/// </summary>
public static class PropertyChangedArgs
{
    /// <summary>
    /// Each Tip and Formatted entry names its own property, separate from its base value, such as
    /// AvailableAmountTip and FormattedAvailableAmount beside AvailableAmount. Raising one never
    /// refreshes a binding to another, so every name whose displayed value changed has to be
    /// raised.
    /// </summary>
    public static readonly PropertyChangedEventArgs AvailableAmount = new PropertyChangedEventArgs("AvailableAmount");
    public static readonly PropertyChangedEventArgs AvailableAmountTip = new PropertyChangedEventArgs("AvailableAmountTip");
    public static readonly PropertyChangedEventArgs BalanceUpdateDateTime = new PropertyChangedEventArgs("BalanceUpdateDateTime");
    public static readonly PropertyChangedEventArgs BalanceUpdateDateTimeTip = new PropertyChangedEventArgs("BalanceUpdateDateTimeTip");
    public static readonly PropertyChangedEventArgs BusinessName = new PropertyChangedEventArgs("BusinessName");
    public static readonly PropertyChangedEventArgs CardNumber = new PropertyChangedEventArgs("CardNumber");
    /// <summary>
    /// Cards names a whole collection property. Raising it tells a binding that the property's
    /// value changed, not which item in it changed.
    /// </summary>
    public static readonly PropertyChangedEventArgs Cards = new PropertyChangedEventArgs("Cards");
    public static readonly PropertyChangedEventArgs CollapsedCardNumber = new PropertyChangedEventArgs("CollapsedCardNumber");
    public static readonly PropertyChangedEventArgs ConsumedAmount = new PropertyChangedEventArgs("ConsumedAmount");
    public static readonly PropertyChangedEventArgs ConsumedAmountTip = new PropertyChangedEventArgs("ConsumedAmountTip");
    public static readonly PropertyChangedEventArgs CurrentCustomerCredentials = new PropertyChangedEventArgs("CurrentCustomerCredentials");
    public static readonly PropertyChangedEventArgs CurrentUtilizer = new PropertyChangedEventArgs("CurrentUtilizer");
    public static readonly PropertyChangedEventArgs DirectionConfiguration = new PropertyChangedEventArgs("DirectionConfiguration");
    public static readonly PropertyChangedEventArgs ExpiryDate = new PropertyChangedEventArgs("ExpiryDate");
    public static readonly PropertyChangedEventArgs FavoriteCardBalance = new PropertyChangedEventArgs("FavoriteCardBalance");
    public static readonly PropertyChangedEventArgs FormattedAvailableAmount = new PropertyChangedEventArgs("FormattedAvailableAmount");
    public static readonly PropertyChangedEventArgs FormattedBalanceUpdateDateTime = new PropertyChangedEventArgs("FormattedBalanceUpdateDateTime");
    public static readonly PropertyChangedEventArgs FormattedConsumedAmount = new PropertyChangedEventArgs("FormattedConsumedAmount");
    public static readonly PropertyChangedEventArgs FormattedExpiryDate = new PropertyChangedEventArgs("FormattedExpiryDate");
    public static readonly PropertyChangedEventArgs FormattedMonthlyLimit = new PropertyChangedEventArgs("FormattedMonthlyLimit");
    public static readonly PropertyChangedEventArgs FuelCardId = new PropertyChangedEventArgs("FuelCardId");
    /// <summary>
    /// Id is raised for whichever object owns an Id property. A listener that needs to tell objects
    /// apart must use the sender, not these args.
    /// </summary>
    public static readonly PropertyChangedEventArgs Id = new PropertyChangedEventArgs("Id");
    public static readonly PropertyChangedEventArgs IsActive = new PropertyChangedEventArgs("IsActive");
    public static readonly PropertyChangedEventArgs IsBlocked = new PropertyChangedEventArgs("IsBlocked");
    public static readonly PropertyChangedEventArgs IsHybrid = new PropertyChangedEventArgs("IsHybrid");
    public static readonly PropertyChangedEventArgs IsPendingAuthorization = new PropertyChangedEventArgs("IsPendingAuthorization");
    public static readonly PropertyChangedEventArgs IsSuspended = new PropertyChangedEventArgs("IsSuspended");
    public static readonly PropertyChangedEventArgs LicensePlate = new PropertyChangedEventArgs("LicensePlate");
    public static readonly PropertyChangedEventArgs MonthlyLimit = new PropertyChangedEventArgs("MonthlyLimit");
    public static readonly PropertyChangedEventArgs MonthlyLimitTip = new PropertyChangedEventArgs("MonthlyLimitTip");
    /// <summary>
    /// NotIsActive is its own property name and is not inferred from IsActive. A view bound to it
    /// updates only when this instance is raised.
    /// </summary>
    public static readonly PropertyChangedEventArgs NotIsActive = new PropertyChangedEventArgs("NotIsActive");
    public static readonly PropertyChangedEventArgs ObfuscatedCardNumber = new PropertyChangedEventArgs("ObfuscatedCardNumber");
    public static readonly PropertyChangedEventArgs Pin = new PropertyChangedEventArgs("Pin");
    public static readonly PropertyChangedEventArgs ProgressValue = new PropertyChangedEventArgs("ProgressValue");
    public static readonly PropertyChangedEventArgs ReducedCardNumber = new PropertyChangedEventArgs("ReducedCardNumber");
    public static readonly PropertyChangedEventArgs Status = new PropertyChangedEventArgs("Status");
    public static readonly PropertyChangedEventArgs TextColor = new PropertyChangedEventArgs("TextColor");
}
