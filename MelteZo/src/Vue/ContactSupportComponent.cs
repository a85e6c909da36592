/*
 * Backs a pushable support page that lets the user email or phone support about a fuel card.
 * Present stores a new completion source and hands the state, read as a DisplayFuelCard, to the
 * page. Prepare and Release forward the push and pop events, and localization is delegated to the
 * page. Only the back handler resolves the task, always with false. The mail and call handlers
 * fetch the local catalog first so they can show a translated snackbar when the device lacks the
 * feature.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Service.Core;
using MelteZo.Ux;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using NGettext;
using System;
using System.Threading.Tasks;
using VueSharp;

namespace MelteZo.Vue
{
    public class ContactSupportComponent : PushableComponent<bool>, Component, LocalizableElement
    {
        private const string SupportMail = "support@fuelservice.example";
        private const string SupportPhone = "800000000";

        private CatalogProvider CatalogProvider { get; }
        private Messenger Messenger { get; }
        private ContactSupportPage OwnPage { get; set; }
        private TaskCompletionSource<bool> CompletionSource { get; set; }

        public ContactSupportComponent(CatalogProvider catalogProvider, Messenger messenger)
        {
            CatalogProvider = catalogProvider;
            Messenger = messenger;

            OwnPage = new ContactSupportPage();
            OwnPage.Configure(HandleBack, HandleSendMail, HandleSupportCall);
        }

        public VisualElement OwnLayout => OwnPage;

        public Task<bool> Present(object state)
        {
            CompletionSource = new TaskCompletionSource<bool>();

            PresentInternal(state);

            return CompletionSource.Task;
        }

        public Task Prepare()
        {
            OwnPage.OnPushed();

            return Task.CompletedTask;
        }

        public Task Release()
        {
            OwnPage.OnPopped();

            return Task.CompletedTask;
        }

        public void ApplyLocalization(ICatalog catalog)
        {
            OwnPage.ApplyLocalization(catalog);
        }

        private Task PresentInternal(object state)
        {
            // Any state that is not a DisplayFuelCard becomes null here and is passed to the page
            // as is.
            var card = state as DisplayFuelCard;

            OwnPage.Initialize(card);

            return Task.CompletedTask;
        }

        private void HandleBack() => CompletionSource?.TrySetResult(false);

        /// <summary>
        /// Because this is async void and nothing awaits it, control returns to the page at the
        /// first await, and errors inside the try end in a snackbar or are dropped rather than
        /// propagated.
        /// </summary>
        private async void HandleSendMail(DisplayFuelCard card)
        {
            ICatalog catalog = await CatalogProvider.GetLocalCatalog();

            try
            {
                // Subject and body use the same translated template, with the card number filled
                // in as {0}; a null card throws inside the try and is swallowed by the catch-all.
                EmailMessage message = new EmailMessage
                {
                    Subject = catalog.GetString("Assistenza per carta carburante {0}", card.CardNumber),
                    Body = catalog.GetString("Assistenza per carta carburante {0}", card.CardNumber),
                    To = new() { SupportMail }
                };

                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                Messenger.PresentSnackbar(catalog.GetString("Questa funzionalità non è supportata dal device."));
            }
            catch (Exception)
            {
            }
        }

        private async void HandleSupportCall()
        {
            ICatalog catalog = await CatalogProvider.GetLocalCatalog();

            try
            {
                // Opens the dialer with the fixed support number; only an unsupported device
                // produces user feedback, and every other failure is silently ignored.
                PhoneDialer.Open(SupportPhone);
            }
            catch (ArgumentNullException)
            {
            }
            catch (FeatureNotSupportedException)
            {
                Messenger.PresentSnackbar(catalog.GetString("Questa funzionalità non è supportata dal device."));
            }
            catch (Exception)
            {
            }
        }
    }
}
