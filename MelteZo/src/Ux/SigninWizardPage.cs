/*
 * Builds a sign-in wizard from four fixed steps and routes setup calls to them. Each public method
 * finds a step by its runtime type in Steps and forwards its arguments to that step's own
 * Configure, Initialize, Update or query method. Callbacks and shared services go to the full and
 * simplified password steps, and the biometric prompt step gets only the choice callback. Customer
 * data and the biometric type are pushed in later through the Initialize and Update overloads.
 * Steps is the only state, and it is set here in the constructor.
 */
using MelteZo.Model;
using MelteZo.Service.Core;
using Microsoft.Maui.Controls;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MelteZo.Ux;

public class SigninWizardPage : WizardPage
{
  public SigninWizardPage() : base()
	{
    // The array holds one step of each type, so every First lookup below finds a match. Removing a
    // type here would make First throw InvalidOperationException in the methods that look it up.
    Steps = new WizardStep[]
    {
              new SigninFull(),
              new SigninSimplified(),
              new SigninAskBiometric(),
              new SigninBiometric()
    };
	}
  public void Configure(
    Func<AbsoluteLayout, CandidateCustomer?, bool, Task> actOnLogin,
    Action<AbsoluteLayout> actOnCancel,
    Action<AbsoluteLayout> actOnForgotten,
    Action<bool, bool> actOnBiometryChoice,
    Action<AbsoluteLayout> actOnSignout,
    Action<AbsoluteLayout> actOnReenactBiometricLogin,
    Action<AbsoluteLayout> actOnSignup,
      StatusBarInfo statusBarInfo,
      SafeAreaInsetsInfo safeAreaInsetsInfo,
      KeyboardListener keyboardListener,
      Messenger messenger,
      string passwordRegExp)
  {

    // If Steps has been left null, no step is configured and the method returns quietly.
    if (Steps == null) return;

    (Steps?.First(s => s is SigninFull) as SigninFull)?.Configure(
      actOnLogin,
      actOnCancel,
      actOnForgotten,
      actOnSignup,
      keyboardListener,
      statusBarInfo,
      safeAreaInsetsInfo,
      messenger,
      passwordRegExp);

    (Steps?.First(s => s is SigninAskBiometric) as SigninAskBiometric)?.Configure(actOnBiometryChoice);
    (Steps?.First(s => s is SigninSimplified) as SigninSimplified)?.Configure(
      actOnLogin,
      actOnCancel,
      actOnForgotten,
      actOnSignout,
      actOnReenactBiometricLogin,
      keyboardListener,
      statusBarInfo,
      safeAreaInsetsInfo,
      messenger,
      passwordRegExp);

    (Steps?.First(s => s is SigninBiometric) as SigninBiometric)?.Configure();
  }
  public void Initialize(Type firstStepType, BiometricAuthenticationType biometricAuthenticationType, DisplayCustomer? displayCustomer, bool canReenactBiometricLogin, string passwordRegExp)
  {
    
    // The base wizard is given the starting step type before each step receives its own customer
    // and biometric data.
    base.Initialize(firstStepType);

    if (Steps == null) return;

    (Steps?.First(s => s is SigninFull) as SigninFull)?.Initialize();
    (Steps?.First(s => s is SigninAskBiometric) as SigninAskBiometric)?.Initialize(displayCustomer, biometricAuthenticationType);
    (Steps?.First(s => s is SigninSimplified) as SigninSimplified)?.Initialize(displayCustomer, biometricAuthenticationType, canReenactBiometricLogin);
    (Steps?.First(s => s is SigninBiometric) as SigninBiometric)?.Initialize(displayCustomer);
  }
  public void Initialize(DisplayCustomer? displayCustomer, BiometricAuthenticationType biometricAuthenticationType)
  {
    (Steps?.First(s => s is SigninAskBiometric) as SigninAskBiometric)?.Initialize(displayCustomer, biometricAuthenticationType);
  }
  public void Update(bool canReenactBiometricLogin, BiometricAuthenticationType biometricAuthenticationType)
  {
    (Steps?.First(s => s is SigninSimplified) as SigninSimplified)?.Update(canReenactBiometricLogin,biometricAuthenticationType);
  }
  public void Update(DisplayCustomer? displayCustomer)
  {
    (Steps?.First(s => s is SigninAskBiometric) as SigninAskBiometric)?.Update(displayCustomer);
  }
  /// <summary>
  /// Reruns only the full sign-in step's Initialize and leaves the other steps unchanged.
  /// </summary>
  public void Update()
  {
    (Steps?.First(s => s is SigninFull) as SigninFull)?.Initialize();
  }
  public BiometricAuthenticationType GetAskBiometricPageConfiguration()
  {
    // Unlike the other lookups, this one uses FirstOrDefault. A missing step or a null Steps
    // therefore yields the enum's default value instead of throwing.
    return (Steps?.FirstOrDefault(s => s is SigninAskBiometric) as SigninAskBiometric)?.GetCurrentPageConfiguration() ?? default(BiometricAuthenticationType);
  }
}
