/*
 * A three-step signup wizard page (terms, web signup, success) whose steps all bind to one shared
 * Context object. Configure hands the callbacks to each step. Initialize resets the wizard and
 * gives the context a fresh CandidateCustomer. Update turns a set of agreements into a sorted
 * display list with a separator, then refreshes the terms step. Steps are looked up by type, so a
 * step type absent from Steps is skipped without error.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Xform;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
namespace MelteZo.Ux;

public class WebSignupWizardPage : WizardPage
{
    public WebSignupWizardPage()
    {
        Steps = new WizardStep[]
        {
            new SignupTermsAndConditions(),
            new WebSignup(),
            new SignupSuccess(),
        };

        OwnContext = new Context();
        BindingContext = OwnContext;

        foreach (WizardStep step in Steps)
        {
            // Every step gets the same Context instance, so data entered through one step's
            // bindings is visible to the others.
            step.BindingContext = OwnContext;
        }
    }

    private Context OwnContext { get; }

    public void Configure(string signupPage, Action<string> actOnNavigating, Action<AbsoluteLayout, bool> actOnSubmitOrBack)
    {
        if (Steps is null)
        {
            return;
        }

        (Steps.FirstOrDefault(s => s is SignupTermsAndConditions) as SignupTermsAndConditions)?.Configure(actOnSubmitOrBack);

        (Steps.FirstOrDefault(s => s is WebSignup) as WebSignup)?.Configure(signupPage, actOnNavigating, actOnSubmitOrBack);

        (Steps.FirstOrDefault(s => s is SignupSuccess) as SignupSuccess)?.Configure(actOnSubmitOrBack);
    }

    public override void Initialize(Type firstStepType)
    {
        base.Initialize(firstStepType);

        // Passing null makes the context create a new empty CandidateCustomer, so data from an
        // earlier run is dropped.
        OwnContext.Initialize(null);
        
        if (Steps is null)
        {
            return;
        }

        (Steps.FirstOrDefault(s => s is WebSignup) as WebSignup)?.Initialize();
    }

    public void Update(IEnumerable<Agreement> agreements)
    {
        var listAgreements = agreements.ToList();
        listAgreements.Sort(new AgreementComparer());

        var listAbstractAgreements = new List<AbstractAgreement>();

        // Starts true so no separator appears before leading mandatory agreements. For mandatory
        // 1, 2 and optional 1, the result is [m1, m2, separator, o1]. If every agreement is
        // optional, the list opens with a separator.
        bool mandatoryAgreements = true;

        foreach (var agreement in listAgreements)
        {
            if (agreement.IsManadatory != mandatoryAgreements)
            {
                listAbstractAgreements.Add(new AgreementSeparator());
                mandatoryAgreements = agreement.IsManadatory;
            }

            listAbstractAgreements.Add(agreement.ToDisplayAgreement());
        }

        // A new collection instance is assigned, so Set raises PropertyChanged for Agreements and
        // bound views reload.
        OwnContext.Agreements = new ObservableCollection<AbstractAgreement>(listAbstractAgreements);

        (Steps?.FirstOrDefault(s => s is SignupTermsAndConditions) as SignupTermsAndConditions)?.Update();
    }

    class AgreementComparer : IComparer<Agreement>
    {
        public int Compare(Agreement x, Agreement y)
        {
            // Optional agreements are shifted by 1000 so they sort after mandatory ones. For
            // example, optional OrderId 2 becomes 1002 and follows mandatory OrderId 5. This
            // ordering holds only while mandatory OrderIds stay below the shifted optional values.
            int orderId1 = x.IsManadatory ? x.OrderId : x.OrderId + 1000;
            int orderId2 = y.IsManadatory ? y.OrderId : y.OrderId + 1000;

            return orderId1.CompareTo(orderId2);
        }
    }

    internal class Context : INotifyPropertyChanged
    {
        private CandidateCustomer _candidateCustomer;
        public CandidateCustomer CandidateCustomer
        {
            get => _candidateCustomer;
            set => Set(ref _candidateCustomer, value, nameof(CandidateCustomer));
        }

        private ObservableCollection<AbstractAgreement> _agreements;
        public ObservableCollection<AbstractAgreement> Agreements
        {
            get => _agreements;
            set => Set(ref _agreements, value, nameof(Agreements));
        }

        public void Initialize(CandidateCustomer candidateCustomer)
        {
            CandidateCustomer = candidateCustomer ?? new CandidateCustomer();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, string propertyName)
        {
            // Assigning an equal value raises no event, so bindings are not refreshed needlessly.
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
