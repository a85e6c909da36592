/*
 * Holds the balance figures of a fuel card and the month they refer to. Initialize sets the
 * "Preloading" state. Update switches to "Success", stores the date and copies each balance field
 * into the existing CardInfo object instead of replacing it. FormattedCardInfoReferenceDate turns
 * that date into month-and-year text with a capital first letter.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using NGettext;
using System;

namespace MelteZo.Ux;

public class CardInfoElement : StateSquidElement, LocalizableElement
{
    private DateTime cardInfoReferenceDate;
    /// <summary>
    /// Created up front because Update writes into this instance field by field and never assigns a
    /// new one.
    /// </summary>
    private DisplayFuelCardBalance cardInfo = new DisplayFuelCardBalance();

    public DateTime CardInfoReferenceDate
    {
        get => cardInfoReferenceDate;
        set
        {
            if (DateTime.Equals(cardInfoReferenceDate, value)) return;
            cardInfoReferenceDate = value;
            // The formatted text is computed from this date, so both it and the date itself must
            // be announced as changed.
            OnPropertyChanged(nameof(FormattedCardInfoReferenceDate));
            OnPropertyChanged(nameof(CardInfoReferenceDate));
        }
    }

    public DisplayFuelCardBalance CardInfo
    {
        get => cardInfo;
        set
        {
            if (Equals(cardInfo, value)) return;
            cardInfo = value;
            OnPropertyChanged();
        }
    }

    public string FormattedCardInfoReferenceDate => GetFormattedDate(CardInfoReferenceDate);

    public void ApplyLocalization(ICatalog catalog) { }

    public void Initialize()
    {
        IsLoading = true;
        CurrentState = "Preloading";
    }
    public void UpdateState(string state) => CurrentState = state;

    public void Update(DisplayFuelCardBalance cardInfo, DateTime cardInfoReferenceDate)
    {
        IsLoading = false;
        CurrentState = "Success";
        CardInfoReferenceDate = cardInfoReferenceDate;
        // A null balance still updates the state and the date but keeps the figures from the
        // previous call.
        if (cardInfo is null) return;
        // CardInfo's own setter is not called here, so no change is announced for CardInfo itself;
        // the reference stays the same.
        CardInfo.AvailableAmount = cardInfo.AvailableAmount;
        CardInfo.AvailableAmountTip = cardInfo.AvailableAmountTip;
        CardInfo.ConsumedAmountTip = cardInfo.ConsumedAmountTip;
        CardInfo.BalanceUpdateDateTime = cardInfo.BalanceUpdateDateTime;
        CardInfo.BalanceUpdateDateTimeTip = cardInfo.BalanceUpdateDateTimeTip;
        CardInfo.MonthlyLimit = cardInfo.MonthlyLimit;
        CardInfo.MonthlyLimitTip = cardInfo.MonthlyLimitTip;
        CardInfo.ConsumedAmount = cardInfo.ConsumedAmount;
    }

    /// <summary>
    /// ToString uses the current culture, so the month name may start in lower case. Only its first
    /// character is upper-cased, also by the current culture, and the rest is kept as it is.
    /// </summary>
    private static string GetFormattedDate(DateTime dateTime)
    {
        string formattedDate = dateTime.ToString("MMMM yyyy");
        if (!string.IsNullOrEmpty(formattedDate))
        {
            string firstUpper = formattedDate[0].ToString().ToUpper();
            string secondUpper = formattedDate;
            formattedDate = firstUpper + secondUpper.Substring(1, secondUpper.Length - 1);
        }
        return formattedDate;
    }
}
