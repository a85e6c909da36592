/*
 * Drives a bottom-sheet map filter panel that binds to itself and holds five filter content views:
 * fuel, brand, charging and connector grids plus a distance row. Depending on EV mode, either the
 * charging and connector pair or the fuel and brand pair sits in FiltersContainer, and distance is
 * always there. Callers run the constructor, then Configure to store callbacks and mandatory
 * flags, then Initialize to feed options and the current selection, then Present. Present waits
 * until the header has a measured height, then animates to a height sized for the active tab.
 * Selection changes refresh the badge and the discard/reset label; Apply, discard and swipe-down
 * slide the panel off and return it to Collapsed.
 */
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Service.Core;

namespace MelteZo.Ux;

public partial class MapFiltersPanel : Frame
{
	/// <summary>
	/// Upper bound on the panel height, which sums to 392. Example: a 60 high header plus 400 of
	/// content gives 460, which GetAndSetPanelHeightForFilterType clamps to 392.
	/// </summary>
	private const int MaxPanelHeight = 244 + 98 + 50;

	/// <summary>
	/// Set by CommonLocalization and null until then, so UpdateBadgeAndResetButton falls back to an
	/// empty button text.
	/// </summary>
	string? _discardButtonTitle;
	string? _resetButtonTitle;
	/// <summary>
	/// Localized tab titles; UpdateIsShowingEv copies either the fuel/brand pair or the
	/// charging/connector pair into the two tab labels.
	/// </summary>
	string? _localizedFuelOption;
	string? _localizedBrandOption;
	string? _localizedChargingOption;
	string? _localizedConnectorOption;

	/// <summary>
	/// Set once the header first changes size; together with the completion source, it lets Present
	/// wait until PanelHeader.Height is usable in the height calculation.
	/// </summary>
	bool _panelHeaderIsReady;
	/// <summary>
	/// TranslationY captured when a pan starts; each running update adds the total drag to this
	/// base.
	/// </summary>
	double _panStartTranslationY;
	readonly TaskCompletionSource<bool> _panelHeaderReadyTaskCompletionSource = new TaskCompletionSource<bool>();

    #region INotify Bindable Properties

    /// <summary>
    /// Awaited after the panel has slid off-screen, both in ClosePanel and when discard is pressed
    /// with no active filters.
    /// </summary>
    Func<Task> _actOnRequestPanelDismiss;
	private Func<Task> ActOnRequestPanelDismiss
	{
		get => _actOnRequestPanelDismiss;
		set
		{
			if (Equals(_actOnRequestPanelDismiss, value))
				return;

			_actOnRequestPanelDismiss = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// The three tab handlers compare against this and return early when the tapped tab is already
	/// selected.
	/// </summary>
	MapFilterType _selectedFilterType = MapFilterType.First;
	private MapFilterType SelectedFilterType
	{
		get => _selectedFilterType;
		set
		{
			if (_selectedFilterType == value)
				return;

			_selectedFilterType = value;

			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Collapsed makes the next AnimatePanelHeightAsync slide the panel in from below the screen;
	/// any other state resizes it in place.
	/// </summary>
	enum MapFiltersPanelVisualState
	{
		Collapsed,
		Normal,
		Maximized,
	}

    MapFiltersPanelVisualState _currentVisualState = MapFiltersPanelVisualState.Collapsed;
	private MapFiltersPanelVisualState CurrentVisualState
	{
		get => _currentVisualState;
		set
		{
			if (_currentVisualState == value)
				return;
			_currentVisualState = value;
			OnPropertyChanged();
		}
	}


	/// <summary>
	/// Supplies BadgeNumber; Configure falls back to InternalCalcBadgeNumber when the caller passes
	/// null.
	/// </summary>
	Func<int> _actOnCalcBadgeNumber;
	private Func<int> ActOnCalcBadgeNumber
	{
		get => _actOnCalcBadgeNumber;
		set
		{
			if (Equals(_actOnCalcBadgeNumber, value))
				return;

			_actOnCalcBadgeNumber = value;
			OnPropertyChanged();
		}
	}

	SafeAreaInsetsInfo _safeAreaInsetsInfo;
	private SafeAreaInsetsInfo SafeAreaInsetsInfo
	{
		get => _safeAreaInsetsInfo;
		set
		{
			if (Equals(_safeAreaInsetsInfo, value))
				return;

			_safeAreaInsetsInfo = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Receives the selected ids in the order fuel, brand, distance, charging, connector, as
	/// HandleApply passes them.
	/// </summary>
	Func<List<string>, List<string>, List<string>, List<string>, List<string>, Task> _actOnFiltersApply;
	private Func<List<string>, List<string>, List<string>, List<string>, List<string>, Task> ActOnFiltersApply
	{
		get => _actOnFiltersApply;
		set
		{
			if (Equals(_actOnFiltersApply, value))
				return;

			_actOnFiltersApply = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Target height computed by GetAndSetPanelHeightForFilterType, already clamped to
	/// MaxPanelHeight.
	/// </summary>
	double _currentPanelHeight;
	private double CurrentPanelHeight
	{
		get => _currentPanelHeight;
		set
		{
			if (_currentPanelHeight == value)
				return;

			_currentPanelHeight = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Zero makes the discard button close the panel; a positive value makes it reset filters
	/// instead.
	/// </summary>
	int _badgeNumber;
	public int BadgeNumber
	{
		get => _badgeNumber;
		set
		{
			if (_badgeNumber == value)
				return;

			_badgeNumber = value;

			OnPropertyChanged();
		}
	}

	/// <summary>
	/// The setter also raises the change for FuelFiltersCount, because that count is derived from
	/// this content; the other four content properties follow the same pattern.
	/// </summary>
	GridFiltersPanelContent _fuelFiltersPanelContent;
	private GridFiltersPanelContent FuelFiltersPanelContent
	{
		get => _fuelFiltersPanelContent;
		set
		{
			if (Equals(_fuelFiltersPanelContent, value))
				return;

			_fuelFiltersPanelContent = value;
			OnPropertyChanged(nameof(FuelFiltersCount));
			OnPropertyChanged(nameof(FuelFiltersPanelContent));

		}
	}

	GridFiltersPanelContent _chargingFiltersPanelContent;
	private GridFiltersPanelContent ChargingFiltersPanelContent
	{
		get => _chargingFiltersPanelContent;
		set
		{
			if (Equals(_chargingFiltersPanelContent, value))
				return;

			_chargingFiltersPanelContent = value;
			OnPropertyChanged(nameof(ChargingFiltersCount));
			OnPropertyChanged(nameof(ChargingFiltersPanelContent));

		}
	}

	GridFiltersPanelContent _brandFiltersPanelContent;
	private GridFiltersPanelContent BrandFiltersPanelContent
	{
		get => _brandFiltersPanelContent;
		set
		{
			if (Equals(_brandFiltersPanelContent, value))
				return;

			_brandFiltersPanelContent = value;
			OnPropertyChanged(nameof(BrandFiltersCount));
			OnPropertyChanged(nameof(BrandFiltersPanelContent));

		}
	}

	GridFiltersPanelContent _connectorFiltersPanelContent;
	private GridFiltersPanelContent ConnectorFiltersPanelContent
	{
		get => _connectorFiltersPanelContent;
		set
		{
			if (Equals(_connectorFiltersPanelContent, value))
				return;

			_connectorFiltersPanelContent = value;
			OnPropertyChanged(nameof(ConnectorFiltersCount));
			OnPropertyChanged(nameof(ConnectorFiltersPanelContent));

		}
	}

	RowFiltersPanelContent _distanceFiltersPanelContent;
	private RowFiltersPanelContent DistanceFiltersPanelContent
	{
		get => _distanceFiltersPanelContent;
		set
		{
			if (Equals(_distanceFiltersPanelContent, value))
				return;

			_distanceFiltersPanelContent = value;
			OnPropertyChanged(nameof(DistanceFiltersCount));
			OnPropertyChanged(nameof(DistanceFiltersPanelContent));
		}
	}

    bool _isShowingEv = false;
	private bool IsShowingEv
	{
		get => _isShowingEv;
		set
		{
            if (_isShowingEv == value)
                return;

            _isShowingEv = value;
			OnPropertyChanged();
		}
	}



	/// <summary>
	/// Each count is zero when its content is null.
	/// </summary>
	internal int FuelFiltersCount => FuelFiltersPanelContent?.SelectedFiltersIds.Count ?? 0;


	internal int ChargingFiltersCount => ChargingFiltersPanelContent?.SelectedFiltersIds.Count ?? 0;


	internal int BrandFiltersCount => BrandFiltersPanelContent?.SelectedFiltersIds.Count ?? 0;


	internal int ConnectorFiltersCount => ConnectorFiltersPanelContent?.SelectedFiltersIds.Count ?? 0;


	internal int DistanceFiltersCount => DistanceFiltersPanelContent?.SelectedFiltersIds.Count ?? 0;

    #endregion

    #region Initialization Members
    /// <summary>
    /// Consulted by HandleDiscardOrReset: a mandatory filter keeps its selection when the user
    /// resets.
    /// </summary>
    bool _fuelFilterIsMandatory = false;
    bool _brandFilterIsMandatory = false;

    bool _chargingFilterIsMandatory = false;
    bool _connectorFilterIsMandatory = false;
    
    bool _distanceFilterIsMandatory = false;

    public MapFiltersPanel()
	{
		// Must be set before InitializeComponent so bindings created from the markup resolve
		// against this instance.
		BindingContext = this; // The root Panel uses itself as a BindingContext

		// Must precede LoadFiltersPanelContents, which adds children to the FiltersContainer
		// element built here.
		InitializeComponent();

        // Contents have to exist before loading, since LoadFiltersPanelContents adds them to the
        // container; IsShowingEv is still false here, so the fuel and brand pair is loaded first.
        CreateFiltersPanelContents();
        LoadFiltersPanelContents();
    }

	/// <summary>
	/// Stores each mandatory flag in its field and also pushes it into the matching content,
	/// overriding the MandatorySelection = true given to distance at creation. Here distance
	/// defaults to mandatory while the other four default to optional.
	/// </summary>
	public void Configure(
		Func<Task> actOnRequestPanelDismiss,
		Func<List<string>, List<string>, List<string>, List<string>, List<string>, Task> handleRequestMapFiltersApply,
		SafeAreaInsetsInfo safeAreaInsetsInfo, Func<int> actOnCalcBadgeNumber, bool fuelFilterIsMandatory = false, bool brandFilterIsMandatory = false, bool distanceFilterIsMandatory = true, bool chargingFilterIsMandatory = false, bool connectorFilterIsMandatory = false)
	{
        _fuelFilterIsMandatory = fuelFilterIsMandatory;
		_brandFilterIsMandatory = brandFilterIsMandatory;
		_distanceFilterIsMandatory = distanceFilterIsMandatory;
		
		_chargingFilterIsMandatory = chargingFilterIsMandatory;
		_connectorFilterIsMandatory = connectorFilterIsMandatory;

        if(FuelFiltersPanelContent != null)
			FuelFiltersPanelContent.MandatorySelection = fuelFilterIsMandatory;

		if(ChargingFiltersPanelContent != null)
			ChargingFiltersPanelContent.MandatorySelection = chargingFilterIsMandatory;


		if(BrandFiltersPanelContent != null)
			BrandFiltersPanelContent.MandatorySelection = brandFilterIsMandatory;

        if (ConnectorFiltersPanelContent != null)
            ConnectorFiltersPanelContent.MandatorySelection = connectorFilterIsMandatory;

		if(DistanceFiltersPanelContent != null)
			DistanceFiltersPanelContent.MandatorySelection = distanceFilterIsMandatory;

        ActOnRequestPanelDismiss = actOnRequestPanelDismiss;
		ActOnFiltersApply = handleRequestMapFiltersApply;
		SafeAreaInsetsInfo = safeAreaInsetsInfo;
		// A null calculator falls back to counting the active pair's selections.
		ActOnCalcBadgeNumber = actOnCalcBadgeNumber ?? InternalCalcBadgeNumber;
    }

    /// <summary>
    /// Converts each source into AbstractFilterType lists and hands them to the contents. The four
    /// grids receive UpdateBadgeAndResetButton as both callbacks, so any selection change there
    /// refreshes the badge; distance gets no callbacks, and the badge does not count it. The panel
    /// is then reset to Collapsed on the first tab before the EV mode and selection are applied.
    /// </summary>
    public void Initialize(
		IEnumerable<DisplayFuelType> fuelTypes,
		IEnumerable<DisplayFuelBrand> fuelBrands,
		IEnumerable<DisplayChargingType> chargingTypes,
		IEnumerable<DisplayConnectorType> connectorTypes,
		IEnumerable<SearchRadius> searchRadii,
		SearchFilterConfiguration configuration)
    {
        List<AbstractFilterType>? fuelTypesAsFilters = [.. fuelTypes.Select(x => AbstractFilterType.FromDisplayFuelType(x))];
		List<AbstractFilterType>? chargingFilters = [.. chargingTypes.Select(x => AbstractFilterType.FromDisplayChargingType(x))];
        List<AbstractFilterType>? fuelBrandsAsFilters = [.. fuelBrands.Select(x => AbstractFilterType.FromDisplayFuelBrand(x))];
        List<AbstractFilterType>? connectorTypesAsFilters = [.. connectorTypes.Select(x => AbstractFilterType.FromDisplayConnectorType(x))];



        List<AbstractFilterType>? searchRadiiAsFilters = [.. searchRadii.Select(x => AbstractFilterType.FromSearchRadius(x))];

        FuelFiltersPanelContent?.Configure(fuelTypesAsFilters, UpdateBadgeAndResetButton, UpdateBadgeAndResetButton);
		ChargingFiltersPanelContent?.Configure(chargingFilters, UpdateBadgeAndResetButton, UpdateBadgeAndResetButton);
        
		BrandFiltersPanelContent?.Configure(fuelBrandsAsFilters, UpdateBadgeAndResetButton, UpdateBadgeAndResetButton);

		ConnectorFiltersPanelContent?.Configure(connectorTypesAsFilters, UpdateBadgeAndResetButton, UpdateBadgeAndResetButton);

        DistanceFiltersPanelContent?.Configure(searchRadiiAsFilters);

        // Resetting to Collapsed makes the next Present slide in from off-screen rather than
        // resize in place.
        CurrentVisualState = MapFiltersPanelVisualState.Collapsed;
		SelectTab(MapFilterType.First);

		// A null configuration means non-EV mode and leaves the current selections untouched.
		UpdateIsShowingEv(configuration is not null && configuration.IsEvSearch, configuration);
    }

	/// <summary>
	/// Guards Update, which dereferences the configuration without checking it.
	/// </summary>
	void SetSelectedFilters(SearchFilterConfiguration configuration) 
	{
		if (configuration is null)
			return;

		Update(configuration);
	}

	/// <summary>
	/// Order matters: tab titles first, then the container swap, then restoring the selections,
	/// then the badge, which counts selections of the pair just made active.
	/// </summary>
	public void UpdateIsShowingEv(bool isShowingEv, SearchFilterConfiguration configuration)
	{
        IsShowingEv = isShowingEv;
        
		// Titles come from the localization fields and stay empty if CommonLocalization has not
		// run yet.
		if (IsShowingEv)
		{
			FirstOptionTitle.Text = _localizedChargingOption ?? string.Empty;
            SecondOptionTitle.Text = _localizedConnectorOption ?? string.Empty;
        }
		else
		{
			FirstOptionTitle.Text = _localizedFuelOption ?? string.Empty;
            SecondOptionTitle.Text = _localizedBrandOption ?? string.Empty;
		}

        LoadFiltersPanelContents();
		SetSelectedFilters(configuration);

        UpdateBadgeAndResetButton();
    }

	/// <summary>
	/// Null id arrays become empty lists, clearing those contents. Distance always receives a
	/// one-element list, for example [""] when SearchRadiusId is null.
	/// </summary>
	public void Update(SearchFilterConfiguration  configuration)
	{
		ChargingFiltersPanelContent?.SetSelectedFiltersByIds((configuration.ChargingTypeIds ?? Array.Empty<string>()).ToList());
        ConnectorFiltersPanelContent?.SetSelectedFiltersByIds((configuration.ConnectorTypeIds ?? Array.Empty<string>()).ToList());
        FuelFiltersPanelContent?.SetSelectedFiltersByIds((configuration.FuelTypeIds ?? Array.Empty<string>()).ToList());
		BrandFiltersPanelContent?.SetSelectedFiltersByIds((configuration.FuelBrandIds ?? Array.Empty<string>()).ToList());
        DistanceFiltersPanelContent?.SetSelectedFiltersByIds(
            [
                configuration.SearchRadiusId ?? string.Empty
            ]);
    }

	/// <summary>
	/// Example: one fuel and two brands selected gives 3, so the badge shows and the button reads
	/// as reset; with 0 the badge hides and the button reads as discard.
	/// </summary>
	public void UpdateBadgeAndResetButton()
	{
		BadgeNumber = ActOnCalcBadgeNumber?.Invoke() ?? 0;
		BadgeContainer.IsVisible = BadgeNumber > 0;
		DiscardButton.Text = BadgeNumber > 0 ? (_resetButtonTitle ?? string.Empty) : (_discardButtonTitle ?? string.Empty);
    }

	#endregion


	/// <summary>
	/// When the header has no height yet, subscribes to its SizeChanged event and waits for the
	/// completion source, so the height sum below includes a real header height.
	/// </summary>
	public async Task Present()
    {
		if (!_panelHeaderIsReady && PanelHeader.Height <= 0)
		{
			PanelHeader.SizeChanged += OnPanelHeaderSizeChanged;
			await _panelHeaderReadyTaskCompletionSource.Task;
		}

        GetAndSetPanelHeightForFilterType(SelectedFilterType);
        await AnimatePanelHeightAsync(CurrentPanelHeight);
	}

	#region Event Handling

	/// <summary>
	/// Drag handler that lets the user pull the panel down and dismiss it.
	/// </summary>
	async void OnPanUpdated(object sender, PanUpdatedEventArgs panInfo)
	{
		if (sender is not Frame panel)
			return;

		switch (panInfo.StatusType)
		{
			case GestureStatus.Started:
				_panStartTranslationY = panel.TranslationY;
				break;

			case GestureStatus.Running:
				// TranslationY is kept between 0 and the panel height. Example: start at 0, drag
				// 150 down gives 150; drag 30 up gives 0.
				var newY = _panStartTranslationY + panInfo.TotalY;
				if (newY <= 0)
				{
					panel.TranslationY = 0;
				}
				else if (newY <= panel.Height)
				{
					panel.TranslationY = newY;
				}
				else
				{
					panel.TranslationY = panel.Height;
				}
				break;

			case GestureStatus.Completed:
				// Threshold of 100: releasing at 150 closes the panel, while releasing at 80 snaps
				// it back to 0 over 200 ms.
				if (panel.TranslationY > 100)
				{
					await ClosePanel();
				}
				else
				{
					await panel.TranslateTo(0, 0, 200);
				}
				break;

			case GestureStatus.Canceled:
				await panel.TranslateTo(0, 0, 200); // Revertir al estado original si se cancela
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Slides 100 past the panel's own height so it is fully hidden, then notifies the owner, then
	/// marks it Collapsed so the next presentation slides in again.
	/// </summary>
	async Task ClosePanel()
	{
		await this.TranslateTo(0, this.Height + 100, 200);
		
		if(ActOnRequestPanelDismiss != null) 
			await ActOnRequestPanelDismiss();

		CurrentVisualState = MapFiltersPanelVisualState.Collapsed;
	}

	void OnPanelHeaderSizeChanged(object sender, EventArgs e)
	{
		// Unsubscribing before SetResult limits completion to the first size change, since a
		// second SetResult on the same source would throw.
		PanelHeader.SizeChanged -= OnPanelHeaderSizeChanged;
		_panelHeaderReadyTaskCompletionSource.SetResult(true);
		_panelHeaderIsReady = true;
	}
	#endregion

	#region Private/Internal functions
	/// <summary>
	/// All contents start hidden until SelectTab reveals one; only brand allows multiple
	/// selections, and distance is mandatory unless Configure changes it.
	/// </summary>
	private void CreateFiltersPanelContents()
	{
        FuelFiltersPanelContent = new GridFiltersPanelContent()
        {
            IsVisible = false,
            MultiSelection = false,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };

        ChargingFiltersPanelContent = new GridFiltersPanelContent()
        {
            IsVisible = false,
            MultiSelection = false,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };

        BrandFiltersPanelContent = new GridFiltersPanelContent() 
        {
            IsVisible = false,
            MultiSelection = true,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };

        ConnectorFiltersPanelContent = new GridFiltersPanelContent()
        {
            IsVisible = false,
            MultiSelection = false,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };

        DistanceFiltersPanelContent = new RowFiltersPanelContent() { IsVisible = false, MultiSelection = false, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, MandatorySelection = true };
    }

	/// <summary>
	/// Safe to call repeatedly because every add and remove is guarded by Contains. It removes the
	/// inactive pair, adds the active pair, and keeps distance in every mode.
	/// </summary>
	private void LoadFiltersPanelContents()
	{
        if (IsShowingEv)
        {
            if (FiltersContainer.Children.Contains(FuelFiltersPanelContent))
                FiltersContainer.Children.Remove(FuelFiltersPanelContent);

            if (FiltersContainer.Children.Contains(BrandFiltersPanelContent))
                FiltersContainer.Children.Remove(BrandFiltersPanelContent);


            if (!FiltersContainer.Children.Contains(ChargingFiltersPanelContent))
                FiltersContainer.Children.Add(ChargingFiltersPanelContent);

            if (!FiltersContainer.Children.Contains(ConnectorFiltersPanelContent))
                FiltersContainer.Children.Add(ConnectorFiltersPanelContent);
        }
		else 
		{
            if (FiltersContainer.Children.Contains(ChargingFiltersPanelContent))
                FiltersContainer.Children.Remove(ChargingFiltersPanelContent);

            if (FiltersContainer.Children.Contains(ConnectorFiltersPanelContent))
                FiltersContainer.Children.Remove(ConnectorFiltersPanelContent);


            if (!FiltersContainer.Children.Contains(FuelFiltersPanelContent))
                FiltersContainer.Children.Add(FuelFiltersPanelContent);

            if (!FiltersContainer.Children.Contains(BrandFiltersPanelContent))
                FiltersContainer.Children.Add(BrandFiltersPanelContent); 
        }


        if (!FiltersContainer.Children.Contains(DistanceFiltersPanelContent))
            FiltersContainer.Children.Add(DistanceFiltersPanelContent);
    }

	/// <summary>
	/// Sums the selection counts of the active pair only, leaving distance out. It returns 0 when
	/// either content of that pair is null.
	/// </summary>
	int InternalCalcBadgeNumber()
	{
		if (IsShowingEv)
		{
			if (ChargingFiltersPanelContent is not null && ConnectorFiltersPanelContent is not null)
				return ChargingFiltersPanelContent.SelectedFiltersIds.Count + ConnectorFiltersPanelContent.SelectedFiltersIds.Count;
			else
				return 0;

		}
		else
		{
			if (FuelFiltersPanelContent is not null && BrandFiltersPanelContent is not null)
				return FuelFiltersPanelContent.SelectedFiltersIds.Count + BrandFiltersPanelContent.SelectedFiltersIds.Count;
			else
				return 0;
		}
	}
	#endregion

	#region GUI Event Handling
	/// <summary>
	/// Shows the indicator and content for the chosen tab. Fuel and charging both follow First, and
	/// brand and connector both follow Second, but only the active pair is in the container. The
	/// four visibility updates inside the block run only when FuelFiltersPanelContent is not null.
	/// </summary>
	void SelectTab(MapFilterType filterType)
	{
		SelectedFilterType = filterType;
        FirstOptionSelectionIndicator.IsVisible = filterType == MapFilterType.First;
        SecondOptionSelectionIndicator.IsVisible = filterType == MapFilterType.Second;
        DistanceOptionSelectionIndicator.IsVisible = filterType == MapFilterType.Distance;

        if (FuelFiltersPanelContent is not null)
		{
			FuelFiltersPanelContent.IsVisible = filterType == MapFilterType.First;

			if(BrandFiltersPanelContent is not null)
				BrandFiltersPanelContent.IsVisible = filterType == MapFilterType.Second;

            if (ChargingFiltersPanelContent is not null)
                ChargingFiltersPanelContent.IsVisible = filterType == MapFilterType.First;

            if (ConnectorFiltersPanelContent is not null)
                ConnectorFiltersPanelContent.IsVisible = filterType == MapFilterType.Second;

            if (DistanceFiltersPanelContent is not null)
				DistanceFiltersPanelContent.IsVisible = filterType == MapFilterType.Distance;

			// Fuel visibility equals filterType == First in either mode, so the first title gets
			// the active style exactly when the first tab is chosen; the other two titles follow
			// the same rule.
			FirstOptionTitle.Style = FuelFiltersPanelContent.IsVisible ? ResourceExtensions.GetResource<Style>("MontTitle1") : ResourceExtensions.GetResource<Style>("MontTitle3");
        }

		SecondOptionTitle.Style = BrandFiltersPanelContent is not null && BrandFiltersPanelContent.IsVisible ? ResourceExtensions.GetResource<Style>("MontTitle1") : ResourceExtensions.GetResource<Style>("MontTitle3");
		DistanceOptionTitle.Style = DistanceFiltersPanelContent is not null && DistanceFiltersPanelContent.IsVisible ? ResourceExtensions.GetResource<Style>("MontTitle1") : ResourceExtensions.GetResource<Style>("MontTitle3");
	}

	/// <summary>
	/// Select first, so the height is computed for the new tab, then animate to that height.
	/// </summary>
	async Task SelectTabAndPresentAsync(MapFilterType filterType)
	{
		SelectTab(filterType);
        GetAndSetPanelHeightForFilterType(filterType);
        await AnimatePanelHeightAsync(CurrentPanelHeight);
    }

	/// <summary>
	/// Chooses the content for the tab and mode, then adds the header height and clamps. When no
	/// content matches or it is null, CurrentPanelHeight keeps its previous value.
	/// </summary>
	void GetAndSetPanelHeightForFilterType(MapFilterType filterType)
	{
        FiltersPanelContent? selectedPanelContent = filterType switch
        {
            MapFilterType.First => IsShowingEv ? ChargingFiltersPanelContent : FuelFiltersPanelContent,
            MapFilterType.Second => IsShowingEv ? ConnectorFiltersPanelContent : BrandFiltersPanelContent,
            MapFilterType.Distance => DistanceFiltersPanelContent,
            _ => null
        };

        
        if(selectedPanelContent is null) 
			return;

		var calcHeight = selectedPanelContent.ExpectedHeight;
		var expectedHeight = PanelHeader.Height + calcHeight;
        CurrentPanelHeight = expectedHeight > MaxPanelHeight ? MaxPanelHeight : expectedHeight;
	}

	/// <summary>
	/// From Collapsed, moves the panel below the screen by its height plus the bottom safe-area
	/// inset, waits 100 ms, then slides it to 0 over 250 ms. Otherwise it lays the panel out
	/// anchored to the parent's bottom edge.
	/// </summary>
	async Task AnimatePanelHeightAsync(double finalHeight)
	{
		if (CurrentVisualState == MapFiltersPanelVisualState.Collapsed)
		{
            CurrentVisualState = MapFiltersPanelVisualState.Normal;
            HeightRequest = finalHeight;

			if (SafeAreaInsetsInfo is not null) 
			{
				var offScreenTranslationY = (finalHeight + SafeAreaInsetsInfo.GetSafeAreaInsetsInfo().Bottom);
				TranslationY = offScreenTranslationY;
			}
			await Task.Delay(100);
			await this.TranslateTo(0, 0, 250);
		}
		else
		{
			// Requires a VisualElement parent. Example: a parent height of 800 and a final height
			// of 300 put the top at 500.
			var newY = ((VisualElement)Parent).Height - finalHeight;

			HeightRequest = finalHeight;
            await this.LayoutTo(new Rect(X, newY, Width, finalHeight), 250);
        }
	}
	#endregion

	#region UI/Dependency Event Handling
	/// <summary>
	/// Tapping the current tab does nothing, which avoids a redundant resize animation.
	/// </summary>
	async void HandleShowFirstOption(object sender, EventArgs e)
	{
		if (SelectedFilterType == MapFilterType.First)
			return;

		await SelectTabAndPresentAsync(MapFilterType.First);
	}

	async void HandleShowSecondOption(object sender, EventArgs e)
	{
		if (SelectedFilterType == MapFilterType.Second)
			return;

		await SelectTabAndPresentAsync(MapFilterType.Second);
	}

	async void HandleShowDistanceOption(object sender, EventArgs e)
	{
		if (SelectedFilterType == MapFilterType.Distance)
			return;

		await SelectTabAndPresentAsync(MapFilterType.Distance);
	}

	/// <summary>
	/// With no active filters, this behaves like closing the panel. Otherwise it clears every
	/// non-mandatory filter of the active pair and distance, then refreshes the badge while the
	/// panel stays open.
	/// </summary>
	async void HandleDiscardOrReset(object sender, EventArgs e)
	{
		if (BadgeNumber == 0)
		{
            await this.TranslateTo(0, this.Height + 100, 200);

            if (ActOnRequestPanelDismiss != null)
                await ActOnRequestPanelDismiss();
            
            CurrentVisualState = MapFiltersPanelVisualState.Collapsed;
			return;
        }

			if (IsShowingEv)
			{
                if (!_chargingFilterIsMandatory)
				    ChargingFiltersPanelContent?.ResetFilters();

				if (!_connectorFilterIsMandatory)
                    ConnectorFiltersPanelContent?.ResetFilters();
            }
			else
            {
                if (!_fuelFilterIsMandatory)
                    FuelFiltersPanelContent?.ResetFilters();

                if (!_brandFilterIsMandatory)
                    BrandFiltersPanelContent?.ResetFilters();
            }


			if (!_distanceFilterIsMandatory)
                DistanceFiltersPanelContent?.ResetFilters();

            UpdateBadgeAndResetButton();

	}

	/// <summary>
	/// Slides the panel off first, then passes all five lists to the callback, including the
	/// inactive pair's selections. A null content yields an empty list, and the panel ends
	/// Collapsed.
	/// </summary>
	async void HandleApply(object sender, EventArgs e)
	{
		await this.TranslateTo(0, this.Height + 100, 200);

		var selectedFuels = FuelFiltersPanelContent == null ? new List<string>() : FuelFiltersPanelContent.SelectedFiltersIds;
		var selectedBrands = BrandFiltersPanelContent == null ? new List<string>() : BrandFiltersPanelContent.SelectedFiltersIds;
		var selectedDistances = DistanceFiltersPanelContent == null ? new List<string>() : DistanceFiltersPanelContent.SelectedFiltersIds;

		var selectedCharging = ChargingFiltersPanelContent == null ? new List<string>(): ChargingFiltersPanelContent.SelectedFiltersIds;
		var selectedConnectors = ConnectorFiltersPanelContent == null ? new List<string>() : ConnectorFiltersPanelContent.SelectedFiltersIds;



		if (ActOnFiltersApply is not null) 
			await ActOnFiltersApply(selectedFuels, selectedBrands, selectedDistances, selectedCharging, selectedConnectors);
		
		CurrentVisualState = MapFiltersPanelVisualState.Collapsed;
    }
    #endregion
    #region Localization
    /// <summary>
    /// Shares the common texts and differs from the itinerary variant only in the distance tab
    /// title.
    /// </summary>
    public void ApplyLocalization(NGettext.ICatalog catalog)
    {
        CommonLocalization(catalog);
        DistanceOptionTitle.Text = catalog.GetString("Distanza");
    }

    internal void ApplyItineraryLocalization(NGettext.ICatalog catalog)
    {
        CommonLocalization(catalog);
        DistanceOptionTitle.Text = catalog.GetString("Raggio");
    }

    /// <summary>
    /// The option titles are only stored here; they reach the tab labels at the next
    /// UpdateIsShowingEv, and the discard/reset title at the next UpdateBadgeAndResetButton.
    /// Localization therefore has to run before Initialize for these texts to appear. The button
    /// texts are upper-cased.
    /// </summary>
    private void CommonLocalization(NGettext.ICatalog catalog)
    {
        Title.Text = catalog.GetString("Filtri");
        ApplyButton.Text = catalog.GetString("Applica").ToUpper();

        _localizedFuelOption = catalog.GetString("Carburante");
		_localizedBrandOption = catalog.GetString("Brand");

        _localizedChargingOption = catalog.GetString("Ricarica");
        _localizedConnectorOption = catalog.GetString("Presa");


        _discardButtonTitle = catalog.GetString("Annulla").ToUpper();
		_resetButtonTitle = catalog.GetString("Azzera Filtri").ToUpper();
    }
    #endregion
}
