/*
 * A headline view bound to the SectionHeadlineElement given to Configure, which forwards taps on
 * its add-fuel-card box to that element's callback.
 */
using CommunityToolkit.Maui.Layouts;
using MelteZo.Model.Core;
using Microsoft.Maui.Controls.Internals;
using NGettext;
using System;

namespace MelteZo.Ux;

public partial class SectionHeadline : StackLayout, LocalizableElement
{
    public SectionHeadline()
    {
        InitializeComponent();
    }

    public void ApplyLocalization(ICatalog catalog)
    {
    }

    public void Configure(SectionHeadlineElement sectionHeadlineElement)
    {
        BindingContext = sectionHeadlineElement;
    }

    public void Initialize()
    {
    }

    void AddFuelCardBoxTapped(object sender, EventArgs e)
    {
        // A tap before Configure, or under another binding context, does nothing; a null callback
        // is also skipped.
        if (BindingContext is SectionHeadlineElement sectionHeadlineElement)
            sectionHeadlineElement.ActOnAddFuelCardBoxTapped?.Invoke();
    }
}
