using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using CommunityToolkit.Maui.Converters;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Service.Core;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using NGettext;
using System.Globalization;
using Sharpnado.CollectionView.Maui;
using Application = Android.App.Application;
using Brush = Microsoft.Maui.Controls.Brush;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace MelteZo.Ux;

public partial class DirectionPage : PushablePage, DirectionVisual, LocalizableElement
{
    private Func<DirectionFilterConfiguration, Task>? _actOnShowItineraryButtonClicked;
    private Func<Task>? _actOnOrderChanged;
    private Func<Task>? _actOnAddNewStageTapped;
    private Func<Task>? _actOnCancelCtaTapped;
    private bool _isActing;
    private Context? _ownContext;

    private Func<DirectionFilterConfiguration, Task>? ActOnShowItineraryButtonClicked
    {
        get => _actOnShowItineraryButtonClicked;
        set
        {
            if (Equals(_actOnShowItineraryButtonClicked, value)) return;

            _actOnShowItineraryButtonClicked = value;
            OnPropertyChanged();
        }
    }

    private Func<Task>? ActOnOrderChanged
    {
        get => _actOnOrderChanged;
        set
        {
            if (Equals(_actOnOrderChanged, value)) return;

            _actOnOrderChanged = value;
            OnPropertyChanged();
        }
    }

    private Func<Task>? ActOnAddNewStageTapped
    {
        get => _actOnAddNewStageTapped;
        set
        {
            if (Equals(_actOnAddNewStageTapped, value)) return;

            _actOnAddNewStageTapped = value;
            OnPropertyChanged();
        }
    }

    private Func<Task>? ActOnCancelCtaTapped
    {
        get => _actOnCancelCtaTapped;
        set
        {
            if (Equals(_actOnCancelCtaTapped, value)) return;

            _actOnCancelCtaTapped = value;
            OnPropertyChanged();
        }
    }

    private bool IsActing
    {
        get => _isActing;
        set
        {
            if (_isActing == value) return;

            _isActing = value;
            OnPropertyChanged();
        }
    }

    private Context ? OwnContext
    {
        get => _ownContext;
        set
        {
            if (Equals(_ownContext, value)) return;

            _ownContext = value;
            OnPropertyChanged();
        }
    }

    public DirectionPage()
    {
        InitializeComponent();

        OwnContext = new Context();
        BindingContext = OwnContext;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        UpdateButtonState();
    }

    public void Configure(
        SafeAreaInsetsInfo safeAreaInsetsInfo,
        StatusBarInfo statusBarInfo,
        List<AbstractFilterType> searchRadiiAbstract,
        List<AbstractFilterType> fuelTypesAbstract,
        List<AbstractFilterType> chargingTypesAbstract,
        List<AbstractFilterType> connectorTypesAbstract,
        Func<DirectionFilterConfiguration, Task> actOnShowItineraryButtonClicked,
        Func<Task> actOnOrderChanged,
        Func<Task> actOnAddNewStageTapped,
        Func<Task> actOnCancelCtaTapped
        )
    {
        DistanceFiltersPanelContent.Configure(searchRadiiAbstract);
        // Each panel is preselected with its first entry when that entry has an id. Every list
        // must have at least one element, or indexing it throws.
        if (searchRadiiAbstract[0].Id != null)
        {
            DistanceFiltersPanelContent.SetSelectedFiltersByIds(
                [searchRadiiAbstract[0].Id!]
            );
        }

        FuelFiltersPanelContent.Configure(fuelTypesAbstract);
        if (fuelTypesAbstract[0].Id != null)
        {
            FuelFiltersPanelContent.SetSelectedFiltersByIds(
                [fuelTypesAbstract[0].Id!]
            );
        }

        ChargingTypeFiltersPanelContent.Configure(chargingTypesAbstract);
        if (chargingTypesAbstract[0].Id != null)
        {
            ChargingTypeFiltersPanelContent.SetSelectedFiltersByIds(
                [chargingTypesAbstract[0].Id!]
            );
        }

        ConnectorTypeFiltersPanelContent.Configure(connectorTypesAbstract);
        if (connectorTypesAbstract[0].Id != null)
        {
            ConnectorTypeFiltersPanelContent.SetSelectedFiltersByIds(
                [connectorTypesAbstract[0].Id!]
            );
        }

        HighwaySegmentChoice.Configure();

        ActOnShowItineraryButtonClicked = actOnShowItineraryButtonClicked;
        ActOnOrderChanged = actOnOrderChanged;
        ActOnAddNewStageTapped = actOnAddNewStageTapped;
        ActOnCancelCtaTapped = actOnCancelCtaTapped;

        DirectionButton.Configure(
            null,
            safeAreaInsetsInfo,
            statusBarInfo,
            null,
            InternalHandleButtonClicked
        );

        // The button starts disabled, and only UpdateButtonState enables it once the range and
        // stages are valid.
        DirectionButton.IsEnabled = DirectionButton.ButtonIsEnabled = false;
    }

    public void InitializePlaceholder(IEnumerable<DisplayItineraryPlace> stagePlaceholders)
    {
        // Placeholders always start with the motorway choice set to false.
        HighwaySegmentChoice.Initialize(false);

        UpdateStages(
            stagePlaceholders.ToList()
        );
    }

    public void Initialize(
        IEnumerable<DisplayItineraryPlace> stages,
        DirectionFilterConfiguration? initialFilterConfiguration,
        bool isShowingEv)
    {
        // The EV flag is set before the stages are rebuilt, because UpdateButtonState reads it to
        // decide whether an empty range is allowed.
        if (OwnContext != null)
        {
            OwnContext.IsShowingEv = isShowingEv;
        }

        var mustTakeOnlyHighwayStations = false;

        if (initialFilterConfiguration != null)
        {
            // Only the range, radius and fuel type are restored from the saved configuration. The
            // charging and connector selections keep what Configure set.
            mustTakeOnlyHighwayStations = initialFilterConfiguration.Value.MustTakeOnlyHighwayStations;
            if (initialFilterConfiguration.Value.Range != null)
            {
                AutonomyField.Text = initialFilterConfiguration.Value.Range.Value
                    .ToString(CultureInfo.CurrentCulture);
            }

            DistanceFiltersPanelContent.SetSelectedFiltersByIds(
                [initialFilterConfiguration.Value.RadiusId]
            );
            if (initialFilterConfiguration.Value.FuelTypeId != null)
            {
                FuelFiltersPanelContent.SetSelectedFiltersByIds(
                    [initialFilterConfiguration.Value.FuelTypeId]
                );
            }
        }

        HighwaySegmentChoice.Initialize(mustTakeOnlyHighwayStations);

        UpdateStages(
            stages.ToList()
        );
    }

    public void AddStage(DisplayItineraryPlace stage)
    {
        OwnContext?.Stages.Add(stage);
        if (OwnContext?.Stages != null)
        {
            // The sortable flag is recomputed after each addition, so the third stage switches the
            // list to the draggable template.
            OwnContext.IsSortable = OwnContext.Stages.Count > 2;
        }

        UpdateListDataTemplate();
        UpdateListFrame();
        UpdateButtonState();
    }

    public IEnumerable<DisplayItineraryPlace> GetStages()
    {
        // When there is no context, an empty collection is returned instead of null.
        return OwnContext?.Stages ?? new OrderableCollection<DisplayItineraryPlace>();
    }

    public void Update(IEnumerable<DisplayItineraryPlace> stages)
    {
        UpdateStages(stages.ToList());
    }

    public int CountCurrentStages()
    {
        return OwnContext?.Stages.Count ?? 0;
    }

    private void OnBackgroundTapped(object sender, EventArgs e)
    {
        // A background tap only unfocuses the range field and closes the keyboard when that field
        // has focus.
        if (AutonomyField.IsFocused)
        {
            AutonomyField.Unfocus();
            CloseKeyboard();
        }
    }

    private void CloseKeyboard()
    {
#if ANDROID
        var activity = Platform.CurrentActivity;
        if (activity != null)
        {
            // The soft keyboard is hidden through the window token of the current activity. If
            // there is no activity, service or token, nothing happens.
            var inputMethodManager = activity.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
            var windowToken = activity.Window?.DecorView?.WindowToken;
            if (windowToken != null && inputMethodManager != null)
            {
                inputMethodManager.HideSoftInputFromWindow(
                    windowToken, 0);
            }
        }
#endif
    }

    public override void OnPushed()
    {
    }

    public override void OnPopped()
    {
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        DirectionOptionTitle.Text = catalog.GetString("Opzioni percorso");
        DirectionOptionDescription.Text = catalog.GetString(
            "Inserisci tra quanti km vuoi fare rifornimento, il raggio di ricerca e se la tratta è autostradale.");
        DirectionOptionDescriptionEv.Text = catalog.GetString(
            "Inserisci tra quanti km vuoi fare rifornimento, il raggio di ricerca, il tipo di ricarica e di presa preferiti.");
        AutonomyTitle.Text = catalog.GetString("Autonomia");
        PageTitle.Text = catalog.GetString("Calcola percorso");
        CancelCta.Text = catalog.GetString("Annulla");
        AddDirectionStageCtaLabel.Text = catalog.GetString("Aggiungi tappa");
        AutonomyField.Placeholder = catalog.GetString("es. 220");
        // The unit label is the same in every language, so it is not translated.
        UnitOfMeasure.Text = "Km";
        HighwayTitle.Text = catalog.GetString("Autostrada");
        RadiusTitle.Text = catalog.GetString("Raggio di ricerca");
        DirectionButton.ButtonText = catalog.GetString("Mostra l'itinerario").ToUpper();
        HighwaySegmentChoice.LeftText = catalog.GetString("Si");
        HighwaySegmentChoice.RightText = catalog.GetString("No");
        FuelTypeTitle.Text = catalog.GetString("Carburante");
        ChargingTypeTitle.Text = catalog.GetString("Tipo di ricarica");
        ConnectorTypeTitle.Text = catalog.GetString("Tipo di presa");
    }

    private async Task InternalHandleButtonClicked()
    {
        // Re-entrancy guard: a second tap while a callback is still running is ignored, and the
        // whole page is disabled until it returns. If the callback throws, the flag is never
        // cleared and the page stays disabled.
        if (IsActing) return;

        IsActing = true;
        UpdateUi();

        if (ActOnShowItineraryButtonClicked != null)
        {
            double? range = null;
            // An unparsable or empty range is sent as null, not as an error. The button state
            // normally keeps invalid text from getting this far. Both checks parse with the
            // current culture.
            if (!string.IsNullOrEmpty(AutonomyField.Text) && double.TryParse(
                    AutonomyField.Text,
                    out var valueAsDouble
                ))
            {
                range = valueAsDouble;
            }

            // First() throws on an empty selection, so every panel must keep at least one item
            // selected. Configure seeds each panel with its first entry for this reason.
            var searchRadiusFilter = DistanceFiltersPanelContent.GetCurrentSelection().First();
            var fuelTypeFilter = FuelFiltersPanelContent.GetCurrentSelection().First();
            var chargingTypeFilter = ChargingTypeFiltersPanelContent.GetCurrentSelection().First();
            var connectorTypeFilter = ConnectorTypeFiltersPanelContent.GetCurrentSelection().First();
            var mustRouteHighwayStations = HighwaySegmentChoice.CurrentValue;

            // Without a search radius id, nothing is sent and the click has no effect, but the
            // acting flag is still reset below.
            if (searchRadiusFilter.Id != null)
            {
                await ActOnShowItineraryButtonClicked.Invoke(new DirectionFilterConfiguration(
                    range,
                    mustRouteHighwayStations,
                    searchRadiusFilter.Id,
                    fuelTypeFilter.Id,
                    chargingTypeFilter.Id,
                    connectorTypeFilter.Id,
                    OwnContext?.IsShowingEv == true));
            }
        }

        IsActing = false;
        UpdateUi();
    }

    private async void HandleCancelCtaTapped(object sender, EventArgs e)
    {
        if (IsActing) return;

        IsActing = true;
        UpdateUi();

        if (ActOnCancelCtaTapped != null)
        {
            await ActOnCancelCtaTapped.Invoke();
        }

        IsActing = false;
        UpdateUi();
    }

    private async void HandleAddNewStageTapped(object sender, EventArgs e)
    {
        if (IsActing) return;

        IsActing = true;
        UpdateUi();

        if (ActOnAddNewStageTapped != null)
        {
            await ActOnAddNewStageTapped.Invoke();
        }

        IsActing = false;
        UpdateUi();
    }

    private async void HandleOrderChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (ActOnOrderChanged == null) return;

        switch (e.Action)
        {
            // Only Add notifies the caller. A drag reorder with this collection shows up as an
            // Add, while Remove, Replace, Move and Reset are ignored. Any other action throws.
            case NotifyCollectionChangedAction.Add:
                await ActOnOrderChanged.Invoke();
                break;
            case
                NotifyCollectionChangedAction.Remove:
            case
                NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
            case
                NotifyCollectionChangedAction.Reset:
                // do nothing
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void HandleRangeTextChaged(object sender, TextChangedEventArgs textChangedEventArgs)
    {
        UpdateButtonState();
    }

    private void UpdateStages(IEnumerable<DisplayItineraryPlace> stages)
    {
        // The old collection is cleared before it is replaced. Its CollectionChanged handler stays
        // attached but it is no longer the bound collection. Clearing raises Reset, which the
        // order handler ignores.
        OwnContext?.Stages.Clear();

        if (OwnContext != null)
        {
            var stagesAsList = stages.ToList();

            // Dragging to reorder is offered only with more than two stages, because with just a
            // start and a destination there is nothing in between to move.
            OwnContext.IsSortable = stagesAsList.Count > 2;
            UpdateListDataTemplate();
            // The "add stage" action is hidden while any stage is still empty, so only one blank
            // stage can be pending at a time.
            AddDirectionStageCta.IsVisible = !stagesAsList.Any(stage => stage.IsEmpty);

            OwnContext.Stages = new OrderableCollection<DisplayItineraryPlace>(stagesAsList);
            // The handler is attached after the collection is built from the list, so the initial
            // items do not trigger an order change.
            OwnContext.Stages.CollectionChanged += HandleOrderChanged;
        }

        UpdateListFrame();
        UpdateButtonState();
    }

    private void UpdateListDataTemplate()
    {
        var draggableClass = DeviceInfo.Platform == DevicePlatform.Android
            ? typeof(DraggableViewCellAndroid)
            : typeof(DraggableViewCellIos);
        // The draggable cell class depends on the platform. Non-sortable lists use the plain
        // switchable cell.
        var classToUse = OwnContext != null && OwnContext.IsSortable ? draggableClass : typeof(SwitchableViewCell);
        DirectionStagesList.ItemTemplate = new DataTemplate(classToUse);
    }

    private async Task UpdateListFrame()
    {
        if (OwnContext?.Stages != null)
        {
            // The list height is set to the item count times the row height, so the frame fits all
            // stages without scrolling. For example, 3 stages at a row height of 60 give 180.
            DirectionStagesList.HeightRequest = OwnContext.Stages.Count * DirectionStagesList.ItemHeight;
        }

        // The visibility change waits 500 ms after the height is set. Callers never await this
        // method, so the delay does not block them, and a later call can finish before an earlier
        // one.
        await Task.Delay(500);

        DirectionStagesList.IsVisible = (OwnContext?.Stages != null) && OwnContext.Stages.Count > 0;


        // why this weird logic: because maui screw itself when the Shim is visible on a screen with a frame
        // which bottom is to fit its content height. at the moment I updated this version of MAUI there's no other solution than this hack, which
        // is working for now
        Shim.HeightRequest = Shim.HeightRequest > 1 ? 1 : 2;
    }

    private void UpdateButtonState()
    {
        bool autonomyIsValid;
        if (string.IsNullOrEmpty(AutonomyField.Text))
        {
            // An empty range is valid only when the page is not showing EV options. In EV mode a
            // range must be entered before the button is enabled.
            autonomyIsValid = OwnContext is { IsNotShowingEv: true };
        }
        else
        {
            // A typed range must parse and lie strictly between 0 and 1000. So "0" and "1000" both
            // keep the button disabled, while "220" is accepted.
            autonomyIsValid = double.TryParse(
                              AutonomyField.Text,
                              out var valueAsDouble
                          ) &&
                          valueAsDouble > 0 && valueAsDouble < 1000;
        }

        var haveAtLeastStartAndDestination = OwnContext?.Stages is { Count: >= 2 };
        // If there is no context, this counts as "not all filled" and the button stays disabled.
        var areAllStagesFilled = !(OwnContext?.Stages.Any(stage => stage.IsEmpty) ?? true);
        DirectionButton.IsEnabled = DirectionButton.ButtonIsEnabled = autonomyIsValid && haveAtLeastStartAndDestination && areAllStagesFilled;
    }

    private void UpdateUi()
    {
        IsEnabled = !IsActing;
    }
}
