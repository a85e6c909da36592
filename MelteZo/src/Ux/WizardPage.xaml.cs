/*
 * Hosts a set of wizard steps layered in one absolute layout and switches between them with
 * horizontal slide animations. Initialize adds each step to the root container if it is missing,
 * hides all of them and presents the first step by type. PresentStep looks up a step by type name,
 * fires the disappearing and appearing callbacks, and compares array positions to choose a forward
 * or backward slide. CurrentStep is the shared state, and it is cleared before the first step so
 * that step appears without animation.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using MelteZo.Extension;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Devices;
using MelteZo.Model.Core;
using NGettext;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace MelteZo.Ux
{
    public abstract partial class WizardPage : PushablePage, LocalizableElement, PopupContainer
    {
        /// <summary>
        /// The array order sets the wizard order, because slide direction comes from comparing
        /// indices in it.
        /// </summary>
        WizardStep[] _steps;
        WizardStep _currentStep;
        Action<WizardStep, bool> _actOnSubmitOrNext;

        public WizardPage()
        {
            InitializeComponent();
        }

        public virtual void ApplyLocalization(ICatalog catalog)
        {
            // Steps may still be null if a subclass has not assigned them yet.
            if (Steps == null)
            {
                return;
            }

            foreach (var step in Steps)
            {
                (step as LocalizableElement)?.ApplyLocalization(catalog);
            }
        }

        #region Accessors

        public AbsoluteLayout Container => RootContainer;
        protected WizardStep[] Steps
        {
            get => _steps;
            set
            {
                if (Equals(_steps, value))
                {
                    return;
                }

                _steps = value;
                OnPropertyChanged();
            }
        }

        protected WizardStep CurrentStep
        {
            get => _currentStep;
            set
            {
                if (Equals(_currentStep, value))
                {
                    return;
                }

                _currentStep = value;
                OnPropertyChanged();
            }
        }

        private Action<WizardStep, bool> ActOnSubmitOrNext
        {
            get => _actOnSubmitOrNext;
            set
            {
                if (Equals(_actOnSubmitOrNext, value))
                {
                    return;
                }

                _actOnSubmitOrNext = value;
                OnPropertyChanged();
            }
        }

        #endregion

        public override void OnPushed()
        {

        }

        public override void OnPopped()
        {
            // Tells the visible step it is going away when the page leaves the navigation stack.
            CurrentStep?.OnDisappearing();
        }

        public virtual void Initialize(Type firstStepType)
        {
            if (Steps != null)
            {
                foreach (var step in Steps)
                {
                    // Steps already in the container are not added again, so Initialize can be
                    // called more than once without duplicating children.
                    if (!RootContainer.Children.Contains(step))
                    {
                        // Proportional bounds of 0,0,1,1 with all flags make each step fill the
                        // whole container.
                        AbsoluteLayout.SetLayoutBounds(step, new Rect(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(step, AbsoluteLayoutFlags.All);
                        RootContainer.Children.Add(step);
                    }

                    step.IsVisible = false;
                }
            }
            // With CurrentStep cleared, PresentStep takes the branch that shows the step directly
            // with no animation.
            CurrentStep = null;
            PresentStep(firstStepType);
        }

        public void PresentStep<T>()
            where T : WizardStep
        {
            var type = typeof(T);
            PresentStep(type);
        }

        protected void PresentStep(Type stepType)
        {
            if (Steps == null)
            {
                return;
            }
            // Matching uses only the simple class name, and the first step with that name wins.
            var step = Steps.FirstOrDefault(s => s.GetType().Name == stepType.Name);
            PresentStep(step);
        }

        protected void PresentStep(WizardStep step)
        {
            // Both lifecycle callbacks run before any slide begins.
            CurrentStep?.OnDisappearing();
            step?.OnAppearing();
            if (CurrentStep == null)
            {
                RootContainer.RaiseChild(step);
                if (step != null)
                {
                    step.IsVisible = true;
                }
            }
            else if (Steps != null)
            {
                var currentStepIndex = Array.FindIndex(Steps, 0, s => s == CurrentStep);
                var newStepIndex = Array.FindIndex(Steps, 0, s => s == step);
                // For example, if the current step is at index 1, a new step at index 3 gives -2
                // and slides forward. A new step at index 0 gives 1 and slides back. The same step
                // gives 0 and does nothing.
                var diff = currentStepIndex - newStepIndex;
                if (diff != 0)
                {
                    if (diff < 0)
                    {
                        StepForward(step);
                    }
                    else
                    {
                        StepBackward(step);
                    }
                }
            }
            // This runs before the slide finishes, because StepUp has already captured the old
            // step before its first await.
            CurrentStep = step;
        }

        protected void StepForward(WizardStep step)
        {
            // The returned task is not awaited, so the slide continues after PresentStep returns.
            StepUp(step, NavigationDirection.Forward);
        }

        protected void StepBackward(WizardStep step)
        {
            StepUp(step, NavigationDirection.Backward);
        }

        protected async Task StepUp(WizardStep step, NavigationDirection direction)
        {
            var oldStep = CurrentStep;
            var mainDisplayWidth = DeviceDisplay.MainDisplayInfo.Width;
            if (step != null)
            {
                step.IsVisible = true;
                if (direction == NavigationDirection.Forward)
                {
                    // A forward step starts one display width to the right, is raised above the
                    // old step, and slides in over 500 ms.
                    step.TranslationX = mainDisplayWidth;
                    step.InputTransparent = false;
                    RootContainer.RaiseChild(step);
                    await step.TranslateTo(0, 0, 500, Easing.CubicOut);
                }
                else
                {
                    // Going back, the target sits in place underneath while the old step slides
                    // off to the right. Only then is the target raised.
                    step.TranslationX = 0;
                    step.InputTransparent = false;
                    if (oldStep != null)
                    {
                        await oldStep.TranslateTo(mainDisplayWidth, 0, 500, Easing.SinInOut);
                    }
                    RootContainer.RaiseChild(step);
                }
            }

            if (oldStep != null)
            {
                // The old step stays visible but stops taking input. It is either covered by the
                // raised step or moved off screen.
                oldStep.IsVisible = true;
                oldStep.InputTransparent = true;
            }
        }

        public enum NavigationDirection
        {
            Forward,
            Backward
        }
    }
}
