/*
 * Draws a switch made of a track and a round knob inside an AbsoluteLayout. A three-state IsOn
 * value picks one color from each on/off pair and slides the knob sideways. The color properties
 * always store their values but repaint only when they match the current state, and the IsOn
 * callback repaints all three parts before it starts the knob animation. The size settings all
 * lead to AdaptMetrics, which rewrites both layout bounds and both corner radii. A tap toggles
 * IsOn while a private flag is set, which lets the animation skip the delay kept for a first value
 * set from code, and then raises StateChanged.
 */
using System.Diagnostics.CodeAnalysis;

namespace MelteZo.Ux
{
    /// <summary>
    /// Represents a Material Design iOS-like Switch
    /// </summary>
    public partial class MaterialSwitch
    {
        #region Fields

        /// <summary>
        /// Backing bindable property for: TrackOnColor.
        /// </summary>
        public static readonly BindableProperty TrackOnColorProperty =
            BindableProperty.Create(
                nameof(TrackOnColor),
                typeof(Color),
                typeof(MaterialSwitch),
                Color.FromArgb("#E6E6E6"),
                propertyChanged: (bindable, _, newVal) =>
                {
                    // The new color is always stored, but the visible track changes here only
                    // while the switch is on. When the switch is off, the IsOn callback reads this
                    // property later, when the state flips. A null IsOn counts as off through
                    // GetValueOrDefault.
                    var control = (MaterialSwitch)bindable;
                    var color = (Color)newVal;

                    if (control.IsOn.GetValueOrDefault())
                    {
                        control.Track.BackgroundColor = color;
                    }
                });

        /// <summary>
        /// Backing bindable property for: TrackOffColor.
        /// </summary>
        public static readonly BindableProperty TrackOffColorProperty =
            BindableProperty.Create(
                nameof(TrackOffColor),
                typeof(Color),
                typeof(MaterialSwitch),
                Color.FromArgb("#E6E6E6"),
                propertyChanged: (bindable, _, newVal) =>
                {
                    // This is the reverse of the on-color case: the color is painted now only
                    // while IsOn is false or still null. Otherwise it is picked up by the next
                    // change to false.
                    var control = (MaterialSwitch)bindable;
                    var color = (Color)newVal;

                    if (!control.IsOn.GetValueOrDefault())
                    {
                        control.Track.BackgroundColor = color;
                    }
                });

        /// <summary>
        /// Backing bindable property for: KnobOnColor.
        /// </summary>
        public static readonly BindableProperty KnobOnColorProperty =
            BindableProperty.Create(
                nameof(KnobOnColor),
                typeof(Color),
                typeof(MaterialSwitch),
                Color.FromArgb("#3FA8F4"),
                propertyChanged: (bindable, _, newVal) =>
                {
                    var control = (MaterialSwitch)bindable;
                    var color = (Color)newVal;

                    // The knob fill follows the same rule as the track: it is repainted now only
                    // when the stored color belongs to the current state.
                    if (control.IsOn.GetValueOrDefault())
                    {
                        control.Knob.BackgroundColor = color;
                    }
                });

        /// <summary>
        /// Backing bindable property for: KnobOffColor.
        /// </summary>
        public static readonly BindableProperty KnobOffColorProperty =
            BindableProperty.Create(
                nameof(KnobOffColor),
                typeof(Color),
                typeof(MaterialSwitch),
                Colors.White,
                propertyChanged: (bindable, _, newVal) =>
                {
                    var control = (MaterialSwitch)bindable;
                    var color = (Color)newVal;

                    if (!control.IsOn.GetValueOrDefault())
                    {
                        control.Knob.BackgroundColor = color;
                    }
                });

        /// <summary>
        /// Backing bindable property for: KnobBorderOnColor.
        /// </summary>
        public static readonly BindableProperty KnobBorderOnColorProperty =
            BindableProperty.Create(
                nameof(KnobBorderOnColor),
                typeof(Color),
                typeof(MaterialSwitch),
                Color.FromArgb("#F8F8F8"),
                propertyChanged: (bindable, _, newVal) =>
                {
                    var control = (MaterialSwitch)bindable;
                    var color = (Color)newVal;

                    // Border colors follow the same rule as the fill colors. They are always
                    // stored and painted only when they match the current state.
                    if (control.IsOn.GetValueOrDefault())
                    {
                        control.Knob.BorderColor = color;
                    }
                });

        /// <summary>
        /// Backing bindable property for: KnobBorderOffColor.
        /// </summary>
        public static readonly BindableProperty KnobBorderOffColorProperty =
            BindableProperty.Create(
                nameof(KnobBorderOffColor),
                typeof(Color),
                typeof(MaterialSwitch),
                Color.FromArgb("#F8F8F8"),
                propertyChanged: (bindable, _, newVal) =>
                {
                    var control = (MaterialSwitch)bindable;
                    var color = (Color)newVal;

                    if (!control.IsOn.GetValueOrDefault())
                    {
                        control.Knob.BorderColor = color;
                    }
                });

        /// <summary>
        /// Backing bindable property for: IsOn.
        /// </summary>
        public static readonly BindableProperty IsOnProperty =
            BindableProperty.Create(
                nameof(IsOn),
                typeof(bool?),
                typeof(MaterialSwitch),
                null,
                propertyChanged: async (bindable, oldVal, newVal) =>
                {
                    // The callback is async, so its caller does not wait for it. The colors below
                    // change at once, while AnimateKnob runs in step with this call up to its
                    // first await and finishes later.
                    var control = (MaterialSwitch)bindable;
                    var isOn = (bool?)newVal;
                    var wasOn = (bool?)oldVal;

                    // Every non-null value repaints the knob border, the knob fill and the track
                    // from the matching color pair, and then animates.
                    if (isOn != null)
                    {
                        control.Knob.BorderColor = isOn.Value
                            ? control.KnobBorderOnColor
                            : control.KnobBorderOffColor;

                        control.Knob.BackgroundColor = isOn.Value
                            ? control.KnobOnColor
                            : control.KnobOffColor;

                        control.Track.BackgroundColor = isOn.Value
                            ? control.TrackOnColor
                            : control.TrackOffColor;

                        // wasOn is passed so that AnimateKnob can tell a first assignment from
                        // null, which gets a delayed start, from an ordinary toggle.
                        await control.AnimateKnob(wasOn, isOn);
                    }
                    else
                    {
                        // Writing the old value back fires this callback again with that value as
                        // the new one. The colors are reapplied and the knob is animated to the
                        // place that state already holds.
                        control.IsOn = wasOn; // prevents isOn to be toggled to null
                    }
                });

        /// <summary>
        /// Backing bindable property for: TrackRadius.
        /// </summary>
        public static readonly BindableProperty TrackRadiusProperty =
            BindableProperty.Create(
                nameof(TrackRadius),
                typeof(double),
                typeof(MaterialSwitch),
                6d,
                propertyChanged: (bindable, _, newVal) =>
                {
                    ((MaterialSwitch)bindable).Track.CornerRadius = (double)newVal;
                });

        /// <summary>
        /// Backing bindable property for: TrackHeight.
        /// </summary>
        public static readonly BindableProperty TrackHeightProperty =
            BindableProperty.Create(
                nameof(TrackHeight),
                typeof(double),
                typeof(MaterialSwitch),
                14d,
                propertyChanged: (bindable, _, _) =>
                {
                    ((MaterialSwitch)bindable).AdaptMetrics();
                });

        /// <summary>
        /// Backing bindable property for: KnobSize.
        /// </summary>
        public static readonly BindableProperty KnobSizeProperty =
            BindableProperty.Create(
                nameof(KnobSize),
                typeof(double),
                typeof(MaterialSwitch),
                20d,
                propertyChanged: (bindable, _, _) =>
                {
                    ((MaterialSwitch)bindable).AdaptMetrics();
                });

        /// <summary>
        /// Backing bindable property for: UseSameHeight.
        /// </summary>
        public static readonly BindableProperty UseSameHeightProperty =
            BindableProperty.Create(
                nameof(UseSameHeight),
                typeof(bool),
                typeof(MaterialSwitch),
                false,
                propertyChanged: (bindable, _, _) =>
                {
                    ((MaterialSwitch)bindable).AdaptMetrics();
                });

        #endregion

        private const bool IsOnNullableReferenceDefaultValue = false;

        #region Private properties

        /// <summary>
        /// True while the state is being changed by a tap on the switch itself.
        /// </summary>
        private bool IsSelfInteraction
        {
            get => isSelfInteraction;
            set
            {
                // A write of the current value is ignored, so OnPropertyChanged is raised only on
                // a real change.
                if (isSelfInteraction == value)
                {
                    return;
                }

                isSelfInteraction = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read by AnimateKnob's delay check. It is true only between the two assignments in
        /// HandleMaterialSwitchTapped.
        /// </summary>
        private bool isSelfInteraction;

        #endregion

        #region Public properties

        /// <summary>
        /// Track color for On state.
        /// </summary>
        public Color TrackOnColor
        {
            get => (Color)GetValue(TrackOnColorProperty);
            set
            {
                // An equal color skips SetValue, so the bindable callback is not re-entered and no
                // change notification is raised.
                if (Equals(TrackOnColor, value))
                {
                    return;
                }

                SetValue(TrackOnColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Track color for Off state.
        /// </summary>
        public Color TrackOffColor
        {
            get => (Color)GetValue(TrackOffColorProperty);
            set
            {
                if (Equals(TrackOffColor, value))
                {
                    return;
                }

                SetValue(TrackOffColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Knob color for On state.
        /// </summary>
        public Color KnobOnColor
        {
            get => (Color)GetValue(KnobOnColorProperty);
            set
            {
                if (Equals(KnobOnColor, value))
                {
                    return;
                }

                SetValue(KnobOnColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Knob color for Off state.
        /// </summary>
        public Color KnobOffColor
        {
            get => (Color)GetValue(KnobOffColorProperty);
            set
            {
                if (Equals(KnobOffColor, value))
                {
                    return;
                }

                SetValue(KnobOffColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Knob border color for On state.
        /// </summary>
        public Color KnobBorderOnColor
        {
            get => (Color)GetValue(KnobBorderOnColorProperty);
            set
            {
                if (Equals(KnobBorderOnColor, value))
                {
                    return;
                }

                SetValue(KnobBorderOnColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Knob border color for Off state.
        /// </summary>
        public Color KnobBorderOffColor
        {
            get => (Color)GetValue(KnobBorderOffColorProperty);
            set
            {
                if (Equals(KnobBorderOffColor, value))
                {
                    return;
                }

                SetValue(KnobBorderOffColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Track height.
        /// </summary>
        public double TrackHeight
        {
            get => (double)GetValue(TrackHeightProperty);
            set
            {
                // This is an exact double comparison: any different value, however small, reaches
                // the bindable callback and rebuilds the layout through AdaptMetrics.
                if (TrackHeight == value)
                {
                    return;
                }

                SetValue(TrackHeightProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Track corner radius.
        /// </summary>
        public double TrackRadius
        {
            get => (double)GetValue(TrackRadiusProperty);
            set
            {
                // A new radius goes straight to Track.CornerRadius. A later change to TrackHeight,
                // KnobSize or UseSameHeight recalculates the radius from the height and replaces
                // this value.
                if (TrackRadius == value)
                {
                    return;
                }

                SetValue(TrackRadiusProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Knob diameter.
        /// </summary>
        public double KnobSize
        {
            get => (double)GetValue(KnobSizeProperty);
            set
            {
                if (KnobSize == value)
                {
                    return;
                }

                SetValue(KnobSizeProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This option is useful when the developer wants to have something very similar to iOs Switch as described in some Flutter docs.
        /// </summary>
        public bool UseSameHeight
        {
            get => (bool)GetValue(UseSameHeightProperty);
            set
            {
                // When true, AdaptMetrics sizes the knob from TrackHeight and ignores KnobSize.
                if (UseSameHeight == value)
                {
                    return;
                }

                SetValue(UseSameHeightProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Determines the on/off state of the switch.
        /// </summary>
        public bool? IsOn
        {
            get => (bool?)GetValue(IsOnProperty);
            set
            {
                // These are nullable comparisons: null equals only null, so a move from null to
                // false passes this check and reaches the IsOn callback.
                if (IsOn == value)
                {
                    return;
                }

                SetValue(IsOnProperty, value);
                OnPropertyChanged();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event handler type.
        /// </summary>
        public event EventHandler<MaterialSwitchStateChangedEventArgs>? StateChanged;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MaterialSwitch"/> class.
        /// </summary>
        public MaterialSwitch()
        {
            // The named Knob and Track elements are used by every following line, so the XAML must
            // be loaded first.
            InitializeComponent();

            // IsOn starts at its null default, so this is normally false. The off colors are
            // applied, and the offset comes from GetAnimationTargetX(false), which returns 0
            // without reading any width.
            var isOn = IsOn.HasValue && IsOn.Value;
            Knob.BorderColor = isOn ? KnobBorderOnColor : KnobBorderOffColor;
            Knob.BackgroundColor = isOn ? KnobOnColor : KnobOffColor;
            Track.BackgroundColor = isOn ? TrackOnColor : TrackOffColor;
            Knob.TranslationX = GetAnimationTargetX(isOn);

            // Set initial bounds
            var trackBounds = AbsoluteLayout.GetLayoutBounds(Track);
            var knobBounds = AbsoluteLayout.GetLayoutBounds(Knob);
            Rect updatedTrackBounds, updatedKnobBounds;
            int knobCornerRadius = 0;

            // This uses the same sizing rule as AdaptMetrics, except that the track corner radius
            // is taken from TrackRadius as it stands instead of being scaled by height.
            if (UseSameHeight)
            {
                updatedTrackBounds = new Rect(trackBounds.X, trackBounds.Y, trackBounds.Width, TrackHeight);
                updatedKnobBounds = new Rect(knobBounds.X, knobBounds.Y, TrackHeight, TrackHeight);
                // With the default height of 14 the knob radius is 7. Convert.ToInt32 rounds
                // halves to even, so a height of 15 gives 7.5 and a radius of 8.
                knobCornerRadius = Convert.ToInt32(TrackHeight / 2);
            }
            else
            {
                updatedTrackBounds = new Rect(trackBounds.X, trackBounds.Y, trackBounds.Width, TrackHeight);
                updatedKnobBounds = new Rect(knobBounds.X, knobBounds.Y, KnobSize, KnobSize);
                // The default KnobSize of 20 gives a radius of 10, half the size, so the knob is
                // drawn as a full circle.
                knobCornerRadius = Convert.ToInt32(KnobSize / 2);
            }

            AbsoluteLayout.SetLayoutBounds(Track, updatedTrackBounds);
            AbsoluteLayout.SetLayoutBounds(Knob, updatedKnobBounds);
            Track.CornerRadius = TrackRadius;
            Knob.CornerRadius = knobCornerRadius;
        }

        #region Private methods

        /// <summary>
        /// Event handler for the tap event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void HandleMaterialSwitchTapped(object sender, EventArgs e)
        {
            // The flag is set before IsOn changes. The IsOn callback reaches AnimateKnob's flag
            // check before any await, so it sees a tap and animates without the delay.
            IsSelfInteraction = true;

            bool? wasOn = IsOn;
            // Null and false both become true, and true becomes false. This goes through the
            // public setter, so the colors change and the animation starts inside this call.
            IsOn = !IsOn.HasValue || !IsOn.Value; // toggle

            // The event arguments are built after the toggle, so they carry the new state.
            // StateChanged is raised only from taps, not when IsOn is set from code or a binding.
            var eventArgs = new MaterialSwitchStateChangedEventArgs(wasOn, IsOn);
            StateChanged?.Invoke(this, eventArgs);

            // The flag is cleared once the synchronous part of the callback has run. A slide still
            // in progress carries on with the flag false, because the flag is only read before
            // AnimateKnob's first await.
            IsSelfInteraction = false;
        }

        /// <summary>
        /// Animates the knob according to the Switch state.
        /// </summary>
        /// <param name="wasOn">Previous state</param>
        /// <param name="isOn">New state</param>
        /// <returns>Nothing.</returns>
        private async Task AnimateKnob(bool? wasOn, bool? isOn)
        {
            // The IsOn callback calls this only with a value, so this guard matters only for other
            // callers.
            if (isOn.HasValue)
            {
                // Only an assignment from null to a value made outside a tap waits here. Taps and
                // later changes between true and false animate at once.
                if (!wasOn.HasValue && !IsSelfInteraction)
                {
                    // wait a bit before the animation starts due to programmatic change
                    await Task.Delay(500);

                    // A newer state set during the wait animates on its own.
                    if (IsOn != isOn)
                    {
                        return;
                    }
                }

                double targetX = GetAnimationTargetX(isOn.Value);
                // This is a 150 ms slide from the current offset. With the knob at 0 and a target
                // of 35, it moves 35 units to the right.
                await Knob.TranslateTo(targetX, 0, 150);
                Knob.TranslationX = targetX; // update with the actual target coordinate
            }
        }

        /// <summary>
        /// Calculates the target X coordinate of the animation.
        /// </summary>
        /// <param name="isOn">Current state.</param>
        /// <returns>The target X coordinate for the animation.</returns>
        private double GetAnimationTargetX(bool isOn)
        {
            // Off always puts the knob at offset 0, whatever the sizes are.
            if (!isOn)
            {
                return 0;
            }

            // The offset uses the control and knob widths as they are at this moment. For a
            // control 50 wide and a knob 20 wide, this returns 50 - 20 + 5 = 35.
            return Width - Knob.Width + 5;
        }

        /// <summary>
        /// Adapts the metrics of the switch based on the current configurations.
        /// </summary>
        private void AdaptMetrics()
        {
            // All three settings are read each time, so a change to any one of them rebuilds the
            // whole layout from the current values.
            var useSameHeight = UseSameHeight;
            var trackHeight = TrackHeight;
            var knobSize = KnobSize;

            var knobBounds = AbsoluteLayout.GetLayoutBounds(Knob);
            var trackBounds = AbsoluteLayout.GetLayoutBounds(Track);

            Rect updatedTrackBounds, updatedKnobBounds;
            int knobCornerRadius = 0;
            int trackCornerRadius = 0;

            var defaultTrackHeightValue = (double)TrackHeightProperty.DefaultValue;
            // The track corner radius keeps the ratio of the two defaults, 6 / 14 ≈ 0.43,
            // regardless of what TrackRadius holds.
            var trackRadiusProportion = (double)TrackRadiusProperty.DefaultValue / defaultTrackHeightValue;

            // Only the track height changes; X, Y and width are taken from the current layout
            // bounds.
            updatedTrackBounds = new Rect(trackBounds.X, trackBounds.Y, trackBounds.Width, trackHeight);
            // A height of 28 gives 28 × 6 / 14 = 12. A height of 10 gives about 4.29, which rounds
            // to 4.
            trackCornerRadius = Convert.ToInt32(updatedTrackBounds.Height * trackRadiusProportion);

            if (useSameHeight)
            {
                // The knob becomes a circle as tall as the track. For example, a height of 14
                // gives a 14 × 14 knob with a radius of 7.
                updatedKnobBounds = new Rect(knobBounds.X, knobBounds.Y, trackHeight, trackHeight);
                knobCornerRadius = Convert.ToInt32(trackHeight / 2);
            }
            else
            {
                updatedKnobBounds = new Rect(knobBounds.X, knobBounds.Y, knobSize, knobSize);
                knobCornerRadius = Convert.ToInt32(knobSize / 2);
            }

            // X and Y of both elements stay as they were; only their sizes and radii change.
            AbsoluteLayout.SetLayoutBounds(Track, updatedTrackBounds);
            Track.CornerRadius = trackCornerRadius;

            AbsoluteLayout.SetLayoutBounds(Knob, updatedKnobBounds);
            Knob.CornerRadius = knobCornerRadius;
        }

        #endregion
    }
}
