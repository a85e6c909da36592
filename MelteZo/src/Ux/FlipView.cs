/*
 * A ContentView that shows one of two child views and switches between them with a two-stage
 * rotation of the whole control. Changing FlipState triggers that property's change callback,
 * which starts Animate. FlipState can be changed directly, through its two-way binding, by Flip,
 * or by a tap when FlipOnTap is true. Animate turns the control edge-on at 90 degrees, swaps
 * Content to FrontView or BackView, then rotates on to 0 or 180. BackView is given its own
 * 180-degree turn when assigned, so it reads correctly once the control sits at 180.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

public class FlipView : ContentView
{
    public static readonly BindableProperty FrontViewProperty = BindableProperty.Create(
        "FrontView",
        typeof(View),
        typeof(FlipView),
        defaultValue: null,
        propertyChanged: (bindable, old, newVal) =>
        {
            // The callback receives untyped values; anything that is not a View, including null,
            // is passed on as null.
            View? oldView = null, newView = null;
            if (old is View oldValue) oldView = oldValue;
            if (newVal is View newValue) newView = newValue;
            HandleFrontViewChanged(bindable, oldView, newView);
        }
    );
    
    public View FrontView
    {
        get => (View)GetValue(FrontViewProperty);
        set
        {
            // Returning early on an equal value skips SetValue, so no change callback runs and no
            // property notification is raised.
            if (Equals(FrontView, value))
            {
                return;
            }

            SetValue(FrontViewProperty, value);
            OnPropertyChanged();
        }
    }
    
    public static readonly BindableProperty BackViewProperty = BindableProperty.Create(
        "BackView",
        typeof(View),
        typeof(FlipView),
        defaultValue: null,
        propertyChanged: (bindable, _, newVal) =>
        {
            View? newView = null;
            if (newVal is View newValue) newView = newValue;
            HandleBackViewChanged(bindable, newView);
        }
    );

    public View BackView
    {
        get => (View)GetValue(BackViewProperty);
        set
        {
            if (Equals(BackView, value))
            {
                return;
            }

            SetValue(BackViewProperty, value);
            OnPropertyChanged();
        }
    }
    
    public static readonly BindableProperty FlipOnTapProperty = BindableProperty.Create(
        "FlipOnTap",
        typeof(bool),
        typeof(FlipView),
        false
    );

    public bool FlipOnTap
    {
        get => (bool)GetValue(FlipOnTapProperty);
        set
        {
            if (FlipOnTap == value)
            {
                return;
            }

            SetValue(FlipOnTapProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty FlipStateProperty = BindableProperty.Create(
        "FlipState",
        typeof(FlipState),
        typeof(FlipView),
        FlipState.Front,
        BindingMode.TwoWay,
        propertyChanged:(bindable, old, newVal) =>
        {
            // BindableProperty invokes this only when the stored value actually differs, so each
            // real state change starts exactly one Animate call.
            if (old is FlipState && newVal is FlipState)
            {
                HandleFlipStateChanged(bindable);
            }
        }
    );

    public FlipState FlipState
    {
        get => (FlipState)GetValue(FlipStateProperty);
        set
        {
            if (FlipState == value)
            {
                return;
            }

            SetValue(FlipStateProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty RotationDirectionProperty = BindableProperty.Create(
        "RotationDirection",
        typeof(RotationDirection),
        typeof(FlipView),
        RotationDirection.Horizontal
    );
    
    public RotationDirection RotationDirection
    {
        get => (RotationDirection)GetValue(RotationDirectionProperty);
        set
        {
            if (RotationDirection == value)
            {
                return;
            }

            SetValue(RotationDirectionProperty, value);
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Total milliseconds for a full flip; Animate gives half to each stage, so the default 250
    /// becomes two 125 ms rotations.
    /// </summary>
    public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create(
        "AnimationDuration", 
        typeof(int), 
        typeof(FlipView),
        250
    );

    public int AnimationDuration
    {
        get => (int)GetValue(AnimationDurationProperty);
        set
        {
            if (AnimationDuration == value)
            {
                return;
            }

            SetValue(AnimationDurationProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The control only stores this command and raises a notification when it changes; nothing here
    /// creates or executes it.
    /// </summary>
    private Command? _flipCommand;

    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public Command FlipCommand
    {
        get => _flipCommand;
        set
        {
            if (Equals(_flipCommand, value))
            {
                return;
            }

            _flipCommand = value;
            OnPropertyChanged();
        }
    }

    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public void Flip()
    {
        // Any state other than Front maps to Front, so repeated calls alternate between the two
        // states.
        FlipState = FlipState switch
        {
            FlipState.Front => FlipState.Back,
            _ => FlipState.Front
        };
    }

    public FlipView()
    {
        // The recognizer is always registered. HandleTapped checks FlipOnTap at tap time, so
        // toggling it later takes effect without re-registering.
        GestureRecognizers.Add(new TapGestureRecognizer()
        {
            Command = new Command(HandleTapped)
        });
    }

    /// <summary>
    /// Clearing the other axis matters when the direction differs from an earlier call. This runs
    /// only from the BackView callback, so it uses RotationDirection as it was when BackView was
    /// assigned.
    /// </summary>
    private void SetBackViewRotation()
    {
        if (RotationDirection == RotationDirection.Horizontal)
        {
            BackView.RotationX = 0;
            BackView.RotationY = 180;
        }
        else
        {
            BackView.RotationY = 0;
            BackView.RotationX = 180;
        }
    }

    private void HandleTapped()
    {
        if (!FlipOnTap)
        {
            return;
        }

        this.Flip();
    }
    
    /// <summary>
    /// The returned Task is discarded, so the property change completes before the rotation
    /// finishes.
    /// </summary>
    private static void HandleFlipStateChanged(BindableObject obj) => (obj as FlipView)?.Animate();

    private static void HandleFrontViewChanged(BindableObject obj, View? oldValue, View? newValue)
    {
        if (obj is not FlipView view || newValue == null)
        {
            return;
        }

        // Content is set only on the first non-null assignment. A later replacement of FrontView
        // stays hidden until the next flip back to Front.
        if (oldValue == null)
        {
            view.Content = newValue;
        }
    }

    private static void HandleBackViewChanged(BindableObject obj, View? newValue)
    {
        if (obj is not FlipView view || newValue == null)
        {
            return;
        }

        view.SetBackViewRotation();
    }

    public async Task Animate()
    {
        // The rotations and Content changes run on the main thread, whichever thread changed
        // FlipState.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            uint animationDuration = (uint)Math.Round(this.AnimationDuration / 2d);

            // FlipState already holds the target side. For example, a horizontal flip from front
            // to back runs RotationY 0→90, swaps in BackView, then runs 90→180.
            if (this.FlipState == FlipState.Front)
            {
                if (this.RotationDirection == RotationDirection.Horizontal)
                {
                    await this.RotateYTo(90, animationDuration);
                }
                else
                {
                    await this.RotateXTo(90, animationDuration);
                }

                // The swap happens at 90 degrees, when the control is edge-on, so the change of
                // content is not visible.
                this.Content = this.FrontView;

                if (this.RotationDirection == RotationDirection.Horizontal)
                {
                    await this.RotateYTo(0, animationDuration);
                }
                else
                {
                    await this.RotateXTo(0, animationDuration);
                }
            }
            else
            {
                if (this.RotationDirection == RotationDirection.Horizontal)
                {
                    await this.RotateYTo(90, animationDuration);
                }
                else
                {
                    await this.RotateXTo(90, animationDuration);
                }

                // At 180 degrees the container's rotation is offset by the 180 degrees BackView
                // received in SetBackViewRotation, so the back face is not shown mirrored.
                this.Content = this.BackView;

                if (this.RotationDirection == RotationDirection.Horizontal)
                {
                    await this.RotateYTo(180, animationDuration);
                }
                else
                {
                    await this.RotateXTo(180, animationDuration);
                }
            }
        });
    }
}
