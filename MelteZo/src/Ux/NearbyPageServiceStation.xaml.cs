using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using MelteZo.Model;
using NGettext;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Platform;
using MelteZo.Provider.Core;

namespace MelteZo.Ux
{
    public partial class NearbyPageServiceStation : StackLayout, MelteZo.Model.Core.LocalizableElement
    {
        public NearbyPageServiceStation()
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(Connectors, new DataTemplate(new ServiceStationItemTemplate().LoadDataTemplate));
            OwnContext = new Context();
            BindingContext = OwnContext;
        }

        private Context OwnContext { get; }

        private VisualStatus Status { get; set; } = VisualStatus.Hidden;

        private ICatalog Catalog { get; set; }

        private TimeSpan NotAvailableElapsedTime { get; set; }

        private Action? ActOnClosePanel { get; set; }

        private Func<string, Task>? DoShowDirections { get; set; }

        private DisplayServiceStation? ServiceStation => OwnContext.ServiceStation;

        /// <summary>
        /// The catalog gives the titles of the served and self tabs.
        /// </summary>
        public async Task Configure(CatalogProvider catalogProvider, AppConfigurationProvider appConfigurationProvider, Func<string, Task> actOnNavigatingToServiceStationAddress, Action actOnCloseServiceStationDetail)
        {
            Catalog = await catalogProvider.GetLocalCatalog();
            DoShowDirections = actOnNavigatingToServiceStationAddress;
            ActOnClosePanel = actOnCloseServiceStationDetail;
            FuelServiceTypeTabs.Configure(HandleFuelServiceTypeSelected);
        }

        /// <summary>
        /// Fills the panel with the station: its fuel prices of fuelServiceType, or its
        /// availability, connectors and charging prices when isShowingEv. A fuel price at least
        /// notAvailableElapsedTime old reads as not available.
        /// </summary>
        public Task Initialize(DisplayServiceStation serviceStation, TimeSpan notAvailableElapsedTime, bool isShowingEv, FuelServiceType fuelServiceType = default)
        {
            OwnContext.ServiceStation = serviceStation;
            // The additional services are told apart by the icon they were given.
            OwnContext.HasCarWash = serviceStation.AdditionalServices?.Any(s => s.Icon == "icon_autolavaggio") ?? false;
            OwnContext.HasHvo = serviceStation.AdditionalServices?.Any(s => s.Icon == "icon_hvo") ?? false;
            NotAvailableElapsedTime = notAvailableElapsedTime;
            FuelSection.IsVisible = !isShowingEv;
            EvSection.IsVisible = isShowingEv;
            FuelServiceTypeTabs.Initialize(VeltalixTabElement.FromFuelServiceType(Catalog), fuelServiceType.ToString());
            ShowFuelPrices(fuelServiceType);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Slides the panel up until it rests on the bottom edge of its parent.
        /// </summary>
        public async Task Show()
        {
            Status = VisualStatus.Showing;
            IsVisible = true;
            var parentHeight = (Parent as VisualElement)?.Height ?? Height;
            await this.TranslateTo(0, parentHeight - Height, 250, Easing.CubicInOut);
            Status = VisualStatus.Shown;
        }

        /// <summary>
        /// Slides the panel down below its parent; a panel already hidden or hiding stays as it is.
        /// </summary>
        public async void Hide()
        {
            if (Status is VisualStatus.Hiding or VisualStatus.Hidden)
                return;
            Status = VisualStatus.Hiding;
            var parentHeight = (Parent as VisualElement)?.Height ?? Height;
            await this.TranslateTo(0, parentHeight, 250, Easing.CubicInOut);
            Status = VisualStatus.Hidden;
        }

        public void ApplyLocalization(ICatalog catalog)
        {
            Catalog = catalog;
            CarWashLabel.Text = catalog.GetString("Autolavaggio").ToUpper();
            HvoLabel.Text = catalog.GetString("Carburante HVO").ToUpper();
        }

        /// <summary>
        /// One row for each of gasoline, diesel, GPL and methane that has a price of that service
        /// type.
        /// </summary>
        private void ShowFuelPrices(FuelServiceType fuelServiceType)
        {
            var fuelPrices = fuelServiceType == FuelServiceType.Self ? ServiceStation.SelfPrices : ServiceStation.ServedPrices;
            var fuelPriceRows = new (string, DisplayFuelPrice)[]
                {
                    (fuelPrices.LocalizedGasolineName, fuelPrices.GasolinePrice),
                    (fuelPrices.LocalizedDieselName, fuelPrices.DieselPrice),
                    (fuelPrices.LocalizedGplName, fuelPrices.GplPrice),
                    (fuelPrices.LocalizedMethaneName, fuelPrices.MethanePrice)
                }
                .Where(fuelPrice => fuelPrice.Item2 != null)
                .Select(fuelPrice => new FuelPriceRow(fuelPrice.Item1, fuelPrice.Item2, NotAvailableElapsedTime, ServiceStation.NotAvailableLocalizedDescription))
                .ToList();
            BindableLayout.SetItemsSource(FuelPrices, fuelPriceRows);
        }

        private Task HandleFuelServiceTypeSelected(string tabId)
        {
            if (ServiceStation != null && Enum.TryParse<FuelServiceType>(tabId, out var fuelServiceType))
                ShowFuelPrices(fuelServiceType);
            return Task.CompletedTask;
        }

        void HandleCloseIconTapped(object sender, EventArgs e)
        {
            ActOnClosePanel?.Invoke();
        }

        /// <summary>
        /// async void because it is an event handler; an exception thrown by DoShowDirections is
        /// not returned to the caller.
        /// </summary>
        async void HandleAddressTapped(object sender, EventArgs e)
        {
            // Tapping does nothing until both the callback and the station are set.
            if (DoShowDirections != null && ServiceStation != null)
            {
                await DoShowDirections(ServiceStation.Id);
            }
        }

        /// <summary>
        /// One fuel of the price list: its name, and the price with its unit and date, or the
        /// not-available text without unit and date when the price is obsolete or at least
        /// notAvailableElapsedTime old.
        /// </summary>
        internal sealed class FuelPriceRow
        {
            public FuelPriceRow(string fuelName, DisplayFuelPrice fuelPrice, TimeSpan notAvailableElapsedTime, string notAvailableDescription)
            {
                var isNotAvailable = fuelPrice.IsObsoletePrice || DateTime.Now - fuelPrice.UpdateDate >= notAvailableElapsedTime;
                FuelName = fuelName;
                Price = isNotAvailable ? notAvailableDescription : fuelPrice.FormattedPriceN3;
                PriceUnit = isNotAvailable ? string.Empty : fuelPrice.CurrencyPerUnit;
                UpdateDate = isNotAvailable ? string.Empty : fuelPrice.UpdateDate.ToString("d");
            }

            public string FuelName { get; }

            public string Price { get; }

            public string PriceUnit { get; }

            public string UpdateDate { get; }
        }
    }
}
