/*
 * Code-behind for a stack layout whose click handler passes the click on to an optional callback
 * held by the EmptyTransactionsElement set as its binding context.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Diagnostics;



using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Graphics;
using ImageButton = Microsoft.Maui.Controls.ImageButton;
using Image = Microsoft.Maui.Controls.Image;
namespace MelteZo.Ux;
public partial class EmptyTransactions : StackLayout
{
	public EmptyTransactions()
	{
		InitializeComponent();
	}

	void HandleButtonClicked(object sender, EventArgs e)
	{
		// A click is ignored when the binding context is null or another type, or when no callback
		// is assigned.
		if (BindingContext is EmptyTransactionsElement element
			&& element.ActOnCtaClicked is { })
		{
			element.ActOnCtaClicked();
		}
	}
}
