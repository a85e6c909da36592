/*
 * Turns push triggers into Airship calls: custom events, channel attributes, and channel or
 * contact tag groups. HandleTrigger dispatches on the trigger's runtime type to one private
 * handler per type, and each handler builds its event or editor and applies it at once. Handlers
 * read only the trigger fields they need, and several ignore their argument entirely.
 */
using AirshipDotNet;
using AirshipDotNet.Analytics;
using MelteZo.Push.Model;
using MelteZo.Push.Service;

namespace MelteZo.Service
{
    public class TriggerHandlerAirship : ITriggerHandler
    {
        /// <summary>
        /// Types not listed, and a null trigger, match no case and are ignored.
        /// </summary>
        public void HandleTrigger(ITrigger trigger)
        {
            switch (trigger)
            {
                case MonthlyLoginCount monthlyLoginCount:
                    HandleMonthLoginCount(monthlyLoginCount);
                    break;
                case AccountRegistration accountRegistration:
                    HandleAccountRegistration(accountRegistration);
                    break;
                case DailyUsers dailyUsers:
                    HandleDailyUsers(dailyUsers);
                    break;
                case CardRegistration cardRegistration:
                    HandleCardRegistration(cardRegistration);
                    break;
                case SwitchToEv switchToEv:
                    HandleSwitchToEv(switchToEv);
                    break;
                case HasIssue hasIssue:
                    HandleHasIssue(hasIssue);
                    break;
                case LastSearchFuel lastSearchFuel:
                    HandleLastSearchFuel(lastSearchFuel);
                    break;
                case LastSearchEv lastSearchEv:
                    HandleLastSearchEv(lastSearchEv);
                    break;
                case PushRegistration pushRegistration:
                    HandlePushRegistration(pushRegistration);
                    break;
                case LastLogin lastLogin:
                    HandleLastLogin(lastLogin);
                    break;
                case PreferencesTag preferencesTag:
                    HandlePreferencesTag(preferencesTag);
                    break;
            }
        }

        /// <summary>
        /// Only the event name is sent; the trigger carries no properties here.
        /// </summary>
        private void HandleSwitchToEv(SwitchToEv switchToEv)
        {
            var customEvent = new CustomEvent("switch_ev");
            Airship.Instance.AddCustomEvent(customEvent);
        }

        private void HandleLastSearchFuel(LastSearchFuel lastSearchFuel)
        {
            var customEvent = new CustomEvent("last_search_fuel");
            customEvent.AddProperty("fuel_type", lastSearchFuel.Product);
            // Brand values are joined into one property string, e.g. entries a and b give "a+b".
            var brand = string.Join("+", lastSearchFuel.Brand);
            customEvent.AddProperty("brand", brand);
            Airship.Instance.AddCustomEvent(customEvent);
        }

        private void HandleLastSearchEv(LastSearchEv lastSearchEv)
        {
            var customEvent = new CustomEvent("last_search_ev");
            // Sends the charging type and connector type as two separate event properties.
            customEvent.AddProperty("charging_type", lastSearchEv.Recharge);
            customEvent.AddProperty("connector_type", lastSearchEv.Socket);
            Airship.Instance.AddCustomEvent(customEvent);
        }

        /// <summary>
        /// Overwrites the channel attribute with the current count rather than incrementing it.
        /// </summary>
        private void HandleMonthLoginCount(MonthlyLoginCount monthlyLoginCount)
        {
            Airship.Instance.EditChannelAttributes()
                   .SetAttribute("number_of_monthly_logins", monthlyLoginCount.LoginCount)
                   .Apply();
        }

        private void HandleAccountRegistration(AccountRegistration accountRegistration)
        {
            var customEvent = new CustomEvent("account_registration");
            Airship.Instance.AddCustomEvent(customEvent);
        }

        /// <summary>
        /// Adds the tag "daily_user" to a contact tag group that has the same name.
        /// </summary>
        private void HandleDailyUsers(DailyUsers dailyUsers)
        {
            Airship.Instance.EditContactTagGroups()
                   .AddTags(new List<string>()
                            {
                                "daily_user"
                            },
                            "daily_user")
                   .Apply();
        }

        private void HandleCardRegistration(CardRegistration cardRegistration)
        {
            var customEvent = new CustomEvent("card_registration");
            Airship.Instance.AddCustomEvent(customEvent);
        }

        private void HandleHasIssue(HasIssue hasIssue)
        {
            var customEvent = new CustomEvent("has_issue");
            Airship.Instance.AddCustomEvent(customEvent);
        }

        private void HandlePushRegistration(PushRegistration pushRegistration)
        {
            var customEvent = new CustomEvent("push_registration");
            Airship.Instance.AddCustomEvent(customEvent);
        }

        /// <summary>
        /// Records the login three ways: a custom event, a channel attribute and a channel tag.
        /// </summary>
        private void HandleLastLogin(LastLogin lastLogin)
        {
            var customEvent = new CustomEvent("last_login");
            // The "s" format gives a sortable timestamp of the form yyyy-MM-ddTHH:mm:ss, without a
            // time zone.
            customEvent.AddProperty("date_lastlogin_custevent", lastLogin.Timestamp.ToString("s"));
            Airship.Instance.AddCustomEvent(customEvent);

            // The attribute receives the timestamp value itself rather than the formatted string.
            Airship.Instance.EditChannelAttributes()
                   .SetAttribute("date_lastlogin", lastLogin.Timestamp)
                   .Apply();

            Airship.Instance.EditChannelTagGroups().AddTag("login", "login").Apply();
        }
        /// <summary>
        /// Each of the five preference flags either adds or removes its tag, so the groups end up
        /// matching the current flags exactly; e.g. only IsNorth true adds "Nord" and removes
        /// "Centro" and "SudIsole".
        /// </summary>
        private void HandlePreferencesTag(PreferencesTag preferencesTag)
        {
            var zoneTags = new List<string>();
            var zoneRemoveTags = new List<string>();
            var productTags = new List<string>();
            var productRemoveTags = new List<string>();

            if (preferencesTag.IsFuelProduct)
            {
                productTags.Add("fuel");
            }
            else
            {
                productRemoveTags.Add("fuel");
            }
            if (preferencesTag.IsElectricProduct)
            {
                productTags.Add("EV");
            }
            else
            {
                productRemoveTags.Add("EV");
            }
            if (preferencesTag.IsNorth)
            {
                zoneTags.Add("Nord");
            }
            else
            {
                zoneRemoveTags.Add("Nord");
            }
            if (preferencesTag.IsCenter)
            {
                zoneTags.Add("Centro");
            }
            else
            {
                zoneRemoveTags.Add("Centro");
            }
            if (preferencesTag.IsSouth)
            {
                zoneTags.Add("SudIsole");
            }
            else
            {
                zoneRemoveTags.Add("SudIsole");
            }
            // One contact tag editor is used for both groups: zone tags go to area_preferences,
            // product tags to product_preferences, with Apply called after each.
            var editor = Airship.Instance.EditContactTagGroups();
            editor.AddTags(zoneTags, "area_preferences")
                  .RemoveTags(zoneRemoveTags, "area_preferences")
                  .Apply();
            editor.AddTags(productTags, "product_preferences")
                  .RemoveTags(productRemoveTags, "product_preferences")
                  .Apply();
        }
    }
}
